/*
 * Fills an NGUI ship panel with a name, a level label, health and experience fill bars, and an
 * icon that turns grey with a red cross when health is gone. SetShip stores the ship type, level
 * and max health, then sets both bars at once. The Anim variants attach UISpriteFillAnim
 * components that move the fill between values. Experience animation can span several levels, and
 * each finished level step raises the stored level, refills health and pops the level label.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using UnityEngine;

namespace melritec.unity.pirates.UI
{
	public class UIShipInfo : MonoBehaviour
	{
		public UIButtonClick ClickHandler;
		public UISprite      HealthBar;
		public UISprite      ExperienceBar;
		public UISprite      UnitIcon;
		public UISprite      IconBackground;
		public UILabel       ShipName;
		public UILabel       ShipLevel;
		public UISprite      RedCross;
		public GameObject    GuildIcon;
		
		private int            m_Level;
		private int            m_Health;
		/// <summary>
		/// Read by the level-up handler, so SetShip must run before SetExpValAnim for the icon and
		/// level to be right.
		/// </summary>
		private ShipTypes      m_ShipType = ShipTypes.Max;

		public virtual void SetShip(Ship ship)
		{
			SetShip(ship.ShipName, ship.ShipType, ship.Level, ship.Experience, ship.Health, ship.CurrentHealth);
		}

		public virtual void SetShip(string shipName, ShipTypes shipType, int level, int exp, int health, int currentHealth)
		{
			m_ShipType = shipType;
			m_Level = level;
			m_Health = health;
			
			// An empty ship name falls back to the localized ship type name.
			ShipName.text = (shipName != string.Empty ? LocalizationManager.GetText(shipName) : LocalizationManager.GetText(shipType.ToString()));
			ShipLevel.text = LocalizationManager.GetText("Level") + " " + level;
			
			SetHealthVal(shipType, currentHealth, health);
			SetExpVal(exp, level);
		}

		public void SetHealthVal(ShipTypes shipType, int currentHealth, int health)
		{
			// Example: 30 of 120 health gives a fill of 0.25.
			HealthBar.fillAmount = (float) currentHealth / health;
			
			SetAlive(shipType, currentHealth > 0);
		}
		
		public void SetHealthValAnim(ShipTypes shipType, int currentHealth, int health)
		{
			SetAlive(shipType, currentHealth > 0);
			
			UISpriteFillAnim animation = HealthBar.gameObject.AddComponent<UISpriteFillAnim>();

			float fillVal = (float)currentHealth / health;
			animation.AddParams(new UISpriteFillAnim.AnimParams(HealthBar, HealthBar.fillAmount, fillVal, 2f * fillVal));
		}

		public void SetExpVal(int exp, int level)
		{
			if (level < PlayerTables.MaxShipLevels)
			{
				// The bar shows progress within the current level. With thresholds of 100 for
				// level 3 and 300 for level 4, 200 exp fills it to 0.5. At the max level the bar
				// stays full.
				int curLevelExp = PlayerTables.GetShipInfo(level).ExpToLevel;
				int nextLevelExp = PlayerTables.GetShipInfo(level + 1).ExpToLevel;

				ExperienceBar.fillAmount = (float)(exp - curLevelExp) / (nextLevelExp - curLevelExp);
			}
			else
			{
				ExperienceBar.fillAmount = 1;
			}
		}
		
		public void SetExpValAnim(int level, int curExp, int destExp)
		{
			if (destExp <= curExp)
			{
				return;
			}
			
			//Возможно разница в опыте между смертями корабля может быть больше, чем для перехода на новый уровень
			//делаем анимацию прогресс бара со сменой уровней
			while (level < PlayerTables.MaxShipLevels && curExp < destExp)
			{
				int curLevelExp = PlayerTables.GetShipInfo(level).ExpToLevel;
				int nextLevelExp = PlayerTables.GetShipInfo(level + 1).ExpToLevel;

				int destCurExp = Mathf.Min(destExp, nextLevelExp);

				float fromVal = (curExp - curLevelExp) / (float)(nextLevelExp - curLevelExp);
				float toVal = (destCurExp - curLevelExp) / (float)(nextLevelExp - curLevelExp);
				
				curExp = destCurExp;
				
				// All steps are added to one shared component.
				UISpriteFillAnim animation = ExperienceBar.GetComponent<UISpriteFillAnim>();
				if (animation == null)
				{
					animation = ExperienceBar.gameObject.AddComponent<UISpriteFillAnim>();
				}
				
				UISpriteFillAnim.AnimParams animParams = new UISpriteFillAnim.AnimParams(ExperienceBar, fromVal, toVal, 2f * toVal);
				animation.AddParams(animParams);

				// Only steps that reach the threshold get the level-up handler.
				if (destCurExp >= nextLevelExp)
				{
					animParams.OnAnimEnd += anim_OnAnimEnd_ShowLvlUp;
					level++;
				}
			}
		}
		
		private void anim_OnAnimEnd_ShowLvlUp(UISpriteFillAnim.AnimParams sender)
		{
			if (sender.DestVal >= 1)
			{
				m_Level++;
				if (m_Level < PlayerTables.MaxShipLevels)
				{
					// The bar is cleared for the next level's step. At the max level it stays
					// full.
					sender.Sprite.fillAmount = 0;
				}

				ShowLevelUpAnim(m_Level);
				// Passing 1 of 1 animates health to full and restores the alive icon.
				SetHealthValAnim(m_ShipType, 1, 1);
			}
		}

		protected virtual void ShowLevelUpAnim(int gainedLevel)
		{
			// Shows only the number, unlike the "Level n" text set by SetShip.
			ShipLevel.text = gainedLevel.ToString();
			
			// A clone of the label grows to double scale and is destroyed when the scaling ends.
			GameObject cloned = NGUITools.AddChild(ShipLevel.transform.parent.gameObject, ShipLevel.gameObject);
			cloned.transform.localScale = ShipLevel.transform.localScale;
			cloned.transform.localPosition = ShipLevel.transform.localPosition;
			cloned.AddComponent<TransformChanger>().Scale(cloned.transform.localScale * 2, 1, false, EndLevelTransformChange);
		}
		
		private void EndLevelTransformChange(object sender)
		{
			TransformChanger transformer = (TransformChanger) sender;
			Destroy(transformer.gameObject);
		}

		protected virtual void SetAlive(ShipTypes shipType, bool state)
		{
			UnitIcon.spriteName = state ? shipType.ToString() : string.Format("{0}_grey", shipType.ToString());
			
			IconBackground.color = state ? ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue) : ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);

			// RedCross may be left unassigned.
			if (RedCross != null)
			{
				RedCross.gameObject.SetActive(!state);
			}
		}
		
		public void ShowGuildIcon()
		{
			GuildIcon.SetActive(true);
		}
	}
}
