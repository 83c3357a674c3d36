/*
 * Drives a rename dialog that also lets the player pick a character avatar, built on UIRenameHero.
 * Init selects the item matching the stored avatarID, loads one texture per item and subscribes to
 * the controller's disappear event, which unloads every item texture except the current avatar's.
 * SetAdditionalData seeds the input text and chooses between the free path and the crystal-cost
 * path. OkHandler sets m_OkClick so repeated clicks send one request, and each shown failure or
 * cancel branch clears it again. RenameHeroReceived stores the chosen avatar and the crystal
 * balance from the reply before handing off to the base.
 */
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island.tutorial
{
    public class UIRenameHeroAndSelectCharacter : UIRenameHero
    {
        /// <summary>
        /// Assigned in Awake, so it points at the most recently awakened instance.
        /// </summary>
        public static UIRenameHeroAndSelectCharacter Instance;

        /// <summary>
        /// Pool for tutorial default names; SetAdditionalData appends a random number to one entry.
        /// </summary>
        private string[] m_PLAYER_NAMES = new string[] { "Blackbeard", "Black Bart", "Long Ben", "Morgan", "Captain Anton", "Bras Priqué", "The Hook", "Jack Sparrow", "Barbossa", "Captain Blood", "Black John", "Black Corsair", "Red Teach", "Bloody Bill", "Billy Bones", "Captain Broom", "Captain Claw ", "Bloody Lord", "Demon James", "John Connor" };

        private string m_LabelDefaultText;

        public SelectCharacterItem SelectedItem;

        public UISprite CrystallIcon;

        public SelectCharacterItem[] Items;

        /// <summary>
        /// Used for the OK button label and the red warning; the actual balance comes from the
        /// server reply's "crystals" key.
        /// </summary>
        private const int m_RenameForCrystalsCost = 30;

        private bool m_RenameForCrystals;

        /// <summary>
        /// Set while a rename is in flight or being confirmed, blocking repeated OK clicks.
        /// </summary>
        private bool m_OkClick;

        private const int m_MinRandNameNum = 1;
        /// <summary>
        /// Random.Range with ints excludes the max, so the name suffix runs from 1 to 99.
        /// </summary>
        private const int m_MaxRandNameNum = 100;

        /// <summary>
        /// {0} is replaced by the item index, so item 0 loads Character0, item 1 Character1.
        /// </summary>
        private const string m_PLAYER_TEXTURE_BASE_RPATH = "Textures/Island/UI/Character{0}";

        private void Awake()
        {
            Instance = this;
        }

        public override void Init()
        {
            // Half alpha gives the input a placeholder look; SelectInput restores full alpha and
            // UnselectInput returns to half when the text is empty.
            InputLabel.color = new Color(InputLabel.color.r, InputLabel.color.g, InputLabel.color.b, 0.5f);
           
            // An avatarID past the end of Items falls back to item 0, e.g. with 2 items an ID of 1
            // picks Items[1] and an ID of 4 picks Items[0].
            SelectedItem = Items[(GameSettings.Instance.Player.PlayerCharacter.avatarID <= Items.Length - 1) 
                ? GameSettings.Instance.Player.PlayerCharacter.avatarID 
                : 0];
            SelectedItem.SelectWithoutAnimation();

            for (int i = 0; i < Items.Length; i++)
            {
                // Texture number matches item index, so the Items order must match the texture
                // numbering.
                Items[i].Text.mainTexture = Resources.Load(string.Format(UIRenameHeroAndSelectCharacter.m_PLAYER_TEXTURE_BASE_RPATH, i)) as Texture;
            }
            
            base.Init();

            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        private void m_Controller_OnScreenDisappeared(object sender)
        {
            for (int i = 0; i < Items.Length; i++)
            {
                // Keeps only the texture whose index equals avatarID, which relies on item index
                // and avatarID lining up.
                if (i != GameSettings.Instance.Player.PlayerCharacter.avatarID)
                    Resources.UnloadAsset(Items[i].Text.mainTexture);
            }
        }

        public void SetAdditionalData(bool loadInTutorial = false, bool renameForCrtsyals = false)
        {
            m_RenameForCrystals = renameForCrtsyals;

            // In the tutorial a name such as "Morgan" plus suffix 42 gives "Morgan42"; otherwise
            // the current character name is shown.
            m_LabelDefaultText = loadInTutorial ? m_PLAYER_NAMES[Random.Range(0, m_PLAYER_NAMES.Length)] + Random.Range(UIRenameHeroAndSelectCharacter.m_MinRandNameNum, UIRenameHeroAndSelectCharacter.m_MaxRandNameNum) : GameSettings.Instance.Player.PlayerCharacter.characterName;
            InputLabel.text = m_LabelDefaultText;
            if (renameForCrtsyals)
            {
                CrystallIcon.gameObject.SetActive(true);
                OKText.text = m_RenameForCrystalsCost.ToString();

                // Only recolours the cost red, e.g. 20 crystals against 30; the click still goes
                // through and a shortfall is answered by the reply's "NoResources" key.
                if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_RenameForCrystalsCost)
                {
                    OKText.color = Color.red;
                }
            }
        }

        protected override void OkHandler(object sender)
        {
            if (m_OkClick)
                return;
            
            m_OkClick = true;
            
            if (m_RenameForCrystals)
                RenameIslandHandlerCrystals();
            else
                RenameIslandHandlerFree();
        }

        private void RenameIslandHandlerFree()
        {
            // Empty text and the literal "Default" are rejected, and the guard is cleared so the
            // player can try again.
            if (!InputLabel.text.Equals(string.Empty) && !InputLabel.text.Equals("Default"))
            {
                GameSettings.Instance.Player.RequestRenameHero(RenameHeroReceived, InputLabel.text, (int) SelectedItem.CharacterType);
            }
            else
            {
                m_OkClick = false;
            }
        }

        private void RenameIslandHandlerCrystals()
        {
            if (!InputLabel.text.Equals(string.Empty) && !InputLabel.text.Equals("Default"))
            {
                // Asks for confirmation first; the request is sent only from
                // RenameIslandForCrystalsOkHandler.
                IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("RenameCharacterTitle"),
                                            LocalizationManager.GetText("RenameCharacterText"),
                                            m_RenameForCrystalsCost.ToString(),
                                            RenameIslandForCrystalsOkHandler,
                                            RenameIslandForCrystalsCancelHandler);

                // The just-opened window is read back from the top to show its crystal icon and
                // copy the OK colour, so red carries over when crystals are short.
                InformationWindowOkClose windowOnTop = IslandWindowsManager.Instance.GetWindowOnTop() as InformationWindowOkClose;
                windowOnTop.ActionButtonIcon.gameObject.SetActive(true);
                windowOnTop.ButtonOkText.color = OKText.color;
            }
            else
            {
                m_OkClick = false;
            }
        }

        private void RenameIslandForCrystalsOkHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
            GameSettings.Instance.Player.RequestRenameHero(RenameHeroReceived, InputLabel.text, (int)SelectedItem.CharacterType);
        }

        private void RenameIslandForCrystalsCancelHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();

            m_OkClick = false;
        }

        protected override void RenameHeroReceived(SFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                // Gender analytics fire only when the avatar changes; type 0 counts as male and
                // any other type as female.
                if (GameSettings.Instance.Player.PlayerCharacter.avatarID != (int) SelectedItem.CharacterType)
                {
                    analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.PlayerGender), AnalyticsEvents.SubEventName(((int) SelectedItem.CharacterType == 0) ? AnalyticsEvents.AnalyticsSubEventTypes.MaleGender : AnalyticsEvents.AnalyticsSubEventTypes.FemaleGender));
                }

                GameSettings.Instance.Player.PlayerCharacter.avatarID = (int) SelectedItem.CharacterType;

                if (data.ContainsKey("crystals"))
                {
                    int crystalMoney = data.GetInt("crystals");

                    // Spent amount is old balance minus new, e.g. 50 before and 20 after reports
                    // 30.
                    analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals), AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.RenameHero), (GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystalMoney).ToString(), crystalMoney.ToString());

                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = crystalMoney;
                    IslandUIManager.Instance.UpdateUIResources();
                }

                // The base handler runs only when the reply carries no "NoResources" key.
                base.RenameHeroReceived(data);
            }
            else
            {
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                m_OkClick = false;
            }
        }

        public void SelectItemHandler(SelectCharacterItem item)
        {
            // The previous item is unselected before the reference is replaced.
            SelectedItem.Unselect();
            SelectedItem = item;
        }

        public void SelectInput()
        {
            InputLabel.color = new Color(InputLabel.color.r, InputLabel.color.g, InputLabel.color.b, 1);
        }

        public void UnselectInput()
        {
            if (InputLabel.text == string.Empty)
                InputLabel.color = new Color(InputLabel.color.r, InputLabel.color.g, InputLabel.color.b, 0.5f);
        }
    }
}
