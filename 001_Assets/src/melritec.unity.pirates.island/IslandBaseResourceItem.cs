/*
 * A treasure shop entry for filling rum or gold. After the base Start, it sets the name label from
 * a localized key chosen by Resource, and any other resource keeps the base name. DisableItem dims
 * every present label to half opacity and marks the item inactive.
 */
using UnityEngine;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.island
{
	public class IslandBaseResourceItem : IslandTreasureShopItem
	{
		public ResourceTypes Resource;

		#region MonoMethods
		protected override void Start()
		{
			base.Start();
			if (Resource == ResourceTypes.Rum)
			{
				InitRum();
			}
			else if (Resource == ResourceTypes.Gold)
			{
				InitGold();
			}
		}
		#endregion

		protected virtual void InitRum()
		{
			Name.text = LocalizationManager.GetText("FillRum");
		}
		
		protected virtual void InitGold()
		{
			Name.text = LocalizationManager.GetText("FillGold");
		}

		public virtual void DisableItem()
		{
			Name.alpha = 0.5f;
			Icon.alpha = 0.5f;
			if (AmountLabel != null)
			{
				AmountLabel.alpha = 0.5f;
			}
			if (CostIcon != null)
			{
				CostIcon.alpha = 0.5f;
			}
			if (CostLabel != null)
			{
				CostLabel.alpha = 0.5f;
			}
			isActive = false;
		}
	}
}
