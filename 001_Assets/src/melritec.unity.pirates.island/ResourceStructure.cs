/*
 * Tracks how much resource a production building has accrued and lets the player collect it.
 * GetResourceState rebuilds the amount from the stored count plus the elapsed collect time at the
 * production rate, capped at capacity. It then starts a Timer that adds one unit per step until
 * the store is full. From 5% of capacity a floating collect button appears, and tapping it or the
 * building sends a collect request. At full storage, a first tap shows a warehouse warning, and a
 * second tap within two seconds selects the building and fades the button for five seconds. The
 * full-store check, the under-capacity check and the reply handler are virtual here and return
 * false or do nothing.
 */
using System;
using comet.client.SFSExtensions.sfs2x;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island
{
    public class ResourceStructure : IslandBuilding
    {
        /// <summary>
        /// While true, tapping the building collects instead of selecting it; the double tap on a
        /// full store clears it and AllowCollectResourcesMaxCapacity restores it.
        /// </summary>
        bool m_ShowMessage = true;
        /// <summary>
        /// False between the first and second tap on a full store; the first tap's time is kept in
        /// m_CollectTapTime.
        /// </summary>
        bool m_ShowMessageNextTime = true;
        /// <summary>
        /// Seconds the collect button stays faded after the double tap.
        /// </summary>
        float m_HideTime = 5f;
        /// <summary>
        /// Seconds the floating collected-amount label takes to grow and rise.
        /// </summary>
        float TimeShowing = 1f;
        float m_TwoTapTime = 2f;
        /// <summary>
        /// Fraction of capacity at which the collect button shows: 0.05 of 1000 is 50 units.
        /// </summary>
        float m_MinCollectResourceState = 0.05f;

        public GameObject[] StartPositions;

        public IslandPirateBuildingController PiratePrefab;

        public Action OnCollect;

        protected string m_CollectionIconBG = string.Empty;
        protected string m_CollectionIconBGRed = string.Empty;
        protected string m_CollectionIconSpriteName = string.Empty;
        protected string m_CollectionIconSpriteNameFull = string.Empty;

        Timer m_CollectTimer;
        Vector3 m_CollectedAmountTo;
        Vector3 m_CollectedAmountFrom;

        GameObject m_CollectResourceEffect;

        ResourceStructurePopUpMenu m_CollectResourceButton;
        UILabel m_CollectedResourceAmountLabel;

        protected UISprite m_CollectResourceInMainMenuIcon;

        protected ResourceStructuresUpgradeData m_CurrentUpgrade;

        protected GameObject m_CollectEffect;

        protected BuildingInfo m_BuildingInfo;

        List<IslandPirateBuildingController> m_Pirates = new List<IslandPirateBuildingController>();

        /// <summary>
        /// Amount accrued so far, capped at MaxCapacity by GetResourceState and the timer handlers.
        /// </summary>
        protected int m_CurResourceState;

        protected int m_CollectionIconSpriteSizeX;
        protected int m_CollectionIconSpriteSizeY;

        protected int m_CollectionIconSpriteSizeFullX;
        protected int m_CollectionIconSpriteSizeFullY;

        bool m_Move;
        bool m_CallOnUnselect;
        bool m_ResourcesCollected;

        int m_Scale;
        int m_DestScale;

        float m_Time;
        float m_CurSize;

        DateTime m_CollectTapTime;

        public ResourceStructurePopUpMenu CollectResourceButton { get { return m_CollectResourceButton; } }

        public ResourceStructuresUpgradeData CurrentUpgrade { get { return m_CurrentUpgrade; } }

        public GameObject CollectIcon
        {
            get
            {
                if (m_CollectResourceButton != null)
                {
                    return m_CollectResourceButton.gameObject;
                }
                return null;
            }
        }

        public bool CallOnUnselect
        {
            get
            {
                return m_CallOnUnselect;
            }
            set
            {
                m_CallOnUnselect = value;
            }
        }

        public bool ResourcesCollected
        {
            get { return m_ResourcesCollected; }
        }

        public Timer CollectTimer
        {
            get { return m_CollectTimer; }
            // Assignments are ignored; the timer is only created by StartCollectIconTimer.
            set { }
        }

        public override void SelectBuilding()
        {
            // While tap-collection is on and an uncollected button is showing, a tap collects and
            // does not select.
            if (m_ShowMessage && m_CollectResourceButton != null && !m_ResourcesCollected)
            {
                OnCollectResources(null);
                return;
            }
            else
            {
                base.SelectBuilding();
                UpdateMainMenuCollectIcon();
            }
        }

        public override void UnselectBuilding()
        {
            base.UnselectBuilding();

            // Set when the fade timer ended while this building was selected, so the button is
            // brought back now instead.
            if (m_CallOnUnselect)
            {
                AllowCollectResourcesMaxCapacity();
            }
        }

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();

            FinishConstructing();

            GetResourceState();
        }

        protected override void ApplyBuildingWhenCancellUpgrade()
        {
            base.ApplyBuildingWhenCancellUpgrade();

            GetResourceState();
        }

        public override void GetResourceState()
        {
            // Skipped while constructing, so no amount, button or timer is set up until
            // construction completes.
            if (BuildingIsConstructing)
                return;

            int resourceStructureCollectTime = ResourceStrucutresData.GetResourceStructureCollectTime(CurID);
            // Collect time is divided by 3600 before multiplying by ProductionRate: 1800 at a rate
            // of 100 adds 50, so a stored 20 gives 70.
            m_CurResourceState = StoredResourceCount + (int)((resourceStructureCollectTime / 3600.0f) * CurrentUpgrade.ProductionRate);

            if (m_CurResourceState >= CurrentUpgrade.MaxCapacity)
            {
                m_CurResourceState = CurrentUpgrade.MaxCapacity;
            }

            CalculateStates();
            UpdateCollectResourceButton();
            UpdateMainMenuCollectIcon();

            StartCollectionTimer();
        }

        void StartCollectionTimer()
        {
            // Created only once; later calls leave the existing timer alone, and
            // ResourceCollectedHandler restarts it through LaunchTimer.
            if (m_ResourceCollectionTimer == null)
            {
                m_ResourceCollectionTimer = gameObject.AddComponent<Timer>();
                m_ResourceCollectionTimer.OnStep += ResourceCollectionTimer_OnStepTimeElapsed;
                m_ResourceCollectionTimer.OnTotalTimeElapsed += ResourceCollectionTimer_OnTotalTimeElapsed;
                LaunchTimer();
            }
        }

        void LaunchTimer()
        {
            // Total time runs from empty to full, not from the current amount: capacity 1000 at
            // rate 100 with rate time 3600 gives 36000 s, with one 36 s step per unit.
            float time = CurrentUpgrade.MaxCapacity / (float)CurrentUpgrade.ProductionRate * CurrentUpgrade.ProductionRateTime;
            float step = (float)CurrentUpgrade.ProductionRateTime / (float)CurrentUpgrade.ProductionRate;

            m_ResourceCollectionTimer.Init(time, step);
            m_ResourceCollectionTimer.StartCountdown();
        }

        void ResourceCollectionTimer_OnStepTimeElapsed(Timer sender)
        {
            // Each step adds exactly one unit, matching the step length set in LaunchTimer.
            m_CurResourceState++;
            UpdateCollectResourceButton();
            UpdateMainMenuCollectIcon();
            
            if (m_BuildingInfo != null)
            {
                m_BuildingInfo.UpdateBar(this, m_CurResourceState, CurrentUpgrade.MaxCapacity);
            }

            // Reaching capacity stops the countdown early and pins the amount to the maximum.
            if(m_CurResourceState >= CurrentUpgrade.MaxCapacity)
                ResourceCollectionTimer_OnTotalTimeElapsed(sender);

            CalculateStates();
        }

        void ResourceCollectionTimer_OnTotalTimeElapsed(Timer sender)
        {
            m_ResourceCollectionTimer.StopCountdown();
            m_CurResourceState = CurrentUpgrade.MaxCapacity;
        }

        protected void StartCollectIconTimer(float time)
        {
            if (m_CollectTimer == null)
                m_CollectTimer = gameObject.AddComponent<Timer>();
            // Ticks once a second over the given time; only the end event does any work.
            m_CollectTimer.Init(time, 1.0f);
            m_CollectTimer.OnStep += timer_OnSecondElapsedCollect;
            m_CollectTimer.StartCountdown();
            m_CollectTimer.OnTotalTimeElapsed += timer_OnTotalTimeElapsedCollect;
        }

        void timer_OnSecondElapsedCollect(Timer timer)
        {
        }

        void timer_OnTotalTimeElapsedCollect(Timer timer)
        {
            // If the building is still selected when the fade ends, the restore waits until
            // UnselectBuilding.
            if (Selected)
            {
                m_CallOnUnselect = true;
                return;
            }

            AllowCollectResourcesMaxCapacity();
        }

        protected void ShowCollectResourceButton()
        {
            // Only one button exists at a time, and none is made while m_buildingName is set.
            if (m_CollectResourceButton != null || m_buildingName != null)
                return;

            m_CollectResourceButton = Instantiate(IslandManager.Instance.CollectMenu);
            m_CollectResourceButton.transform.parent = LabelParent.transform;
            Vector3 pos = m_modelPosition;
            // Placed at the model's x and z with height DeltaPosition under LabelParent, with unit
            // scale and its y rotation zeroed.
            m_CollectResourceButton.transform.localPosition = new Vector3(pos.x, DeltaPosition, pos.z);
            m_CollectResourceButton.transform.localScale = new Vector3(1, 1, 1);
            m_CollectResourceButton.transform.localRotation = Quaternion.Euler(m_CollectResourceButton.transform.localEulerAngles.x, 0, m_CollectResourceButton.transform.localEulerAngles.z);

            m_CollectResourceButton.AddHandler(OnCollectResources);

            m_ResourcesCollected = false;
            UpdateUI();
        }

        protected void HideCollectResourceButton()
        {
            if (m_CollectResourceButton != null)
            {
                // Marked collected and disabled at once so taps during the fade do nothing; the
                // object is destroyed after the animation length.
                m_ResourcesCollected = true;
                m_CollectResourceButton.Button.enabled = false;
                m_CollectResourceButton.GetComponent<Animation>().CrossFade("Panel Disappear", 0.1f);
                StartCoroutine(WaitHideCollectResourceButtonAnimation(m_CollectResourceButton.GetComponent<Animation>()["Panel Disappear"].length));
            }
        }

        public override void UpdateCollectResourceButton()
        {
            // At or above 5% of capacity the button is shown, below that it is hidden; with
            // capacity 1000 the line is 50 units.
            if (m_CurResourceState >= CurrentUpgrade.MaxCapacity * m_MinCollectResourceState)
                ShowCollectResourceButton();
            else
                HideCollectResourceButton();

            if (m_CollectResourceButton != null)
            {
                // The background turns red when the full-store check is true and uses the normal
                // color otherwise.
                if (ResourceIsMoreOrEqualMax())
                {
                    m_CollectResourceButton.BG.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
                }
                else
                {
                    m_CollectResourceButton.BG.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.ResourceStructure);
                }

                m_CollectResourceButton.Icon.transform.localPosition = new Vector3(0, 10, 0);

                // At full capacity the button switches to the full sprite, its size and the double
                // glow.
                if (m_CurResourceState >= CurrentUpgrade.MaxCapacity)
                {
                    m_CollectResourceButton.Icon.SetDimensions(m_CollectionIconSpriteSizeFullX, m_CollectionIconSpriteSizeFullY);
                    m_CollectResourceButton.Icon.spriteName = m_CollectionIconSpriteNameFull;
                    m_CollectResourceButton.SetGlowEffect(m_CollectResourceButton.CoinDoubleGlowEffect);
                }
                else
                {
                    m_CollectResourceButton.Icon.SetDimensions(m_CollectionIconSpriteSizeX, m_CollectionIconSpriteSizeY);
                    m_CollectResourceButton.Icon.spriteName = m_CollectionIconSpriteName;
                    m_CollectResourceButton.SetGlowEffect(m_CollectResourceButton.CoinGlowEffect);
                }
            }
        }

        IEnumerator WaitHideCollectResourceButtonAnimation(float animationTime)
        {
            yield return new WaitForSeconds(animationTime);

            // The button may already be gone, for example destroyed by UpgradeBuilding during the
            // wait.
            if (m_CollectResourceButton != null && m_CollectResourceButton.gameObject != null)
            {
                Destroy(m_CollectResourceButton.gameObject);
            }
        }

        public void HideCollectResourceButtonOnMove(bool state)
        {
            if (m_CollectResourceButton != null)
            {
                // Only plays the fade; the button stays enabled and is not destroyed.
                if (!state)
                {
                    m_CollectResourceButton.GetComponent<Animation>().CrossFade("Panel Disappear", 0.1f);
                }
                else
                {
                    m_CollectResourceButton.GetComponent<Animation>().CrossFade("Panel Appear", 0.1f);
                }
            }
        }

        protected void UpdateMainMenuCollectIcon()
        {
            if (m_CollectResourceInMainMenuIcon != null)
            {
                // Active from 1% of capacity but at least one unit: capacity 50 gives 1 and
                // capacity 1000 gives 10. The icon is also dimmed while tap-collection is off
                // after a double tap.
                if (m_CurResourceState >= Mathf.Max(CurrentUpgrade.MaxCapacity * 0.01f, 1) && m_ShowMessage)
                {
                    m_CollectResourceInMainMenuIcon.alpha = 1.0f;
                    m_CollectResourceInMainMenuIcon.GetComponent<Collider>().enabled = true;
                }
                else
                {
                    m_CollectResourceInMainMenuIcon.alpha = 0.5f;
                    m_CollectResourceInMainMenuIcon.GetComponent<Collider>().enabled = false;
                }
            }
        }

        protected virtual void OnCollectResources(object sender)
        {
            // The callback fires before the tutorial check, so listeners hear of every tap.
            if (OnCollect != null)
                OnCollect();

            // While a tutorial manager exists, no warning or request is sent.
            if (TutorialManager.Instance != null)
                return;

            if (m_ShowMessage && ResourceIsMoreOrEqualMax())
            {
                if (!m_ShowMessageNextTime)
                {
				    m_ShowMessageNextTime = true;
				    DateTime currentTime = DateTime.Now;
				    TimeSpan timeSpan = currentTime - m_CollectTapTime;
					// Counts as a second tap only within m_TwoTapTime seconds of the first. At 1.5
					// s, 0.5 remains and the tap counts; at 3 s, the state is just reset so the
					// next tap warns again.
					if (m_TwoTapTime - timeSpan.TotalSeconds > 0)
					{
						// Cleared first so the SelectBuilding call below takes its normal select
						// path instead of coming back here.
						m_ShowMessage = false;
						if (IslandManager.Instance.SelectedBuilding != null)
						{
							IslandManager.Instance.SelectedBuilding.UnselectBuilding();
						}
						SelectBuilding();
						StartCollectIconTimer(m_HideTime);
						HideCollectResourceButtonOnMove(false);
					}
                    return;
                }
                else
                {
                    // First tap on a full store: show the warning and start the two-second window.
                    IslandManager.Instance.ShowStringWarehouseState();
                    m_CollectTapTime = DateTime.Now;
                    m_ShowMessageNextTime = false;
                    return;
                }
            }

            // CanCollectResources is static on IslandBuilding, so clearing it stops requests from
            // every building until it is set again.
            if (IslandBuilding.CanCollectResources && ResourceIsLesslMax())
            {
                GameSettings.Instance.Player.RequestCollectStructureResources(CollectStructureResourcesReceived, CurID);
                IslandBuilding.CanCollectResources = false;
            }
        }

        protected virtual void CollectStructureResourcesReceived(Sfs2X.Entities.Data.SFSObject data)
        {

        }

        protected void ResourceCollectedHandler(int collectedAmount, int storedRecourceCount, Color color, AudioClipObj collectSound, AudioClipObj addSound)
        {
            // The server's count is written both here and, if present, into the player's building
            // table so the two agree.
            StoredResourceCount = storedRecourceCount;

            if (GameSettings.Instance.Player.PlayerBuildings.ContainsKey(CurID))
            {
                GameSettings.Instance.Player.PlayerBuildings[CurID].StoredResourceCount = StoredResourceCount;
            }

            m_CurResourceState = StoredResourceCount;

            ShowCollectedResourceAmount(new Vector3(0, DeltaPosition, 0), collectedAmount, 1, color);
            UpdateCollectResourceButton();
            UpdateMainMenuCollectIcon();
            PlayPickUpEffect();

            CalculateStates();
            // Restarts production timing from the new amount. The collect time is zeroed so a
            // later GetResourceState does not add the collected production again.
            LaunchTimer();

            ResourceStrucutresData.SetResourceStructureCollectTime(CurID, 0);
            AudioManager.Instance.Play(collectSound);
            AudioManager.Instance.Play(addSound);

            IslandUIManager.Instance.UpdateUIResources();
        }

        protected virtual bool ResourceIsMoreOrEqualMax()
        {
            return false;
        }

        protected virtual bool ResourceIsLesslMax()
        {
            return false;
        }

        void AllowCollectResourcesMaxCapacity()
        {
            m_ShowMessageNextTime = true;
            m_CallOnUnselect = false;
            m_ShowMessage = true;
            // Removing the timer component means the next double tap gets a fresh one from
            // StartCollectIconTimer.
            Destroy(m_CollectTimer);
            HideCollectResourceButtonOnMove(true);
        }

        public override void UpgradeBuilding()
        {
            // Production and the collect button are stopped before the base upgrade runs.
            if (m_ResourceCollectionTimer != null)
                m_ResourceCollectionTimer.StopCountdown();

            if (m_CollectResourceButton != null)
            {
                Destroy(m_CollectResourceButton.gameObject);
                m_CallOnUnselect = false;
            }
            base.UpgradeBuilding();
        }

        protected override void CalculateStates()
        {
            base.CalculateStates();

            // The fill ratio picks how many state objects show: at least 0.9 lights the first
            // three, at least 0.66 two and at least 0.3 one. For example, 700 of 1000 is 0.7 and
            // lights two, and StateList needs at least three entries.
            float statePercent = m_CurResourceState / (float)CurrentUpgrade.MaxCapacity;

            foreach (GameObject item in StateList) 
            {
                item.SetActive(false);
            }

            if (statePercent >= 0.9f)
            {
				for (int stateIndex = 0; stateIndex < 3; stateIndex++) 
				{
					StateList [stateIndex].gameObject.SetActive (true);
				}
            }
            else if (statePercent >= 0.66f)
            {
				for (int stateIndex = 0; stateIndex < 2; stateIndex++) 
				{
					StateList [stateIndex].gameObject.SetActive (true);
				}
            }
            else if (statePercent >= 0.3f)
            {
				StateList [0].gameObject.SetActive (true);
            }
        }

        protected void PlayPickUpEffect()
        {
            m_CollectResourceEffect = Instantiate(m_CollectEffect);
            // Parented to the first MeshRenderer found among the children, at a fixed local
            // offset.
            m_CollectResourceEffect.transform.parent = GetComponentInChildren<MeshRenderer>().transform;
            m_CollectResourceEffect.transform.localPosition = new Vector3(0, 1, -0.5f);
        }

        IEnumerator waitEffect(float time)
        {
            yield return new WaitForSeconds(time);
            Destroy(m_CollectResourceEffect);
        }

        public void ShowCollectedResourceAmount(Vector3 pos, int text, int startSize, Color color)
        {
            m_CollectedResourceAmountLabel = Instantiate(IslandWindowsManager.Instance.MessageResourceCollectAmount);
            m_CollectedResourceAmountLabel.gameObject.layer = LabelParent.gameObject.layer;
            m_CollectedResourceAmountLabel.transform.parent = LabelParent.transform;
            m_CollectedResourceAmountLabel.transform.localPosition = pos;
            m_CollectedResourceAmountLabel.transform.localRotation = Quaternion.Euler(45, 0, 0);
            m_CollectedResourceAmountLabel.transform.localScale = new Vector3(startSize, startSize, startSize);
            m_CollectedResourceAmountLabel.fontSize = 256;
            m_CollectedResourceAmountLabel.color = color;
            m_CollectedResourceAmountLabel.text = text.ToString();
            m_CollectedAmountFrom = m_CollectedResourceAmountLabel.transform.localPosition;
            m_CollectedAmountTo = new Vector3(m_CollectedResourceAmountLabel.transform.localPosition.x, m_CollectedResourceAmountLabel.transform.localPosition.y + 1500, m_CollectedResourceAmountLabel.transform.localPosition.z);
            // Update grows the label from startSize to 3 and raises it 1500 local units over
            // TimeShowing, then destroys it; only the latest label is tracked.
            m_Scale = startSize;
            m_DestScale = 3;
            m_Move = true;

            UpdateRotation(m_CollectedResourceAmountLabel.gameObject);
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            return base.ShowUpgradeInfo(sender);
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            return null;
        }

        public override void CreatePirates()
        {
            // Nothing is spawned without an assigned prefab.
            if (!PiratePrefab)
                return;

            int CountOfCreate = 1;

            for (int i = 0; i < CountOfCreate; i++)
            {
                IslandPirateBuildingController pirate = Instantiate(PiratePrefab);
                // One pirate is spawned at StartPositions[0], which must exist.
                pirate.gameObject.transform.position = StartPositions[i].transform.position;
                pirate.StartPosition = StartPositions[i].transform.position;
                m_Pirates.Add(pirate);
                pirate.StartAnimation();
            }
        }

        protected override List<IslandPirateController> GetPirates()
        {
            // Returns null rather than an empty list when there are no pirates; otherwise returns
            // a new list, so changing it leaves m_Pirates as it is.
            if (m_Pirates.Count == 0)
                return null;

            List<IslandPirateController> result = new List<IslandPirateController>();
            foreach (IslandPirateBuildingController curPirate in m_Pirates)
            {
                result.Add(curPirate);
            }

            return result;
        }

        public override void SetPirates(List<IslandPirateController> pirateList)
        {
            if (pirateList != null)
            {
                foreach (IslandPirateController curPirate in pirateList)
                {
                    // Each entry is cast to IslandPirateBuildingController, so any other type
                    // throws InvalidCastException; a null list adds nothing.
                    m_Pirates.Add((IslandPirateBuildingController)curPirate);
                }
            }
        }

        void UpdatePiratePositions()
        {
            if (m_Pirates.Count > 0)
            {
                int CountOfCreate = 1;

                for (int i = 0; i < CountOfCreate; i++)
                {
                    // The building has moved, so the pirate's start position is refreshed from the
                    // start marker.
                    m_Pirates[i].StartPosition = StartPositions[i].transform.position;
                }
            }
        }

        protected override void StartConstructing()
        {
            Builder.Instance.BuilderStateSendToBuild(this);
        }

        protected override void FinishConstructing()
        {
            Builder.Instance.BuilderStateFinishBuilding(this);
        }

        public override void StartMoving()
        {
            // Pauses the builder's work here during the move; FinishMoving resumes it.
            Builder.Instance.BuilderStatePauseBuilding(this, true);
        }

        protected override void FinishMoving()
        {
            Builder.Instance.BuilderStatePauseBuilding(this, false);
            UpdatePiratePositions();
        }

        void Update()
        {
            if (m_Move)
            {
                // Progress is m_Time over TimeShowing: at 0.5 s of 1 s, a scale going from 1 to 3
                // is 2 and the label has risen 750.
                m_CurSize = Mathf.Lerp(m_Scale, m_DestScale, m_Time / TimeShowing);
                m_CollectedResourceAmountLabel.transform.localScale = new Vector3(m_CurSize, m_CurSize, m_CurSize);
                m_CollectedResourceAmountLabel.transform.localPosition = Vector3.Lerp(m_CollectedAmountFrom, m_CollectedAmountTo, m_Time / TimeShowing);
                m_Time += Time.deltaTime;
                if (m_Time >= TimeShowing)
                {
                    m_Move = false;
                    m_Time = 0.0f;
                    Destroy(m_CollectedResourceAmountLabel.gameObject);
                }
            }
        }
    }
}
