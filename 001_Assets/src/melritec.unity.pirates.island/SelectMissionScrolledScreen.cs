/*
 * A region page on the mission-select screen. Awake widens its background for screens wider than
 * 4:3, and Start fills it in through LoadScreen unless the region is flagged both Locked and
 * ComingSoon. LoadScreen reads this region's entry in PlayerMissionsData at CurIndex to set the
 * progress bars, titles and "open/total" counts. It also routes every mission button to
 * SelectMission with this region's index. RegionIsLocked and LockBossMission are called from
 * outside to grey out the whole region or just its boss button.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.playerData.tables;

namespace melritec.unity.pirates.island
{
    public class SelectMissionScrolledScreen : MonoBehaviour
    {
        /// <summary>
        /// Index into PlayerMissionsData, and the suffix of the localization keys for the titles.
        /// </summary>
        public int CurIndex;

        public UILabel SingleMissionState;
        public UILabel BossMissionState;

        public UILabel SingleMissionTitle;
        public UILabel PvPMissionTitle;
        public UILabel BonusMissionTitle;
        public UILabel BossMissionTitle;

        public UISprite BlackBG;
        public UISprite Lock;
        public UISprite Background;
        public bool Locked;
        public bool ComingSoon;
        

        //bar
        public GameObject BossScrollBar;
        public GameObject SingleScrollBar;

        public List<UIButtonClick> Missions = new List<UIButtonClick>();
        public List<UILabel> Labels = new List<UILabel>();
        /// <summary>
        /// Index 0 is the single-mission bar and index 1 is the boss bar. LoadScreen scales each
        /// one's inspector fill by the player's progress.
        /// </summary>
        public List<UISprite>  MissionsBarList = new List<UISprite>();
        public List<UISprite>  MissionBarBG = new List<UISprite>();
        private bool m_BossMissionIsLocked;
        public bool BossMissionIslocked
		        {
			        get
			        {
				        return m_BossMissionIsLocked;
			        }
			        set
			        {
				        m_BossMissionIsLocked = value;
			        }
		        }
		
        #region Unity Methods

        private void Awake()
        {
            float curScreenAspect = (float)Screen.width / (float)Screen.height;
            // 1.33 is the 4:3 ratio. At 1920x1080 the aspect is 1.778, so factor ≈ 1.337 and a
            // 1024-wide background becomes 1369 wide.
            if (curScreenAspect > 1.33f)
            {
                float factor = curScreenAspect / 1.33f;
                Background.SetDimensions((int)(Background.localSize.x * factor), (int)(Background.localSize.y * factor));
                // The collider copies the resized localSize, so it has to run after SetDimensions.
                Background.GetComponent<BoxCollider>().size = new Vector3(Background.localSize.x, Background.localSize.y, 1);
                if (ComingSoon)
                {
                    BlackBG.SetDimensions((int)Background.localSize.x, (int)Background.localSize.y);
                }    
            }  
            #endregion
        }
        private void Start()
        {
            // Only a region that is both Locked and ComingSoon skips loading.
            if (!Locked || !ComingSoon)
            {
                LoadScreen();
            }
        }

        public void LoadScreen()
        {
            foreach (UIButtonClick mission in Missions)
            {
                mission.AddCallback(SelectMissionCurMission);
            }
            
            //load Single and Boss missions count
            int singleMissionsOpen = GameSettings.Instance.Player.PlayerMissionsData[CurIndex].SingleMissionsOpen;
            int bossMissionsOpen = GameSettings.Instance.Player.PlayerMissionsData[CurIndex].BossMissionsOpen;

            //slider fill state
            float barState = (float) singleMissionsOpen / (float) GameSettings.Instance.Player.PlayerMissionsData[CurIndex].SingleMissionCount;
            // Multiplies rather than sets, so the inspector fill acts as the maximum. With a fill
            // of 1 and 3 of 10 missions open, the bar ends at 0.3.
            MissionsBarList[0].fillAmount = MissionsBarList[0].fillAmount * barState;

            barState = (float) bossMissionsOpen / (float) GameSettings.Instance.Player.PlayerMissionsData[CurIndex].BossMissionCount;
            MissionsBarList[1].fillAmount = MissionsBarList[1].fillAmount * barState;

            //load titles
            SingleMissionTitle.text = LocalizationManager.GetText("SingleMissionTitle" +  CurIndex);
            PvPMissionTitle.text = LocalizationManager.GetText("PvPMissionTitle");
            BossMissionTitle.text = LocalizationManager.GetText("BossMissionTitle" + CurIndex);
	        BonusMissionTitle.text = LocalizationManager.GetText("BonusMissionTitle" + CurIndex);

            //load states
            SingleMissionState.text = singleMissionsOpen + "/" + GameSettings.Instance.Player.PlayerMissionsData[CurIndex].SingleMissionCount;
            BossMissionState.text = bossMissionsOpen + "/" + GameSettings.Instance.Player.PlayerMissionsData[CurIndex].BossMissionCount;
        }
        /// <summary>
        /// Locked Boss mission in other way cant lock *_*
        /// </summary>
        public void LockBossMission()
        {
            // Treats the second mission button as the boss mission and expects it to carry a
            // SelectMissionType component.
            SelectMissionType type = Missions[1].GetComponent<SelectMissionType>();
            type.Icon.spriteName = "BossMissionInactive";
            type.Icon.animation.enabled = false;
            type.Effects.SetActive(false);
			BossMissionIslocked = true;
        }

        /// <summary>
        /// Check if Region Is Lock
        /// </summary>
        /// <returns>Region State</returns>
        public bool RegionIsLocked()
        {
            // Region 0 is never treated as locked, whatever its flags.
            if (CurIndex == 0)
            {
                return false;
            }
            // LockRegion runs for Locked or ComingSoon, but only Locked is returned. A region that
            // is only ComingSoon therefore shows the lock visuals and still reports false.
            if (Locked || ComingSoon)
            {
                LockRegion();
                return Locked;
            }
            return false;
        }


        /// <summary>
        /// Hides this region's mission buttons and scroll bars. It also changes the shared
        /// SelectMission info panel: the objectives show the closed-region text and the title,
        /// reward and rum fields are hidden.
        /// </summary>
        private void LockRegion()
        {
            Lock.gameObject.SetActive(true);
            for (int i = 0; i < Missions.Count; i++)
            {
                Missions[i].gameObject.SetActive(false);
            }
            //setup texture lock
            SelectMission.Instance.MissionInfo.Objectives.text = LocalizationManager.GetText("RegionIsClosed");
            SelectMission.Instance.MissionInfo.ObjectivesTitle.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.RewardTitle.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.RewardItem.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.DataTitle.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.DataRum.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.RumIcon.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.RewardGold.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.Reward0.gameObject.SetActive(false);
            SelectMission.Instance.MissionInfo.Reward1.gameObject.SetActive(false);
            BossScrollBar.gameObject.SetActive(false);
            SingleScrollBar.gameObject.SetActive(false);
        }

        //METHODS

        private void SelectMissionCurMission(object sender)
        {
            // Passes the button's value through the static UIButtonClick.ClickValue rather than
            // through sender.
            SelectMission.Instance.Select(CurIndex, UIButtonClick.ClickValue);
        }
    }
}
