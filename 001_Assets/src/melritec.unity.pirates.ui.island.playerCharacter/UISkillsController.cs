/*
 * Shows the hero's active skills, locking the ones the player's level has not reached, and lets
 * the player put a skill into one of the selected-skill slots. Init runs once: it wires the slot
 * handlers, localizes the labels, highlights the first slot, fills the skill list from the hero
 * home's opened-skill count, and loads the player's current slots. A skill is assigned either by
 * pressing it twice within the double-click window, which targets the highlighted slot, or by
 * dragging it onto a slot through the input-controller interface methods. Both routes send
 * RequestSelectActiveSkill. The reply handler, SelectActiveSkillRecived, rewrites every listed
 * slot in both the UI and PlayerData.
 */
using System;
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.island;
using melritec.unity.pirates.activeSkills;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.island.playerCharacter
{
	public class UISkillsController:MonoBehaviour,iPlayerCharacterInputControllerUser
	{
		/// <summary>
		/// One-shot callback. It runs after the next selection reply and is then cleared, so a
		/// listener has to subscribe again for each selection.
		/// </summary>
		public System.Action OnSelectActiveSkill;

        [Header("Text")]
        public UILabel SkillsTitle;
        public UILabel ActiveSkillsTitle;
        public UILabel SkillsTapLabel;

		[Header("Buttons")]
		public UIButtonClick ActiveSkillsInfo;

		[Header("References")]
		public GameObject SkillSelectionObj;
        public UIScrollView SkillsPanel;
		public UIAtlas Atlas;
		public UIActiveSkill[] Skills;
		public UISkillCell[] SelectedSkillCells;

        PlayerData m_Player;
        HeroHome m_HeroHome;
        bool m_IsInitialized;
        UISkillCell m_SkillCellSelected;

        float m_ClickTime;
        bool m_ObjectPicked;
        /// <summary>
        /// SkillTypes.Max is the "nothing chosen" value for this field and for m_ClickedSkill.
        /// </summary>
        SkillTypes m_SelectedSkillType = SkillTypes.Max;
        SkillTypes m_ClickedSkill = SkillTypes.Max;
        Vector3 m_ClickedPos = Vector3.zero;
        Vector3 m_ClickPosDelta = Vector3.zero;

        /// <summary>
        /// Time in milliseconds, compared with the time elapsed since m_DoubleClickTime.
        /// </summary>
        float m_DoubleClickTotalTime = 500f; 
        /// <summary>
        /// MinValue makes the elapsed time huge, so the next press can never count as a second
        /// press.
        /// </summary>
        DateTime m_DoubleClickTime = DateTime.MinValue;
        
		public void Init(PlayerData player,HeroHome heroHome)
        {
            // Any later call returns here, so the handlers are never added twice.
            if (m_IsInitialized) return;

            m_Player = player;
            m_HeroHome = heroHome;

			SetupHandlers();
            Localize();
            // SetupHandlers runs first, so the slot's Index is already set before any request
            // reads m_SkillCellSelected.Index.
            SelectCellToSelectSkill(SelectedSkillCells[0]);
            SetAvailableSkills();
            LoadSelectedSkills();

            m_IsInitialized = true;
		}

        void SetupHandlers()
        {
            ActiveSkillsInfo.OnMouseUpClick += ActiveSkillsInfo_OnMouseUpClick;
            for (int i = 0; i < SelectedSkillCells.Length; i++)
            {
                SelectedSkillCells[i].ClickHandler.OnMouseUpClick += ClickOnSkillCell_MouseUpHandler;
                // The slot's array position is the slot index that is sent to the server.
                SelectedSkillCells[i].Index = i;
            }
        }
        void Localize()
        {
            SkillsTitle.text = LocalizationManager.GetText("SkillsTitle");
            ActiveSkillsTitle.text = LocalizationManager.GetText("ActiveSkillsTitle");
            SkillsTapLabel.text = LocalizationManager.GetText("PlayerCharacterTap");
        }
        void LoadSelectedSkills()
        {
            // The loop follows the player's array length, so SelectedSkillCells must have at least
            // that many entries.
            for (int i = 0; i < m_Player.PlayerCharacter.selectedActiveSkills.Length; i++)
            {
                SelectedSkillCells[i].SetSkill(m_Player.PlayerCharacter.selectedActiveSkills[i]);
            }
        }

        void SetAvailableSkills()
        {
            // Index i is cast to both SkillTypes and ActiveSkillType, so the Skills array and both
            // enums are assumed to line up. Example: with an opened count of 5, entries 0–4 are
            // set up and entries 5–13 are hidden.
            for (int i = 0; i < 14; i++ )
            {
                if (i < m_HeroHome.CurrentUpgrade.CharacterOpenedSkillsCount)
                {
                    Skills[i].SkillType = (SkillTypes)i;
                    Skills[i].SkillName.text = LocalizationManager.GetText(Skills[i].SkillType.ToString());
                    // Only skills the player's level has reached get the press handler. Locked
                    // skills stay unclickable, get a gray icon and show the hero level they open
                    // at.
                    if (ActiveSkillsData.isSkillAvailable((ActiveSkillType)i,GameSettings.Instance.Player.PlayerCharacter.level))
                    {
                        Skills[i].SkillDescription.text = LocalizationManager.GetText(Skills[i].SkillType.ToString() + "_Description_cut");
                        Skills[i].SkillClickHandler.OnMouseDownClick += ClickOnSkillCellHandler_MouseDownClick;
                    }
                    else
                    {
                        Skills[i].SkillIcon.color = Color.gray;
                        Skills[i].SkillDescription.text = string.Format("{0} {1}", LocalizationManager.GetText("HeroLevel"), ActiveSkillsData.GetActiveSkillParam((ActiveSkillType)i).OpenAtHeroLevel);
                    }
                }
                else
                {
                    Skills[i].gameObject.SetActive(false);
                }
            }
            
            // With fewer than 9 opened skills, scrolling is turned off. PickedObjectReleased turns
            // it back on only at 9 or more.
            if (m_HeroHome.CurrentUpgrade.CharacterOpenedSkillsCount < 9)
            {
                SkillsPanel.enabled = false;
            }
        }

        /// <summary>
        /// A first press records the skill and starts the timer. A repeat press within 500 ms sends
        /// a request, unless the highlighted slot already holds that skill, in which case the timer
        /// is cleared. Example: press A at 0 ms, then A again at 300 ms while the slot holds B; 300
        /// ≤ 500, so A is requested and the state resets. If the repeat comes at 700 ms instead,
        /// the timer restarts, so a further press at 900 ms would send the request.
        /// </summary>
        void ClickOnSkillCellHandler_MouseDownClick(object sender)
        {
            UIButtonClick source = (UIButtonClick)sender;
            UIActiveSkill skillRef = source.GetComponent<UIActiveSkill>();

            if (m_SelectedSkillType == skillRef.SkillType)
            {
                if (m_SkillCellSelected.SelectedSkillType != m_SelectedSkillType)
                {
                    if ((DateTime.Now - m_DoubleClickTime).TotalMilliseconds <= m_DoubleClickTotalTime)
                    {
                        // 2 krat na skill
                        m_Player.RequestSelectActiveSkill(SelectActiveSkillRecived, m_SkillCellSelected.Index, m_SelectedSkillType.ToString());
                        m_SelectedSkillType = SkillTypes.Max;
                        m_DoubleClickTime = DateTime.MinValue;
                    }
                    else
                    {
                        m_DoubleClickTime = DateTime.Now;
                    }
                }
                else
                {
                    m_DoubleClickTime = DateTime.MinValue;
                }
            }
            else
            {
                m_SelectedSkillType = skillRef.SkillType;
                m_DoubleClickTime = DateTime.Now;
            }

            m_ClickPosDelta = source.transform.position - IslandUIManager.Instance.cam.ScreenToWorldPoint(Input.mousePosition);
            m_ClickPosDelta.z = 0f;
            // Marks this skill as a drag candidate. ClickedObjectIsInRange and
            // PickedObjectIsInRange check this field, and ResetClickData clears it.
            m_ClickedSkill = skillRef.SkillType;
        }

        void ClickOnSkillCell_MouseUpHandler(object sender)
        {
            UIButtonClick source = (UIButtonClick)sender;
            UISkillCell sourceRef = source.GetComponent<UISkillCell>();

            SelectCellToSelectSkill(sourceRef);
        }
        void SelectCellToSelectSkill(UISkillCell cell)
        {
            m_SkillCellSelected = cell;
            // Moves the selection marker onto the slot's anchor.
            SkillSelectionObj.transform.position = cell.SpriteAnchor.transform.position;
        }

        /// <summary>
        /// The reply's "skillTypes" value is a list of "index,SkillType" pairs joined by '|', for
        /// example "0,A|1,Max". Every listed slot is written to both the UI and PlayerData, but
        /// analytics fire only when a slot changes to a type other than Max. A malformed pair makes
        /// int.Parse or Enum.Parse throw.
        /// </summary>
        void SelectActiveSkillRecived(SFSObject data)
        {
            string[] skills = data.GetUtfString("skillTypes").Split('|');
            for (int i = 0; i < skills.Length; i++)
            {
                string[] res = skills[i].Split(',');
                int index = int.Parse(res[0]);

                SkillTypes type = (SkillTypes)Enum.Parse(typeof(SkillTypes), res[1]);
                if (m_Player.PlayerCharacter.selectedActiveSkills[index] != type && type != SkillTypes.Max)
                {
                    melritec.unity.analytics.Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.SelectActiveSkill),
                                                               type.ToString(),GameSettings.Instance.Player.PlayerCharacter.level.ToString());
                }
                SelectedSkillCells[index].SetSkill(type);
                m_Player.PlayerCharacter.selectedActiveSkills[index] = type;

                
            }

            if (OnSelectActiveSkill != null)
            {
                OnSelectActiveSkill();
                OnSelectActiveSkill = null;
            }
        }
		void ActiveSkillsInfo_OnMouseUpClick(object sender)
		{
			IslandWindowsManager.Instance.ShowActiveSkillsInfoWindow();
		}

        /// <summary>
        /// When state is true, colliders are turned off on the info button, on every skill and on
        /// every slot. False turns them back on.
        /// </summary>
        public void DisableInput(bool state)
        {
            ActiveSkillsInfo.GetComponent<Collider>().enabled = !state;
            foreach (var item in Skills)
            {
                item.GetComponent<Collider>().enabled = !state;
            }

            foreach (var item in SelectedSkillCells)
            {
                item.GetComponent<Collider>().enabled = !state;
            }
        }

        public void ResetClickData()
        {
            m_ClickedSkill = SkillTypes.Max;
        }

        public bool ClickedObjectIsInRange()
        {
            return (m_ClickedSkill != SkillTypes.Max);
        }

        public void PickObject()
        {
            // Scrolling is paused while a skill is being dragged.
            SkillsPanel.enabled = false;
        }

        public bool PickedObjectIsInRange()
        {
            return (m_ClickedSkill != SkillTypes.Max);
        }

        public UIAtlas AssignMovingObjectAtlas()
        {
            return Atlas;
        }

        public string AssignMovingObjectSprite()
        {
            // The dragged sprite is looked up in Atlas under the name of the skill type.
            return m_SelectedSkillType.ToString();
        }

        /// <summary>
        /// A drop on a collider that carries a UISkillCell requests that slot for the dragged
        /// skill. A drop anywhere else does nothing.
        /// </summary>
        public void ReleasePickedObject(Collider collider)
        {
            UISkillCell cell = collider.GetComponent<UISkillCell>();
            if (cell != null)
            {
                m_Player.RequestSelectActiveSkill(SelectActiveSkillRecived,cell.Index,m_ClickedSkill.ToString());
            }
        }

        public void PickedObjectReleased()
        {
            if (m_HeroHome.CurrentUpgrade.CharacterOpenedSkillsCount >= 9)
            {
                SkillsPanel.enabled = true;
            }
        }
    }
}
