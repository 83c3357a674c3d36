/*
 * Shows a drop-down window for one guild building bonus and lets the player contribute to it. Init
 * stores the bonus and building values. Start scales the window for narrow screens, wires the
 * buttons and asks the server for the guild's contribution records; the reply fills
 * m_PlayerContributionData, runs SetData and shows the window. SetData turns those records into
 * percentages, and ShowInfo draws either an active bonus with a live timer bar or the contribution
 * progress with its cost items. A contribute click sends a request whose reply updates resources,
 * inventory and chat, then either closes all windows or requests the records again to redraw.
 */
using UnityEngine;
using System;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.ui.helpers;
using melritec.unity.pirates.ui.main;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using TMPro;

namespace melritec.unity.pirates.island
{
    public class IslandBonusContribute : DropDownWindow
    {
        [Header ("Button")]
        public UIButtonClick CloseButton;
        public UIButtonClick ContributeButton;

        [Header ("General")]
        public TextMeshPro TitleLabel;
        public UILabel BuildingNameLabel;
        public UILabel BonusDescriptionLabel;
        public UILabel ContributeButtonLabel;

        [Header ("Progress")]
        public UILabel ContributedResourcesLabel;
        public UILabel AmountToContributeTitleLabel;
        public UILabel AmountToContributeLabel;
        
        [Header ("Params")]
        public UILabel BonusPercentLabel;
        public UILabel ContributorsCountLabel;
        public UILabel PlayerContributedLabel;
        public UILabel BonusTimeLabel;
        public UILabel ResetTimeLabel;
        public UILabel BonusPercentLabelV;
        public UILabel ContributorsCountLabelV;
        public UILabel PlayerContributedLabelV;
        public UILabel BonusTimeLabelV;
        public UILabel ResetTimeLabelV;

        [Header ("Other")]
        public GameObject BGProgress;
        public GameObject BGActive;
        public GameObject ItemParent;
        public Transform icon3dHelper;
        public UISprite TimerIcon;
        public UISprite ProgressFG;
        public UISprite BuildingIconPergament;
        public ContributeInfoItem InfoPrefab;

        /// <summary>
        /// Cost items created by ShowContributeResources; they are destroyed and the list is
        /// cleared after a successful contribution, so the redraw does not stack a second row.
        /// </summary>
        private List<ContributeInfoItem> m_ContributedItems = new List<ContributeInfoItem>();
        /// <summary>
        /// Values from Init must be set before the contributions reply arrives, because SetData and
        /// ShowInfo read them.
        /// </summary>
        private int m_Percent;
        private int m_BonusID;
        private bool m_IsActive;
        private StructureTypes m_StructureType;
        private int m_StructureLvl;
        private int m_BonusDurationSec;
        private int m_ContributorsCount;
        private int m_StructureUpgradeID;
        /// <summary>
        /// Percent totals derived in GetContributionsCount as a contribution count times the
        /// bonus's ContributionPercent; they stay zero until records for this bonus are counted.
        /// </summary>
        private int m_TotalContributedPercent;
        private int m_PlayerContributedPercent;
        /// <summary>
        /// Records from the last contributions reply; left null when a reply has no array, and
        /// cleared by SetData once an active bonus's time has elapsed.
        /// </summary>
        private PlayerContributionData[] m_PlayerContributionData;
        private const int m_MIN_BAR_SIZE = 30;
        private const int m_BAR_SIZE_X = 398;
        private const int m_MIN_SIZE_Y = 72;
        /// <summary>
        /// Set on a contribute click and cleared by the reply, so repeated clicks while a request
        /// is pending send nothing.
        /// </summary>
        private bool m_Click;

        /// <summary>
        /// One contribution record, read field by field from a server object using the keys in the
        /// constructor.
        /// </summary>
        private struct PlayerContributionData
        {
            public int ContributionCount;
            public int BonusID;
            public long GuildID;
            public int AccountId;
            public long Id;
            public long Time;

            public PlayerContributionData(SFSObject data)
            {
                ContributionCount = data.GetInt("contributionCount");
                BonusID = data.GetInt("bonusID");
                GuildID = data.GetLong("guildID");
                AccountId = data.GetInt("account_id");
                Id = data.GetLong("id");
                Time = data.GetLong("time");
            }
        }

        private void Start()
        {
            // Windows narrower than 1.47 (width over height) shrink in proportion; for example,
            // 4:3 gives 1.333 / 1.47, about 0.91 of the scale.
            float aspect = (float)Screen.width / (float)Screen.height;

            if (aspect <= 1.47f)
            {
                float size = aspect / 1.47f;
                transform.localScale *= size;
            }

            // Placeholder texts shown until ShowInfo replaces them with localized ones.
            TitleLabel.text = "Title";
            ContributeButtonLabel.text = "Amount";
            
            CloseButton.AddCallback(CloseButtonHandler);
            ContributeButton.AddCallback(ContributeButtonHandler);
            // This handler removes the timer subscription that ShowInfo makes for an active bonus
            // once the screen goes away.
            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
            
            // The window stays hidden until this reply arrives; GuildBonusContributionsReceived
            // both fills the data and calls Show.
            GameSettings.Instance.Player.RequestGuildBonusContributions(GuildBonusContributionsReceived);
        }
        
        private void GuildBonusContributionsReceived(SFSObject data)
        {
            // Each array entry becomes a PlayerContributionData in the same order; if the key is
            // absent, the previous array is kept and SetData still runs.
            ISFSArray playerContributedBonuses = data.GetSFSArray("contributionsData");
            
            if (playerContributedBonuses != null)
            {
                int index = 0;
                m_PlayerContributionData = new PlayerContributionData[playerContributedBonuses.Count];
                
                foreach (SFSObject obj in playerContributedBonuses)
                {
                    m_PlayerContributionData[index++] = new PlayerContributionData(obj);
                }
            }
            
            SetData();
            Show();
        }
        
        public void Init(int structureUpgradeID, int bonusID, int percent, StructureTypes sType, bool isActive, int structureLvl)
        {
            m_StructureLvl = structureLvl;
            m_BonusID = bonusID;
            m_Percent = percent;
            m_IsActive = isActive;
            m_StructureType = sType;
            m_StructureUpgradeID = structureUpgradeID;
        }
        
        private void SetData()
        {
            GuildBonusData guildBonusData = GuildBonusesData.GetGuildBonusesData(m_BonusID);
            ActiveBonusData activeBonusData = GuildBonusesData.GetAciveBonus(m_BonusID);
            
            // Once an active bonus has run out, its old records no longer count, so the counts
            // below keep their previous values, which are zero on first display.
            if (activeBonusData != null && GuildBonusesData.BonusTimeIsElasped(activeBonusData.ID, activeBonusData.ActivateTime))
            {
                m_PlayerContributionData = null;
            }
            
            GetContributionsCount(guildBonusData.ContributionPercent, m_BonusID);
            ShowInfo(guildBonusData);
        }
        
        /// <summary>
        /// Sums ContributionCount over records matching bonusID and counts each matching record as
        /// one contributor; the current player's record sets their own share. For example, percent
        /// 10 with matching counts 3 (the player) and 2 gives a total of 50, 2 contributors and 30
        /// for the player.
        /// </summary>
        private void GetContributionsCount(int percent, int bonusID)
        {
            if (m_PlayerContributionData == null)
            {
                return;
            }
            
            int count = 0;
            // Only the contributor count is reset here; the total is reassigned after the loop.
            m_ContributorsCount = 0;
            
            for (int i = 0; i < m_PlayerContributionData.Length; i++)
            {
                if (m_PlayerContributionData[i].BonusID == bonusID)
                {
                    count += m_PlayerContributionData[i].ContributionCount;
                    m_ContributorsCount++;
                    
                    if (m_PlayerContributionData[i].AccountId == GameSettings.Instance.Player.PlayerCharacter.ID)
                    {
                        // If the player has more than one matching record, the last one sets the
                        // share.
                        m_PlayerContributedPercent = m_PlayerContributionData[i].ContributionCount * percent;
                    }
                }
            }
            
            m_TotalContributedPercent = percent * count;
        }
        
        private void ShowInfo(GuildBonusData bonusData)
        {
            TitleLabel.text = LocalizationManager.GetText("TitleContWnd");
            BuildingNameLabel.text = LocalizationManager.GetText(StructureClass.Buildings.ToString() + m_StructureType.ToString());
            BonusDescriptionLabel.text = LocalizationManager.GetText(bonusData.Type.ToString());
            ContributeButtonLabel.text = LocalizationManager.GetText("ContWndOk");
            BonusPercentLabel.text = LocalizationManager.GetText("BonusPercentContWnd");
            ContributorsCountLabel.text = LocalizationManager.GetText("ContrubutorsContWnd");
            PlayerContributedLabel.text = LocalizationManager.GetText("PlayerContWnd"); 
            BonusTimeLabel.text = LocalizationManager.GetText("DurationContWnd");
            ResetTimeLabel.text = LocalizationManager.GetText("ReloadContWnd");
            BonusPercentLabelV.text = string.Format(LocalizationManager.GetText(bonusData.Type.ToString() + "P"), m_Percent);
            ContributorsCountLabelV.text = m_ContributorsCount.ToString();
            PlayerContributedLabelV.text = string.Format("{0}%", m_PlayerContributedPercent);
            BonusTimeLabelV.text = Utils.TimeToStringDays(bonusData.BonusDurationSec); 
            ResetTimeLabelV.text = Utils.TimeToStringDays(bonusData.BonusResumptionSec);
            // The structure level is passed zero-based to the icon maker.
            Icon3DMaker.Create3DIcon(icon3dHelper, BuildingIconPergament, (int)m_StructureType, m_StructureLvl - 1);

            // For an active bonus, the progress bar becomes a countdown driven by OnTimerStep and
            // the contribute button is hidden; otherwise the bar shows the contributed percent out
            // of 100 and the cost items are listed.
            if (m_IsActive)
            {
                GuildBonusesData.SubsribeForTimerStepEvent(m_BonusID, OnTimerStep);
                
                AmountToContributeTitleLabel.text = string.Empty;
                AmountToContributeLabel.text = LocalizationManager.GetText("BonusIsActiveDesc");
                ContributedResourcesLabel.text = string.Empty;
                ProgressFG.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColorReportItem); 
                BGActive.SetActive(true);
                BGProgress.SetActive(false);
                TimerIcon.gameObject.SetActive(true);
                ContributeButton.gameObject.SetActive(false);
                m_BonusDurationSec = bonusData.BonusDurationSec;
            }
            else
            {
                AmountToContributeTitleLabel.text = LocalizationManager.GetText("AmountTitleContWnd");
                AmountToContributeLabel.text = LocalizationManager.GetText("AmountDescContWnd");
                ContributedResourcesLabel.text = string.Format("{0}%", m_TotalContributedPercent);
                ProgressFG.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GoldBar);
                SetBarSize(m_TotalContributedPercent, 100);
                ShowContributeResources();
            }
        }
        
        private void OnTimerStep(melritec.unity.pirates.timer.Timer timer)
        {
            // The bar fill is the timer's current time over the bonus duration; for example, 3600
            // of 7200 seconds fills half.
            ContributedResourcesLabel.text = Utils.TimeToStringDays(timer.CurTime);
            SetBarSize((int)timer.CurTime, m_BonusDurationSec);
        }
        
        private void ShowContributeResources()
        {
            // Creates one item per contribution cost of this structure upgrade, in a row centred
            // on ItemParent; with Width 100 and three items, the x positions are -100, 0 and 100.
            ContributionData[] cData = GuildBonusesData.GetContributionData(m_StructureUpgradeID);
            
            for (int i = 0; i < cData.Length; i++)
            {
                ContributeInfoItem contributeInfo = (ContributeInfoItem)Instantiate(InfoPrefab);
                contributeInfo.transform.parent = ItemParent.transform;
                contributeInfo.transform.localScale = Vector3.one;
                contributeInfo.transform.localPosition = new Vector3(-(contributeInfo.Width / 2 * (cData.Length - 1)) + contributeInfo.Width * i, 0, 0);
                contributeInfo.Init(cData[i].Type, cData[i].Amount);
                contributeInfo.UpdateResourceState(cData[i].Type, cData[i].Amount);
                m_ContributedItems.Add(contributeInfo);
            }
        }
        
        private void SetBarSize(int x, float max)
        {
            // max is a float, so the division is not truncated; 25 of 100 gives 0.25.
            ProgressFG.fillAmount = x / max;
        }
        
        private void ContributeButtonHandler(object sender)
        {
            if (!m_Click)
            {
                // Pays in gold first; the reply decides whether a crystal payment is offered.
                GameSettings.Instance.Player.RequestMakeBonusContribution(MakeBonusContributionReceived, m_BonusID, ResourceTypes.Gold);
            }
            
            m_Click = true;
        }
        
        private void MakeBonusContributionReceived(SFSObject data)
        {
            // Cleared first, so any reply, including a failure, allows another click.
            m_Click = false;
            
            // A reply without NoResources means the request was processed; the three flags below
            // end handling with a message or by closing all windows before any local state
            // changes.
            if (!data.ContainsKey("NoResources"))
            {
                if (data.ContainsKey("alreadyActivated"))
                {
                    IslandWindowsManager.Instance.MessageStringController.ShowString(melritec.unity.pirates.windows.StringShow.StringsType.GuildBonusAlreadyActivated, string.Empty, WindowsManager.Instance.InstantiateRoot, false);
                    
                    return;
                }
                
                if (data.ContainsKey("limitExceeded"))
                {
                    IslandWindowsManager.Instance.MessageStringController.ShowString(melritec.unity.pirates.windows.StringShow.StringsType.GuildBonusLimitExceeded, string.Empty, WindowsManager.Instance.InstantiateRoot, false);
                    
                    return;
                }
                
                if (data.ContainsKey("Error"))
                {
                    IslandWindowsManager.Instance.HideAllWindows();
                    
                    return;
                }
                
                // Copies the server's resource totals into the local player for each key present,
                // then refreshes the resource display.
                var resources = data.GetSFSArray("playerResources");
                
                if (resources != null)
                {
                    foreach (SFSObject obj in resources)
                    {
                        if (obj.ContainsKey("gold"))
                        {
                            GameSettings.Instance.Player.PlayerResources.Gold = obj.GetInt("gold");
                        }
                        
                        if (obj.ContainsKey("crystals"))
                        {
                            GameSettings.Instance.Player.PlayerResources.CrystalMoney = obj.GetInt("crystals");
                        }
                        
                        if (obj.ContainsKey("rum"))
                        {
                            GameSettings.Instance.Player.PlayerResources.Rum = obj.GetInt("rum");
                        }
                    }

                    melritec.unity.pirates.ui.island.IslandUIManager.Instance.UpdateUIResources();
                }

                GuildBonusData bonusData = GuildBonusesData.GetGuildBonusesData(m_BonusID);

                // Announces the projected total after this contribution; for example, 40 already
                // plus 10 gives 50.
                melritec.unity.pirates.ui.island.ChatManager.Instance.SendSystemMessageGuildBonus(m_TotalContributedPercent + bonusData.ContributionPercent, bonusData.Type);

                ContributionData[] cData = GuildBonusesData.GetContributionData(m_StructureUpgradeID);
                
                // Cost types other than gold and rum are inventory items; one item is removed per
                // unit of Amount while the inventory still holds that type.
                for (int i = 0; i < cData.Length; i++)
                {
                    if (cData[i].Type != GuildBonusesData.ContributionType.Gold && cData[i].Type != GuildBonusesData.ContributionType.Rum)
                    {
                        InventoryItemType invType = (InventoryItemType)cData[i].Type;
                        
                        for (int c = 0; c < cData[i].Amount; c++)
                        {
                            if (GameSettings.Instance.Player.PlayerInventory.ContainsItem(invType))
                            {
                                GameSettings.Instance.Player.PlayerInventory.RemoveItem(invType);   
                            }
                        }
                    }
                }

                // The cost items are dropped here because the follow-up request rebuilds them
                // through ShowInfo.
                foreach (var item in m_ContributedItems)
                {
                    Destroy(item.gameObject);
                }

                m_ContributedItems.Clear();
                
                int maxContributions = data.GetInt("contributionsCount");

                // When the reported contribution count reaches the bonus maximum, the local time
                // is saved for the bonus ID given in the reply.
                if (maxContributions >= bonusData.MaxContributions)
                {
                    GuildBonusesData.SaveLocalTime(data.GetInt("bonusID"));
                }
                
                // Reaching 100 percent closes every window; below that, the records are fetched
                // again and the window redraws through GuildBonusContributionsReceived.
                if (m_TotalContributedPercent + bonusData.ContributionPercent >= 100)
                {
                    IslandWindowsManager.Instance.HideAllWindows();
                }
                else
                {
                    GameSettings.Instance.Player.RequestGuildBonusContributions(GuildBonusContributionsReceived);
                }
            }
            else
            {
                // Not enough resources: a positive crystal cost offers paying with crystals, and
                // that cost is shown in red when it exceeds the player's crystals; otherwise the
                // no-resources window opens.
                int cost = data.GetInt("crystalsCost");
                
                if (cost > 0)
                {
                    var wnd = IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("ContributeCrystalssTitle"), 
                        LocalizationManager.GetText("ContributeCrystalssDesc"), 
                        cost.ToString(), OkHandler, CloseHandler) as InformationWindowOkClose;
                    // Shows the crystal icon on the ok button next to the cost.
                    wnd.ActionButtonIcon.gameObject.SetActive(true);
                    if (cost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                    {
                        wnd.ButtonOkText.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                    }
                }
                else
                {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    melritec.unity.pirates.ui.island.IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                }
            }
        }
        
        private void OkHandler(object sender)
        {          
            // Repeats the contribution with crystals; the reply goes through the same handler as
            // the gold request.
            GameSettings.Instance.Player.RequestMakeBonusContribution(MakeBonusContributionReceived, m_BonusID, ResourceTypes.Crystals);
            IslandWindowsManager.Instance.HideWindowOnTop();
        }
        
        private void CloseHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }
        
        private void CloseButtonHandler(object sender)
        {
            Hide();
        }
        
        private void m_Controller_OnScreenDisappeared(object sender)
        {
            // Matches the subscription made in ShowInfo for an active bonus.
            GuildBonusesData.UnsribeFromTimerStepEvent(m_BonusID, OnTimerStep);
        }

        public override void Hide()
        {
            base.Hide();
        }
    }   
}
