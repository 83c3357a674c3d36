/*
 * Drives a drop-down window with two panels: one that creates a new guild or edits the player's
 * own guild, and one that searches for guilds. Init picks the panel, and that panel's Init
 * localizes its labels, wires its button callbacks and activates its parent object before the
 * window is shown. The create/edit panel keeps the chosen type, required level, icon and cost in
 * its own fields and sends them to the server through GameSettings.Instance.Player requests. Each
 * reply handler updates the player's resources and guild data, or opens a crystal confirmation
 * that re-sends the same request when accepted. The search panel loads recommended guilds on Init,
 * runs name searches, and fills an ItemLoader whose entries open a guild's player list.
 */
using System;

using UnityEngine;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.analytics;

using Sfs2X.Entities.Data;
using System.Collections.Generic;

namespace melritec.unity.pirates.island
{
    public class IslandGuildCreateFindManager : DropDownWindow
    {
        /// <summary>
        /// Shared handle to the live window; it stays null until this component's Start has run.
        /// </summary>
        public static IslandGuildCreateFindManager Instance = null;

        public UIButtonClick CloseButton;
        public TMPro.TextMeshPro TitleLabel;

        public CreateGuild CreateGuildData;
        public FindGuild FindGuildData;
        
        
        // Use this for initialization
        void Start()
        {
            Instance = this;
            // The close button only hides the topmost island window, so whatever window lies below
            // it stays open.
            CloseButton.AddCallback(CloseHandler);
        }

        /// <summary>
        /// findGuildMode selects the search panel; editMode is passed only to the create panel,
        /// where true loads the player's current guild instead of defaults. Each panel activates
        /// its own parent object, and Show runs only after that panel has filled in TitleLabel.
        /// </summary>
        public void Init(bool findGuildMode = false, bool editMode = false)
        {
            if (findGuildMode)
            {
                FindGuildData.Init(TitleLabel);
            }
            else
            {
                CreateGuildData.Init(TitleLabel, editMode);
            }
            Show();
        }

        void CloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        public void SelectGuildNameInputHandler()
        {
            // Restores full alpha on the name label while it has focus, undoing the half alpha set
            // when it was left empty.
            CreateGuildData.GuildNameInputLabel.color = new Color(CreateGuildData.GuildNameInputLabel.color.r, CreateGuildData.GuildNameInputLabel.color.g, CreateGuildData.GuildNameInputLabel.color.b, 1f);
        }

        public void UnselectGuildNameInputHandler()
        {
            // When focus leaves an empty field, the label is dimmed to half alpha and given the
            // placeholder text, so afterwards the label text equals the placeholder rather than
            // being empty.
            if (CreateGuildData.GuildNameInputLabel.text.Equals(string.Empty))
            {
                CreateGuildData.GuildNameInputLabel.color = new Color(CreateGuildData.GuildNameInputLabel.color.r, CreateGuildData.GuildNameInputLabel.color.g, CreateGuildData.GuildNameInputLabel.color.b, 0.5f);
                CreateGuildData.GuildNameInputLabel.text = LocalizationManager.GetText("ChatInputEnterDefault");
            }
        }

        public void SubmitGuildDescHandler()
        {
        }

        public void SelectGuildDescInputHandler()
        {
        }

        public void UnselectGuildDescInputHandler()
        {
        }

        public void SubmitFindGuildInputHandler()
        {
            // Submitting the search input goes through the same checks as the search button.
            FindGuildData.FindGuildInputSumbit();           
        }

        public void SelectFindGuildInputHandler()
        {
            // Same focus handling as the guild name field, applied to the search field's label.
            FindGuildData.FindGuildInputLabel.color = new Color(FindGuildData.FindGuildInputLabel.color.r, FindGuildData.FindGuildInputLabel.color.g, FindGuildData.FindGuildInputLabel.color.b, 1f);
        }

        public void UnselectFindGuildInputHandler()
        {
            if (FindGuildData.FindGuildInputLabel.text.Equals(string.Empty))
            {
                FindGuildData.FindGuildInputLabel.color = new Color(FindGuildData.FindGuildInputLabel.color.r, FindGuildData.FindGuildInputLabel.color.g, FindGuildData.FindGuildInputLabel.color.b, 0.5f);
                // The placeholder written here is the same text FindGuild keeps in
                // m_LocalizationInput, which is why a search compares the label against that
                // string before sending.
                FindGuildData.FindGuildInputLabel.text = LocalizationManager.GetText("ChatInputEnterDefault");
            }
        }

        public void OnTextChange()
        {
            // Passes the name label's text through ChatManager.ShieldMessage and stores the result
            // as the input value; the create and edit handlers read and send that value, not the
            // label.
            CreateGuildData.GuildNameInput.value = ChatManager.ShieldMessage(CreateGuildData.GuildNameInputLabel.text);
        }

        /// <summary>
        /// Common base of both panels, whose only shared behaviour is showing the panel's root
        /// object.
        /// </summary>
        public class CreateFindGuildBase
        {
            public GameObject Parent;

            public virtual void Init(TMPro.TextMeshPro titleLabel, bool editMode = false)
            {
                // Subclasses call this at the end of their own Init, so the panel becomes active
                // only after its labels and state are set.
                Parent.gameObject.SetActive(true);
            }
        }

        [Serializable]
        public class CreateGuild : CreateFindGuildBase
        {
            public UIButtonClick GuildIconChangeButton;
            public UIButtonClick GuildTypeChangeNextButton;
            public UIButtonClick GuildTypeChangePrevButton;
            public UIButtonClick GuildReqLevelNextButton;
            public UIButtonClick GuildReqLevelPrevButton;
            public UIButtonClick CreateGuildButton;
            public UIButtonClick EditGuildNameButton;

            public UILabel GuildNameLabel;
            public UILabel GuildNameInputLabel;
            public UIInput GuildNameInput;
            public UILabel GuildIconLabel;
            public UILabel GuildIconChangeButtonLabel;
            public UILabel GuildDescLabel;
            public UILabel GuildDescInputLabel;
            public UIInput GuildDescNameInput;
            public UILabel GuildTypeLabel;
            public UILabel GuildTypeChangeLabel;
            public UILabel GuildReqLevelLabel;
            public UILabel GuildReqLevelChangeLabel;
            public UILabel CreateGuildButtonLabel;
            public UILabel GuildNameCreatedLabel;
            public UISprite CreateGuildButtonIcon;

            public GameObject GuildIconParent;
            public GameObject CreateGuildNameParent;
            public GameObject EditGuildNameParent;

            /// <summary>
            /// Set in Init; decides whether the cost label shows the full creation price or only
            /// the icon cost, and tells the icon window which mode it is in.
            /// </summary>
            private bool m_EditMode;
            /// <summary>
            /// Extra cost of the customized icon, as reported by the icon window's save callback;
            /// zero until an icon is saved.
            /// </summary>
            private int m_CostumizeIconCost = 0;
            /// <summary>
            /// Crystal price taken from a NoResources reply; the confirmation OK handlers compare
            /// it with the player's crystals before retrying.
            /// </summary>
            private int m_CrystalCost = 0;
            /// <summary>
            /// Last amount shown on the main button, written by UpdateTotalCostLabel.
            /// </summary>
            private int m_TotalCost = 0;

            private GuildIconController m_IconController = null;
            /// <summary>
            /// Currency sent with create and edit requests. It keeps its default value until the
            /// icon window or a NoResources reply sets it; after a NoResources reply it is
            /// Crystals, so the retry from the confirmation window asks to pay with crystals.
            /// </summary>
            private ResourceTypes m_CurResourceType;
            private GuildIconCostumizer.GuildIconData m_CurGuildIconData;

            private ScoreDataGuild.GuildTypes m_CurGuildType;
            /// <summary>
            /// Required player level, kept between m_MIN_REQ_LEVEL and m_MAX_REQ_LEVEL by the
            /// next/prev handlers, which wrap around at either end.
            /// </summary>
            private int m_CurReqLevel = m_MIN_REQ_LEVEL;

            private const int m_MIN_REQ_LEVEL = 2;
            private const int m_MAX_REQ_LEVEL = 62;

            /// <summary>
            /// BaseMode must run first because it fills the shared labels and wires the icon, type
            /// and level buttons; the mode method then fills in the values and wires the main
            /// button for creating or editing.
            /// </summary>
            public override void Init(TMPro.TextMeshPro titleLabel, bool editMode = false)
            {
                m_EditMode = editMode;

                BaseMode(titleLabel);

                if (editMode)
                {
                    EditMode(titleLabel);
                }
                else
                {
                    CreateMode(titleLabel);
                }

                base.Init(titleLabel);
            }

            void CreateMode(TMPro.TextMeshPro titleLabel)
            {
                // Create mode starts at the field's initial level of 2 and shows it on the label.
                GuildReqLevelChangeLabel.text = m_CurReqLevel.ToString();
                CreateGuildButton.AddCallback(CreateGuildHandler);

                // The preview starts from a new GuildIconData built from the customizer's default
                // data.
                m_CurGuildIconData = new GuildIconCostumizer.GuildIconData(GuildIconCostumizer.Instance.DefaultIconData);

                m_IconController = PrefabsLibrary.Instance.CreateGuildIcon(GuildIconParent, 2f);
                m_IconController.BuildIcon(m_CurGuildIconData);

                // Only the typed-name area is shown when creating; edit mode shows the fixed name
                // with a rename button instead.
                EditGuildNameParent.gameObject.SetActive(false);
                CreateGuildNameParent.gameObject.SetActive(true);

                UpdateGuildTypeLocalization();
            }

            void EditMode(TMPro.TextMeshPro titleLabel)
            {
                // Edit mode loads icon, description, level, name and type from the player's
                // current guild, so the editor opens on the saved values.
                m_CurGuildIconData = GameSettings.Instance.Player.PlayerGuild.IconData;
                m_IconController = PrefabsLibrary.Instance.CreateGuildIcon(GuildIconParent, 2f);
                m_IconController.BuildIcon(m_CurGuildIconData);

                GuildDescNameInput.value = GameSettings.Instance.Player.PlayerGuild.GuildDescription;
                GuildReqLevelChangeLabel.text = GameSettings.Instance.Player.PlayerGuild.LevelRequire.ToString();
                GuildNameCreatedLabel.text = GameSettings.Instance.Player.PlayerGuild.GuildName;
                // The input value also gets the current name because EditGuildHandler checks that
                // value's length before sending, even though the name is changed only through the
                // rename window.
                GuildNameInput.value = GameSettings.Instance.Player.PlayerGuild.GuildName;
                m_CurGuildType = GameSettings.Instance.Player.PlayerGuild.GuildType;
                m_CurReqLevel = GameSettings.Instance.Player.PlayerGuild.LevelRequire;

                CreateGuildButton.AddCallback(EditGuildHandler);
                EditGuildNameButton.AddCallback(EditGuildNameHandler);

                // A Cooleader may edit the other settings but gets no rename or change-icon
                // button.
                if (GameSettings.Instance.Player.PlayerGuild.PlayerType == ScoreDataGuild.PlayerTypes.Cooleader)
                {
                    EditGuildNameButton.gameObject.SetActive(false);
                    GuildIconChangeButton.gameObject.SetActive(false);
                }

                CreateGuildNameParent.gameObject.SetActive(false);
                EditGuildNameParent.gameObject.SetActive(true);

                UpdateGuildTypeLocalization();
            }

            void BaseMode(TMPro.TextMeshPro titleLabel)
            {
                GuildNameLabel.text = LocalizationManager.GetText("CGuildNameTitle");                
                GuildIconLabel.text = LocalizationManager.GetText("CGuildIconTitle");                
                GuildDescLabel.text = LocalizationManager.GetText("CGuildDescTitle");
                GuildTypeLabel.text = LocalizationManager.GetText("CGuildTypeTitle");
                GuildReqLevelLabel.text = LocalizationManager.GetText("CGuildReqLevelTitle");
                GuildNameInputLabel.text = LocalizationManager.GetText("ChatInputEnterDefault");
                GuildIconChangeButtonLabel.text = LocalizationManager.GetText("CGuildChangeIcon");
                titleLabel.text = LocalizationManager.GetText("CGuildTitle");                

                // Shows the main button's cost once, before any icon is chosen; in create mode
                // this is the base price alone.
                UpdateTotalCostLabel(m_CurResourceType);

                GuildIconChangeButton.AddCallback(GuildChangeIconHandler);
                GuildTypeChangeNextButton.AddCallback(GuildTypeChangeNextHanlder);
                GuildTypeChangePrevButton.AddCallback(GuildTypeChangePrevHandler);
                GuildReqLevelNextButton.AddCallback(GuildReqLevelNextHanlder);
                GuildReqLevelPrevButton.AddCallback(GuildReqLevelPrevHandler);

                titleLabel.text = LocalizationManager.GetText("CGuildTitle");
            }

            /// <summary>
            /// Rejects names of two characters or fewer: "ab" shows the too-short message and
            /// returns, "abc" is sent. The request carries the guild type as its enum name, the
            /// required level, the IDs of the icon's decal texture, background colour and decal
            /// colour, and the currency to pay with.
            /// </summary>
            void CreateGuildHandler(object sender)
            {
                if (GuildNameInput.value.Equals(string.Empty) || GuildNameInput.value.Length <= 2)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildNameToShort);
                    return;
                }

                GameSettings.Instance.Player.RequestCreateGuild(
                    CreateGuildReceived,
                    m_CurGuildType.ToString(),
                    GuildNameInput.value,
                    GuildDescNameInput.value,
                    m_CurReqLevel,
                    GuildIconCostumizer.GetDecalTextureParamByType(m_CurGuildIconData.DecalTextureType).ID,
                    GuildIconCostumizer.GetBackgroundColorParamByType(m_CurGuildIconData.BackgroundColorType).ID,
                    GuildIconCostumizer.GetDecalColorParamByType(m_CurGuildIconData.DecalColorType).ID,
                    m_CurResourceType
                );
            }

            /// <summary>
            /// Reply to a create request, handled in three cases: the player is already in a guild
            /// (only logged), the player lacks resources (a crystal confirmation opens), or the
            /// guild was created (local state is updated).
            /// </summary>
            void CreateGuildReceived(SFSObject data)
            {               
                //if player already in guild
                if (!data.ContainsKey("alreadyInGuild"))
                {
                    if (!data.ContainsKey("NoResources"))
                    {
                        //if Create for crystals
                        if (data.ContainsKey("crystals"))
                        {
                            // Crystals are overwritten only when the reply carries them; gold is
                            // overwritten from the reply in every successful case.
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                            Analytics.TrackCurrencyAccrualAnalytics(m_TotalCost - GameSettings.Instance.Player.PlayerResources.Gold, "gold", Analytics.AccuralTypes.Purchased);
                        }

                        GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                        IslandUIManager.Instance.UpdateUIResources();

                        // The new guild is built locally from the values just sent, starting with
                        // zero trophies and one player, the server's guild ID, and the player as
                        // Leader.
                        GameSettings.Instance.Player.PlayerGuild = new ScoreDataGuild(
                            GuildNameInput.value,
                            GuildDescNameInput.value,
                            m_CurGuildIconData,
                            m_CurGuildType,
                            0,
                            1,
                            m_CurReqLevel,
                            data.GetLong("guildID"),
                            ScoreDataGuild.PlayerTypes.Leader
                        );

                        // The chosen icon is marked as bought, and the tavern icon is rebuilt from
                        // the new guild data.
                        GuildIconCostumizer.SetItemBought(GameSettings.Instance.Player.PlayerGuild.IconData);

                        Tavern.Instance.BuildGuildIcon();

                        // Closes every island window, this one included, before the guild info
                        // opens.
                        IslandWindowsManager.Instance.DisableAllWindows();
                        IslandUIManager.Instance.ShowGuildInfo();

                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.GuildCreate),
                            GameSettings.Instance.Player.PlayerCharacter.level.ToString(),
                            GameSettings.Instance.Player.PlayerResources.Gold.ToString(),
                            GameSettings.Instance.Player.PlayerResources.Rum.ToString(),
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString()
                        );

                        // Logs the chosen decal's numeric type and its price.
                        Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.GuildSelectFlag),
                            ((int)m_CurGuildIconData.DecalTextureType).ToString(),
                            GuildIconCostumizer.GetDecalTextureParamByType(m_CurGuildIconData.DecalTextureType).Price.ToString());
                    }
                    else
                    {
                        // The server sends the crystal price; the currency switches to Crystals so
                        // that accepting re-sends the same creation request paid in crystals.
                        m_CrystalCost = data.GetInt("crystalsCost");
                        m_CurResourceType = ResourceTypes.Crystals;

                        InformationWindowOkClose wnd = IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(
                            LocalizationManager.GetText("CrystalTitle"),
                            LocalizationManager.GetText("CrystalDescritionGold"),
                            m_CrystalCost.ToString(),
                            InfoWindowCreateOKHandler,
                            InfoWindowCreateCloseHandler
                        ) as InformationWindowOkClose;
                        Vector2 size = Utils.GetResourceSpriteSize(ResourceTypes.Crystals);

                        // The OK button gets the crystal sprite at its standard size. Its text
                        // turns red when the price is above the player's crystals, but the button
                        // still works and InfoWindowCreateOKHandler decides what happens.
                        wnd.ActionButtonIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                        wnd.ActionButtonIcon.SetDimensions((int)size.x, (int)size.y);
                        wnd.ActionButtonIcon.gameObject.SetActive(true);

                        if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                        {
                            wnd.ButtonOkText.color = Color.red;
                        }
                    }
                }
                else
                {
                    Debug.LogError("PLayer  already in guild");
                }
            }

            /// <summary>
            /// Checks crystals again when OK is pressed: with too few, every window closes and the
            /// no-resources window opens; otherwise the creation request is sent again, with
            /// m_CurResourceType now Crystals.
            /// </summary>
            void InfoWindowCreateOKHandler(object sender)
            {
                if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                }
                else
                {
                    GameSettings.Instance.Player.RequestCreateGuild(
                        CreateGuildReceived,
                        m_CurGuildType.ToString(),
                        GuildNameInput.value,
                        GuildDescNameInput.value,
                        m_CurReqLevel,
                        GuildIconCostumizer.GetDecalTextureParamByType(m_CurGuildIconData.DecalTextureType).ID,
                        GuildIconCostumizer.GetBackgroundColorParamByType(m_CurGuildIconData.BackgroundColorType).ID,
                        GuildIconCostumizer.GetDecalColorParamByType(m_CurGuildIconData.DecalColorType).ID,
                        m_CurResourceType
                    );
                }
            }

            void InfoWindowCreateCloseHandler(object sender)
            {
                // Cancelling the crystal offer closes only the confirmation window and keeps the
                // editor open.
                IslandWindowsManager.Instance.HideWindowOnTop();
            }

            /// <summary>
            /// Opens the rename window with the name currently shown and wires its OK, close and
            /// validation callbacks. The window is moved 50 units toward negative z before Show.
            /// </summary>
            void EditGuildNameHandler(object sender)
            {
                InformationWindowRename wnd = IslandWindowsManager.Instance.ShowRenameWindow() as InformationWindowRename;
                wnd.Init(
                    EditGuildNameOkHandler, 
                    EditGuildNameCloseHandler,
                    InputCheckValidationFailed,
                    InputCheckValidation,
                    LocalizationManager.GetText("GuildRenameTitle"),
                    GuildNameCreatedLabel.text,
                    50
                );
                wnd.transform.localPosition -= new Vector3(0, 0, 50f);
                wnd.Show();
            }

            #region EDIT_NAME_HANDLERS

            bool InputCheckValidation(string text)
            {
                // Returns true when the text is empty or two characters or fewer, for example "ab"
                // gives true and "abc" gives false.
                return text.Equals(string.Empty) || text.Equals(string.Empty) || text.Length <= 2;
            }

            void InputCheckValidationFailed()
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildNameToShort);
            }

            private void EditGuildNameOkHandler(string guildName)
            {
                // Sends only the new name; the reply decides whether it was charged and applied.
                GameSettings.Instance.Player.RequestRenameGuild(RenameGuildReceived, guildName);
            }

            /// <summary>
            /// A NoResources reply closes every window and opens the no-resources window. A reply
            /// with success true applies the rename; success false does nothing; a reply without a
            /// success key is only logged.
            /// </summary>
            void RenameGuildReceived(SFSObject data)
            {
                if (!data.ContainsKey("NoResources"))
                {
                    if (data.ContainsKey("success"))
                    {
                        if (data.GetBool("success"))
                        {
                            // Crystals are recorded before the update so the analytics event can
                            // report the amount spent, for example 120 before and 20 after gives
                            // 100.
                            int preCrys = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                            IslandUIManager.Instance.UpdateUIResources();

                            string name = data.GetUtfString("name");
                            // The new name is written to the input value, the fixed label and the
                            // stored guild, so a later save sends the renamed guild.
                            GuildNameInput.value = name;
                            GuildNameCreatedLabel.text = name;
                            GameSettings.Instance.Player.PlayerGuild.GuildName = name;

                            // Hides the rename window on top and leaves the editor open.
                            IslandWindowsManager.Instance.HideWindowOnTop();

                            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.GuildRename),
                                (preCrys - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                                GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString()
                            );
                        }
                    }
                    else
                    {
                        Debug.Log("Error");
                    }
                }
                else
                {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                }
            }

            void EditGuildNameCloseHandler()
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
            }

            #endregion

            /// <summary>
            /// Same two-character minimum as creating. The request sends type, description, level,
            /// icon part IDs and currency, but not the name, which changes only through the rename
            /// flow.
            /// </summary>
            void EditGuildHandler(object sender)
            {
                if (GuildNameInput.value.Equals(string.Empty) || GuildNameInput.value.Length <= 2)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildNameToShort);
                    return;
                }

                GameSettings.Instance.Player.RequestSetGuild(SetGuildReceived,
                    m_CurGuildType.ToString(), 
                    GuildDescNameInput.value, 
                    m_CurReqLevel,
                    GuildIconCostumizer.GetDecalTextureParamByType(m_CurGuildIconData.DecalTextureType).ID,
                    GuildIconCostumizer.GetBackgroundColorParamByType(m_CurGuildIconData.BackgroundColorType).ID,
                    GuildIconCostumizer.GetDecalColorParamByType(m_CurGuildIconData.DecalColorType).ID,
                    m_CurResourceType);
            }

            /// <summary>
            /// Reply to an edit request. Success updates resources from whichever keys are present
            /// and replaces the stored guild; NoResources opens a crystal confirmation just like
            /// the create flow.
            /// </summary>
            void SetGuildReceived(SFSObject data)
            {
                if (!data.ContainsKey("NoResources"))
                {
                    if (data.ContainsKey("success"))
                    {
                        if (data.ContainsKey("crystals"))
                        {
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");

                            // The currency event is logged only when a crystal price was set
                            // earlier by a NoResources reply.
                            if (m_CrystalCost > 0)
                            {
                                Analytics.TrackCurrencyAccrualAnalytics(m_TotalCost - GameSettings.Instance.Player.PlayerResources.Gold, "gold", Analytics.AccuralTypes.Purchased);
                            }
                        }
                        if (data.ContainsKey("gold"))
                        {
                            GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                        }
                        IslandUIManager.Instance.UpdateUIResources();

                        // Both analytics comparisons read the stored guild before it is replaced
                        // below; after the replacement they would always match and the events
                        // would never fire.
                        if (GameSettings.Instance.Player.PlayerGuild.IconData.DecalTextureType != m_CurGuildIconData.DecalTextureType)
                        {
                            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.GuildChangeFlag),
                            ((int)m_CurGuildIconData.DecalTextureType).ToString(),
                                GuildIconCostumizer.GetDecalTextureParamByType(m_CurGuildIconData.DecalTextureType).Price.ToString());
                        }

                        if (!GameSettings.Instance.Player.PlayerGuild.GuildDescription.Equals(GuildDescNameInput.value))
                        {
                            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.GuildEditInfo),
                                GameSettings.Instance.Player.PlayerCharacter.level.ToString(),
                                GameSettings.Instance.Player.PlayerResources.Gold.ToString(),
                                GameSettings.Instance.Player.PlayerResources.Rum.ToString(),
                                GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString()
                            );
                        }

                        // Trophy count, player count, ID and the player's role are carried over
                        // from the stored guild; only the edited fields come from the panel.
                        GameSettings.Instance.Player.PlayerGuild = new ScoreDataGuild(
                            GuildNameInput.value,
                            GuildDescNameInput.value,
                            m_CurGuildIconData,
                            m_CurGuildType,
                            GameSettings.Instance.Player.PlayerGuild.TrophyCount,
                            GameSettings.Instance.Player.PlayerGuild.PlayersCount,
                            m_CurReqLevel,
                            GameSettings.Instance.Player.PlayerGuild.ID,
                            GameSettings.Instance.Player.PlayerGuild.PlayerType
                        );

                        GuildIconCostumizer.SetItemBought(GameSettings.Instance.Player.PlayerGuild.IconData);

                        Tavern.Instance.BuildGuildIcon();

                        IslandWindowsManager.Instance.DisableAllWindows();
                        IslandUIManager.Instance.ShowGuildInfo();
                    }
                    else
                    {
                        Debug.LogError("Error");
                    }
                }
                else
                {
                    // The server's crystal price is stored and the currency switched to Crystals,
                    // so accepting re-sends the edit request paid in crystals.
                    m_CrystalCost = data.GetInt("crystalsCost");
                    m_CurResourceType = ResourceTypes.Crystals;

                    InformationWindowOkClose wnd = IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(
                        LocalizationManager.GetText("CrystalTitle"),
                        LocalizationManager.GetText("CrystalDescritionGold"),
                        m_CrystalCost.ToString(),
                        InfoWindowSetOKHandler,
                        InfoWindowSetCloseHandler
                    ) as InformationWindowOkClose;
                    Vector2 size = Utils.GetResourceSpriteSize(ResourceTypes.Crystals);

                    wnd.ActionButtonIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                    wnd.ActionButtonIcon.SetDimensions((int)size.x, (int)size.y);
                    wnd.ActionButtonIcon.gameObject.SetActive(true);

                    // The OK text turns red when the price is above the player's crystals;
                    // InfoWindowSetOKHandler checks the balance again when OK is pressed.
                    if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                    {
                        wnd.ButtonOkText.color = Color.red;
                    }
                }
            }

            /// <summary>
            /// With too few crystals this closes every window and opens the no-resources window;
            /// otherwise the edit request is sent again with the updated currency.
            /// </summary>
            void InfoWindowSetOKHandler(object sender)
            {
                if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                }
                else
                {
                    GameSettings.Instance.Player.RequestSetGuild(SetGuildReceived,
                        m_CurGuildType.ToString(),
                        GuildDescNameInput.value,
                        m_CurReqLevel,
                        GuildIconCostumizer.GetDecalTextureParamByType(m_CurGuildIconData.DecalTextureType).ID,
                        GuildIconCostumizer.GetBackgroundColorParamByType(m_CurGuildIconData.BackgroundColorType).ID,
                        GuildIconCostumizer.GetDecalColorParamByType(m_CurGuildIconData.DecalColorType).ID,
                        m_CurResourceType
                    );
                }
            }

            void InfoWindowSetCloseHandler(object sender)
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
            }


            /// <summary>
            /// Opens the icon customizer on top of this window with the current icon data and edit
            /// flag; GuildIconSaveHandler receives the result.
            /// </summary>
            void GuildChangeIconHandler(object sender)
            {
                GuildIconCostumizeManager wnd = IslandWindowsManager.Instance.ShowGuildIconCostumizeWindow() as GuildIconCostumizeManager;
                wnd.transform.localPosition -= new Vector3(0, 0, 50f);
                wnd.Init(m_CurGuildIconData, GuildIconSaveHandler, m_EditMode);
                wnd.Show();
            }

            /// <summary>
            /// Called back by the icon window: stores the new icon, rebuilds the preview, records
            /// the currency and extra cost, and recalculates the main button label with that
            /// currency.
            /// </summary>
            void GuildIconSaveHandler(GuildIconCostumizer.GuildIconData iconData, int costumizeCost, ResourceTypes resType)
            {
                m_CurGuildIconData = iconData;
                m_IconController.BuildIcon(m_CurGuildIconData);
                m_CurResourceType = resType;
                m_CostumizeIconCost = costumizeCost;

                UpdateTotalCostLabel(resType);
            }

            /// <summary>
            /// Steps to the next guild type; reaching the Max marker wraps back to Opened, so Max
            /// itself is never shown.
            /// </summary>
            void GuildTypeChangeNextHanlder(object sender)
            {
                m_CurGuildType++;
                if (m_CurGuildType == ScoreDataGuild.GuildTypes.Max)
                {
                    m_CurGuildType = ScoreDataGuild.GuildTypes.Opened;
                }
                UpdateGuildTypeLocalization();
            }

            void GuildTypeChangePrevHandler(object sender)
            {
                // Steps back one type; going below zero wraps to RequestRequired.
                m_CurGuildType--;
                if (m_CurGuildType < 0)
                {
                    m_CurGuildType = ScoreDataGuild.GuildTypes.RequestRequired;
                }
                UpdateGuildTypeLocalization();
            }

            void GuildReqLevelNextHanlder(object sender)
            {
                // Raises the level by one and wraps 62 back to 2.
                m_CurReqLevel++;
                if (m_CurReqLevel > m_MAX_REQ_LEVEL)
                {
                    m_CurReqLevel = m_MIN_REQ_LEVEL;
                }
                GuildReqLevelChangeLabel.text = m_CurReqLevel.ToString();
            }

            void GuildReqLevelPrevHandler(object sender)
            {
                // Lowers the level by one and wraps 2 round to 62.
                m_CurReqLevel--;
                if (m_CurReqLevel < m_MIN_REQ_LEVEL)
                {
                    m_CurReqLevel = m_MAX_REQ_LEVEL;
                }
                GuildReqLevelChangeLabel.text = m_CurReqLevel.ToString();
            }
            void UpdateGuildTypeLocalization()
            {
                // The localization key is "GuildType" followed by the enum name, for example
                // "GuildTypeOpened".
                GuildTypeChangeLabel.text = LocalizationManager.GetText("GuildType" + m_CurGuildType.ToString());
            }

            void UpdateTotalCostLabel(ResourceTypes resType)
            {
                // Create mode always adds the icon cost to a base of 300000, so a 500 icon shows
                // 300500. Edit mode with no icon cost hides the currency icon and shows a centred
                // save text; with an icon cost it shows the icon, moves the label left and shows
                // that cost alone.
                if (!m_EditMode)
                {
                    UpdateTotalCostLabel(300000 + m_CostumizeIconCost, resType);
                }
                else if (m_CostumizeIconCost <= 0)
                {
                    CreateGuildButtonIcon.gameObject.SetActive(false);
                    CreateGuildButtonLabel.text = LocalizationManager.GetText("CGuildEditGuildSave");
                    CreateGuildButtonLabel.transform.localPosition = new Vector3(0, CreateGuildButtonLabel.transform.localPosition.y, CreateGuildButtonLabel.transform.localPosition.z);
                    CreateGuildButtonLabel.color = Color.white;
                }
                else
                {
                    CreateGuildButtonIcon.gameObject.SetActive(true);
                    CreateGuildButtonLabel.transform.localPosition = new Vector3(-46.5f, CreateGuildButtonLabel.transform.localPosition.y, CreateGuildButtonLabel.transform.localPosition.z);
                    UpdateTotalCostLabel(m_CostumizeIconCost, resType);
                }
            }

            /// <summary>
            /// Writes the amount, records it as m_TotalCost, and sets the icon and text colour for
            /// the currency: red when the amount is above the player's balance in that currency,
            /// white otherwise. Any other currency type leaves the colour and icon unchanged.
            /// </summary>
            void UpdateTotalCostLabel(int amount, ResourceTypes resType)
            {
                CreateGuildButtonLabel.text = amount.ToString();
                m_TotalCost = amount;
                switch (resType)
                {
                    case ResourceTypes.Gold:
                        if (amount > GameSettings.Instance.Player.PlayerResources.Gold)
                        {
                            CreateGuildButtonLabel.color = Color.red;
                        }
                        else
                        {
                            CreateGuildButtonLabel.color = Color.white;
                        }
                        CreateGuildButtonIcon.spriteName = "coin";
                        CreateGuildButtonIcon.SetDimensions(96, 96);
                        break;
                    case ResourceTypes.Crystals:
                        if (amount > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                        {
                            CreateGuildButtonLabel.color = Color.red;
                        }
                        else
                        {
                            CreateGuildButtonLabel.color = Color.white;
                        }
                        CreateGuildButtonIcon.spriteName = "crystall";
                        CreateGuildButtonIcon.SetDimensions(80, 100);
                        break;
                }
            }
        }

        [Serializable]
        public class FindGuild : CreateFindGuildBase
        {
            public UIButtonClick FindGuildButton;
            public UILabel FindGuildLabel;
            public UILabel FindGuildDescLabel;
            public UILabel FindGuildInputLabel;
            public UIInput FindGuildInput;
            public UILabel FindGuildButtonLabel;
            public GameObject FindGuildParent;
            public GameObject GuildInfoParent;

            public ItemLoader FindGuildLoader;
            public GuildTopPlayersController GuildPlayersController;

            /// <summary>
            /// Starting y position of the result loader and its panel's clip offset, saved in Init
            /// so every new search scrolls the list back to the top.
            /// </summary>
            private float m_GuildParentPos;
            private float m_GuildParentOffset;

            private UIPanel m_FindGuildLoaderPanel;

            /// <summary>
            /// Name of the last search sent; an identical search is skipped.
            /// </summary>
            private string m_FindKey = string.Empty;
            /// <summary>
            /// Placeholder text, kept so that a label showing the placeholder is not taken as a
            /// search term.
            /// </summary>
            private string m_LocalizationInput = string.Empty;
            
            public override void Init(TMPro.TextMeshPro titleLabel, bool editMode = false)
            {
                m_LocalizationInput = LocalizationManager.GetText("ChatInputEnterDefault");
                FindGuildLabel.text = LocalizationManager.GetText("FGuildTitleSearch");
                FindGuildDescLabel.text = LocalizationManager.GetText("FGuildDesc");
                FindGuildButtonLabel.text = LocalizationManager.GetText("FGuildButtonTitle");
                FindGuildInputLabel.text = m_LocalizationInput;

                FindGuildButton.AddCallback(FindGuildHandler);

                // The loader's UIPanel supplies the clip offset that scrolling changes.
                m_FindGuildLoaderPanel = FindGuildLoader.GetComponent<UIPanel>();

                m_GuildParentPos = FindGuildLoader.transform.localPosition.y;
                m_GuildParentOffset = m_FindGuildLoaderPanel.clipOffset.y;

                titleLabel.text = LocalizationManager.GetText("FGuildWindowTitle");

                // Recommended guilds are requested each time the panel opens and fill the list
                // when the reply arrives.
                GameSettings.Instance.Player.RequestRecomendedGuilds(RecomendedGuildsReceived);

                base.Init(titleLabel);
            }

            /// <summary>
            /// Reads the label text, not the input value. Empty text, the placeholder, or two
            /// characters or fewer show the too-short message; the same term as the last search is
            /// ignored.
            /// </summary>
            public void FindGuildInputSumbit()
            {
                if (FindGuildInputLabel.text.Equals(string.Empty) || FindGuildInputLabel.text.Equals(m_LocalizationInput) || FindGuildInputLabel.text.Length <= 2)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildNameToShort);
                    return;
                }

                if (m_FindKey == FindGuildInputLabel.text)
                {
                    return;
                }

                m_FindKey = FindGuildInputLabel.text;

                // Restores the saved list position and clip offset before clearing the loader, so
                // the new results start scrolled to the top.
                FindGuildLoader.transform.localPosition = new Vector3(FindGuildLoader.ParentObj.transform.localPosition.x, m_GuildParentPos, FindGuildLoader.ParentObj.transform.localPosition.z);
                m_FindGuildLoaderPanel.clipOffset = new Vector2(m_FindGuildLoaderPanel.clipOffset.x, m_GuildParentOffset);

                FindGuildLoader.GuildClear();
                GameSettings.Instance.Player.RequestFindGuildByName(FindGuildByNameReceived, m_FindKey);
            }

            /// <summary>
            /// Builds a ScoreDataGuild from each entry of the reply's "guildsData" array; with no
            /// matches the loader, already cleared, stays empty.
            /// </summary>
            void FindGuildByNameReceived(SFSObject data)
            {
                List<ScoreDataGuild> guilds = new List<ScoreDataGuild>();
                ISFSArray guildsData = data.GetSFSArray("guildsData");
                foreach (SFSObject d in guildsData)
                {
                    guilds.Add(new ScoreDataGuild(d));
                }
                if (guilds.Count > 0)
                {
                    FindGuildLoader.FillGuilds(guilds, null, OpenGuildInfo, false);
                }
            }
            
            /// <summary>
            /// Unlike the name search, this fills the loader even when the list is empty.
            /// </summary>
            void RecomendedGuildsReceived(SFSObject data)
            {
                List<ScoreDataGuild> guilds = new List<ScoreDataGuild>();
                ISFSArray guildsData = data.GetSFSArray("guildsData");
                foreach (SFSObject d in guildsData)
                {
                    guilds.Add(new ScoreDataGuild(d));
                }

                FindGuildLoader.FillGuilds(guilds, null, OpenGuildInfo, false);
            }

            /// <summary>
            /// Hides the search area and shows the selected guild's player list; the list's back
            /// callback brings the search area back.
            /// </summary>
            public void OpenGuildInfo(ScoreDataGuild guildData)
            {
                FindGuildParent.gameObject.SetActive(false);

                GuildInfoParent.gameObject.SetActive(true);
                GuildPlayersController.gameObject.SetActive(true);
                GuildPlayersController.Init(guildData, GuildPlayersBackHandler, null);
            }

            void GuildPlayersBackHandler()
            {
                // Only the search parent is reactivated here.
                FindGuildParent.gameObject.SetActive(true);
            }

            void FindGuildHandler(object sender)
            {
                // The button runs the same checks as submitting from the input field.
                FindGuildInputSumbit();
            }
        }
    }
}
