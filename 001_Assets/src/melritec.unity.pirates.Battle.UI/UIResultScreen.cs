/*
 * Builds the end-of-battle result window from outside calls: SetResult sets the title, the reason
 * text and the flag colour, ShowStars lights the earned stars, AddPlayer is followed by that
 * character's AddShip calls, and one of the Set...Reward methods picks which gold, rum, trophy,
 * item and bonus rows are visible. AddPlayer and AddShip share the ship slot counter, so each
 * character's ships go into its own block of ShipInfoPositions. Pressing Ok goes through the
 * virtual LoadIslandScene, which here only releases cached prefabs and audio; the social subclass
 * extends it to leave the scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Help;
using melritec.unity.pirates.UI;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.UI.Tutorial;
using melritec.unity.pirates.Staging;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.Battle.UI
{
    public class UIResultScreen : DropDownWindow
    {
        //*****************************************************************************************
        //Public
        //*****************************************************************************************

        public TMPro.TextMeshPro WindowTitle;

        public GameObject CapturedRoot;
        public UILabel CapturedText;

        public UISprite Flag;

        public GameObject RewardParent;
        public GameObject GoldRoot;
        public UILabel GoldCount;
        public GameObject RumRoot;
        public UILabel RumCount;
        public GameObject TrophyRoot;
        public UILabel TrophyCount;

        public GameObject ItemRoot;
        public UISprite ItemObtainIcon;
        public UILabel ItemObtainType;

        public GameObject BonusRewardRoot;
        public UILabel BonusRewardTitle;
        public UILabel BonusGold;
        public UILabel BonusRum;

        public GameObject CharacherInfoPrefab;
        public GameObject PlayerInfoPosition;
        /// <summary>
        /// Filled in order by AddPlayer for every character that is not the local player; more
        /// enemies than entries throws IndexOutOfRangeException.
        /// </summary>
        public GameObject[] EnemyInfoPositions;

        public UILabel AttackShipsTitle;
        public UILabel DefenceShipsTitle;

        public GameObject ShipInfoPrefab;
        public Animation ShipAnimation;
        /// <summary>
        /// Indexed by m_ShowedShipsInfoCount; the first half of the array counts as the local
        /// player's side when AddShip decides whether to show gained experience.
        /// </summary>
        public GameObject[] ShipInfoPositions;
        /// <summary>
        /// Stars and StarsBackground are expected to start inactive; ShowStars only ever activates
        /// them.
        /// </summary>
        public GameObject[] Stars;
        public GameObject[] StarsBackground;

        public UILabel ButtonOkText;
        public UIButtonClick OkButton;

        //*****************************************************************************************
        //Protected
        //*****************************************************************************************

        protected int m_ShowedEnemysInfoCount;
        /// <summary>
        /// m_ShowedEnemysInfoCount is the next free slot in EnemyInfoPositions, and
        /// m_ShowedShipsInfoCount is the next free slot in ShipInfoPositions, which AddPlayer moves
        /// to the start of the current character's block.
        /// </summary>
        protected int m_ShowedShipsInfoCount;

        /// <summary>
        /// Unity runs Awake before Start, so the window is initialised and shown, with Esc closing
        /// turned off, before Start localizes the labels and attaches the Ok handler.
        /// </summary>
        void Awake()
        {
            Init();
            CloseByEsc = false;
            Show();
        }

        /// <summary>
        /// Runs once per component, so the Ok handler is subscribed exactly once; overrides must
        /// call base or the Ok button does nothing.
        /// </summary>
        protected virtual void Start()
        {
            Localize();
            OkButton.OnMouseUpClick += ButtonOk_PressHandler;
        }

        protected virtual void Localize()
        {
            ButtonOkText.text = LocalizationManager.GetText("ButtonOk");
            AttackShipsTitle.text = LocalizationManager.GetText("AttackUnitsTitle");
            DefenceShipsTitle.text = LocalizationManager.GetText("DefenceUnitsTitle");
            BonusRewardTitle.text = LocalizationManager.GetText("LeagueBonusReward");
        }

        /// <summary>
        /// LoadIslandScene is virtual, so a subclass's version runs here instead of the plain asset
        /// cleanup.
        /// </summary>
        protected virtual void ButtonOk_PressHandler(System.Object sender)
        {
            LoadIslandScene();
        }

        public virtual void SetResult(MissionActions.FinishResult result, MissionActions.FinishReason reason)
        {
            // Keys are built from enum names, for example FinishResult.BattleWin gives the key
            // "FinishResultBattleWin".
            WindowTitle.text = LocalizationManager.GetText("FinishResult" + result);
            CapturedText.text = LocalizationManager.GetText("FinishReason" + reason.ToString());
            // Only a loss or a draw turns the flag black; any other result leaves the flag colour
            // as it already is.
            if (result == MissionActions.FinishResult.BattleLose || result == MissionActions.FinishResult.Draw)
            {
                Flag.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.BlackFlag);
            }
        }

        /// <summary>
        /// count must be between 0 and Stars.Length; a larger value throws IndexOutOfRangeException
        /// after the backgrounds are already shown.
        /// </summary>
        public void ShowStars(int count)
        {
            for (int i = 0; i < StarsBackground.Length; i++)
            {
                StarsBackground[i].SetActive(true);
            }
            for (int i = 0; i < count; i++)
            {
                Stars[i].SetActive(true);
            }
        }

        public virtual UICharacter AddPlayer(int id, string heroName, int level, int exp, int trophy, UISprite icon, Texture texture)
        {

            GameObject position = null;
            // The local player's panel always goes to the fixed PlayerInfoPosition, and its ships
            // start at slot 0.
            if (id == GameSettings.Instance.Player.PlayerCharacter.ID)
            {
                position = PlayerInfoPosition;
                m_ShowedShipsInfoCount = 0;
            }
            else
            {
                // Post-increment: the first enemy takes EnemyInfoPositions[0] and leaves the
                // counter at 1, so its ships start at slot 1 × 7 = 7; the second enemy's ships
                // start at slot 14.
                position = EnemyInfoPositions[m_ShowedEnemysInfoCount++];
                m_ShowedShipsInfoCount = m_ShowedEnemysInfoCount * 7;
            }
            GameObject characterInfoObject = NGUITools.AddChild(position, CharacherInfoPrefab);
            UICharacter characterInfo = characterInfoObject.GetComponent<UICharacter>();
            characterInfo.Init(heroName, level, exp, trophy);
            characterInfo.Icon.spriteName = icon.spriteName;
            characterInfo.SetHeroTexture(texture);

            return characterInfo;
        }

        public UIShipInfo AddShip(int id, string shipName, ShipTypes shipType, int level, int exp, int gainedExp, int health, int currentHealth)
        {

            // Uses the slot chosen by the last AddPlayer call, so ships must be added right after
            // their owner; a slot past the array end throws IndexOutOfRangeException.
            GameObject shipInfoObject = NGUITools.AddChild(ShipInfoPositions[m_ShowedShipsInfoCount], ShipInfoPrefab);
            UIShipInfoResult shipInfo = shipInfoObject.GetComponent<UIShipInfoResult>();
            shipInfo.SetShip(shipName, shipType, level, exp, health, currentHealth);
            // With 14 slots, only slots 0 to 6 (the local player's block) can show gained
            // experience; enemy ships at slot 7 and above never do, and neither does a zero gain.
            if (gainedExp > 0 && m_ShowedShipsInfoCount < ShipInfoPositions.Length / 2)
            {
                shipInfo.SetGainedExp(gainedExp);
            }
            // Advances after placing, so the next ship of the same character takes the following
            // slot.
            m_ShowedShipsInfoCount++;

            return shipInfo;
        }

        protected virtual void LoadIslandScene()
        {
            // Only frees cached prefabs and audio; no scene is loaded here, so leaving the screen
            // depends on an override.
            PrefabsLibrary.Instance.ClearLoadedAssets();
            AudioManager.Instance.StopAll();
            AudioManager.Instance.ClearLoadedAssets();
        }

        public virtual void SetSingleReward(bool isWin, int gold)
        {
            // Single-mission rewards show gold only; RewardParent stays where it is.
            RumRoot.SetActive(false);
            ItemRoot.SetActive(false);
            TrophyRoot.SetActive(false);
            GoldCount.text = gold.ToString();
        }

        public virtual void SetBonusReward(bool isWin, int gold, string itemType)
        {
            RumRoot.SetActive(false);
            TrophyRoot.SetActive(false);

            // Shifts the reward row left to x = -100 so gold and the item sit together; y and z
            // are kept.
            RewardParent.transform.localPosition = new Vector3(-100f, RewardParent.transform.localPosition.y,
                RewardParent.transform.localPosition.z);
            GoldCount.text = gold.ToString();

            // An empty itemType hides the item row; any other value is used both as the
            // localization key for the item label and as the icon's sprite name.
            if (itemType != string.Empty)
            {
                ItemObtainType.text = LocalizationManager.GetText(itemType);
                ItemObtainIcon.spriteName = itemType.ToString();
                ItemRoot.SetActive(true);
            }
            else
            {
                ItemRoot.SetActive(false);
            }
        }

        public virtual void SetBossReward(bool isWin, int gold, int trophy)
        {
            ItemRoot.SetActive(false);
            RumRoot.SetActive(false);
            TrophyRoot.SetActive(true);

            // Shifts the reward row right to x = 100 for the gold and trophy pair; y and z are
            // kept.
            RewardParent.transform.localPosition = new Vector3(100f, RewardParent.transform.localPosition.y,
                RewardParent.transform.localPosition.z);
            GoldCount.text = gold.ToString();
            TrophyCount.text = trophy.ToString();
        }

        /// <summary>
        /// PvP shows gold, rum and trophies together without moving RewardParent.
        /// </summary>
        public virtual void SetPVPReward(bool isWin, int gold, int rum, int trophy)
        {
            ItemRoot.SetActive(false);
            TrophyRoot.SetActive(true);
            RumRoot.SetActive(true);

            GoldCount.text = gold.ToString();
            RumCount.text = rum.ToString();
            TrophyCount.text = trophy.ToString();
        }

        /// <summary>
        /// Only this method shows the bonus block, and only SetPvPTournamentReward hides it again.
        /// </summary>
        public void SetPVPBonusReward(int gold, int rum)
        {
            BonusGold.text = gold.ToString();
            BonusRum.text = rum.ToString();
            BonusRewardRoot.SetActive(true);
        }

        public void SetMultiplayerReward(int gold, int trophy, string itemType)
        {
            ItemRoot.SetActive(false);
            RumRoot.SetActive(false);
            TrophyRoot.SetActive(true);

            GoldCount.text = gold.ToString();
            TrophyCount.text = trophy.ToString();

            if (itemType != string.Empty)
            {
                ItemObtainType.text = LocalizationManager.GetText(itemType);
                ItemObtainIcon.spriteName = itemType.ToString();
                ItemRoot.SetActive(true);
            }
            else
            {
                ItemRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Hides every reward row, gold and the bonus block included, so the window shows no
        /// rewards at all.
        /// </summary>
        public void SetPvPTournamentReward()
        {
            GoldRoot.SetActive(false);
            ItemRoot.SetActive(false);
            RumRoot.SetActive(false);
            TrophyRoot.SetActive(false);
            BonusRewardRoot.SetActive(false);
        }

        /// <summary>
        /// Replaces the base Hide with a DisableWindow call.
        /// </summary>
        public override void Hide()
        {
            DisableWindow();
        }
    }
}
