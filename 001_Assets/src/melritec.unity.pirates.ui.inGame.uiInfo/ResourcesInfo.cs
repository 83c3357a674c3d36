/*
 * Shows the player's gold, rum and crystal counts with their caps, and scales two bars to show how
 * full each cap is. Awake publishes the component through the static Instance so other code can
 * call UpdateResurcesInfos after resources change. Start must first capture the bars' starting x
 * scale, which is taken as the full width.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public class ResourcesInfo : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Set in Awake, so the instance that awoke last is the one other code reaches.
        /// </summary>
        public static ResourcesInfo Instance;

        public UILabel MoneyLabel;
        public UILabel MaxMoneyLabel;
        public UISprite MoneyBar;

        public UILabel RumLabel;
        public UILabel MaxRumLabel;
        public UISprite RumBar;

        public UILabel CrystalLabel;

        /// <summary>
        /// Bar x scales captured in Start. Until then they are zero, so an update before Start
        /// collapses both bars.
        /// </summary>
        private float m_StartMoneyBarSizeX;
        private float m_StartRumBarSizeX;
        #endregion

        #region Methods
        private void Awake()
        {
            Instance = this;
        }

        void Start()
		{
            m_StartMoneyBarSizeX = MoneyBar.transform.localScale.x;
            m_StartRumBarSizeX = RumBar.transform.localScale.x;

            this.UpdateResurcesInfos();
		}

        public void UpdateResurcesInfos()
        {
            this.MoneyLabel.text = GameSettings.Instance.Player.PlayerResources.Gold.ToString();
            this.MaxMoneyLabel.text = string.Format("Max: {0}", GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
            this.RumLabel.text = GameSettings.Instance.Player.PlayerResources.Rum.ToString();
            this.MaxRumLabel.text = string.Format("Max: {0}", GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum);
            this.CrystalLabel.text = GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString();

            // Float division gives the fill fraction. For example, 250 gold with a 1000 cap gives
            // 0.25, so the bar gets a quarter of its starting x scale. An amount above the cap
            // makes the bar wider than its start.
            float relativeGold = (float)GameSettings.Instance.Player.PlayerResources.Gold / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;
            MoneyBar.transform.localScale = new Vector3(m_StartMoneyBarSizeX * relativeGold, MoneyBar.transform.localScale.y, MoneyBar.transform.localScale.z);

            float relativeRum = (float)GameSettings.Instance.Player.PlayerResources.Rum / (float)GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
            RumBar.transform.localScale = new Vector3(m_StartRumBarSizeX * relativeRum, RumBar.transform.localScale.y, RumBar.transform.localScale.z);
        }

        
        #endregion
    }
}
