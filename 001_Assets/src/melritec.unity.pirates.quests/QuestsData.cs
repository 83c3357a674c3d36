/*
 * Quest bookkeeping for the player. Server data in SmartFoxServer objects is parsed into typed
 * quest items, ordered into a display queue, updated with progress, and turned into reward grants
 * and step-by-step guidance queues. QuestsData builds one QuestsController around a PlayerQuests
 * model. The controller is the public face: it forwards lookups to the model and keeps a count of
 * completed quests. SetData must run before SetProgress, because SetProgress and every lookup
 * index into the dictionary and queue that SetData builds. Claiming a reward is a round trip:
 * ClaimReward sends the request, and ClaimQuestProgressHandler applies the reply, fires the
 * one-shot callback and dequeues the quest.
 */
namespace melritec.unity.pirates.quests {
    using System.Collections.Generic;
    using System;
    using melritec.unity.pirates.quests.tips;
    using melritec.unity.pirates.playerData;
    using melritec.unity.pirates.Battle.BattleObjects.Ships;
    using melritec.unity.pirates.Battle.BattleObjects;
    using Sfs2X.Entities.Data;
    using melritec.unity.pirates.windows;
    using melritec.unity.analytics;
    using melritec.unity.pirates.windows.informationWindows;
    using melritec.unity.pirates.ui.island.shipShop;
    using melritec.unity.pirates.ui.island.shipUpgrade;
    using melritec.unity.pirates.ui.island;
    using melritec.unity.pirates.island;
    using static melritec.unity.pirates.windows.StringShow;
    using melritec.unity.pirates.ui.island.playerInventory;
    using melritec.unity.pirates.ui.island.playerCharacter;
    using UnityEngine;
    using melritec.unity.pirates.Battle;

    public class QuestsData {
        /// <summary>
        /// Prefix joined to a QuestType name to form a localization key. For example,
        /// QuestType.UseRevenge gives "QuestUseRevenge". Every nested quest item uses it through
        /// the enclosing class.
        /// </summary>
        private const string m_LOC_PREF = "Quest";

        /// <summary>
        /// The controller other code goes through for all quest operations. It is created with a
        /// new, empty PlayerQuests model, so it holds no quests until SetData is called.
        /// </summary>
        public QuestsController PlayerQuestsController;

        public QuestsData() {
            this.PlayerQuestsController = new QuestsController(new PlayerQuests());
        }

        /// <summary>
        /// Sits between game code and the quest model. It forwards queries to iQuestsModel, applies
        /// server replies for progress and claimed rewards, owns the lazily created tip controller
        /// and keeps the completed-quest counter.
        /// </summary>
        public class QuestsController {
            public delegate void RewardEventHandler();
            /// <summary>
            /// A one-shot callback. ClaimReward sets it, and ClaimQuestProgressHandler clears it
            /// right after invoking it.
            /// </summary>
            public event RewardEventHandler OnRewardRecived;

            public delegate void QuestActionHandler();
            /// <summary>
            /// Raised once after each increment of the completed-quest counter, so a recount that
            /// finds two complete quests raises it twice.
            /// </summary>
            public event QuestActionHandler OnQuestNotifyIncreased;

            /// <summary>
            /// Number of complete quests found among the first three queue entries at the last
            /// recount. NotifyIncrease raises it, each successful claim lowers it, and it never
            /// drops below zero.
            /// </summary>
            public int NotifyCompleteQuestsCount {
                get {
                    return this.m_NotifyCompleteQuestsCount;
                }
            }

            private int m_NotifyCompleteQuestsCount;

            /// <summary>
            /// Holds the parsed quests and the display queue; every lookup on the controller is
            /// forwarded here.
            /// </summary>
            private iQuestsModel m_QuestModel;

            /// <summary>
            /// Created on the first ShowQuestToolTip and reused afterwards; it stays null until
            /// then.
            /// </summary>
            private QuestsTipController m_TipController;

            public QuestsController(iQuestsModel questsModel) {
                this.m_QuestModel = questsModel;
            }

            /// <summary>
            /// Replaces the model's quests with the ones in the server object. It must precede
            /// SetProgress, which indexes the items built here.
            /// </summary>
            public void SetData(ISFSObject data) {
                this.m_QuestModel.SetData(data);
            }

            public void SetProgress(ISFSArray data) {
                // Registers QuestsProgressChangedHandler with the player so that later progress
                // pushes reach this controller. Each call registers it again through the player's
                // setter.
                GameSettings.Instance.Player.SetQuestsProgressChangedHandler(this.QuestsProgressChangedHandler);
                
                // The counter is cleared before the recount, so calling SetProgress twice gives
                // the same count rather than doubling it.
                NotifyClear();
                this.m_QuestModel.SetProgress(data);
                // The lambda runs once per complete quest among the first three queue entries. For
                // example, a queue [7, 3, 9, 2] with quests 7 and 9 complete gives two calls, so
                // the counter ends at 2.
                this.m_QuestModel.NotifyAboutCompleteQuests(() => {
                    NotifyIncrease();
                });
            }

            /// <summary>
            /// Handles a progress push. Each entry's reachedValue replaces that quest's state
            /// through MergeProgress, then the counter is rebuilt from zero, the same way
            /// SetProgress does it. Every questID in the push must be known to the model, because
            /// the result of Find is used directly.
            /// </summary>
            public void QuestsProgressChangedHandler(SFSObject data) {
                var questsData = data.GetSFSArray("questsData");
                // A push without a questsData array changes neither the progress nor the counter.
                if (questsData != null) {
                    foreach (SFSObject questNode in questsData) {
                        int questId = questNode.GetInt("questID");
                        int progress = questNode.GetInt("reachedValue");
                        this.Find(questId).MergeProgress(progress);
                    }
                    
                    NotifyClear();
                    this.m_QuestModel.NotifyAboutCompleteQuests(() => {
                        NotifyIncrease();
                    });
                }
            }

            /// <summary>
            /// Reply to RequestObtainQuestReward. A reply that contains a NotPassed key changes
            /// nothing locally. Otherwise the reward named by rewardClass and rewardType is applied
            /// to the local player state and the UI is refreshed. Then the one-shot callback runs,
            /// the quest leaves the queue, the counter drops by one and a claim analytics event is
            /// sent with the quest id.
            /// </summary>
            private void ClaimQuestProgressHandler(SFSObject data) {
                Debug.Log(data.GetDump());
                if (!data.ContainsKey("NotPassed")) {
                    int questId = data.GetInt("questID");
                    int rewardAmount = data.GetInt("rewardAmount");
                    // Enum.Parse throws ArgumentException if the reply carries a name that is not
                    // a member of the enum, and the reward is then not applied.
                    RewardClass rewardClass = (RewardClass)Enum.Parse(typeof(RewardClass), data.GetUtfString("rewardClass"));
                    RewardType rewardType = (RewardType)Enum.Parse(typeof(RewardType), data.GetUtfString("rewardType"));

                    switch (rewardClass) {
                        case RewardClass.Resources: {
                                switch (rewardType) {
                                    case RewardType.Gold: {
                                            // Gold is added first and then clamped to the range 0
                                            // to MaxGold. For example, 900 gold plus a 250 reward
                                            // with MaxGold 1000 ends at 1000, while analytics
                                            // still record the full 250.
                                            GameSettings.Instance.Player.PlayerResources.Gold += rewardAmount;
                                            GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Clamp(GameSettings.Instance.Player.PlayerResources.Gold, 0, GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
                                            IslandUIManager.Instance.UpdateUIResources();
                                            Analytics.TrackCurrencyAccrualAnalytics(rewardAmount, "gold", Analytics.AccuralTypes.Earned);
                                            break;
                                        }
                                    case RewardType.Rum: {
                                            // Rum is clamped the same way, against MaxRum.
                                            GameSettings.Instance.Player.PlayerResources.Rum += rewardAmount;
                                            GameSettings.Instance.Player.PlayerResources.Rum = Mathf.Clamp(GameSettings.Instance.Player.PlayerResources.Rum, 0, GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum);
                                            IslandUIManager.Instance.UpdateUIResources();
                                            Analytics.TrackCurrencyAccrualAnalytics(rewardAmount, "rum", Analytics.AccuralTypes.Earned);
                                            break;
                                        }
                                    case RewardType.Crystals: {
											// Crystals are added without any upper clamp.
											GameSettings.Instance.Player.PlayerResources.CrystalMoney += rewardAmount;
											IslandUIManager.Instance.UpdateUIResources();
											Analytics.TrackCurrencyAccrualAnalytics(rewardAmount, "crystals", Analytics.AccuralTypes.Earned);
											break;
									}
								}
                                break;
                            }
                        // Only HeroExperience applies anything under this class. Any other type
                        // here, like unlisted Resources types above, grants nothing but still
                        // finishes the claim below.
                        case RewardClass.Experience: {
                                switch (rewardType) {
                                    case RewardType.HeroExperience: {
                                            // The old total is kept so the experience animation
                                            // can run from it to the new total.
                                            int prevExp = GameSettings.Instance.Player.PlayerCharacter.experience;
                                            GameSettings.Instance.Player.PlayerCharacter.experience += rewardAmount;
                                            
                                            // When the reply includes rewardData, heroLevelsUp is
                                            // added both to the level and to skill points. For
                                            // example, a value of 2 raises the level by 2 and
                                            // grants 2 skill points.
                                            ISFSObject rewardData = data.GetSFSObject("rewardData");
                                            if(rewardData != null) {
                                                int levelUps = rewardData.GetInt("heroLevelsUp");
                                                GameSettings.Instance.Player.PlayerCharacter.level += levelUps;
                                                GameSettings.Instance.Player.PlayerCharacter.skillPoints += levelUps;
                                                
                                                // The level-up display is deferred until the window
                                                // returned by GetLastWindows is disabled. When that
                                                // call returns null, no handler is attached here.
                                                BaseWindow baseWindow = IslandWindowsManager.Instance.GetLastWindows();
                                                if(baseWindow != null) {
                                                    baseWindow.OnWindowDisabled += Instance_OnWindowDisabled;
                                                }                                                
                                            }
                                            IslandUICharacterManager.Instance.SetExpAnim(prevExp, GameSettings.Instance.Player.PlayerCharacter.experience);
                                            break;
                                        }
                                }
                                break;
                            }
                        case RewardClass.Item: {
                                // Item rewards reuse the RewardType name as an InventoryItemType
                                // name. Every item reward type therefore needs an
                                // InventoryItemType member spelled the same way, or Enum.Parse
                                // throws.
                                InventoryItemType itemType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), rewardType.ToString());
                                GameSettings.Instance.Player.PlayerInventory.AddItem(itemType, rewardAmount);
                                break;
                            }
                    }

                    // The callback is cleared after one call, so a later claim never reruns an
                    // earlier caller's handler.
                    if (OnRewardRecived != null) {
                        OnRewardRecived();
                        OnRewardRecived = null;
                    }

                    // The id must still be in the queue, because Dequeue throws for an id that is
                    // absent.
                    this.Dequeue(questId);
                    NotifyReduce();
                    Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.ClaimQuestReward), questId.ToString());
                } else {// task wasn't completed
                }
            }

            /// <summary>
            /// Runs when the window noted during the hero level-up reward is disabled. It passes
            /// HeroLevelUpCloseHandler to the island UI as the callback for when the level-up view
            /// closes.
            /// </summary>
            private void Instance_OnWindowDisabled(BaseWindow sender) {
                IslandUIManager.Instance.ShowHeroLevelUpIfReceived(HeroLevelUpCloseHandler);
            }

            /// <summary>
            /// Clears DisableInputAndAllUI once the level-up view has closed, handing input and UI
            /// back to the player.
            /// </summary>
            private void HeroLevelUpCloseHandler() {
                IslandUIManager.Instance.DisableInputAndAllUI = false;
            }

            /// <summary>
            /// Builds and starts the guidance sequence for one quest. The quest item generates a
            /// queue of tips bound to the shared tip controller, and the controller then runs it.
            /// The id must exist in the model, because Find returns null for unknown ids.
            /// SetUIHandler is called on every show, not only when the controller is created.
            /// </summary>
            public void ShowQuestToolTip(int id) {
                iQuestIem item = this.Find(id);
                if (m_TipController == null) {
                    m_TipController = new QuestsTipController();
                }
                m_TipController.SetUIHandler();
                // The controller is passed in so that each tip can receive its ExecuteQueue method
                // as the continuation that advances to the next step.
                m_TipController.Initialize(item.GenerateShowMeQueue(m_TipController));
                m_TipController.ExecuteQueue();
            }

            /// <summary>
            /// Returns null when no quest has this id.
            /// </summary>
            public iQuestIem Find(int key) {
                return this.m_QuestModel.Find(key);
            }

            /// <summary>
            /// Returns the quest at the model's cursor. With increment true the cursor moves on, so
            /// repeated calls walk the queue in order; with false the same quest comes back again.
            /// Returns null once the cursor is past the end.
            /// </summary>
            public iQuestIem FindNext(bool increment = true) {
                return this.m_QuestModel.FindNext(increment);
            }

            /// <summary>
            /// Removes the id only from the display queue. The item stays in the dictionary, so
            /// Find and GetItems still return it.
            /// </summary>
            public void Dequeue(int id) {
                this.m_QuestModel.Dequeue(id);
            }

            /// <summary>
            /// Rewinds the FindNext cursor to the first queued quest.
            /// </summary>
            public void ResetIndex() {
                this.m_QuestModel.ResetQueueIndex();
            }

            /// <summary>
            /// The cursor is rewound before the window opens, so FindNext calls made afterwards
            /// start from the first queued quest.
            /// </summary>
            public void Show() {
                this.m_QuestModel.ResetQueueIndex();
                IslandWindowsManager.Instance.ShowQuestsWindow();
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.OpenQuestWnd));
            }

            /// <summary>
            /// Needs ShowQuestToolTip to have run at least once, because the tip controller is
            /// created there and is null before.
            /// </summary>
            public void BreakQuestTip() {
                this.m_TipController.BreakQuestTip();
            }

            /// <summary>
            /// Stores the callback and sends the claim; the reply arrives in
            /// ClaimQuestProgressHandler. A second claim made before the first reply replaces the
            /// stored callback.
            /// </summary>
            public void ClaimReward(int key, RewardEventHandler onRewardRecived) {
                OnRewardRecived = onRewardRecived;
                GameSettings.Instance.Player.RequestObtainQuestReward(ClaimQuestProgressHandler, key);
            }

            /// <summary>
            /// True only after SetData has built items and while the queue still holds at least one
            /// quest.
            /// </summary>
            public bool HasData() {
                return this.m_QuestModel.HasData();
            }

            /// <summary>
            /// Live view of every parsed quest, including those already removed from the queue.
            /// </summary>
            public Dictionary<int, iQuestIem>.ValueCollection GetItems() {
                return this.m_QuestModel.GetItems();
            }

            /// <summary>
            /// False while no tip controller exists; otherwise the controller's own answer.
            /// </summary>
            public bool IsShpwingToolTip() {
                return this.m_TipController == null ? false : this.m_TipController.IsShpwingToolTip();
            }

            /// <summary>
            /// Public route to raise the counter by one and fire OnQuestNotifyIncreased.
            /// </summary>
            public void NotifyIncreaseAndShow() {
                NotifyIncrease();
            }

            private void NotifyIncrease() {
                this.m_NotifyCompleteQuestsCount ++;
                if (OnQuestNotifyIncreased != null) {
                    OnQuestNotifyIncreased();
                }
            }

            /// <summary>
            /// If a claim arrives with the counter already at 0, the clamp keeps it at 0 rather
            /// than -1.
            /// </summary>
            private void NotifyReduce() {
                this.m_NotifyCompleteQuestsCount --;
                this.m_NotifyCompleteQuestsCount = this.m_NotifyCompleteQuestsCount < 0 ? 0 : this.m_NotifyCompleteQuestsCount;
            }

            /// <summary>
            /// Runs before every recount, so the counter always reflects a fresh scan.
            /// </summary>
            private void NotifyClear() {
                this.m_NotifyCompleteQuestsCount = 0;
            }
        }

        /// <summary>
        /// Default iQuestsModel. SetData fills three structures: the common fields of each quest by
        /// id, the typed quest items by id, and a list of ids ordered by each quest's Order, which
        /// serves as the display queue. SetProgress drops quests whose reward is already taken from
        /// that list, and Dequeue drops claimed ones. FindNext walks the list with a cursor.
        /// </summary>
        private class PlayerQuests : iQuestsModel {
            /// <summary>
            /// Filled from questsData first, so that each typed section can look up a quest's
            /// common fields by id.
            /// </summary>
            private System.Collections.Generic.Dictionary<int, QuestBaseData> m_QuestBaseData;
            /// <summary>
            /// One QuestItem subclass instance per entry in the typed sections, keyed by quest id.
            /// </summary>
            private System.Collections.Generic.Dictionary<int, iQuestIem> m_Items;
            /// <summary>
            /// Quest ids in display order: slot n holds the quest whose Order is n + 1.
            /// </summary>
            private System.Collections.Generic.List<int> m_ItemsQueue;
            /// <summary>
            /// Cursor used by FindNext and reset to 0 by ResetQueueIndex.
            /// </summary>
            private int m_QueueIndex;

            /// <summary>
            /// Holds the fields every quest carries between the two parsing passes of SetData; it
            /// is not used after the items are built.
            /// </summary>
            private struct QuestBaseData {
                private QuestType m_Type;
                private RewardClass m_RewardClass;
                private RewardType m_RewardType;
                private int m_ID;
                private int m_Order;
                private int m_RewardAmount;

                public QuestBaseData(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount) {
                    this.m_Type = type;
                    this.m_RewardClass = rewardClass;
                    this.m_RewardType = rewardType;
                    this.m_ID = id;
                    this.m_Order = order;
                    this.m_RewardAmount = rewardAmount;
                }

                public QuestType Type {
                    get {
                        return this.m_Type;
                    }
                }

                public RewardClass RClass {
                    get {
                        return this.m_RewardClass;
                    }
                }

                public RewardType RType {
                    get {
                        return this.m_RewardType;
                    }
                }

                public int ID {
                    get {
                        return this.m_ID;
                    }
                }

                public int Order {
                    get {
                        return this.m_Order;
                    }
                }

                public int RewardAmount {
                    get {
                        return this.m_RewardAmount;
                    }
                }
            }

            public PlayerQuests() {

            }

            /// <summary>
            /// Parses in two passes. First every entry of questsData goes into m_QuestBaseData.
            /// Then each typed section builds the matching QuestItem subclass, adding its own
            /// fields to the common ones looked up by questID. A typed entry whose id is missing
            /// from questsData throws KeyNotFoundException. An id repeated within or across
            /// sections throws ArgumentException from Dictionary.Add. A quest listed only in
            /// questsData gets no item and is not queued.
            /// </summary>
            public void SetData(ISFSObject data) {
                ISFSArray questsData = data.GetSFSArray("questsData");
                if (questsData != null) {
                    // Both dictionaries are replaced, so a second SetData discards the earlier
                    // quests and their progress.
                    this.m_Items = new Dictionary<int, iQuestIem>();

                    this.m_QuestBaseData = new Dictionary<int, QuestBaseData>();
                    foreach (SFSObject questNode in questsData) {
                        int id = questNode.GetInt("id");
                        int order = questNode.GetInt("order");
                        int rewardAmount = questNode.GetInt("rewardAmount");
                        QuestType type = (QuestType)Enum.Parse(typeof(QuestType), questNode.GetUtfString("questType"));
                        RewardClass rClass = (RewardClass)Enum.Parse(typeof(RewardClass), questNode.GetUtfString("rewardClass"));
                        RewardType rType = (RewardType)Enum.Parse(typeof(RewardType), questNode.GetUtfString("rewardType"));

                        this.m_QuestBaseData.Add(id, new QuestBaseData(type, rClass, rType, id, order, rewardAmount));
                    }

                    // Each typed section is optional, and a missing key simply skips that kind of
                    // quest.
                    if (data.ContainsKey("shipsUpgradesQuests")) {
                        ISFSArray questsNodeList = data.GetSFSArray("shipsUpgradesQuests");
                        foreach (SFSObject questNode in questsNodeList) {
                            int id = questNode.GetInt("questID");
                            int upgradeLvl = questNode.GetInt("upgradeLevel");
                            UpgradeTypes upgradeType = (UpgradeTypes)Enum.Parse(typeof(UpgradeTypes), questNode.GetUtfString("upgradeType"));
                            ShipTypes shipType = (ShipTypes)Enum.Parse(typeof(ShipTypes), questNode.GetUtfString("shipType"));

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            // Ship upgrade quests add the upgrade type, ship type and target
                            // upgrade level.
                            this.m_Items.Add(id, new QuestItem_ShipsUpgrades(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, upgradeType, shipType, upgradeLvl));
                        }
                    }

                    if (data.ContainsKey("shipsQuests")) {
                        ISFSArray questsNodeList = data.GetSFSArray("shipsQuests");
                        foreach (SFSObject questNode in questsNodeList) {
                            int id = questNode.GetInt("questID");
                            int lvl = questNode.GetInt("level");
                            ShipTypes shipType = (ShipTypes)Enum.Parse(typeof(ShipTypes), questNode.GetUtfString("shipType"));

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            // Ship quests add the ship type and a level, which is the quest's
                            // target value.
                            this.m_Items.Add(id, new QuestItem_ShipsQuests(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, shipType, lvl));
                        }
                    }


                    if (data.ContainsKey("resourcesQuests")) {
                        ISFSArray questsNodesList = data.GetSFSArray("resourcesQuests");
                        foreach (SFSObject questNode in questsNodesList) {
                            int id = questNode.GetInt("questID");
                            int amount = questNode.GetInt("amount");
                            ResourceTypes resType = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), questNode.GetUtfString("resourceType"));

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            this.m_Items.Add(id, new QuestItem_ResourcesQuests(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, amount, resType));
                        }
                    }

                    if (data.ContainsKey("progressQuests")) {
                        ISFSArray questsNodesList = data.GetSFSArray("progressQuests");
                        foreach (SFSObject questNode in questsNodesList) {
                            int id = questNode.GetInt("questID");
                            int progress = questNode.GetInt("progress");

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            // Progress quests carry only the target value itself.
                            this.m_Items.Add(id, new QuestItem_ProgressQuests(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, progress));
                        }
                    }

                    if (data.ContainsKey("itemsQuests")) {
                        ISFSArray questsNodesList = data.GetSFSArray("itemsQuests");
                        foreach (SFSObject questNode in questsNodesList) {
                            int id = questNode.GetInt("questID");
                            int itemsCount = questNode.GetInt("itemCount");
                            InventoryItemType itemType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), questNode.GetUtfString("itemType"));

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            this.m_Items.Add(id, new QuestItem_ItemsQuests(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, itemsCount, itemType));
                        }
                    }

                    if (data.ContainsKey("missionsQuests")) {
                        ISFSArray questsNodesList = data.GetSFSArray("missionsQuests");
                        foreach (SFSObject questNode in questsNodesList) {
                            int id = questNode.GetInt("questID");
                            RegionTypes regionType = (RegionTypes)Enum.Parse(typeof(RegionTypes), questNode.GetUtfString("regionType"));
                            MissionTypes missionType = (MissionTypes)Enum.Parse(typeof(MissionTypes), questNode.GetUtfString("missionType"));
                            int missionNum = questNode.GetInt("missionNum");

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            // Mission quests keep missionNum as both the mission index and the
                            // target value.
                            this.m_Items.Add(id, new QuestItem_MissionsQuests(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, regionType, missionType, missionNum));
                        }
                    }

                    if (data.ContainsKey("buildingsQuests")) {
                        ISFSArray questsNodesList = data.GetSFSArray("buildingsQuests");
                        foreach (SFSObject questNode in questsNodesList) {
                            int id = questNode.GetInt("questID");
                            StructureTypes sType = (StructureTypes)Enum.Parse(typeof(StructureTypes), questNode.GetUtfString("buildingType"));
                            int lvl = questNode.GetInt("level");

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            this.m_Items.Add(id, new QuestItem_BuildingsQuests(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, sType, lvl));
                        }
                    }

                    if (data.ContainsKey("activeSkillsQuests")) {
                        ISFSArray questsNodesList = data.GetSFSArray("activeSkillsQuests");
                        foreach (SFSObject questNode in questsNodesList) {
                            int id = questNode.GetInt("questID");
                            int useCount = questNode.GetInt("useCount");
                            SkillTypes sType = (SkillTypes)Enum.Parse(typeof(SkillTypes), questNode.GetUtfString("skillType"));

                            QuestBaseData data2Use = this.m_QuestBaseData[id];
                            this.m_Items.Add(id, new QuestItem_ActiveSkillsQuests(data2Use.Type, data2Use.RClass, data2Use.RType, data2Use.ID, data2Use.Order, data2Use.RewardAmount, useCount, sType));
                        }
                    }
                }


                // The queue starts with one slot per item, each holding 0, and every item then
                // writes its ID at position Order - 1. For orders 1, 2 and 3 the ids land in slots
                // 0, 1 and 2. Orders must lie between 1 and the item count. An order of 0 or above
                // the count throws ArgumentOutOfRangeException, which is logged with the queue
                // size and rethrown. When two items share an order, one overwrites the other and
                // the unwritten slot keeps 0.
                this.m_ItemsQueue = new List<int>(new int[this.m_Items.Count]);
                try {
                    foreach (iQuestIem qi in this.m_Items.Values) {
                        this.m_ItemsQueue[qi.Order - 1] = qi.ID;
                    }
                } catch (System.ArgumentOutOfRangeException) {
                    Debug.LogError("Try to add item but queue size is to small (" + this.m_ItemsQueue.Count + ")");
                    throw;
                }
            }

            /// <summary>
            /// Each entry replaces a quest's state through MergeProgress. Its questID must belong
            /// to a parsed item, or the dictionary indexer throws KeyNotFoundException.
            /// </summary>
            public void SetProgress(ISFSArray data) {
                foreach (ISFSObject questProgress in data) {
                    this.m_Items[questProgress.GetInt("questID")].MergeProgress(questProgress.GetInt("reachedValue"));
                }

                // Removes quests whose reward is already obtained. RewardObtained starts true and
                // only MergeProgress clears it, so only quests that have ever received progress
                // stay queued. For example, with queue [4, 8, 2] and progress only for 8, the
                // queue becomes [8]. The index steps back after each removal so that the id that
                // slid into the slot is checked too.
                for (int idx = 0; idx < m_ItemsQueue.Count; idx++) {
                    if (m_Items[m_ItemsQueue[idx]].RewardObtained) {
                        this.m_ItemsQueue.RemoveAt(idx);
                        idx--;
                    }
                }
            }

            /// <summary>
            /// The ContainsKey check makes an unknown id return null instead of throwing.
            /// </summary>
            public iQuestIem Find(int key) {
                if (this.m_Items.ContainsKey(key)) {
                    return this.m_Items[key];
                }

                return null;
            }

            /// <summary>
            /// The post-increment reads the id at the cursor and advances it, and with increment
            /// false the cursor is moved back, so the call only peeks. Past the end, the list
            /// indexer throws after the cursor has already advanced, and the catch returns null.
            /// The cursor stays advanced, so later calls keep returning null until ResetQueueIndex.
            /// The bare catch turns any other failure into null as well.
            /// </summary>
            public iQuestIem FindNext(bool increment) {
                try {
                    var curItem = this.m_Items[ this.m_ItemsQueue[this.m_QueueIndex++] ];
                    if (!increment) {
                        this.m_QueueIndex--;
                    }
                    return curItem;
                } catch {
                    return null;
                }
            }

            public void ResetQueueIndex() {
                this.m_QueueIndex = 0;
            }

            public void Dequeue(int id) {
                // IndexOf gives -1 for an id not in the queue, and RemoveAt(-1) throws
                // ArgumentOutOfRangeException, so each id can be dequeued only once.
                this.m_ItemsQueue.RemoveAt(this.m_ItemsQueue.IndexOf(id));
            }

            public Dictionary<int, iQuestIem>.ValueCollection GetItems() {
                return this.m_Items.Values;
            }

            /// <summary>
            /// Checks at most the first three queued quests and calls the handler once for each
            /// that is complete. A queue of two checks two, and an empty queue calls nothing.
            /// </summary>
            public void NotifyAboutCompleteQuests(Action isCompleteHandler) {
                int count = this.m_ItemsQueue.Count > 3 ? 3 : this.m_ItemsQueue.Count;
                for (int i = 0; i < count; i++) {
                    if(this.m_Items[this.m_ItemsQueue[i]].IsComplete) {
                        isCompleteHandler();
                    }
                }
            }

            /// <summary>
            /// False before SetData has run, and also once claims or SetProgress have emptied the
            /// queue.
            /// </summary>
            public bool HasData() {
                if (this.m_Items == null || this.m_ItemsQueue == null) {
                    return false;
                }
                return this.m_Items.Count > 0 && this.m_ItemsQueue.Count > 0;
            }
        }

        /// <summary>
        /// Contract that QuestsController relies on, so any model passed to its constructor must
        /// supply all of these operations.
        /// </summary>
        public interface iQuestsModel {
            void SetData(ISFSObject data);

            void SetProgress(ISFSArray data);

            iQuestIem Find(int index);

            iQuestIem FindNext(bool increment);

            void ResetQueueIndex();

            void Dequeue(int id);

            void NotifyAboutCompleteQuests(Action isCompleteHandler);

            bool HasData();

            Dictionary<int, iQuestIem>.ValueCollection GetItems();
        }

        #region quest items

        /// <summary>
        /// Common base for every quest kind. Progress is a single integer state compared against
        /// the target each subclass returns from StateValue. Each subclass also supplies the
        /// localized description and the guidance tip queue.
        /// </summary>
        public abstract class QuestItem : iQuestIem {
            public abstract string QuestDescription();

            public abstract Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController);

            protected abstract int StateValue();

            protected QuestType m_Type;
            protected RewardClass m_RewardClass;
            protected RewardType m_RewardType;
            /// <summary>
            /// The value -1 marks an unset field; the constructor sets all three.
            /// </summary>
            protected int m_ID = -1;
            protected int m_Order = -1;
            protected int m_RewardAmount = -1;
            protected bool m_IsComplete;
            /// <summary>
            /// Starts true, so a quest that never receives progress counts as already rewarded and
            /// PlayerQuests.SetProgress drops it from the queue. MergeProgress sets it to false.
            /// </summary>
            protected bool m_RewardObtained = true;
            /// <summary>
            /// Last state reported by the server. MergeProgress replaces it rather than adding to
            /// it.
            /// </summary>
            protected int m_CurState;

            public QuestItem(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount) {
                this.m_Type = type;
                this.m_RewardClass = rewardClass;
                this.m_RewardType = rewardType;
                this.m_ID = id;
                this.m_Order = order;
                this.m_RewardAmount = rewardAmount;
            }

            public QuestType Type {
                get {
                    return this.m_Type;
                }
            }

            public RewardClass RClass {
                get {
                    return this.m_RewardClass;
                }
            }

            public RewardType RType {
                get {
                    return this.m_RewardType;
                }
            }

            public int ID {
                get {
                    return this.m_ID;
                }
            }

            public int Order {
                get {
                    return this.m_Order;
                }
            }

            public int RewardAmount {
                get {
                    return this.m_RewardAmount;
                }
            }

            public bool IsComplete {
                get {
                    return this.m_IsComplete;
                }
                // The setter is public through iQuestIem, so completion can also be set from
                // outside MergeProgress.
                set {
                    this.m_IsComplete = value;
                }
            }

            public bool RewardObtained {
                get {
                    return this.m_RewardObtained;
                }
            }

            /// <summary>
            /// Returns a pair of current state and target. Several subclasses override it to shift
            /// or replace these numbers for display.
            /// </summary>
            public virtual KeyValuePair<int, int> QuestProgress() {
                return new KeyValuePair<int, int>(this.m_CurState, StateValue());
            }

            /// <summary>
            /// Stores the state, marks the reward as not yet obtained, and sets IsComplete once the
            /// state reaches the target. IsComplete is never cleared here. For example, with target
            /// 5 and states 3, then 5, then 4, the quest becomes complete on the second call and
            /// stays complete after the third.
            /// </summary>
            public void MergeProgress(int state) {
                this.m_CurState = state;
                this.m_RewardObtained = false;
                if (this.m_CurState >= StateValue()) {
                    this.m_IsComplete = true;
                }
            }
        }

        /// <summary>
        /// Quest to upgrade one parameter of a ship type to a level. Through iProgressWithTime it
        /// also reports the timer of a matching upgrade in progress.
        /// </summary>
        private class QuestItem_ShipsUpgrades : QuestItem, iProgressWithTime {
            private UpgradeTypes m_UpgradeType;
            private ShipTypes m_ShipType;
            private int m_UpgradeLvl;

            public QuestItem_ShipsUpgrades(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, UpgradeTypes upgradeType, ShipTypes shipType, int upgradeLvl) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_UpgradeType = upgradeType;
                this.m_ShipType = shipType;
                this.m_UpgradeLvl = upgradeLvl;
            }

            public override string QuestDescription() {
                // The displayed level is m_UpgradeLvl + 1, the same shift QuestProgress applies.
                return string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), LocalizationManager.GetText(this.m_UpgradeType.ToString()), LocalizationManager.GetText(this.m_ShipType.ToString()), this.m_UpgradeLvl + 1);
            }

            /// <summary>
            /// Both numbers are shifted up by one, so state 2 with target level 4 shows as 3 of 5.
            /// </summary>
            public override KeyValuePair<int, int> QuestProgress() {
                return new KeyValuePair<int, int>(this.m_CurState + 1, this.StateValue() + 1);
            }

            /// <summary>
            /// Returns seconds left and total seconds only when the upgrade in progress matches all
            /// three fields: the ship's type, the upgrade type and the level. Otherwise it returns
            /// (-1, 0).
            /// </summary>
            public KeyValuePair<int, int> GetTimeProgress() {
                if (ShipUpgrater.Instance.isAnyShipUpgrading) {
                    int shipID = ShipUpgrater.Instance.UpgradingUnitId;
                    UnitData ud = GameSettings.Instance.Player.GetUnit(shipID);
                    if (ud.shipType == this.m_ShipType && ShipUpgrater.Instance.UpgradingType == this.m_UpgradeType && ShipUpgrater.Instance.UpgradingLevel == this.m_UpgradeLvl) {
                        return new KeyValuePair<int, int>((int)ShipUpgrater.Instance.UpgradeTimeLeft.TotalSeconds, (int)ShipUpgrater.Instance.TotalUpgradeTime.TotalSeconds);
                    }
                }

                return new KeyValuePair<int, int>(-1, 0);
            }

            protected override int StateValue() {
                return this.m_UpgradeLvl;
            }

            /// <summary>
            /// Adds steps only while no ship is being repaired or upgraded; otherwise the queue is
            /// empty and no guidance runs. The steps are the shipyard, its menu item at menuIndex,
            /// the ship of this type, the button for this parameter, and the money upgrade button.
            /// </summary>
            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;
                if (!ShipUpgrater.Instance.isAnyShipRepairing && !ShipUpgrater.Instance.isAnyShipUpgrading) {
                    // Index 3 when the shipyard's NextGrade is set, otherwise 2. It is captured
                    // now, when the queue is built, not when the step runs.
                    int menuIndex = Shipyard.Instance.NextGrade ? 3 : 2;
                    tip = new QuestTip_Structure(tipController.ExecuteQueue, Shipyard.Instance.gameObject);
                    queue.Enqueue(tip);
                    // The wait condition and the target are lambdas. They are evaluated when the
                    // tip calls them, after earlier steps have changed the UI, rather than at
                    // build time.
                    tip = new QuestTip_UIWaitable(() => UIShipUpgrade.Instance.ShipSelection.CellsList.Count == 0, tipController.ExecuteQueue, null, () => Shipyard.Instance.MenuList[menuIndex]);
                    queue.Enqueue(tip);
                    tip = new QuestTip_UpgradeShip_SelectShip(this.m_ShipType, tipController.ExecuteQueue);
                    queue.Enqueue(tip);
                    tip = new QuestTip_UI(tipController.ExecuteQueue,
                                          () => {
                                              return OnUnitSelect();
                                          }
                                         );
                    queue.Enqueue(tip);

                    tip = new QuestTip_UI(tipController.ExecuteQueue,
                                          () => {
                                              return UIShipUpgrade.Instance.UpgradeButtonMoney.gameObject;
                                          }
                                         );
                    queue.Enqueue(tip);
                }

                return queue;
            }

            /// <summary>
            /// Points at the button for this quest's parameter only when the selected unit is at
            /// full health, and returns null otherwise. The button is found by casting
            /// m_UpgradeType to an index into UpgradeButtons, so that array must follow the enum
            /// order.
            /// </summary>
            private GameObject OnUnitSelect() {
                if (UIShipUpgrade.Instance.SelectedUnit.currentHealth == UIShipUpgrade.Instance.SelectedUnit.health) {
                    return UIShipUpgrade.Instance.UpgradeButtons[(int)m_UpgradeType].ClickHandler.gameObject;
                }
                return null;
            }
        }

        /// <summary>
        /// Ship quests keyed by ship type and level. The guidance depends on the quest type:
        /// ConstructShip, UpgradeShipPassiveSkill or ReachShipLvl, with an empty queue for any
        /// other type.
        /// </summary>
        private class QuestItem_ShipsQuests : QuestItem, iProgressWithTime {
            private ShipTypes m_ShipType;
            private int m_Lvl;

            public QuestItem_ShipsQuests(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, ShipTypes shipType, int lvl) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_ShipType = shipType;
                this.m_Lvl = lvl;
            }

            public override string QuestDescription() {
                // ReachShipLvl text takes the level first and the ship name second; the other
                // types pass them in the reverse order.
                if (m_Type == QuestType.ReachShipLvl) {
                    return string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), this.m_Lvl, LocalizationManager.GetText(this.m_ShipType.ToString()));
                }
                return string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), LocalizationManager.GetText(this.m_ShipType.ToString()), this.m_Lvl);
            }

            public override KeyValuePair<int, int> QuestProgress() {
                // For ReachShipLvl, progress is always shown as 0 of 1, whatever the stored state.
                if (m_Type == QuestType.ReachShipLvl) {
                    return new KeyValuePair<int, int>(0, 1);
                }
                return base.QuestProgress();
            }

            /// <summary>
            /// Returns the build timer as seconds left and total seconds while a ship of this type
            /// is being built, otherwise (-1, 0).
            /// </summary>
            public KeyValuePair<int, int> GetTimeProgress() {
                if (ShipBuilder.Instance.IsAnyShipBuilding && ShipBuilder.Instance.BuildUnitType == this.m_ShipType) {
                    return new KeyValuePair<int, int>((int)ShipBuilder.Instance.TimeLeft.TotalSeconds, (int)ShipBuilder.Instance.TotalBuildTime.TotalSeconds);
                }

                return new KeyValuePair<int, int>(-1, 0);
            }

            protected override int StateValue() {
                return this.m_Lvl;
            }

            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                switch (m_Type) {
                    case QuestType.ConstructShip: {
                            queue = this.CreateConstructShipQueue(tipController);
                            break;
                        }
                    case QuestType.UpgradeShipPassiveSkill: {
                            queue = this.CreateUpgradeShipPassiveSkillQueue(tipController);
                            break;
                        }
                    case QuestType.ReachShipLvl: {
                            queue = this.CreateReachShipLvlQueue(tipController);
                            break;
                        }
                }

                return queue;
            }

            /// <summary>
            /// Guidance is offered only while the player owns fewer than three ships of this type
            /// and no ship is being built; otherwise the queue is empty.
            /// </summary>
            private Queue<iQuestTip> CreateConstructShipQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                int unitsCount = 0;
                foreach (UnitData ud in GameSettings.Instance.Player.PlayerUnits.Values) {
                    if (ud.shipType == this.m_ShipType) {
                        unitsCount++;
                    }
                }

                if (unitsCount < 3 && !ShipBuilder.Instance.IsAnyShipBuilding) {
                    // Index 2 when NextGrade is set, otherwise 1: one lower than the index the
                    // upgrade path uses for the same shipyard.
                    int menuIndex = Shipyard.Instance.NextGrade ? 2 : 1;
                    tip = new QuestTip_Structure(tipController.ExecuteQueue, Shipyard.Instance.gameObject);
                    queue.Enqueue(tip);
                    tip = new QuestTip_UIWaitable(() => UIShipShop.Instance.ShipSelection.CellsList.Count == 0, tipController.ExecuteQueue, null, () => Shipyard.Instance.MenuList[menuIndex]);
                    queue.Enqueue(tip);
                    tip = new QuestTip_BuildShip_Select(this.m_ShipType, tipController.ExecuteQueue);
                    queue.Enqueue(tip);

                    tip = new QuestTip_UI(tipController.ExecuteQueue,
                                          () => {
                                              return BuildMoneyButton();
                                          }
                                         );
                    queue.Enqueue(tip);
                }

                return queue;
            }

            /// <summary>
            /// Returns null while the money build button is inactive.
            /// </summary>
            private GameObject BuildMoneyButton() {
                if(UIShipShop.Instance.BuildMoneyButton.gameObject.activeSelf) {
                    return UIShipShop.Instance.BuildMoneyButton.gameObject;
                }

                return null;
            }

            /// <summary>
            /// Needs a Laboratory in the scene and no skill upgrade in progress. The skill entry is
            /// chosen by casting the ship type to an index into SkillsList, so that list must
            /// follow the ShipTypes order.
            /// </summary>
            private Queue<iQuestTip> CreateUpgradeShipPassiveSkillQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                if (Laboratory.Instance != null && !SkillUpgrader.Instance.SkillIsUpgrading) {
                    int menuIndex = Laboratory.Instance.NextGrade ? 2 : 1;
                    tip = new QuestTip_Structure(tipController.ExecuteQueue, Laboratory.Instance.gameObject);
                    queue.Enqueue(tip);
                    tip = new QuestTip_UIWaitable(() => IslandLaboratory.Instance == null, tipController.ExecuteQueue, null, () => Laboratory.Instance.MenuList[menuIndex]);
                    queue.Enqueue(tip);
                    tip = new QuestTip_UI(tipController.ExecuteQueue,
                                          () => {
                                              return IslandLaboratory.Instance.SkillsList[(int)this.m_ShipType].gameObject;
                                          }
                                         );
                    queue.Enqueue(tip);
                    tip = new QuestTip_UI(tipController.ExecuteQueue,
                                          () => {
                                              return IslandLaboratory.Instance.Buy.gameObject;
                                          }
                                         );
                    queue.Enqueue(tip);
                }
                return queue;
            }

            /// <summary>
            /// If one of TipManager's pre-battle tips can be shown, every window is closed, that
            /// tip is shown, and an empty queue is returned, so no quest steps run. Otherwise the
            /// steps are the attack button, the PvE entry, the single mission and Play.
            /// </summary>
            private Queue<iQuestTip> CreateReachShipLvlQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                if (TipManager.Instance.CanShowUnitsToAttackAvailableToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowUnitsToAttackAvailableToolTip();
                    return queue;
                }
                if (TipManager.Instance.CanShowRepairShipsBeforeBattleToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowRepairShipsBeforeBattleToolTip();
                    return queue;
                }

                tip = new QuestTip_UIWaitable(() => SelectBattleType.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Attack.gameObject);
                queue.Enqueue(tip);
                tip = new QuestTip_UIWaitable(() => !SelectMission.Instance.IsInit, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVEData.ActionButton.gameObject);
                queue.Enqueue(tip);

                // Targets the single mission. The ExecuteFunc assigned just below also focuses
                // smoothly on that mission when the step executes.
                tip = new QuestTip_UI(tipController.ExecuteQueue,
                                    () => {
                                        return SelectMission.Instance.TargetSingleMission();
                                    }
                                    );


                ((QuestTip_UI)tip).ExecuteFunc = () => { SelectMission.Instance.SmoothFocusOnSingleMission(); };
                queue.Enqueue(tip);
                tip = new QuestTip_UI(tipController.ExecuteQueue,
                                  () => {
                                      return SelectMission.Instance.Play.gameObject;
                                  }
                                 );
                queue.Enqueue(tip);

                return queue;
            }
        }

        /// <summary>
        /// Quest to collect a resource. The guidance leads to the first building that matches the
        /// resource type.
        /// </summary>
        private class QuestItem_ResourcesQuests : QuestItem {
            private int m_Amount;
            private ResourceTypes m_ResType;

            public QuestItem_ResourcesQuests(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, int amount, ResourceTypes resType) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_Amount = amount;
                this.m_ResType = resType;
            }

            public override string QuestDescription() {
                // The resource's localization key is its type name followed by "Resource".
                return string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), LocalizationManager.GetText(this.m_ResType.ToString() + "Resource"));
            }

            protected override int StateValue() {
                return this.m_Amount;
            }

            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();

                IslandBuilding building = null;

                // Gold maps to Villa and Rum to RumFactory. Any other resource type keeps
                // StructureTypes.Max, and guidance then appears only if some building reports that
                // type.
                StructureTypes sType = StructureTypes.Max;
                switch (this.m_ResType) {
                    case ResourceTypes.Gold: {
                            sType = StructureTypes.Villa;
                            break;
                        }
                    case ResourceTypes.Rum: {
                            sType = StructureTypes.RumFactory;
                            break;
                        }
                }

                // The search stops at the first matching building in BuildingsInScene.
                foreach(IslandBuilding ib in IslandManager.Instance.BuildingsInScene.Values) {
                    if (ib.CurBuildingType == sType) {
                        building = ib;
                        break;
                    }
                }

                if (building != null) {
                    iQuestTip tip = new QuestTip_Structure_ResourceStructure(tipController.ExecuteQueue, building.gameObject);
                    queue.Enqueue(tip);

                    ResourceStructure rStructure = building.GetComponent<ResourceStructure>();
                    // The menu step at MenuList[2] is added only when the building has a
                    // ResourceStructure component whose CollectResourceButton is null.
                    if(rStructure != null && rStructure.CollectResourceButton == null) {
                        tip = new QuestTip_UI(tipController.ExecuteQueue,
                                              () => {
                                                  return rStructure.MenuList[2];
                                              }
                                             );
                        queue.Enqueue(tip);
                    }
                }

                return queue;
            }
        }

        /// <summary>
        /// Quests that track a single counter, such as hero level or guild actions. The guidance
        /// depends on the quest type, with an empty queue for types not listed in the switch.
        /// </summary>
        private class QuestItem_ProgressQuests : QuestItem {
            private int m_Progress;

            public QuestItem_ProgressQuests(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, int progress) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_Progress = progress;
            }

            public override KeyValuePair<int, int> QuestProgress() {
                // For ReachHeroLvl the current value is the hero's live level, not the last state
                // the server reported.
                if (m_Type == QuestType.ReachHeroLvl) {
                    return new KeyValuePair<int, int>(GameSettings.Instance.Player.PlayerCharacter.level, StateValue());
                }

                return base.QuestProgress();
            }

            public override string QuestDescription() {
                // The target value is passed as the first format argument and an empty string as
                // the second.
                return string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), this.m_Progress, string.Empty);
            }

            protected override int StateValue() {
                return this.m_Progress;
            }

            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                switch (m_Type) {
                    case QuestType.ReachHeroLvl: {
                            queue = this.CreateReachHeroLvlQueue(tipController);
                            break;
                        }
                    case QuestType.UseRevenge: {
                            queue = this.CreateUseRevengeQueue(tipController);
                            break;
                        }
                    case QuestType.JoinGuild: {
                            queue = this.CreateJoinGuildQueue(tipController);
                            break;
                        }
                    case QuestType.ReceiveGuildShip: {
                            queue = this.CreateReceiveGuildShipQueue(tipController);
                            break;
                        }
                    case QuestType.SendGuildShip: {
                            queue = this.CreateSendGuildShipQueue(tipController);
                            break;
                        }
                    case QuestType.UseGuildShip: {
                            queue = this.CreateUseGuildShipQueue(tipController);
                            break;
                        }
                }

                return queue;
            }

            /// <summary>
            /// Uses the same pre-battle tip check as the other battle quests, then the attack
            /// button, the PvE entry and Play. The second step waits on SelectMission.Instance
            /// being set rather than on IsInit.
            /// </summary>
            private Queue<iQuestTip> CreateReachHeroLvlQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;
                if (TipManager.Instance.CanShowUnitsToAttackAvailableToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowUnitsToAttackAvailableToolTip();
                    return queue;
                }
                if (TipManager.Instance.CanShowRepairShipsBeforeBattleToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowRepairShipsBeforeBattleToolTip();
                    return queue;
                }

                tip = new QuestTip_UIWaitable(() => SelectBattleType.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Attack.gameObject);
                queue.Enqueue(tip);
                tip = new QuestTip_UIWaitable(() => SelectMission.Instance == null, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVEData.ActionButton.gameObject);
                queue.Enqueue(tip);

                tip = new QuestTip_UI(tipController.ExecuteQueue,
                                      () => {
                                          return SelectMission.Instance.Play.gameObject;
                                      }
                                     );
                queue.Enqueue(tip);

                return queue;
            }

            private Queue<iQuestTip> CreateUseRevengeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                // The first step waits until the report list has loaded after the report button is
                // pressed.
                tip = new QuestTip_UIWaitable(() => !IslandReportManager.Instance.IsLoaded, tipController.ExecuteQueue, IslandUIManager.Instance.Report.gameObject);
                queue.Enqueue(tip);

                tip = new QuestTip_UI(tipController.ExecuteQueue,
                                      () => {
                                          return UseRevengeFindTarget();
                                      }
                                     );
                queue.Enqueue(tip);

                return queue;
            }

            /// <summary>
            /// Returns the menu button of the first report item whose WasRevanged flag is set, or
            /// null when none is.
            /// </summary>
            private GameObject UseRevengeFindTarget() {
                GameObject go = null;
                foreach (IslandReportItem iri in IslandReportManager.Instance.ReportList) {
                    if (iri.WasRevanged) {
                        go = iri.MenuButton.gameObject;
                        break;
                    }
                }
                return go;
            }

            /// <summary>
            /// Without a Tavern, shows a message asking to build the building named by the
            /// "Buildings" key for StructureTypes.Guild. When a Tavern exists but the player is
            /// already in a guild, the queue is empty.
            /// </summary>
            private Queue<iQuestTip> CreateJoinGuildQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                if (Tavern.Instance != null) {
                    if (!GameSettings.Instance.Player.IsInGuild) {
                        // The Tavern menu item is at index 2 when NextGrade is set, otherwise 1.
                        int menuIndex = Tavern.Instance.NextGrade ? 2 : 1;
                        tip = new QuestTip_Structure(tipController.ExecuteQueue, Tavern.Instance.gameObject);
                        queue.Enqueue(tip);

                        tip = new QuestTip_UI(tipController.ExecuteQueue,
                                              () => {
                                                  return Tavern.Instance.MenuList[menuIndex];
                                              }
                                             );
                        queue.Enqueue(tip);
                    }
                } else {
                    WindowsManager.Instance.MessageStringController.ShowString(StringsType.ReqToBuild, LocalizationManager.GetText("Buildings" + StructureTypes.Guild.ToString()), WindowsManager.Instance.InstantiateRoot);
                }
                    

                return queue;
            }

            /// <summary>
            /// Needs a Tavern and guild membership. Each missing condition shows its own message
            /// and leaves the queue empty.
            /// </summary>
            private Queue<iQuestTip> CreateReceiveGuildShipQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                if (Tavern.Instance != null) {
                    if (GameSettings.Instance.Player.IsInGuild) {
                        int menuIndex = Tavern.Instance.NextGrade ? 2 : 1;
                        tip = new QuestTip_Structure(tipController.ExecuteQueue, Tavern.Instance.gameObject);
                        queue.Enqueue(tip);

                        tip = new QuestTip_UIWaitable(() => IslandRequestReinforcement.Instance == null, tipController.ExecuteQueue, null, () => Tavern.Instance.MenuList[menuIndex]);
                        queue.Enqueue(tip);
                        tip = new QuestTip_UI(tipController.ExecuteQueue,
                                              () => {
                                                  return IslandRequestReinforcement.Instance.SendButton.gameObject;
                                              }
                                             );
                        queue.Enqueue(tip);

                    } else {
                        WindowsManager.Instance.MessageStringController.ShowString(StringsType.ReqToEnterGuild, string.Empty, WindowsManager.Instance.InstantiateRoot);
                    }
                } else {
                    WindowsManager.Instance.MessageStringController.ShowString(StringsType.ReqToBuild, LocalizationManager.GetText("Buildings" + StructureTypes.Guild.ToString()), WindowsManager.Instance.InstantiateRoot);
                }

                return queue;
            }

            /// <summary>
            /// Has no steps. It opens the chat with only the guild tab active and returns an empty
            /// queue.
            /// </summary>
            private Queue<iQuestTip> CreateSendGuildShipQueue(QuestsTipController tipController) {
                ChatManager.Instance.Show();
                ChatManager.Instance.TabGlobalContent.TabIsActive = false;
                ChatManager.Instance.TabFriendsContent.TabIsActive = false;
                ChatManager.Instance.TabGuildContent.TabIsActive = true;

                return new Queue<iQuestTip>();
            }

            /// <summary>
            /// Uses the same pre-battle tip check as the other battle quests, then leads to the
            /// attack button and the PvE entry.
            /// </summary>
            private Queue<iQuestTip> CreateUseGuildShipQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                if (TipManager.Instance.CanShowUnitsToAttackAvailableToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowUnitsToAttackAvailableToolTip();
                    return queue;
                }

                if (TipManager.Instance.CanShowRepairShipsBeforeBattleToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowRepairShipsBeforeBattleToolTip();
                    return queue;
                }

                bool hasGuildShip = false;
                foreach (UnitData ud in GameSettings.Instance.Player.PlayerUnits.Values) {
                    if (ud.status == UnitStatus.Guild) {
                        hasGuildShip = true;
                        break;
                    }
                }

                hasGuildShip = true;
                if (hasGuildShip) {
                    tip = new QuestTip_UIWaitable(() => SelectBattleType.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Attack.gameObject);
                    queue.Enqueue(tip);
                    tip = new QuestTip_UIWaitable(() => SelectMission.Instance == null, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVEData.ActionButton.gameObject);
                    queue.Enqueue(tip);
                }

                return queue;
            }
        }

        /// <summary>
        /// Quests about inventory items of one type. The item count is the target, and the guidance
        /// covers collections, equipping and buying.
        /// </summary>
        private class QuestItem_ItemsQuests : QuestItem {
            private int m_ItemCount;
            private InventoryItemType m_ItemType;

            public QuestItem_ItemsQuests(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, int itemCount, InventoryItemType itemType) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_ItemCount = itemCount;
                this.m_ItemType = itemType;
            }

            public override string QuestDescription() {
                return string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), LocalizationManager.GetText(this.m_ItemType.ToString()), this.m_ItemCount);
            }

           protected override int StateValue() {
                return this.m_ItemCount;
            }

            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                switch (m_Type) {
                    case QuestType.CollectCollection: {
                            queue = this.CreateCollectCollectionQueue(tipController);
                            break;
                        }
                    case QuestType.EquipHeroItem: {
                            queue = this.CreateEquipHeroItemQueue(tipController);
                            break;
                        }
                    case QuestType.BuyHeroItem: {
                            queue = this.CreateBuyHeroItemQueue(tipController);
                            break;
                        }
                }

                return queue;
            }

            private Queue<iQuestTip> CreateCollectCollectionQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                // Waits until the inventory view exists after its button is pressed, then points
                // at the collections button and the collection view for this item type.
                tip = new QuestTip_UIWaitable(() => UIPlayerInventory.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Inventory.gameObject);
                queue.Enqueue(tip);

                tip = new QuestTip_UI(tipController.ExecuteQueue,
                                      () => {
                                          return UIPlayerInventory.Instance.CollectionsButton.gameObject;
                                      }
                                     );
                queue.Enqueue(tip);

                tip = new QuestTip_Items_CollectionShow(this.m_ItemType, tipController.ExecuteQueue);
                queue.Enqueue(tip);

                return queue;
            }

            private Queue<iQuestTip> CreateEquipHeroItemQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                // Targets the first child of UICharacterParent, with the tip placed to its right,
                // and waits for the character view before the equip step.
                tip = new QuestTip_UIWaitable(() => UIPlayerChatacter.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.UICharacterParent.transform.GetChild(0).gameObject, null,  RelativeDirections.Right);
                queue.Enqueue(tip);

                tip = new QuestTip_Items_Equip(this.m_ItemType, tipController.ExecuteQueue);
                queue.Enqueue(tip);

                return queue;
            }

            private Queue<iQuestTip> CreateBuyHeroItemQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                // Opens the shop, selects main page tab 4, then the hero item entry for this type.
                tip = new QuestTip_UIWaitable(() => IslandShopManager.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Shop.gameObject);
                queue.Enqueue(tip);
                tip = new QuestTip_UI(tipController.ExecuteQueue,
                                      () => {
                                          return IslandShopManager.Instance.MainPageTabs[4].gameObject;
                                      }
                                     );
                queue.Enqueue(tip);

                tip = new QuestTip_Shop_HeroItem(IslandShopManager.TabTypes.HeroItems, this.m_ItemType, tipController.ExecuteQueue);
                queue.Enqueue(tip);

                return queue;
            }
        }

        /// <summary>
        /// Mission quests. The mission index is also the target value, and both the description and
        /// the guidance depend on the mission type.
        /// </summary>
        private class QuestItem_MissionsQuests : QuestItem {
            private RegionTypes m_RegionType;
            private MissionTypes m_MissionType;
            private int m_MissionIndex;

            public QuestItem_MissionsQuests(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, RegionTypes regionType, MissionTypes missionType, int missionIndex) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_RegionType = regionType;
                this.m_MissionType = missionType;
                this.m_MissionIndex = missionIndex;
            }

            public override string QuestDescription() {
                string missionDescription = string.Empty;

                // SinglePlayer uses the quest-type key. Bonus and Boss missions use fixed keys
                // with the mission index and the region title key "Region" + name + "Title". PvP
                // and MultiPlayer use fixed text without arguments. Any other type leaves the
                // description empty.
                switch (m_MissionType) {
                    case MissionTypes.SinglePlayer: {
                            missionDescription = string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), this.m_MissionIndex, LocalizationManager.GetText("Region" + m_RegionType.ToString() + "Title"));
                            break;
                        }
                    case MissionTypes.BonusMission: {
                            missionDescription = string.Format(LocalizationManager.GetText("QuestPlayBonusMission"), this.m_MissionIndex, LocalizationManager.GetText("Region" + m_RegionType.ToString() + "Title"));
                            break;
                        }
                    case MissionTypes.BossMission: {
                            missionDescription = string.Format(LocalizationManager.GetText("QuestAttackBoss"), this.m_MissionIndex, LocalizationManager.GetText("Region" + m_RegionType.ToString() + "Title"));
                            break;
                        }
                    case MissionTypes.PvPMission: {
                            missionDescription = LocalizationManager.GetText("QuestAttackEnemyIsland");
                            break;
                        }
                    case MissionTypes.MultiPlayer: {
                            missionDescription = LocalizationManager.GetText("QuestBattleInPvP");
                            break;
                        }
                }

                return missionDescription;
            }

            protected override int StateValue() {
                return this.m_MissionIndex;
            }

            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;
                if (TipManager.Instance.CanShowUnitsToAttackAvailableToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowUnitsToAttackAvailableToolTip();
                    return queue;
                }

                if (TipManager.Instance.CanShowRepairShipsBeforeBattleToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowRepairShipsBeforeBattleToolTip();
                    return queue;
                }
                tip = new QuestTip_UIWaitable(() => SelectBattleType.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Attack.gameObject);
                queue.Enqueue(tip);

                // After the attack button, the path depends on the mission type. SinglePlayer and
                // BossMission share the single-mission steps, and BonusMission focuses on the
                // bonus mission instead.
                switch (m_MissionType) {
                    case MissionTypes.PvPMission: {
                            tip = new QuestTip_UIWaitable(() => SelectPvPType.SelectPvPTypeInstance == null, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVPData.ActionButton.gameObject);
                            queue.Enqueue(tip);
                            tip = new QuestTip_UIWaitable(() => SelectPvPType.SelectPvPTypeInstance == null, tipController.ExecuteQueue, null, () => SelectPvPType.SelectPvPTypeInstance.PVPData.ActionButton.gameObject);
                            queue.Enqueue(tip);
                            break;
                        }
                    case MissionTypes.MultiPlayer: {
                            tip = new QuestTip_UIWaitable(() => SelectPvPType.SelectPvPTypeInstance == null, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVPData.ActionButton.gameObject);
                            queue.Enqueue(tip);
                            tip = new QuestTip_UI(tipController.ExecuteQueue,
                                                  () => {
                                                      return SelectPvPType.SelectPvPTypeInstance.OnlinePVPData.ActionButton.gameObject;
                                                  }
                                                 );
                            queue.Enqueue(tip);
                            break;
                        }
                    case MissionTypes.SinglePlayer:
                    case MissionTypes.BossMission: {
                            tip = new QuestTip_UIWaitable(() => !SelectMission.Instance.IsInit, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVEData.ActionButton.gameObject);
                            queue.Enqueue(tip);

                            tip = new QuestTip_UI(tipController.ExecuteQueue, () => SelectMission.Instance.TargetSingleMission());
                            
                            ((QuestTip_UI)tip).ExecuteFunc = () => { SelectMission.Instance.SmoothFocusOnSingleMission(); };
                            queue.Enqueue(tip);
                            tip = new QuestTip_UI(tipController.ExecuteQueue,
                                                  () => {
                                                      return SelectMission.Instance.Play.gameObject;
                                                  }
                                                 );
                            queue.Enqueue(tip);
                            break;
                        }
                    case MissionTypes.BonusMission: {
                            tip = new QuestTip_UIWaitable(() => !SelectMission.Instance.IsInit, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVEData.ActionButton.gameObject);
                            queue.Enqueue(tip);

                            tip = new QuestTip_UI(tipController.ExecuteQueue, 
                                                  () => {
                                                      return SelectMission.Instance.TargetBonusMission();
                                                  });

                            ((QuestTip_UI)tip).ExecuteFunc = () => { SelectMission.Instance.SmoothFocusOnBonusMission(); };
                            queue.Enqueue(tip);
                            tip = new QuestTip_UI(tipController.ExecuteQueue,
                                                  () => {
                                                      return SelectMission.Instance.Play.gameObject;
                                                  }
                                                 );
                            queue.Enqueue(tip);
                            break;
                        }
                }

                return queue;
            }
        }

        /// <summary>
        /// Quests to construct or upgrade a building type to a level. Through iProgressWithTime
        /// they also report a running construction timer.
        /// </summary>
        public class QuestItem_BuildingsQuests : QuestItem, iProgressWithTime {
            private StructureTypes m_StructureType;
            private int m_Lvl;

            public QuestItem_BuildingsQuests(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, StructureTypes structureType, int lvl) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_StructureType = structureType;
                this.m_Lvl = lvl;
            }

            public override string QuestDescription() {
                string description = string.Empty;
                // The text depends on the building class from PrefabsLibrary. Defence uses a fixed
                // key, while decorations and other buildings use the quest-type key with a
                // class-specific name prefix.
                switch (PrefabsLibrary.Instance.GetBuildingClass(this.m_StructureType)) {
                    case StructureClass.Defence: {
                            description = string.Format(LocalizationManager.GetText("QuestConstructDefenseBuilding"), LocalizationManager.GetText("Defence" + m_StructureType.ToString()), m_Lvl);
                            break;
                        }
                    case StructureClass.Decorations: {
                            description = string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), LocalizationManager.GetText("Decorations" + m_StructureType.ToString()), m_Lvl);
                            break;
                        }
                    default: {
                            description = string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), LocalizationManager.GetText("Buildings" + m_StructureType.ToString()), m_Lvl);
                            break;
                        }
                }

                return description;
            }

            public override KeyValuePair<int, int> QuestProgress() {
                // For UpgradeBuilding only the current value is shifted up by one, so state 2 with
                // target 5 shows as 3 of 5.
                if (m_Type == QuestType.UpgradeBuilding) {
                    return new KeyValuePair<int, int>(this.m_CurState + 1, StateValue());
                }
                return base.QuestProgress();
            }

            /// <summary>
            /// Uses the first building of this type that is under construction, returning its
            /// timer's CurTime truncated to an int and its BuildTime. Returns (-1, 0) when no such
            /// building exists.
            /// </summary>
            public KeyValuePair<int, int> GetTimeProgress() {
                foreach (IslandBuilding ib in IslandManager.Instance.BuildingsInScene.Values) {
                    if (ib.CurBuildingType == this.m_StructureType && ib.BuildingIsConstructing) {
                        return new KeyValuePair<int, int>((int)ib.GetComponent<timer.Timer>().CurTime, ib.BuildTime);
                    }
                }
                return new KeyValuePair<int, int>(-1, 0);
            }

            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                switch (m_Type) {
                    case QuestType.ConstructBuilding: {
                            queue = this.CreateConstructBuildingQueue(tipController);
                            break;
                        }
                    case QuestType.UpgradeBuilding: {
                            queue = this.CreateUpgradeBuildingQueue(tipController);
                            break;
                        }
                }

                return queue;
            }

            protected override int StateValue() {
                return this.m_Lvl;
            }

            /// <summary>
            /// Opens the shop and picks the main page tab by building class: 2 for Defence, 3 for
            /// Decorations and 1 for the rest. Then it selects the structure entry, and finally a
            /// QuestTip_Structure_New step.
            /// </summary>
            private Queue<iQuestTip> CreateConstructBuildingQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                tip = new QuestTip_UIWaitable(() => IslandShopManager.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Shop.gameObject);
                queue.Enqueue(tip);

                switch (PrefabsLibrary.Instance.GetBuildingClass(this.m_StructureType)) {

                    case StructureClass.Defence: {
                            tip = new QuestTip_UI(tipController.ExecuteQueue, () => {
                                return IslandShopManager.Instance.MainPageTabs[2].gameObject;
                            });
                            queue.Enqueue(tip);
                            tip = new QuestTip_Shop_Structure(IslandShopManager.TabTypes.Defence, this.m_StructureType, tipController.ExecuteQueue);
                            queue.Enqueue(tip);
                            break;
                        }
                    case StructureClass.Decorations: {
                            tip = new QuestTip_UI(tipController.ExecuteQueue, () => {
                                return IslandShopManager.Instance.MainPageTabs[3].gameObject;
                            });
                            queue.Enqueue(tip);
                            tip = new QuestTip_Shop_Structure(IslandShopManager.TabTypes.Decorations, this.m_StructureType, tipController.ExecuteQueue);
                            queue.Enqueue(tip);
                            break;
                        }
                    default: {
                            tip = new QuestTip_UI(tipController.ExecuteQueue, () => {
                                return IslandShopManager.Instance.MainPageTabs[1].gameObject;
                            });
                            queue.Enqueue(tip);
                            tip = new QuestTip_Shop_Structure(IslandShopManager.TabTypes.Buildings, this.m_StructureType, tipController.ExecuteQueue);
                            queue.Enqueue(tip);
                            break;
                        }
                }

                tip = new QuestTip_Structure_New(tipController.ExecuteQueue);
                queue.Enqueue(tip);

                return queue;
            }

            /// <summary>
            /// The loop has no break, so the last matching building in BuildingsInScene is used.
            /// Steps are added only when that building has NextGrade set and is not a decoration;
            /// otherwise the queue is empty.
            /// </summary>
            private Queue<iQuestTip> CreateUpgradeBuildingQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                IslandBuilding building = null;
                foreach(IslandBuilding ib in IslandManager.Instance.BuildingsInScene.Values) {
                    if (ib.CurBuildingType == this.m_StructureType) {
                        building = ib;
                    }
                }

                if (building != null && building.NextGrade && building.CurBuildingClass != StructureClass.Decorations) {
                    tip = new QuestTip_Structure(tipController.ExecuteQueue, building.gameObject);
                    queue.Enqueue(tip);
                    // Waits on BuildingUpgrade.Instance after the building's menu item at index 1.
                    tip = new QuestTip_UIWaitable(() => BuildingUpgrade.Instance == null, tipController.ExecuteQueue, null, () => building.MenuList[1].gameObject);
                    queue.Enqueue(tip);
                    tip = new QuestTip_UI(tipController.ExecuteQueue, () => {
                        return BuildingUpgrade.Instance.Upgrade.gameObject;
                    });
                    queue.Enqueue(tip);
                }

                return queue;
            }
        }

        /// <summary>
        /// Quest to use an active skill a number of times. The use count is the target, and the
        /// description names only the skill.
        /// </summary>
        private class QuestItem_ActiveSkillsQuests : QuestItem {
            private int m_UseCount;
            private SkillTypes m_SkillType;

            public QuestItem_ActiveSkillsQuests(QuestType type, RewardClass rewardClass, RewardType rewardType, int id, int order, int rewardAmount, int useCount, SkillTypes skillType) : base(type, rewardClass, rewardType, id, order, rewardAmount) {
                this.m_UseCount = useCount;
                this.m_SkillType = skillType;
            }

            public override string QuestDescription() {
                return string.Format(LocalizationManager.GetText(m_LOC_PREF + this.m_Type.ToString()), LocalizationManager.GetText(this.m_SkillType.ToString()));
            }

           protected override int StateValue() {
                return this.m_UseCount;
            }

            /// <summary>
            /// Uses the same pre-battle tip check as the other battle quests, then the attack
            /// button, the PvE entry and Play.
            /// </summary>
            public override Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController) {
                Queue<iQuestTip> queue = new Queue<iQuestTip>();
                iQuestTip tip = null;

                if(TipManager.Instance.CanShowUnitsToAttackAvailableToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowUnitsToAttackAvailableToolTip();
                    return queue;
                }

                if (TipManager.Instance.CanShowRepairShipsBeforeBattleToolTip()) {
                    IslandWindowsManager.Instance.DisableAllWindows();
                    TipManager.Instance.ShowRepairShipsBeforeBattleToolTip();
                    return queue;
                }

                tip = new QuestTip_UIWaitable(() => SelectBattleType.Instance == null, tipController.ExecuteQueue, IslandUIManager.Instance.Attack.gameObject);
                queue.Enqueue(tip);
                tip = new QuestTip_UIWaitable(() => SelectMission.Instance == null, tipController.ExecuteQueue, null, () => SelectBattleType.Instance.PVEData.ActionButton.gameObject);
                queue.Enqueue(tip);
                tip = new QuestTip_UI(tipController.ExecuteQueue,
                                      () => {
                                          return SelectMission.Instance.Play.gameObject;
                                      }
                                     );
                queue.Enqueue(tip);
                return queue;
            }
        }

        #endregion quest items

        /// <summary>
        /// Implemented by quest kinds that can show a running timer. The pair is seconds left and
        /// total seconds, and the implementations here return (-1, 0) when nothing matching is in
        /// progress.
        /// </summary>
        public interface iProgressWithTime {
            KeyValuePair<int, int> GetTimeProgress();
        }

        /// <summary>
        /// What QuestsController and the model need from a quest. Order places the quest in the
        /// queue, and RewardObtained decides whether SetProgress keeps it there.
        /// </summary>
        public interface iQuestIem {
            QuestType Type { get; }
            RewardClass RClass { get; }
            RewardType RType { get; }
            int ID { get; }
            int Order { get; }
            int RewardAmount { get; }
            bool IsComplete { get; set; }
            bool RewardObtained { get; }

            KeyValuePair<int, int> QuestProgress();

            string QuestDescription();
            void MergeProgress(int state);

            Queue<iQuestTip> GenerateShowMeQueue(QuestsTipController tipController);
        }

        /// <summary>
        /// Chooses the reward branch in ClaimQuestProgressHandler.
        /// </summary>
        public enum RewardClass {
            Resources,
            Experience,
            Item,
        }

        /// <summary>
        /// Gold, Rum and Crystals are resources, and HeroExperience is experience. Every name after
        /// those is treated as an item and parsed into InventoryItemType by name when an Item
        /// reward is claimed.
        /// </summary>
        public enum RewardType {
            Gold, Rum, Crystals, HeroExperience,
            Board, Rivet, MetalSheet, Rope, Hawser, Chain, GoldenPlate,
            Lantern, Canvas, Mast,
            Powder, Pipe, Lens, Jewel,
            BigRope, Nails, Saw,
            LifeBuoy, Hook,
            SteeringWheel, MetalWithARivet,
            SailAndMast, Sulfur, Anchor, Tarpaulin, BigCannon, Torch, ClawHammer, ScrewBolt, ScrewNut, Wrench,
            NutBolt, NitrateCrystals, Bowl, WoodenPestle, Saltpeter, ToolBox, Scissors, Scale, Ramrod, Сannonball, Mold,
            Pliers, ScorchedBoard, GoldenSheet, Cannon,
            Sapphire, Basalt, PieceOfIce, RuneStone, DragonSpirit, VampireSpirit,
            DragonWings, Bones, MagicCannonball, Frostbolt, Reel, Skull,
            DragonRune, VampireRune, Spyglass, GoldenSpyglass, Talisman, Amulet, Hammer, BookOfWisdom, TradeAgreement, Chisel, BasaltSpyglass, BookOfWisdom2, TradeAgreement2, GlaciersSpyglass, IcyAmulet, Jointer, BookOfChill, ScrollOfRunes
        }

        /// <summary>
        /// Each name, joined to the "Quest" prefix, also forms the localization key for the quest's
        /// description.
        /// </summary>
        public enum QuestType {
            ConstructBuilding,
            UpgradeBuilding,
            ConstructShip,
            UpgradeShipParameter,
            ReachShipLvl,
            PassMission,
            ReachHeroLvl,
            CollectResources,
            UseRevenge,
            UpgradeShipPassiveSkill,
            CollectCollection,
            EquipHeroItem,
            BuyHeroItem,
            UseActiveSkill,
            JoinGuild,
            ReceiveGuildShip,
            SendGuildShip,
            UseGuildShip,
        }
    }
}
