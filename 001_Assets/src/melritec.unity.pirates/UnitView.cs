/*
 * Unity component that shows one ship's icon, name, level, guild marker, health bar and experience
 * bar. SetUnit binds a Ship and reads the player's unit record for health and experience. Bars are
 * set either instantly or through animations that Update advances each frame by lerping a sprite's
 * fillAmount over a fixed duration. Each bar keeps its own animation state in private fields, so
 * only one animation per bar runs at a time; starting a new one replaces the old. When the
 * experience bar fills completely, it plays a level-up effect and restarts from empty toward the
 * remaining experience.
 */
using Assets.Scripts.SeaFight.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.shipManager;
using UnityEngine;

namespace melritec.unity.pirates {
    public class UnitView : MonoBehaviour {
        public UISprite HealthBar;
        public UISprite ExperienceBar;

        public UISprite UnitIcon;
        public UISprite IconBackground;
        public UILabel UnitName;
        public UILabel UnitLevel;
        public UISprite RedCross;
        public GameObject GuildIcon;

        public Ship CurUnit { get; private set; }
        public UnitData UnitData { get; private set; }
    
        /// <summary>
        /// Experience animation state holds the animated sprite, start and end fill, and elapsed
        /// and total seconds. m_DestExpVal keeps the raw target experience so the fill can be
        /// recomputed after a level-up.
        /// </summary>
        private UISprite      m_ExpFilledObject;
        private bool          m_isExpValueUpdate;
        private float         m_ExpFilledStartVal;
        private float         m_ExpFilledDestVal;
        private float         m_DestExpVal;
        private float         m_TimeExp;
        private float         m_TotalTimeExp;
        private const float   m_ExperienceUpdateTime = 2.5f;

        /// <summary>
        /// Health animation state, with the same layout as the experience state but without a raw
        /// target.
        /// </summary>
        private UISprite      m_HpFilledObject;
        private bool          m_isHPValueUpdate;
        private float         m_HPFilledStartVal;
        private float         m_HPFilledDestVal;
        private float         m_TimeHP;
        private float         m_TotalTimeHP;
        private const float   m_HealthUpdateTime = 2f;

        private ShipTypes m_ShipType;

        /// <summary>
        /// A write-only setter that also swaps the icon sprite. SetUnitInactive reads m_ShipType
        /// rather than CurUnit.
        /// </summary>
        public ShipTypes CurShipType {
            set {
                UnitIcon.spriteName = value.ToString();
                m_ShipType = value;
            }
        }

        /// <summary>
        /// True while either bar is animating.
        /// </summary>
        public bool isAnimPlayed {
            get { return m_isExpValueUpdate || m_isHPValueUpdate; }
        }

        private void Update() {

            if(m_isExpValueUpdate) {
                m_TimeExp += Time.deltaTime;
                // Mathf.Lerp clamps elapsed/total to 0..1, so the fill stops at the target once
                // the time runs out.
                m_ExpFilledObject.fillAmount = Mathf.Lerp(m_ExpFilledStartVal, m_ExpFilledDestVal, m_TimeExp / m_TotalTimeExp);
                // A full bar counts as a level-up. The level label animates with CurUnit.Level,
                // and health is refreshed because it may change with the level.
                if(m_ExpFilledObject.fillAmount >= 1f) {
                    ShowLevelUpAnim(CurUnit.Level);
                    UpdateGUIHealth();
                    // Below max level, the bar restarts from empty and animates toward the share
                    // of the new level's range. SetExpFilledObj resets the timer so the check
                    // below does not end this new leg at once. For example, thresholds 100 and 300
                    // with a target of 250 give (250 - 100) / 200 = 0.75. At max level the bar
                    // stays full until the time runs out.
                    if(CurUnit.Level < PlayerTables.MaxShipLevels) {
                        m_ExpFilledObject.fillAmount = 0f;
                        var minExpToLevel = PlayerTables.GetShipInfo(CurUnit.Level).ExpToLevel;
                        var maxExpToLevel = PlayerTables.GetShipInfo(CurUnit.Level + 1).ExpToLevel - minExpToLevel;
                        var destVal = Mathf.Clamp01((m_DestExpVal - minExpToLevel) / maxExpToLevel);
                        SetExpFilledObj(m_ExpFilledObject, destVal, m_TotalTimeExp);
                    }
                }
                // Clears the state once the duration has passed, which ends the animation.
                if(m_TimeExp >= m_TotalTimeExp) {
                    ResetFilledExpValues();
                }
            }

            if(m_isHPValueUpdate) {
                m_TimeHP += Time.deltaTime;
                m_HpFilledObject.fillAmount = Mathf.Lerp(m_HPFilledStartVal, m_HPFilledDestVal, m_TimeHP / m_TotalTimeHP);
                if(m_TimeHP >= m_TotalTimeHP) {
                    ResetFilledHPValues();
                }
            }
        }

        public void UpdateGUIHealth() {
            float nextHealthVal = (float) CurUnit.CurrentHealth / (float) CurUnit.Health;
            SetUnitActive(CurUnit.CurrentHealth > 0);
            // Animates over m_HealthUpdateTime from the bar's present fill only when the ratio
            // actually changed.
            if(nextHealthVal != this.HealthBar.fillAmount) {
                SetHPFilledObj(this.HealthBar, nextHealthVal, m_HealthUpdateTime);
            }
        }
    
        public virtual void SetUnit(Ship ship) {
            CurUnit = ship;
            CurShipType = ship.ShipType;
            // An empty ShipName falls back to the localization key of the ship type.
            UnitName.text = ship.ShipName != string.Empty ? LocalizationManager.GetText(ship.ShipName) : LocalizationManager.GetText(ship.ShipType.ToString());
            UnitLevel.text = LocalizationManager.GetText("Level") + " " + ship.Level;
            // Health and experience come from the player's unit record keyed by the ship ID, not
            // from the Ship itself.
            var unit = GameSettings.Instance.Player.PlayerUnits[ship.ID];
            SetHealthVal(unit);
            SetExpVal(unit.experience, unit.level);
            if(unit != null && unit.status == UnitStatus.Guild) {
                SetIsGuildUnit();
            } else if(GuildIcon.activeSelf) {
                HideIsGuildUnit();
            }
        }

        public virtual void SetUnitData(UnitData unitData) {
            UnitData = unitData;
        }

        public virtual void ClearUnitData() {
            UnitData = null;
        }

        public void SetHealthVal(UnitData unit) {
            // Sets the fill instantly. It also switches the icon between its normal and greyed
            // look based on whether health is above zero.
            HealthBar.fillAmount = (float) unit.currentHealth / (float) unit.health;
            SetUnitActive(unit.currentHealth > 0);
        }

        /// <summary>
        /// Unlike the UnitData overload, this one only ever greys the icon out. A positive health
        /// leaves the icon as it was.
        /// </summary>
        public void SetHealthVal(int currentHealth, int maxHealth) {
            HealthBar.fillAmount = (float)currentHealth / (float)maxHealth;

            if(currentHealth <= 0) {
                SetUnitInactive();
            }
        }
    
        public void SetIsGuildUnit() {
            GuildIcon.gameObject.SetActive(true);
        }
    
        public void HideIsGuildUnit() {
            GuildIcon.gameObject.SetActive(false);
        }
    
        public void SetExpVal(int exp, int level) {
            // At max level nextLevel stays equal to level, which makes the range zero. The fill is
            // therefore forced to 1 instead of being divided. For example, thresholds 100 and 300
            // with 160 experience give a fill of 0.3.
            var nextLevel = level;
            if(level < PlayerTables.MaxShipLevels) {
                nextLevel += 1;
            }
            var minExpToLevel = PlayerTables.GetShipInfo(level).ExpToLevel;
            var maxExpToLevel = PlayerTables.GetShipInfo(nextLevel).ExpToLevel - minExpToLevel;
            if(level < PlayerTables.MaxShipLevels) {
                // Not clamped here, so experience outside the level's range gives a fill below 0
                // or above 1.
                ExperienceBar.fillAmount = ((float) exp - minExpToLevel) / maxExpToLevel;
            } else {
                ExperienceBar.fillAmount = 1f;
            }
        }

        public void SetExpValAnim(int destExp) {

            // Experience does not animate at max level; the bar is left as it is.
            if(CurUnit.Level >= PlayerTables.MaxShipLevels) {
                return;
            }

            var minExpToLevel = PlayerTables.GetShipInfo(CurUnit.Level).ExpToLevel;
            var maxExpToLevel = PlayerTables.GetShipInfo(CurUnit.Level + 1).ExpToLevel - minExpToLevel;
            m_DestExpVal = destExp;
            var destVal = Mathf.Clamp01(((float) destExp - minExpToLevel) / maxExpToLevel);
            if(destVal != ExperienceBar.fillAmount) {
                // Duration scales with the target fill, so 0.4 takes 2.5 × 0.4 = 1 second. A
                // target of exactly 1 runs the full 2.5 seconds and triggers the level-up branch
                // in Update.
                SetExpFilledObj(ExperienceBar, destVal, m_ExperienceUpdateTime * destVal);
            }
        }

        /// <summary>
        /// Stops only one animation, and experience takes precedence, so a running health animation
        /// continues if both were active. The fill stays at its last lerped value.
        /// </summary>
        public void StopAnim() {
            if(m_isExpValueUpdate) {
                ResetFilledExpValues();
            } else if(m_isHPValueUpdate) {
                ResetFilledHPValues();
            }
        }

        protected virtual void SetUnitActive(bool state) {
            // The greyed look uses the "<type>_grey" sprite and the gray background. RedCross is
            // optional and is toggled only when assigned.
            UnitIcon.spriteName = state ? CurUnit.ShipType.ToString() : string.Format("{0}_grey", CurUnit.ShipType);
            IconBackground.color = state ? ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewBlue) : ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);
            if(RedCross != null) {
                RedCross.gameObject.SetActive(!state);
            }
        }

        protected virtual void SetUnitInactive() {
            UnitIcon.spriteName = string.Format("{0}_grey", m_ShipType);
            IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);
            if(RedCross != null) {
                RedCross.gameObject.SetActive(true);
            }
        }

    
        private void ShowLevelUpAnim(int gainedLevel) {
            // Writes the bare level number, without the "Level" prefix that SetUnit uses.
            UnitLevel.text = gainedLevel.ToString();
            // Clones the label as a sibling at the same place. The clone scales to double size
            // over one second and is destroyed in the callback; the original label stays.
            var go = NGUITools.AddChild(UnitLevel.transform.parent.gameObject, UnitLevel.gameObject);
            go.transform.localScale = UnitLevel.transform.localScale;
            go.transform.localPosition = UnitLevel.transform.localPosition;
            go.AddComponent<TransformChanger>().Scale(go.transform.localScale * 2, 1, false, EndLevelTransformChange);
        }

        private void EndLevelTransformChange(object sender) {
            // The sender is the TransformChanger added to the clone, so this destroys only the
            // clone.
            var changer = (TransformChanger)sender;
            Destroy(changer.gameObject);
        }

        /// <summary>
        /// Starts from the sprite's present fill and overwrites any health animation in progress.
        /// </summary>
        private void SetHPFilledObj(UISprite obj, float destVal, float seconds) {
            m_TimeHP = 0f;
            m_HpFilledObject = obj;
            m_HPFilledStartVal = obj.fillAmount;
            m_HPFilledDestVal = destVal;
            m_TotalTimeHP = seconds;
            m_isHPValueUpdate = true;
        }

        private void ResetFilledHPValues() {
            m_isHPValueUpdate = false;
            // Leaves fillAmount untouched, so the bar keeps its last value.
            m_HpFilledObject    = null;
            m_HPFilledStartVal  = 0f;
            m_HPFilledDestVal   = 0f;
            m_TimeHP            = 0f;
        }

        private void SetExpFilledObj(UISprite obj, float destVal, float seconds) {
            m_TimeExp = 0f;
            m_ExpFilledObject = obj;
            m_ExpFilledStartVal = obj.fillAmount;
            m_ExpFilledDestVal = destVal;
            m_TotalTimeExp = seconds;
            m_isExpValueUpdate = true;
        }

        private void ResetFilledExpValues() {
            m_isExpValueUpdate = false;
            m_ExpFilledObject   = null;
            m_ExpFilledStartVal = 0f;
            m_ExpFilledDestVal  = 0f;
            m_TimeExp           = 0f;
            m_DestExpVal = 0f;
        }

        public virtual void DisableInput(bool state) {
            // Passing true disables the collider on this object and blocks input. The object needs
            // a Collider component.
            GetComponent<Collider>().enabled = !state;
        }
    }
}
