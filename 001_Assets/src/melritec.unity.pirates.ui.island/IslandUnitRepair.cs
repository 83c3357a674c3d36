/*
 * Runs a drop-down window for building a ship repair queue. It shows the player's damaged,
 * available units in one row and one queue cell per unit of dock capacity in another, plus a
 * locked cell when a dock upgrade exists. Units are picked up by press-and-hold and dropped into
 * cells, between cells or back out, and each move updates a running repair time and gold cost.
 * Before RepairQueueBuilder reports a started queue, the totals are summed again from every cell.
 * After it starts, new additions are kept apart as pending "+time" until the next server reply.
 * The server's replies to the repair, reorder and finish requests drive RepairQueueBuilder's
 * timers, and the public methods let timer state be pushed back into the cells.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

using melritec.unity.analytics;
using melritec.unity.localnotifications;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.utils;
using melritec.unity.pirates.windows.messag;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.ui.island
{
	public class IslandUnitRepair : DropDownWindow
	{
        /// <summary>
        /// Assigned in Start. ShopCloseHandler and InterstitiaCanDisplayandler test it for null.
        /// </summary>
        public static IslandUnitRepair Instance;

        public UIButtonClick CloseButton;
        public UIButtonClick RepairButton;
        public UIButtonClick RepairAllButton;

        public TextMeshPro TitleLabel;
        public UILabel QueueLengthLabel;
        public UILabel QueueTimeTitleLabel;
        public UILabel QueueTimeLabel;
        public UILabel QueueAddTimeLabel;
        public UILabel RepairButtonLabel;
        public UILabel RepairAllLabel;
        public UILabel DamagedUnitsLabel;
        public UILabel DamagedUnitsDesc;
        public GameObject DamageObj;
        public GameObject QueueObj;
        public UIScrollView PanelUnits;
        public UIScrollView PanelQueue;

        public UnitViewQueue DamagedUnitPrefab;
        public UnitViewQueue QueueUnitPrefab;
        public UIShipManagerUnit UnitIconPrefab;

        public UIAtlas Atlas;
        public UIAtlas BGAtlas;

        /// <summary>
        /// Queue cell i sits at x = -460 + i * 160, y = 33 in QueueObj's local space; for example
        /// cell 3 lands at x = 20.
        /// </summary>
        private const float m_QUEUE_ITEM_INIT_POS = -460.0f;
        private const float m_QUEUE_ITEM_INIT_HEIGHT = 33.0f;
        private const float m_QUEUE_ITEM_DELTA = 160.0f;

        /// <summary>
        /// Damaged item i sits at x = -365 + i * 170, y = 30 under DamageObj, then is scaled to
        /// 0.85; for example item 2 lands at x = -25.
        /// </summary>
        private const float m_DAMAGED_UNIT_INIT_POS = -365.0f;
        private const float m_DAMAGED_UNIT_INIT_HEIGHT = 30.0f;
        private const float m_DAMAGED_UNIT_DELTA = 170.0f;
        private const float m_ITEM_SCALE_DELTA = 0.85f;

        /// <summary>
        /// Screen position where the current press began. OnMousePress compares it with the
        /// position after the hold delay and picks nothing up if the pointer moved more than 50 px
        /// horizontally.
        /// </summary>
        private Vector3 m_MousePosition = Vector3.zero;
        /// <summary>
        /// Scale and rotation given to the 3D ship model that follows the pointer while a unit is
        /// dragged.
        /// </summary>
        private Vector3 m_GUIScale = new Vector3(0.2f, 0.2f, 0.2f);
        private Quaternion m_GUIUnitRotation = Quaternion.Euler(20.0f, 220.0f, 0.0f);

        /// <summary>
        /// Seconds the button must be held on a unit before it is picked up.
        /// </summary>
        private const float m_TOTAL_PRESS_TIME = 0.1f;
        private const float m_MOVE_ANIMATION_TIME = 0.4f;
        private const float m_ADD_SCALE_ANIMATION_TIME = 0.5f;
        private const float m_REMOVE_SCALE_ANIMATION_TIME = 0.5f;
        /// <summary>
        /// Hold time accumulated by OnMousePress since the arming press.
        /// </summary>
        private float m_CurPressTime;
        /// <summary>
        /// Gates all mouse handling in Update. It is cleared during shift and erase animations and
        /// while a repair request is pending, and the animation handlers and server replies set it
        /// again.
        /// </summary>
        private bool m_InputEnabled = true;

        /// <summary>
        /// Set only when the damaged row or queue overflows. Only the panels flagged here are
        /// switched on and off by EnablePanels.
        /// </summary>
        private bool m_UnitsPanelEnabled;
        private bool m_QueuePanelEnabled;
        /// <summary>
        /// Armed by a press on a pickable item and disarmed once the hold check runs or the button
        /// is released.
        /// </summary>
        private bool m_MouseWasPressed;
        /// <summary>
        /// One-shot flag read by the next UpdateQueue_CreateQueue or
        /// UpdateQueue_QueueStarted_AddToQueue call, which clears it. In the started state it makes
        /// the add call skip its totals update.
        /// </summary>
        private bool m_CantUpdateQueueAddTime;
        /// <summary>
        /// Gold shown on the Repair button. Before the queue starts it is the cost of every
        /// occupied cell; after a server start it is reset and only pending additions are counted.
        /// </summary>
        private int m_TotalCost;
        /// <summary>
        /// Seconds of pending additions to a queue that is already running, shown as "+time" in
        /// QueueAddTimeLabel.
        /// </summary>
        private int m_TotalAddTime;
        /// <summary>
        /// Seconds in the queue as shown in QueueTimeLabel.
        /// </summary>
        private int m_TotalQueueTime;
        /// <summary>
        /// Crystal price quoted in the speed-up dialog, kept so the OK handler can check the
        /// balance again.
        /// </summary>
        private int m_SpeedUpCrystalCost;
        /// <summary>
        /// Crystal price returned by the server when gold was short, kept for the OK handler of
        /// that offer.
        /// </summary>
        private int m_QueueForCrystalCost;
        /// <summary>
        /// Receives the damaged-row index of the dragged item in a replace.
        /// EraseUnitFromDamagedScaledHandler passes it to AddItemToDamagedUnits as the slot for the
        /// displaced unit.
        /// </summary>
        private int m_RepairTimeForReplace;
       
        /// <summary>
        /// Copy of the unit pushed out of a queue cell by a replace. It goes back into the damaged
        /// row after the dragged item's shrink animation ends.
        /// </summary>
        private UnitData m_UnitDataForReplace;

        /// <summary>
        /// Model spawned for the drag; destroyed by ResetSelection.
        /// </summary>
        private Ship m_SelectedUnit;
        /// <summary>
        /// Item picked up by the current drag, from either row. Null when nothing is held.
        /// </summary>
        private UnitViewQueue m_SelectedUnitView;
        /// <summary>
        /// Speed-up confirmation dialog. It is kept so the server reply, the close handler and the
        /// shop return can reach its OK button.
        /// </summary>
        private InformationWindowOkClose m_SpeedUpWnd;

        /// <summary>
        /// Slot order equals visual order. Slot 0 is the unit being repaired while the queue runs.
        /// The locked upgrade cell is never added here, so counts and totals ignore it.
        /// </summary>
        private List<UnitViewQueue> m_QueueUnits = new List<UnitViewQueue>();
        /// <summary>
        /// Damaged row items in visual order. The list index is the item's slot index used for
        /// positioning.
        /// </summary>
        private List<UnitViewQueue> m_DamagedUnits = new List<UnitViewQueue>();
        
        /// <summary>
        /// Time in whole seconds and gold cost for repairing one unit to full health.
        /// </summary>
        private struct RepairData
        {
			public int RepairTime;
			public int RepairCost;

			public RepairData(int repairTime, int repairCost)
			{
				RepairTime = repairTime;
				RepairCost = repairCost;
			}
        }

        /// <summary>
        /// Write-only toggle for the mouse gate.
        /// </summary>
        public bool InputEnabled
        {
            set { m_InputEnabled = value; }
        }

        public int TotalQueueTime
        {
            get { return m_TotalQueueTime; }
            set { m_TotalQueueTime = value; }
        }

        /// <summary>
        /// Clears any selected island building, wires the buttons and fills the static labels. The
        /// Repair All button opens the speed-up dialog and does not start a repair by itself.
        /// </summary>
        void Start()
        {
            Instance = this;

            if(IslandManager.Instance.SelectedBuilding != null)
            {
                IslandManager.Instance.SelectedBuilding.UnselectBuilding();
            }

            CloseButton.AddCallback(CloseButtonHandler);
            RepairButton.AddCallback(RepairButtonHandler);
            RepairAllButton.AddCallback(SpeedUpButtonHandler);

            QueueAddTimeLabel.text = string.Empty;
            TitleLabel.text = LocalizationManager.GetText("RepairQueueTitle");
            RepairAllLabel.text = LocalizationManager.GetText("SpeedUpTitle");
            QueueTimeTitleLabel.text = LocalizationManager.GetText("RepairQueueTime");
            DamagedUnitsLabel.text = LocalizationManager.GetText("RepairQueueDamagedUnitsTile");
            DamagedUnitsDesc.text = LocalizationManager.GetText("RepairQueueDamagedUnitsDesc");
        }

        /// <summary>
        /// Only the left button is handled. In the frame of the press, GetMouseButton is also true,
        /// but the else-if makes that frame run only the down handler.
        /// </summary>
        void Update()
        {
            if (m_InputEnabled)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    OnMouseDownClick(Input.mousePosition);
                }
                else if (Input.GetMouseButton(0))
                {
                    OnMousePress(Input.mousePosition);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    OnMouseUpClick(Input.mousePosition);
                }
            }
        }
        
        /// <summary>
        /// Cells must exist before FillStartedQueue writes into m_QueueUnits by index.
        /// UpdateQueue_CreateQueue on still-empty cells sets both labels to "0", hides the Repair
        /// button and writes the count label.
        /// </summary>
        public override void Init()
        {
		    FillQueueItems();
			FillDamagedUnits();
            UpdateQueue_CreateQueue();

			if (RepairQueueBuilder.Instance.QueueStarted)
            {
			    FillStartedQueue();
			}
            
            base.Init();

            Show();
		}

        /// <summary>
        /// Skips units at full health or not Available. The slot index counts only the units kept,
        /// so the row has no gaps. With more than six items the row becomes scrollable.
        /// </summary>
        private void FillDamagedUnits()
        {
            Dictionary<int, UnitData> unitsCollection = GameSettings.Instance.Player.PlayerUnits;
            int damagedUnitInRow = 0;

	        foreach (var unitData in unitsCollection.Values)
	        {
		        if (unitData.currentHealth == unitData.health || unitData.status != UnitStatus.Available)
		        {
			        continue;
		        }

				AddItemToDamagedUnits(unitData, damagedUnitInRow);
		        damagedUnitInRow++;
	        }

            if(m_DamagedUnits.Count > 6)
            {
                m_UnitsPanelEnabled = true;
                PanelUnits.enabled = m_UnitsPanelEnabled;
            }
        }

        /// <summary>
        /// index is the slot used for the x position. With insert true it also overwrites
        /// m_DamagedUnits[index], so that element must already exist. With playAnimation the item
        /// starts at zero scale; multiplying zero by 0.85 keeps it zero until the TransformChanger
        /// grows it to 0.85.
        /// </summary>
        private void AddItemToDamagedUnits(UnitData uData, int index, bool playAnimation = false, bool insert = false)
        {
            UnitViewQueue item = Instantiate(DamagedUnitPrefab);
            item.transform.parent = DamageObj.transform;
            item.transform.localScale = (playAnimation ? Vector3.zero : Vector3.one);
            item.transform.localPosition = new Vector3(m_DAMAGED_UNIT_INIT_POS + index * m_DAMAGED_UNIT_DELTA, m_DAMAGED_UNIT_INIT_HEIGHT);
            item.transform.localScale *= m_ITEM_SCALE_DELTA;
            item.gameObject.AddComponent<UIDragScrollView>();
            item.UnitIcon.spriteName = uData.shipType.ToString();
            item.CurShipType = uData.shipType;
            item.UnitName.text = LocalizationManager.GetText(uData.unitName);
            item.UnitLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), uData.level);
            item.SetUnitData(uData);
            item.SetExpVal(uData.experience, uData.level);
            item.SetHealthVal(uData.currentHealth, uData.health);

            // Time and cost are computed once here and carried by the view. Every move between
            // rows passes these stored values on instead of computing them again.
            RepairData repairData = GetUnitRepairData(uData);
            item.RepairTime = repairData.RepairTime;
            item.RepairCost = repairData.RepairCost;

            // Appending keeps list order equal to slot order for new items. Replacing keeps it
            // when a destroyed item's slot is refilled.
            if (!insert)
            {
                m_DamagedUnits.Add(item);
            }
            else
            {
                m_DamagedUnits[index] = item;
            }

            if (playAnimation)
            {
                item.gameObject.AddComponent<TransformChanger>().Scale(Vector3.one * m_ITEM_SCALE_DELTA, m_ADD_SCALE_ANIMATION_TIME, false, AddItemToDamagedUnitsScaledHandler);
            }
        }

        /// <summary>
        /// Removes the TransformChanger that finished the grow animation, so a later move or shrink
        /// adds a fresh one.
        /// </summary>
        private void AddItemToDamagedUnitsScaledHandler(object sender)
        {
            Destroy(((TransformChanger) sender).gameObject.GetComponent<TransformChanger>());
        }

        /// <summary>
        /// With shiftUnits, every later item moves at once to its predecessor's world position
        /// while the removed item shrinks. The list entry is only removed in the shrink handler, so
        /// the indices stay valid during the animation. Without shifting, the slot is refilled by
        /// the replace handler.
        /// </summary>
        private void EraseUnitFromPanel(int index, bool shiftUnits = true)
        {
            if (shiftUnits)
            {
                for (int i = index + 1; i < m_DamagedUnits.Count; i++)
                {
                    m_DamagedUnits[i].gameObject.AddComponent<TransformChanger>().Move(m_DamagedUnits[i - 1].transform.position, m_MOVE_ANIMATION_TIME, true, null);
                }
            }

            if (shiftUnits)
            {
                m_DamagedUnits[index].gameObject.AddComponent<TransformChanger>().Scale(Vector3.zero, m_REMOVE_SCALE_ANIMATION_TIME, false, ShiftEraseUnitFromDamagedScaledHandler);
            }
            else
            {
                m_DamagedUnits[index].gameObject.AddComponent<TransformChanger>().Scale(Vector3.zero, m_REMOVE_SCALE_ANIMATION_TIME, false, EraseUnitFromDamagedScaledHandler);
            }
        }

        /// <summary>
        /// Runs when the shrink ends. It drops the item from the list, destroys it and turns input
        /// and panels back on.
        /// </summary>
        private void ShiftEraseUnitFromDamagedScaledHandler(object sender)
        {
            var erasedItem = ((TransformChanger) sender).gameObject.GetComponent<UnitViewQueue>();
            m_DamagedUnits.Remove(erasedItem);
            Destroy(erasedItem.gameObject);
            EnablePanels(m_InputEnabled = true);
        }

        /// <summary>
        /// Destroys the shrunk item and creates the displaced unit in the same slot with insert, so
        /// m_DamagedUnits no longer holds the destroyed view. Input and panels are turned back on
        /// afterwards.
        /// </summary>
        private void EraseUnitFromDamagedScaledHandler(object sender)
        {
            Destroy(((TransformChanger) sender).gameObject.GetComponent<UnitViewQueue>().gameObject);
            AddItemToDamagedUnits(m_UnitDataForReplace, m_RepairTimeForReplace, true, true);
            m_InputEnabled = true;
            EnablePanels(m_InputEnabled = true);
        }

        /// <summary>
        /// Time is the missing health divided by the type's RepairHealthPerSecond, rounded.
        /// Example: health 1000 and current 400 at 5 per second give 600 / 5 = 120 s.
        /// </summary>
        private RepairData GetUnitRepairData(UnitData unitData)
        {
            ShipBuilder.ShipParams sParam = ShipBuilder.GetShipParam(unitData.shipType);

            int deltaHealth = unitData.health - unitData.currentHealth;
            int repairTime = Mathf.RoundToInt(deltaHealth / sParam.RepairHealthPerSecond);

            // Cost is base * (1 + step% * level) scaled by the missing health fraction. Example:
            // step 10 gives 0.1; at level 3 and base 200 that is 0.1*3*200 + 200 = 260, and 260 *
            // (1 - 400/1000) = 156.
            float goldPerLvl = sParam.repairGoldPercentStep / 100.0f;

            // Converting to ticks and back yields the same whole number of seconds as repairTime.
            TimeSpan timeSpan = new TimeSpan(repairTime * TimeSpan.TicksPerSecond);
            int repairTimeInt = (int) timeSpan.TotalSeconds;

            int repairCost = Mathf.RoundToInt((goldPerLvl * unitData.level * sParam.RepairGoldBase + sParam.RepairGoldBase) * (1.0f - ((float)unitData.currentHealth / (float)unitData.health)));
            // The Economy hero percent is taken off as a fraction of the cost. At 0.1, 156 loses
            // round(15.6) = 16 and becomes 140.
            repairCost -= Mathf.RoundToInt(repairCost * CharacterData.GetHeroParamPercent(GameSettings.Instance.Player, CharacterData.HeroParams.Economy));

			return new RepairData(repairTimeInt, repairCost);
        }

        /// <summary>
        /// Creates one empty cell per unit of dock capacity. With more than four cells, each one
        /// forwards drags to the scroll view and the queue panel is flagged scrollable.
        /// </summary>
        private void FillQueueItems()
        {
            for (int i = 0; i < Dock.Instance.CurrentUpgrade.ShipCapacity; i++)
            {
			    UnitViewQueue qUnit = CreateQueueCell(i);
                m_QueueUnits.Add(qUnit);

                if (Dock.Instance.CurrentUpgrade.ShipCapacity > 4)
                {
					qUnit.gameObject.AddComponent<UIDragScrollView>();

					if (!m_QueuePanelEnabled)
                    {
						m_QueuePanelEnabled = true;
					}
                }
            }

            // This placeholder is replaced by the localized count when Init calls
            // UpdateQueue_CreateQueue.
            QueueLengthLabel.text = string.Format("Length 0/{0}", Dock.Instance.CurrentUpgrade.ShipCapacity);

            // The locked cell is placed right after the last real cell and is kept out of
            // m_QueueUnits. A click on it only shows the upgrade message, and both mouse handlers
            // refuse it as a target. Its plus sign, frame and black heavy-class silhouette are
            // three stacked icons.
            if (Dock.Instance.NextGradeIsAvaliable)
            {
				UnitViewQueue addItem = CreateQueueCell(m_QueueUnits.Count);
                addItem.IconBackground.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.UnitViewGray);
                addItem.ProgressTimerFG.gameObject.transform.parent.gameObject.SetActive(false);
                addItem.DemonstrateUpgrade = true;

                addItem.gameObject.AddComponent<UIButtonClick>().AddCallback(ClosedCellClick);

                UIShipManagerUnit addIcon = CreateQueueIcon(addItem);
                addIcon.UnitIcon.atlas = Atlas;
                addIcon.UnitIcon.spriteName = "plus";
                addIcon.UnitIcon.SetDimensions(55, 54);
                addIcon.UnitIcon.depth = 7;
                addIcon.transform.localPosition = new Vector3(52.0f, -48.0f, 0.0f);

                UIShipManagerUnit backIcon = CreateQueueIcon(addItem);
                backIcon.UnitIcon.atlas = BGAtlas;
                backIcon.UnitIcon.spriteName = "substrate_ship_level_stroke";
                backIcon.UnitIcon.SetDimensions(55, 54);
				backIcon.UnitIcon.depth = 8;
                backIcon.transform.localPosition = addIcon.transform.localPosition;

                UIShipManagerUnit lockedIcon = CreateQueueIcon(addItem);
                lockedIcon.UnitIcon.spriteName = string.Format("{0}_grey", UnitClassType.Heavy);
                lockedIcon.UnitIcon.color = Color.black;
            }
        }

        /// <summary>
        /// Rebuilds the cells from RepairQueueBuilder's running queue, in its order, starting at
        /// slot 0. It needs no more units than there are cells.
        /// </summary>
        private void FillStartedQueue()
        {
            UpdateQueueTimeLabel(RepairQueueBuilder.Instance.TotalQueueTime);

            List<RepairQueueBuilder.QueueUnitData> repairedUnits = RepairQueueBuilder.Instance.GetRepairedUnits();

            for (int i = 0; i < repairedUnits.Count; i++)
            {
                // InQueue is set before the add, so AddUnitToQueue marks nothing as pending.
                // Because the queue has started and isQueueFill is true, the add leaves the totals
                // alone.
                m_QueueUnits[i].InQueue = true;

				UnitData unitData = repairedUnits[i].uData;
                UnitData addUnitData = new UnitData(unitData);
                
                // Slot 0 takes the builder's remaining time for the unit under repair; the others
                // take their stored LeftTime.
                AddUnitToQueue(m_QueueUnits[i], addUnitData, (i == 0 ? RepairQueueBuilder.Instance.UnitRepairTime : repairedUnits[i].LeftTime), 0, true);

                if (i == 0)
                {
                    // The bar resumes from the time already spent: full repair time minus
                    // remaining. For example, 120 - 45 = 75.
                    int lerpTime = RepairQueueBuilder.Instance.GetUnitRepairData(addUnitData).RepairTime - RepairQueueBuilder.Instance.UnitRepairTime;
                    m_QueueUnits[i].StartLerpProgressBar(lerpTime);
                }
            }
        }

        /// <summary>
        /// New cells are empty, with zero time and cost and the progress bar hidden.
        /// </summary>
        private UnitViewQueue CreateQueueCell(int positionIndex)
        {
            UnitViewQueue item = Instantiate(QueueUnitPrefab);
            item.transform.parent = QueueObj.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(m_QUEUE_ITEM_INIT_POS + positionIndex * m_QUEUE_ITEM_DELTA, m_QUEUE_ITEM_INIT_HEIGHT);
            item.IsQueueItem = true;
            item.RepairTime = 0;
            item.RepairCost = 0;
            item.ProgressTimerFG.gameObject.SetActive(false);

            return item;
        }

        /// <summary>
        /// The scan walks from the target slot back to 0 and ends on the lowest empty slot, so
        /// units pack toward the front. Example: cells [A, empty, empty, B] with a drop on slot 3
        /// fill slot 1. If no slot up to the target is empty, the target itself is used.
        /// </summary>
        private void AddUnitToQueue(UnitViewQueue targetCell, UnitData addUnitData, int repairTime, int repairCost, bool isQueueFill = false)
        {
			int index = m_QueueUnits.IndexOf(targetCell);

			UnitViewQueue nullUnit = targetCell;

			for (int i = index; i >= 0; i--)
			{
				if (m_QueueUnits[i].UnitData == null)
				{
					nullUnit = m_QueueUnits[i];
				}
			}

			targetCell = nullUnit;

			AddUnitSpriteToQueue(targetCell, addUnitData.shipType);

            targetCell.SetUnitData(addUnitData);
            targetCell.RepairTime = repairTime;
            targetCell.RepairCost = repairCost;
            targetCell.UnitName.text = string.Format("{0}\n{1} {2}", LocalizationManager.GetText(addUnitData.unitName), LocalizationManager.GetText("Level"), addUnitData.level);
            
            // Not started: all totals are summed again. Started and a user action: the cell is
            // marked as added and its time and cost join the pending totals. Started while
            // restoring: only the count changes, and Repair All replaces Repair.
            if (!RepairQueueBuilder.Instance.QueueStarted)
            {
                UpdateQueue_CreateQueue();
            }
            else if (!isQueueFill)
			{
                if (!targetCell.InQueue)
                {
                    targetCell.SetIsAdded(true);
				}

                UpdateQueue_QueueStarted_AddToQueue(repairTime, repairCost);
            }
            else
            {
                UpdateQueueCount();
                RepairAllButton.gameObject.SetActive(true);
                RepairButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// In a started queue the replaced unit's time and cost are remembered, so the pending
        /// totals drop them before adding the new unit. Example: pending 300 s with a replaced 120
        /// s unit and a new 200 s unit gives 300 - 120 + 200 = 380 s.
        /// </summary>
        private void ReplaceUnitInQueue(UnitViewQueue targetCell, UnitData replaceUnitData, int repairTime, int repairCost, int indexInDamagedUnits)
        {
            int prevTime = 0;
            int prevCost = 0;

            if (RepairQueueBuilder.Instance.QueueStarted)
            {
                prevTime = targetCell.RepairTime;
                prevCost = targetCell.RepairCost;
            }
            
            // The sprite takes the dragged item's ship type. The only caller passes that same
            // item's data as replaceUnitData.
            AddUnitSpriteToQueue(targetCell, m_SelectedUnitView.UnitData.shipType);
            targetCell.SetUnitData(replaceUnitData);
            targetCell.RepairTime = repairTime;
            targetCell.RepairCost = repairCost;
            targetCell.UnitName.text = LocalizationManager.GetText(replaceUnitData.unitName);   
         
            if (!RepairQueueBuilder.Instance.QueueStarted)
            {
                UpdateQueue_CreateQueue();
            }
            else
            {
				if (targetCell.InQueue)
                {
					UpdateQueue_QueueStarted_EditQueue(prevTime, targetCell.RepairTime);					
				}
                else
                {
                    if (!targetCell.InQueue)
                    {					
						targetCell.SetIsAdded(true);
                        
                    }

					UpdateQueue_QueueStarted_AddToQueue(repairTime, repairCost, true, prevTime, prevCost);
				}                
			}

			targetCell.InQueue = false;
        }

        /// <summary>
        /// Exchanges the contents of two occupied cells. RepairQueueBuilder is told first, and the
        /// target's data is copied before it is overwritten.
        /// </summary>
        private void SwapUnitInQueue(UnitViewQueue targetCell, UnitViewQueue curCell)
        {
            if (targetCell.UnitData.id == curCell.UnitData.id)
                return;

            RepairQueueBuilder.Instance.Swap(targetCell.UnitData.id, curCell.UnitData.id);

            UnitData tempData = new UnitData(targetCell.UnitData);
            int tempTime = targetCell.RepairTime;
            int tempCost = targetCell.RepairCost;
            
            // Raised before each of the two adds. In a started queue the add then skips its totals
            // update, since a swap changes neither sum. Before the start, the full recount runs
            // anyway and clears the flag.
            m_CantUpdateQueueAddTime = true;

            AddUnitToQueue(targetCell, curCell.UnitData, curCell.RepairTime, curCell.RepairCost, false);

            m_CantUpdateQueueAddTime = true;

            AddUnitToQueue(curCell, tempData, tempTime, tempCost, false);

            // Register swap
			List<int> list = new List<int>();

            foreach (var queueCell in m_QueueUnits)
            {
                if (queueCell.UnitData != null && queueCell.InQueue)
                {
                    list.Add(queueCell.UnitData.id);
                }
            }

            // The reply is only logged.
            GameSettings.Instance.Player.RequestSetShipsRepairOrder(SwapQueueReceived, list.ToArray());
        }

        /// <summary>
        /// Moves a unit from its cell back to the end of the damaged row with a grow animation,
        /// then clears the cell and destroys its icon.
        /// </summary>
        private void RemoveUnitFromQueue(UnitViewQueue targetCell)
        {
			if (targetCell.UnitData == null)
				return;
            
            AddItemToDamagedUnits(targetCell.UnitData, m_DamagedUnits.Count, true);

            int prevRepairTime = targetCell.RepairTime;
            int prevRepairCost = targetCell.RepairCost;

            targetCell.ClearUnitData();
            targetCell.RepairTime = 0;
            targetCell.RepairCost = 0;
            targetCell.UnitName.text = string.Empty;

            Destroy(targetCell.UnitSprite.gameObject);
            
            // Before the start, the totals are summed again. For a committed unit, the committed
            // time and cost drop and the builder's timer is reset. For a pending unit, the pending
            // totals drop through increase=false.
            if (!RepairQueueBuilder.Instance.QueueStarted)
            {
                UpdateQueue_CreateQueue();
            }
            else
            {
                if (targetCell.InQueue)
                {
                    UpdateQueue_QueueStarted_EditQueue(prevRepairTime, prevRepairCost);
				}
                else
                {
				    UpdateQueue_QueueStarted_AddToQueue(prevRepairTime, prevRepairCost, false);
                }
            }

            // Closes the gap by moving every later cell one slot forward. Example: removing from
            // slot 1 of [A, B, C] leaves [A, C, empty].
            ShiftQueueUnits(m_QueueUnits.IndexOf(targetCell));

            if (targetCell.InQueue)
            {
                targetCell.InQueue = false;
            }
        }

        /// <summary>
        /// Sums time and cost over all cells; empty cells count 0. Example: 120 s/140 g and 60 s/50
        /// g give 180 s and 190 g. The Repair button shows only when the time is positive.
        /// </summary>
        private void UpdateQueue_CreateQueue()
        {
            m_TotalCost = 0;
            m_TotalQueueTime = 0;

            foreach (var queueCell in m_QueueUnits)
            {
                m_TotalQueueTime += queueCell.RepairTime;
                m_TotalCost += queueCell.RepairCost;
            }

            if (m_TotalQueueTime > 0)
            {
                QueueTimeLabel.text = Utils.TimeToStringDays(m_TotalQueueTime);
                UpdateTotalCost();
            }
            else
            {
                QueueTimeLabel.text = "0";
                RepairButtonLabel.text = "0";
            }

            if (m_CantUpdateQueueAddTime)
            {
                m_CantUpdateQueueAddTime = false;
            }

            RepairButton.gameObject.SetActive(m_TotalQueueTime > 0);
            UpdateQueueCount();
        }

        /// <summary>
        /// If the swap flag is set, it is consumed and nothing else happens. Otherwise the previous
        /// values are removed, the new ones added or subtracted, and both totals clamped at 0.
        /// Example: pending 100 s minus 150 s ends at 0 s, not -50 s.
        /// </summary>
        private void UpdateQueue_QueueStarted_AddToQueue(int repairTime, int repairCost, bool increase = true, int prevTime = 0, int prevCost = 0)
        {
            if (m_CantUpdateQueueAddTime)
            {
                m_CantUpdateQueueAddTime = false;
                return;
            }
            // Убираем из подсчета ранее добавленные
            if (prevTime > 0)
            {
                m_TotalAddTime -= prevTime;
            }
            if (prevCost > 0)
            {
                m_TotalCost -= prevCost;
            }

            if (increase)
            {
                m_TotalAddTime += repairTime;
                m_TotalCost += repairCost;
            }
            else
            {
                m_TotalAddTime -= repairTime;
                m_TotalCost -= repairCost;
            }

            m_TotalAddTime = (m_TotalAddTime < 0) ? 0 : m_TotalAddTime;
            m_TotalCost = (m_TotalCost < 0) ? 0 : m_TotalCost;

            // While pending time remains, the Repair button offers to add it to the running queue.
            // Otherwise Repair All for the whole queue is shown.
            if (m_TotalAddTime > 0)
            {
                QueueAddTimeLabel.text = string.Format("+{0}", Utils.TimeToStringDays(m_TotalAddTime));
                UpdateTotalCost();
                RepairAllButton.gameObject.SetActive(false);
                RepairButton.gameObject.SetActive(true);
            }
            else
            {
                QueueAddTimeLabel.text = string.Empty;
                RepairAllButton.gameObject.SetActive(true);
                RepairButton.gameObject.SetActive(false);
            }

            UpdateQueueCount();
        }

        /// <summary>
        /// Takes a committed unit's share off the committed time and cost, refreshes both labels
        /// and restarts the builder's queue timer from the new total. A positive addTime also adds
        /// to the pending time and shows the Repair button.
        /// </summary>
        private void UpdateQueue_QueueStarted_EditQueue(int repairTime, int repairCost, int addTime = 0)
        {
            m_TotalQueueTime -= repairTime;
            QueueTimeLabel.text = Utils.TimeToStringDays(m_TotalQueueTime);

            m_TotalCost -= repairCost;
            UpdateTotalCost();

            if (RepairQueueBuilder.Instance.QueueStarted)
            {
                RepairQueueBuilder.Instance.ResetQueueTimer(m_TotalQueueTime);
            }

            if (addTime > 0)
            {
                m_TotalAddTime += addTime;
                QueueAddTimeLabel.text = string.Format("+{0}", Utils.TimeToStringDays(m_TotalAddTime));
                RepairAllButton.gameObject.SetActive(false);
                RepairButton.gameObject.SetActive(true);
            }

            UpdateQueueCount();
        }

        /// <summary>
        /// Each cell gets its icon once and reuses it for later units, changing only the sprite.
        /// </summary>
        private void AddUnitSpriteToQueue(UnitViewQueue item, ShipTypes shipType)
        {
            if (!item.UnitSprite)
            {
                UIShipManagerUnit iconItem = CreateQueueIcon(item);
                item.UnitSprite = iconItem;
            }

            item.UnitSprite.UnitIcon.spriteName = shipType.ToString();
        }

        /// <summary>
        /// Icons are parented at the cell's origin with unit scale.
        /// </summary>
        private UIShipManagerUnit CreateQueueIcon(UnitViewQueue parent)
        {
            UIShipManagerUnit item = Instantiate(UnitIconPrefab);
            item.transform.parent = parent.gameObject.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;

            return item;
        }

        /// <summary>
        /// For each slot after index, moves its icon, data, time, cost, InQueue and added flags one
        /// slot forward and empties the slot it came from. The slot at index itself is overwritten.
        /// Example: [A, B, empty] shifted from 0 becomes [B, empty, empty].
        /// </summary>
        private void ShiftQueueUnits(int index)
        {
            for (int i = index + 1; i < m_QueueUnits.Count; i++)
            {
                if (m_QueueUnits[i].UnitSprite != null)
                {
                    // The first moving icon turns input and panels off.
                    // ShiftQueueUnitsAnimationHandler turns them back on.
                    if (m_InputEnabled)
                    {
                        EnablePanels(m_InputEnabled = false);
                    }

                    m_QueueUnits[i].UnitSprite.gameObject.AddComponent<TransformChanger>().Move(m_QueueUnits[i - 1].transform.position, m_MOVE_ANIMATION_TIME, false, ShiftQueueUnitsAnimationHandler);
                }

                m_QueueUnits[i - 1].UnitSprite = m_QueueUnits[i].UnitSprite;              
                m_QueueUnits[i].UnitSprite = null;

                m_QueueUnits[i - 1].InQueue = m_QueueUnits[i].InQueue;
                m_QueueUnits[i].InQueue = false;

                m_QueueUnits[i - 1].SetUnitData(m_QueueUnits[i].UnitData);
                m_QueueUnits[i - 1].RepairTime = m_QueueUnits[i].RepairTime;
                m_QueueUnits[i - 1].RepairCost = m_QueueUnits[i].RepairCost;
                m_QueueUnits[i - 1].IsAdded = m_QueueUnits[i].IsAdded;

                m_QueueUnits[i].IsAdded = false;

                m_QueueUnits[i - 1].SetIsAdded(m_QueueUnits[i - 1].IsAdded);
                m_QueueUnits[i].SetIsAdded(m_QueueUnits[i].IsAdded);

                if(m_QueueUnits[i].UnitData != null)
                {
                    m_QueueUnits[i - 1].UnitName.text = string.Format("{0}\n{1} {2}",LocalizationManager.GetText(m_QueueUnits[i].UnitData.unitName), LocalizationManager.GetText("Level"), m_QueueUnits[i].UnitData.level);
                }

                m_QueueUnits[i].ClearUnitData();
                m_QueueUnits[i].RepairTime = 0;
                m_QueueUnits[i].RepairCost = 0;
                m_QueueUnits[i].UnitName.text = string.Empty;
			}
        }

        /// <summary>
        /// Only the first finished move finds input off, so that one turns input back on; later
        /// callbacks do nothing.
        /// </summary>
        private void ShiftQueueUnitsAnimationHandler(object sender)
        {
			if (!m_InputEnabled)
            {
				EnablePanels(m_InputEnabled = true);
			}
        }

        /// <summary>
        /// The localized format receives the number of occupied cells and the dock capacity.
        /// </summary>
        private void UpdateQueueCount()
        {
            QueueLengthLabel.text = string.Format(LocalizationManager.GetText("RepairQueueLength"), GetQueueUnitsCount(), Dock.Instance.CurrentUpgrade.ShipCapacity);
        }

        /// <summary>
        /// The cost turns red when the player's gold is below it. The server still decides whether
        /// the repair can be paid.
        /// </summary>
        private void UpdateTotalCost()
        {
            RepairButtonLabel.text = m_TotalCost.ToString();

            if (GameSettings.Instance.Player.PlayerResources.Gold >= m_TotalCost)
            {
                RepairButtonLabel.color = Color.white;
            }
            else
            {
                RepairButtonLabel.color = Color.red;
            }
        }

        /// <summary>
        /// Counts committed and pending cells alike.
        /// </summary>
        private int GetQueueUnitsCount()
        {
            int count = 0;

            foreach (var queueCell in m_QueueUnits)
            {
                if (queueCell.UnitData != null)
                {
					count++;
				}
            }

            return count;
        }

        /// <summary>
        /// Sends the ids of every occupied cell in slot order, committed and pending. Input stays
        /// off until StartQueueReceived answers.
        /// </summary>
        private void StartRepairing(ResourceTypes resType = ResourceTypes.Gold)
        {
			List<int> list = new List<int>();

            foreach (var queueCell in m_QueueUnits)
            {
                if (queueCell.UnitData != null)
                {
                    list.Add(queueCell.UnitData.id);
                }
            }

            m_InputEnabled = false;
            GameSettings.Instance.Player.RequestRepairShipsInOrder(StartQueueReceived, list.ToArray(), resType);
        }

        /// <summary>
        /// The public methods below only update this window from outside timer state and do not
        /// change the server queue.
        /// </summary>
        public void UpdateQueueTimeLabel(int leftTime)
        {
            QueueTimeLabel.text = Utils.TimeToStringDays(leftTime);
        }

        public void QueueTimeElapsed()
        {
            ResetSelection();
        }

        /// <summary>
        /// The pending time becomes the new queue total and the pending state is cleared. Repair
        /// stays visible only if pending time existed.
        /// </summary>
        public void SetQueueFinished()
        {
            RepairButton.gameObject.SetActive(m_TotalAddTime > 0);
            RepairAllButton.gameObject.SetActive(false);

            m_TotalQueueTime = m_TotalAddTime;
            m_TotalAddTime = 0;
            QueueAddTimeLabel.text = string.Empty;
            QueueTimeLabel.text = Utils.TimeToStringDays(m_TotalQueueTime);

            ClearAddItem();
        }

        /// <summary>
        /// Slot 0 always holds the unit being repaired, so only its bar and time are driven.
        /// </summary>
        public void SetLerpCellProgressBar(int passedTime)
        {
            m_QueueUnits[0].StartLerpProgressBar(passedTime);
        }

        public void UpdateCellTimeOnTimerStep(int leftTime)
        {
            m_QueueUnits[0].UpdateLeftTime(leftTime);
        }

        /// <summary>
        /// Stops input and drops any unit being dragged, so no drag stays open over a cell that is
        /// about to change.
        /// </summary>
        public void CellTimeElapsed()
        {
            m_InputEnabled = false;
            ResetSelection();
        }

        /// <summary>
        /// Looks only at committed cells. When it finds the id, it stops the bar, shrinks the icon,
        /// clears the labels and shifts the whole queue forward from slot 0. If the id is not
        /// found, only the count label changes.
        /// </summary>
        public void RemoveRepairedUnit(int id)
        {
            UnitViewQueue removeUnit = null;

            foreach(var qUnit in m_QueueUnits)
            {
                if (qUnit.UnitData != null)
                {
                    if (qUnit.InQueue && qUnit.UnitData.id == id)
                    {
                        removeUnit = qUnit;
                        break;
                    }
                }
            }

            if (removeUnit != null)
            {
                removeUnit.StopLerpProgressBar();

                if (removeUnit.UnitSprite != null)
                {
                    removeUnit.UnitSprite.gameObject.AddComponent<TransformChanger>().Scale(Vector3.zero, m_REMOVE_SCALE_ANIMATION_TIME, false, RepairedCellScaledHanlder);
                }

                removeUnit.UnitName.text = string.Empty;
				removeUnit.UnitLevel.text = string.Empty;

                ShiftQueueUnits(0);
            }

            UpdateQueueCount();
        }

        /// <summary>
        /// Writes the remaining time into slot 0, whatever the id.
        /// </summary>
        public void SetRepairTimeToTargetUnit(int leftTime, int id)
        {
            m_QueueUnits[0].RepairTime = leftTime;
        }

        private void RepairedCellScaledHanlder(object sender)
        {
            ((TransformChanger) sender).gameObject.GetComponent<UnitViewQueue>();
        }

        /// <summary>
        /// Clears the "added" mark on every cell once its units are committed or the queue is done.
        /// </summary>
        private void ClearAddItem()
        {
            foreach (var queueCell in m_QueueUnits)
            {
               queueCell.SetIsAdded(false);
            }
        }

        /// <summary>
        /// A reply without "NoResources" means the server accepted the order. It carries the
        /// currency used, the new balances and a "ships" array with each unit's id, remaining
        /// seconds and status.
        /// </summary>
        private void StartQueueReceived(SFSObject data)
        {
            if (!data.ContainsKey("NoResources"))
            {
                ResourceTypes resType = (ResourceTypes)data.GetInt("currency");

                if (data.ContainsKey("gold"))
                {
                    // When crystals were spent, the gold bought is tracked as the cost minus the
                    // gold balance before the update.
                    if (resType == ResourceTypes.Crystals)
                    {
                        Analytics.TrackCurrencyAccrualAnalytics((m_TotalCost - GameSettings.Instance.Player.PlayerResources.Gold), "gold", Analytics.AccuralTypes.Purchased);
                    }

                    GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                }

                if (data.ContainsKey("crystals"))
                {
                    GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                }

                IslandUIManager.Instance.UpdateUIResources();
                m_InputEnabled = true;

                // Every occupied cell is now committed on the server. The cost resets because from
                // here on only new pending additions are charged.
                foreach (var qUnit in m_QueueUnits)
				{
                    if (qUnit.UnitData != null)
                    {
						qUnit.InQueue = true;
					}
				}

                if (!RepairQueueBuilder.Instance.QueueStarted)
                {
                    m_TotalQueueTime = 0;
                }

                m_TotalCost = 0;

                ISFSArray ships = data.GetSFSArray("ships");

                foreach (SFSObject ship in ships)
                {
                    int shipId = ship.GetInt("id");
                    int leftTime = ship.GetInt("leftSeconds");
                   
                    foreach (var qUnit in m_QueueUnits)
                    {
                        if (qUnit.UnitData != null)
                        {
                            if (qUnit.UnitData.id == shipId)
                            {
                                qUnit.RepairTime = leftTime;
                                RepairQueueBuilder.Instance.AddUnitsToQueue(qUnit.UnitData, leftTime);
                            }
                        }
                    }

                    // Enum.Parse throws if the status string names no UnitStatus member.
                    UnitStatus unitStatus = (UnitStatus) Enum.Parse(typeof(UnitStatus), ship.GetUtfString("status"));
                    UnitData unitData = GameSettings.Instance.Player.GetUnit(shipId);

                    if(unitData != null)
                    {
                        unitData.status = unitStatus;
                    }
              
                    m_TotalQueueTime += leftTime;
                }

                // First start: the builder's queue timer starts from the summed seconds, and the
                // unit timer from 0. Already running: the sum from the loop is replaced by the
                // builder's total plus the pending time (for example 300 + 200 = 500 s), the timer
                // is reset, and the pending state is cleared.
                if (!RepairQueueBuilder.Instance.QueueStarted)
                {
                    RepairQueueBuilder.Instance.StartQueueTimer(m_TotalQueueTime);
                    RepairQueueBuilder.Instance.StartUnitTimer(0);
                }
                else
                {
                    m_TotalQueueTime = RepairQueueBuilder.Instance.TotalQueueTime;
                    m_TotalQueueTime += m_TotalAddTime;
                    RepairQueueBuilder.Instance.ResetQueueTimer(m_TotalQueueTime);
                    QueueTimeLabel.text = Utils.TimeToStringDays(m_TotalQueueTime);
                    QueueAddTimeLabel.text = string.Empty;
                    m_TotalAddTime = 0;                  
                    ClearAddItem();
                }

                RepairButton.gameObject.SetActive(false);
                RepairAllButton.gameObject.SetActive(true);

                LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndQueueConstruction);
                // The end-of-queue notification is replaced by a new one timed 10 s after the
                // builder's total queue time.
                LocalNotificationManager.Instance.ScheduleNotification(NotificationTypes.EndQueueConstruction, GameSettings.Instance.Player.PlayerCharacter.characterName, string.Empty, RepairQueueBuilder.Instance.TotalQueueTime + 10);
            }
            else
            {
                // Gold was short: the server quotes a crystal price. Repair All stays unclickable
                // until the offer window is disabled, and the price turns red if the crystals do
                // not cover it.
                RepairAllButton.GetComponent<Collider>().enabled = false;

                m_InputEnabled = true;
                m_QueueForCrystalCost = data.GetInt("crystalsCost");
                
                InformationWindowOkClose wmd = (InformationWindowOkClose) IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("CrystalTitle"), LocalizationManager.GetText("CrystalDescritionGold"), m_QueueForCrystalCost.ToString(), StartQueueCrystalsOkHandler, StartQueueCrystalsCancelHandler);
                wmd.ActionButtonIcon.spriteName = "crystall";
                wmd.ActionButtonIcon.gameObject.SetActive(true);
				wmd.OnWindowDisabled += wmd_OnWindowDisabled;

                if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_QueueForCrystalCost)
                {
                    wmd.ButtonOkText.color = Color.red;
                }
            }
        }

        private void SwapQueueReceived(SFSObject data)
        {
            Debug.Log(data.GetDump());
        }

        /// <summary>
        /// The OK collider is turned off first, so the request cannot be sent twice. If crystals
        /// are short, the shop opens instead. Otherwise the same order is sent again, paid with
        /// crystals.
        /// </summary>
        private void StartQueueCrystalsOkHandler(object sender)
        {
			((InformationWindowOkClose) IslandWindowsManager.Instance.GetWindowOnTop()).ButtonOkHandler.GetComponent<Collider>().enabled = false;

            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_QueueForCrystalCost)
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
                IslandUIManager.Instance.ShowTreasure(null, ShopCloseHandler);
            }
            else
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
                StartRepairing(ResourceTypes.Crystals);
            }
        }

        private void StartQueueCrystalsCancelHandler(object sender)
        {
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Fires when the crystal offer window is disabled and makes Repair All clickable again.
        /// </summary>
        private void wmd_OnWindowDisabled(BaseWindow sender)
        {
            RepairAllButton.GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// On success the builder's queue ends at once and defence units reload. Then pending
        /// cells, which were never sent, are copied out, every cell is cleared, and the copies are
        /// put back from slot 0. The queue is no longer started, so those adds sum the totals
        /// again.
        /// </summary>
        private void SpeedUpQueueReceived(SFSObject data)
        {
            if (data.ContainsKey("Error"))
            {
                Debug.LogError(data.GetUtfString("Error"));
                return;
            }

            if (m_SpeedUpWnd != null)
            {
                m_SpeedUpWnd.Hide();
            }

            if (data.ContainsKey("crystals"))
            {   
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                IslandUIManager.Instance.UpdateUIResources();
            }

            RepairQueueBuilder.Instance.QueueStarted = false;
            RepairQueueBuilder.Instance.StopQueueTimer();
            RepairQueueBuilder.Instance.StopUnitTimer();
            RepairQueueBuilder.Instance.SpeedUpRepairing();
            DefenceUnitPlacer.Instance.LoadUnits();
       
            UpdateTotalCost();
            
            // The three lists are created together and filled in step, so they are either all null
            // or all the same length.
            List<UnitData> slowUnits = null;
            List<int> slowUnitsTime = null;
            List<int> slowUnitsCost = null;

            // Убираем все, что раньше добавлялось в очередь
            foreach (var qUnit in m_QueueUnits)
			{
				if (qUnit.UnitData != null && qUnit.InQueue == false)
				{
                    if (slowUnits == null)
                    {
                        slowUnits = new List<UnitData>();
                    }

					if (slowUnitsTime == null)
					{
						slowUnitsTime = new List<int>();
					}

					if (slowUnitsCost == null)
					{
						slowUnitsCost = new List<int>();
					}                    

                    slowUnits.Add(new UnitData(qUnit.UnitData));
                    slowUnitsTime.Add(qUnit.RepairTime);
                    slowUnitsCost.Add(qUnit.RepairCost);
				}

                qUnit.StopLerpProgressBar();
				qUnit.ClearUnitData();
				qUnit.RepairTime = 0;
				qUnit.RepairCost = 0;
                qUnit.InQueue = false;
				qUnit.UnitName.text = string.Empty;
				
                if (qUnit.UnitSprite != null)
				{
                    Destroy(qUnit.UnitSprite.gameObject);
                    qUnit.UnitSprite = null;
				}
            }

            if (slowUnits != null)
            {
                for (int i = 0; i < slowUnits.Count; i++)
                {
                    AddUnitToQueue(m_QueueUnits[i], slowUnits[i], slowUnitsTime[i], slowUnitsCost[i]);
                }
            }

            // The queue total is then set to the pending time and the pending value cleared.
            // Repair shows only if that time is positive.
            m_TotalQueueTime = m_TotalAddTime;
            m_TotalAddTime = 0;
            QueueAddTimeLabel.text = string.Empty;
            QueueTimeLabel.text = Utils.TimeToStringDays(m_TotalQueueTime);

            ClearAddItem();
            UpdateQueueCount();

            RepairButton.gameObject.SetActive(m_TotalQueueTime > 0);
            RepairAllButton.gameObject.SetActive(false);

			// Dock.Instance is null-checked before the dock's firework and progress-bar calls.
			if (Dock.Instance != null)
			{
				Dock.Instance.ShowFireWork();
				Dock.Instance.HideProgressBar();
			}

            // The end-of-queue notification is cancelled because the queue has just been finished.
            LocalNotificationManager.Instance.CancelNotification(NotificationTypes.EndQueueConstruction);
        }

        /// <summary>
        /// Prices the builder's remaining queue time in crystals. Repair All stays unclickable
        /// until the dialog is disabled. A price of 0 shows the localized "free" text, shrunk to
        /// fit the button.
        /// </summary>
        private void SpeedUpButtonHandler(object sender)
        {
            RepairAllButton.GetComponent<Collider>().enabled = false;

            m_SpeedUpCrystalCost = CurrencyConverter.ConvertTimeToCrystals(RepairQueueBuilder.Instance.TotalQueueTime);

            m_SpeedUpWnd = (InformationWindowOkClose)IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("SpeedUpTitle"), LocalizationManager.GetText("SpeedUp"), m_SpeedUpCrystalCost > 0 ? m_SpeedUpCrystalCost.ToString() : LocalizationManager.GetText("FreeTitle"), SpeedUpButtonOkHandler, SpeedUpButtonCloseHandler);
            m_SpeedUpWnd.ActionButtonIcon.spriteName = "crystall";
            m_SpeedUpWnd.ActionButtonIcon.gameObject.SetActive(true);
            m_SpeedUpWnd.OnWindowDisabled += m_SpeedUpWnd_OnWindowDisabled;

            if (m_SpeedUpCrystalCost == 0)
            {
                m_SpeedUpWnd.ButtonOkText.SetDimensions(185, 65);
                m_SpeedUpWnd.ButtonOkText.overflowMethod = UILabel.Overflow.ShrinkContent;
            }

            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_SpeedUpCrystalCost)
            {
                m_SpeedUpWnd.ButtonOkText.color = Color.red;
            }
        }

        /// <summary>
        /// Disables OK against repeat presses. Short on crystals, it closes the dialog and opens
        /// the shop. Otherwise it asks the server to finish the queue, and SpeedUpQueueReceived
        /// hides the dialog.
        /// </summary>
        private void SpeedUpButtonOkHandler(object sender)
        {
            m_SpeedUpWnd.ButtonOkHandler.GetComponent<Collider>().enabled = false;

            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_SpeedUpCrystalCost)
            {
                IslandWindowsManager.Instance.HideWindowOnTop();
                IslandUIManager.Instance.ShowTreasure(null, ShopCloseHandler);
            }
            else
            {
                GameSettings.Instance.Player.RequestFinishRepairingOrder(SpeedUpQueueReceived);
            }
        }

        /// <summary>
        /// Closing disables OK as well, so a late click on the closing dialog sends nothing.
        /// </summary>
        private void SpeedUpButtonCloseHandler(object sender)
        {
			m_SpeedUpWnd.ButtonOkHandler.GetComponent<Collider>().enabled = false;
			IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Fires when the speed-up window is disabled and makes Repair All clickable again.
        /// </summary>
        private void m_SpeedUpWnd_OnWindowDisabled(BaseWindow sender)
		{
            RepairAllButton.GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Called when the shop closes. It makes the speed-up OK button clickable again if that
        /// dialog is still referenced.
        /// </summary>
        private void ShopCloseHandler(bool ob = false)
        {
            if (IslandUnitRepair.Instance != null)
            {
                if (m_SpeedUpWnd != null)
                {
                    m_SpeedUpWnd.ButtonOkHandler.GetComponent<Collider>().enabled = true;
                }
            }
        }

        /// <summary>
        /// Destroys the dragged model and forgets the picked item; the item itself stays in its
        /// row.
        /// </summary>
        private void ResetSelection()
        {
            m_SelectedUnitView = null;

            if (m_SelectedUnit != null)
            {
                Destroy(m_SelectedUnit.gameObject);
            }
            m_SelectedUnit = null;
        }

        /// <summary>
        /// Panels never flagged scrollable are left as they are.
        /// </summary>
        private void EnablePanels(bool state)
        {
            if(m_UnitsPanelEnabled)
            {
                PanelUnits.enabled = state;
            }

            if(m_QueuePanelEnabled)
            {
                PanelQueue.enabled = state;
            }
        }

        /// <summary>
        /// Starts a gold-paid repair of every occupied cell.
        /// </summary>
        private void RepairButtonHandler(object sender)
        {
            StartRepairing();
        }

        private void CloseButtonHandler(object sender)
        {
			Hide();
        }

        private void ClosedCellClick(object sender)
        {
            IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.UpgradeDockForCells);
        }

        public override void Hide()
        {
            base.Hide();
        }

        #region Ads

        private void InterstitialCachedHandler()
        {

        }

        /// <summary>
        /// Clears the external-display flag and reports a successful ad show.
        /// </summary>
        private void InterstitialClosedHandler()
        {
            InformationWindowsManager.IsShowingExternal = false;
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.AdShowSuccess));
        }

        private void InterstitialClickedHandler()
        {
        }

        /// <summary>
        /// Marks that something external is now on screen.
        /// </summary>
        private void InterstitialDisplayedHandler()
        {
            InformationWindowsManager.IsShowingExternal = true;
        }

        /// <summary>
        /// Clears the external-display flag if a failed show had set it.
        /// </summary>
        private void InterstitialFailedHandler()
        {
            if (InformationWindowsManager.IsShowingExternal)
            {
                InformationWindowsManager.IsShowingExternal = false;
            }
        }

        private void InterstitialDismissHandler()
        {
        }

        /// <summary>
        /// Allows display only while a window instance is registered.
        /// </summary>
        private bool InterstitiaCanDisplayandler(object sender)
        {
            return Instance != null;
        }

        #endregion

        #region Mouse_Handlers

        /// <summary>
        /// Every press turns on IslandUIManager's DisableInputAndAllUI. Only a hit on a row item or
        /// real cell arms the hold timer and records the start position; the locked upgrade cell is
        /// ignored.
        /// </summary>
        private void OnMouseDownClick(Vector3 mousePos)
        {
			IslandUIManager.Instance.DisableInputAndAllUI = true;

			Ray ray = IslandUIManager.Instance.cam.ScreenPointToRay(mousePos);

			RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo))
            {
                if (hitInfo.collider != null)
                {
                    UnitViewQueue unitView = hitInfo.collider.gameObject.GetComponent<UnitViewQueue>();

                    if (unitView != null && unitView.DemonstrateUpgrade == false)
                    {
                        m_MousePosition = mousePos;
                        m_CurPressTime = 0.0f;
                        m_MouseWasPressed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Once the hold passes 0.1 s, one raycast at the current position decides the pickup. The
        /// hit needs unit data and at most 50 px of horizontal movement since the press. In a
        /// running queue, slot 0 cannot be picked because it is being repaired.
        /// </summary>
        private void OnMousePress(Vector3 mousePos)
        {
            if (m_MouseWasPressed)
            {
                m_CurPressTime += Time.deltaTime;

                if (m_CurPressTime >= m_TOTAL_PRESS_TIME)
                {
                    m_MouseWasPressed = false;

                    Ray ray = IslandUIManager.Instance.cam.ScreenPointToRay(mousePos);
                    RaycastHit hitInfo;

                    if (Physics.Raycast(ray, out hitInfo))
                    {
                        if (hitInfo.collider != null)
                        {
                            UnitViewQueue unitView = hitInfo.collider.gameObject.GetComponent<UnitViewQueue>();

                            if (unitView != null && unitView.UnitData != null)
                            {
                                if (Mathf.Abs((m_MousePosition - mousePos).x) <= 50.0f)
                                {
                                    if (unitView.IsQueueItem && RepairQueueBuilder.Instance.QueueStarted && m_QueueUnits.IndexOf(unitView) == 0)
                                    {
                                        return;
                                    }

                                    EnablePanels(false);
                                    m_SelectedUnitView = unitView;

                                    // The model is spawned 0.5 units lower in z than the item it
                                    // comes from.
                                    Vector3 localForwardShift = new Vector3(unitView.transform.position.x, unitView.transform.position.y, unitView.transform.position.z - 0.50f);

                                    GameObject shipGO = Instantiate(PrefabsLibrary.Instance.GetShipPrefab(unitView.UnitData.shipType), localForwardShift, m_GUIUnitRotation);

                                    int sailLvl = ShipUpgrater.GetUpgrade(unitView.UnitData.shipType, UpgradeTypes.Sail, unitView.UnitData.sailUpgradeLvl).Value;

                                    // Heal ships start as Support with their heal-power upgrade,
                                    // all others as ShootShip with powder and cannon upgrades.
                                    // Both receive the unit's health, sail look and upgrade
                                    // levels.
                                    if (!Shipyard.IsHealShip(unitView.UnitData.shipType))
                                    {
                                        int powderLvl = ShipUpgrater.GetUpgrade(unitView.UnitData.shipType, UpgradeTypes.GunPowder, unitView.UnitData.powderUpgradeLvl).Value;
                                        int cannonsLvl = ShipUpgrater.GetUpgrade(unitView.UnitData.shipType, UpgradeTypes.Cannons, unitView.UnitData.cannonsUpgradeLvl).Value;

                                        ShootShip sShip = shipGO.GetComponent<ShootShip>();

                                        sShip.Init(unitView.UnitData.id, ObjectTypes.Ship, Point.Unspecified, unitView.UnitData.level, unitView.UnitData.health, unitView.UnitData.currentHealth, 0, true,
                                                   unitView.UnitData.unitName, unitView.UnitData.shipType, unitView.UnitData.experience, unitView.UnitData.bodyUpgradeLvl, unitView.UnitData.sailUpgradeLvl, sailLvl,
                                                   unitView.UnitData.cannonsUpgradeLvl, unitView.UnitData.powderUpgradeLvl, powderLvl, cannonsLvl, unitView.UnitData.sailColor, unitView.UnitData.sailDecal, unitView.UnitData.sailDecalColor);

                                        m_SelectedUnit = sShip;
                                    }
                                    else
                                    {
                                        int healPowerLvl = ShipUpgrater.GetUpgrade(unitView.UnitData.shipType, UpgradeTypes.HealPower, unitView.UnitData.healPowerUpgradeLvl).Value;

                                        Support sShip = shipGO.GetComponent<Support>();

                                        sShip.Init(unitView.UnitData.id, Point.Unspecified, unitView.UnitData.level, unitView.UnitData.health, unitView.UnitData.currentHealth, 0, true,
                                                   unitView.UnitData.unitName, unitView.UnitData.shipType, unitView.UnitData.experience, unitView.UnitData.bodyUpgradeLvl, unitView.UnitData.sailUpgradeLvl, sailLvl,
                                                   unitView.UnitData.healPowerUpgradeLvl, healPowerLvl, unitView.UnitData.sailColor, unitView.UnitData.sailDecal, unitView.UnitData.sailDecalColor);

                                        m_SelectedUnit = sShip;
                                    }

                                    // The model is inert and its collider off, so the release
                                    // raycast hits the item under the pointer and not the model
                                    // following it.
                                    m_SelectedUnit.enabled = false;
                                    m_SelectedUnit.transform.localScale = m_GUIScale;
                                    m_SelectedUnit.GetComponent<Collider>().enabled = false;
                                }
                            }
                        }
                    }
                }
            }

            // While held, the model follows the pointer in x and y and keeps its z.
            if (m_SelectedUnit != null)
            {
                Vector3 mousePos1 = IslandUIManager.Instance.cam.ScreenToWorldPoint(Input.mousePosition);
                m_SelectedUnit.transform.position = new Vector3(mousePos1.x, mousePos1.y, m_SelectedUnit.transform.position.z);
            }
        }

        /// <summary>
        /// Only a drag in progress is resolved. The case is chosen by where the release ray lands
        /// and where the unit came from.
        /// </summary>
        private void OnMouseUpClick(Vector3 mousePos)
        {
            if (m_MouseWasPressed)
            {
                m_MouseWasPressed = false;
            }

            if (m_SelectedUnitView != null)
            {
                Ray ray = IslandUIManager.Instance.cam.ScreenPointToRay(mousePos);
                RaycastHit hitInfo;

                if (Physics.Raycast(ray, out hitInfo))
                {
                    if (hitInfo.collider != null)
                    {
                        UnitViewQueue unitView = hitInfo.collider.gameObject.GetComponent<UnitViewQueue>();

                        if (unitView != null)
                        {
                            if (unitView.IsQueueItem)
                            {
                                // Slot 0 of a running queue and the locked cell refuse drops; the
                                // locked cell also shows the upgrade message.
                                if ((RepairQueueBuilder.Instance.QueueStarted && m_QueueUnits.IndexOf(unitView) == 0) || unitView.DemonstrateUpgrade)
                                {
                                    if (unitView.DemonstrateUpgrade)
                                    {
                                        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.UpgradeDockForCells);
                                    }

                                    ResetSelection();
                                    return;
                                }

                                // Cell to cell: the units are swapped only if the target is
                                // occupied and both cells are committed or both pending. A
                                // committed unit cannot change places with a pending one.
                                if (m_SelectedUnitView.IsQueueItem)
                                {
                                    if (unitView.UnitData != null)
                                    {
                                        if (unitView.InQueue && m_SelectedUnitView.InQueue || !unitView.InQueue && !m_SelectedUnitView.InQueue)
                                        {
                                            SwapUnitInQueue(unitView, m_SelectedUnitView);
                                        }
                                        else
                                        {
                                            ResetSelection();
                                        }
                                    }
                                    else
                                    {
                                        ResetSelection();
                                    }
                                }
                                else
                                {
                                    // Input stays off until the erase animation handler turns it
                                    // back on.
                                    m_InputEnabled = false;

                                    if (unitView.UnitData != null)
                                    {
                                        // A damaged unit dropped on a pending cell replaces its
                                        // unit, which returns to the damaged row in the dragged
                                        // item's slot. A committed cell refuses the drop.
                                        if (!unitView.InQueue)
                                        {
                                            m_UnitDataForReplace = new UnitData(unitView.UnitData);
                                            m_RepairTimeForReplace = m_DamagedUnits.IndexOf(m_SelectedUnitView);
                                            ReplaceUnitInQueue(unitView, m_SelectedUnitView.UnitData, m_SelectedUnitView.RepairTime, m_SelectedUnitView.RepairCost, m_DamagedUnits.IndexOf(m_SelectedUnitView));
                                            EraseUnitFromPanel(m_DamagedUnits.IndexOf(m_SelectedUnitView), false);
                                        }
                                        else
                                        {
                                            ResetSelection();
                                            m_InputEnabled = true;
                                        }
                                    }
                                    else
                                    {
                                        // A damaged unit dropped on an empty cell fills the
                                        // earliest empty slot. The damaged row then closes up
                                        // behind it.
                                        AddUnitToQueue(unitView, m_SelectedUnitView.UnitData, m_SelectedUnitView.RepairTime, m_SelectedUnitView.RepairCost);
                                        EraseUnitFromPanel(m_DamagedUnits.IndexOf(m_SelectedUnitView));
                                    }
                                }
                            }
                            else
                            {
                                // A pending cell dropped onto the damaged row, on anything that is
                                // not a cell, or on nothing returns to the damaged row. Committed
                                // cells stay where they are.
                                if (m_SelectedUnitView.IsQueueItem && !m_SelectedUnitView.InQueue)
                                {
                                    RemoveUnitFromQueue(m_SelectedUnitView);
                                }
                            }
                        }
                        else
                        {
                            if (m_SelectedUnitView.IsQueueItem && !m_SelectedUnitView.InQueue)
                            {
                                RemoveUnitFromQueue(m_SelectedUnitView);
                            }
                        }
                    }
                    else
                    {
                        if (m_SelectedUnitView.IsQueueItem && !m_SelectedUnitView.InQueue)
                        {
                            RemoveUnitFromQueue(m_SelectedUnitView);
                        }
                    }
                }
                else
                {
                    if (m_SelectedUnitView.IsQueueItem && !m_SelectedUnitView.InQueue)
                    {
                        RemoveUnitFromQueue(m_SelectedUnitView);
                    }
                }

                ResetSelection();
            }

            // Panels are turned on again only if no animation or request still holds input.
            if (m_InputEnabled)
            {
                EnablePanels(true);
            }
        }

        #endregion
    }
}
