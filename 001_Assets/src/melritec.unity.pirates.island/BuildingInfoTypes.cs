/*
 * Supplies the icon sprite and bar colours for each building parameter row in an info panel, and
 * sizes that row's current and next-level progress bars. GetBarIcon and GetBarType both pick their
 * result from the parameter type. For production rate and capacity they also check whether the
 * building has a RumFactory or Villa component. Fill scales a fixed full-size bar by a fraction
 * and hides bars too narrow to draw.
 */
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.collection;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.Battle.BattleObjects.Structures;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates;
using TMPro;

namespace melritec.unity.pirates.island
{
	public class BuildingInfoTypes : MonoBehaviour
	{
		public UILabel ParamType;

		public UISprite ProgressBar;
		public UISprite ProgressBarNext;
		public UISprite TypeIcon;

		/// <summary>
		/// Full size of a bar at 100% progress; only the width is scaled, so every bar keeps the
		/// 51-unit height.
		/// </summary>
		private Vector2 m_InitBarSize = new Vector2( 690f, 51f );

		/*---------------Methods-------------------------*/

		public string GetBarIcon( IslandBuilding b, BuildingParamTypes type )
		{
			string spriteName = null;
			switch( type )
			{
				case BuildingParamTypes.HP:
					spriteName = Utils.HP_SPRITE;
					break;
				case BuildingParamTypes.ProductionRate:
					// Production rate and capacity depend on the building's component: rum sprites
					// for a RumFactory, gold sprites for a Villa. These are separate ifs, so the
					// Villa check runs last and wins if both components are present. With neither
					// component the result stays null.
					if( b.GetComponent<RumFactory>() != null )
					{
						spriteName = Utils.RUM_TWICE_SPRITE;
					}
					if( b.GetComponent<Villa>() != null )
					{
						spriteName = Utils.GOLD_TWICE_SPRITE;
					}
					break;
				case BuildingParamTypes.Capacity:
					if( b.GetComponent<RumFactory>() != null )
					{
						spriteName = Utils.RUM_SPRITE;
					}
					if( b.GetComponent<Villa>() != null )
					{
						spriteName = Utils.GOLD_SPRITE;
					}
					break;
				case BuildingParamTypes.GoldStorage:
				case BuildingParamTypes.GuildGold:					
					spriteName = Utils.GOLD_SPRITE;
					break;
				case BuildingParamTypes.RumStorage:
				case BuildingParamTypes.GuildRum:
					spriteName = Utils.RUM_SPRITE;
					break;
				case BuildingParamTypes.PirateStashGoldCapacity:
					spriteName = Utils.GOLD_TWICE_SPRITE;
					break;
				case BuildingParamTypes.Attack:	
					spriteName = Utils.ATTACK_SPRITE;
					break;
				case BuildingParamTypes.Builder:
					spriteName = Utils.BUILDER_SPRITE;
					break;
				case BuildingParamTypes.AttackRange:
					spriteName = Utils.ATTACK_RANGE;
					break;
				case BuildingParamTypes.PirateStashRumCapacity:
					spriteName = Utils.RUM_TWICE_SPRITE;
					break;
				case BuildingParamTypes.MagicAttck:
					spriteName = Utils.MAGIC_ATTACK;
					break;
				case BuildingParamTypes.MagicAttackRange:
					spriteName = Utils.MAGIC_ATTACK_RANGE;
					break;
				case BuildingParamTypes.ArmoryType:
					spriteName = Utils.ARMORY_SPRITE;
					break;
				case BuildingParamTypes.ManufactoryType:
					spriteName = Utils.MANUFACTORY_SPRITE;
					break;
				case BuildingParamTypes.ForgeType:
					spriteName = Utils.FORGE_SPRITE;
					break;
				case BuildingParamTypes.BonusTime:
					spriteName = Utils.TIME_SPRITE;
					break;
				case BuildingParamTypes.BonusReloadTime:
					spriteName = Utils.TIME_SPRITE;
					break;
			}

			return spriteName;
		}

		/// <summary>
		/// Returns the colour pair for the current bar and the next-level bar, or null for any
		/// parameter type not listed. HP, attack and magic types use red, storage and production
		/// use gold or rum colours, and the workshop and bonus-time types use gold.
		/// </summary>
		public InfoBarDataContainer GetBarType( IslandBuilding b, BuildingParamTypes type )
		{
			InfoBarDataContainer container = null;
			switch( type )
			{
				case BuildingParamTypes.HP:
				case BuildingParamTypes.Attack:
				case BuildingParamTypes.AttackRange:
				case BuildingParamTypes.MagicAttck:
				case BuildingParamTypes.MagicAttackRange:
					container = new InfoBarDataContainer(
					                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.RedColor ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.HealthBarNext )
					                                    );
					break;
				case BuildingParamTypes.GoldStorage:
				case BuildingParamTypes.GuildGold:
					container = new InfoBarDataContainer(
					                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBarNext )
					                                    );
					break;
				case BuildingParamTypes.RumStorage:
				case BuildingParamTypes.Builder:
				case BuildingParamTypes.PirateStashRumCapacity:
				case BuildingParamTypes.GuildRum:
					container = new InfoBarDataContainer(
					                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.RumBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.RumBarNext )
					                                    );
					break;
				case BuildingParamTypes.ProductionRate:
					// Unlike GetBarIcon, this is an else-if, so RumFactory is checked first and
					// Villa only when it is absent. A building with neither gets a null container.
					if( b.GetComponent<RumFactory>() != null )
					{
						container = new InfoBarDataContainer(
						                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.RumBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.RumBarNext )
						                                    );
					}
					else if( b.GetComponent<Villa>() != null )
					{
						container = new InfoBarDataContainer(
						                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBarNext )
						                                    );
					}
					break;
				case BuildingParamTypes.Capacity:
					if( b.GetComponent<RumFactory>() != null )
					{
						container = new InfoBarDataContainer(
						                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.RumBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.RumBarNext )
						                                    );
					}
					else if( b.GetComponent<Villa>() != null )
					{
						container = new InfoBarDataContainer(
						                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBarNext )
						                                    );
					}
					break;
				case BuildingParamTypes.PirateStashGoldCapacity:
					container = new InfoBarDataContainer(
					                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBarNext )
					                                    );
					break;
				case BuildingParamTypes.ArmoryType:
				case BuildingParamTypes.ForgeType:
				case BuildingParamTypes.ManufactoryType:
					container = new InfoBarDataContainer(
					                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBarNext )
					                                    );
					break;
				case BuildingParamTypes.BonusTime:
					container = new InfoBarDataContainer(
					                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBarNext )
					                                    );
					break;
				case BuildingParamTypes.BonusReloadTime:
					container = new InfoBarDataContainer(
					                                     ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBar ), ColorUtils.GetColorOrWhite( ColorUtils.PlayerColors.GoldBarNext )
					                                    );
					break;
			}

			return container;
		}

		/// <summary>
		/// Sets the width of the bar for the current value; progressDelta is the fraction of the
		/// full width, so 1 means a full bar.
		/// </summary>
		public void FillBar( float progressDelta )
		{
			Fill( ProgressBar, progressDelta );
		}

		/// <summary>
		/// Same sizing as FillBar, applied to the bar showing the value after the next step.
		/// </summary>
		public void FillNextBar( float progressDelta )
		{
			Fill( ProgressBarNext, progressDelta );
		}

		private void Fill( UISprite bar, float progressDelta )
		{
			// Width is a linear fraction of 690. For example, 0.5 gives 345, and 1.2 gives 828
			// before clamping.
			float barWidth = m_InitBarSize.x * ( progressDelta );
			// The width is clamped to 0..690 and then truncated to an int. For example, 0.333
			// gives 229.77, which becomes 229, and 828 is capped at 690.
			bar.SetDimensions( (int)( Mathf.Clamp( barWidth, 0f, m_InitBarSize.x ) ), (int)m_InitBarSize.y );
			// The test uses the unclamped width, so a bar narrower than the minimum is disabled
			// instead of being drawn as a sliver. A later call with enough progress turns it back
			// on.
			if( barWidth < Utils.ProgressBarMinWidth )
			{
				bar.gameObject.SetActive( false );
			}
			else
			{
				bar.gameObject.SetActive( true );
			}
		}

		/// <summary>
		/// Plain holder for the two colours GetBarType chooses; a new instance is made on every
		/// call.
		/// </summary>
		public class InfoBarDataContainer
		{
			public Color BarColor;
			public Color NextBarColor;

			public InfoBarDataContainer(Color barColor, Color nextBarColor)
			{
				BarColor = barColor;
				NextBarColor = nextBarColor;
			}
		}
	}
}
