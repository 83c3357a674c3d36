/*
 * Builds one info item for each non-gold guild contribution and shows the plus marker.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
	public class BuildingUpgradeBonusGuild : BuildingUpgrade 
	{
		public GameObject ItemParent;
		public ContributeInfoItem InfoPrefab;
		public GameObject Plus;

		public void SetContribute( ContributionData[] data )
		{
			for( int i = 0; i < data.Length; i++ )
			{
				if( data[ i ].Type != GuildBonusesData.ContributionType.Gold )
				{
					ContributeInfoItem item = Instantiate( InfoPrefab ) as ContributeInfoItem;
					item.transform.parent = ItemParent.transform;
					item.transform.localScale = Vector3.one;
					// Slots are centred over all entries, including skipped gold ones; with three
					// entries and width 100, x is -100, 0 and 100.
					item.transform.localPosition = new Vector3( -( item.Width / 2 * ( data.Length - 1 ) ) + item.Width * i, 0, 0 );
					item.Init( data[ i ].Type, data[ i ].Amount );
					// Plus is only ever turned on here, never off.
					if( !Plus.activeSelf )
					{
						Plus.SetActive( true );
					}					
				}		
			}
		}
	}
}
