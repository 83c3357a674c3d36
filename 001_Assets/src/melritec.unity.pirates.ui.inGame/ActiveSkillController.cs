/*
 * Builds one clickable cell for each selected active skill of a player under an anchor, and drives
 * selection, casting and the radial cooldown display for those cells. ShowSkills creates each
 * skill, subscribes to its events and registers the cell in two dictionaries, one keyed by skill
 * and one by cell. A click selects a cell and shows target markers. GetCast then casts the
 * selected skill, fills its cooldown sprite and clears the selection. Cooldown events from a skill
 * start a timed fill animation, which Update advances each frame until no cell's animation is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.activeSkills;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.ui.inGame
{
    public class ActiveSkillController : MonoBehaviour
    {
        public GameObject ActiveSkillPrefab;
        public GameObject SkillPositionAnchor;
        public GameObject SkillSelectionObj;

        /// <summary>
        /// Per-cell state of one cooldown fill animation: the fill it starts from, the fill it ends
        /// at and the seconds elapsed. isActive marks whether Update still advances it.
        /// </summary>
        private class CooldownAnim
        {
            public bool isActive;
            public float StartValue;
            public float DestValue;
            public float CurTime;

            public CooldownAnim()
            {
                isActive = false;
                StartValue = 0;
                DestValue = 0;
                CurTime = 0;
            }
        }

        private InGameUIActiveSkill m_SelectedSkill; 
        protected Dictionary<BaseActiveSkill, InGameUIActiveSkill> m_ShowedSkills = new Dictionary<BaseActiveSkill, InGameUIActiveSkill>(); 
        /// <summary>
        /// Gets one CooldownAnim per cell, added in ShowSkills, so SetSkillCooldownAnim can index
        /// it directly.
        /// </summary>
        private Dictionary<InGameUIActiveSkill, CooldownAnim> m_StartEndCurCooldownAnimValues = new Dictionary<InGameUIActiveSkill, CooldownAnim>(); 
        /// <summary>
        /// Length in seconds of every cooldown fill animation. Update divides the elapsed time by
        /// it to get the lerp factor.
        /// </summary>
        private float m_TotalCooldownAnimTime = 1;

        /// <summary>
        /// True while at least one CooldownAnim may still be active. It lets Update skip the
        /// dictionary walk when nothing animates.
        /// </summary>
        private bool m_isCooldownAnim;
        private bool m_CanUseActiveSkills = true; 

        public bool isSkillSelected { get { return m_SelectedSkill != null;  } }
        public bool CanUseActiveSkills
        {
            get { return m_CanUseActiveSkills; }
            // Setting the flag re-applies it to every cell currently in m_ShowedSkills: the click
            // handler is enabled or disabled, and the icon is tinted white or grey.
            // ClickHandler_OnMouseUpClick also checks the flag before selecting.
            set
            {
                foreach (InGameUIActiveSkill SkillCell in m_ShowedSkills.Values)
                {
                    SkillCell.ClickHandler.enabled = value;
                    SkillCell.SkillIcon.color = value ? Color.white : Color.grey;
                }
                m_CanUseActiveSkills = value;
            }
        }

        public bool SkillUIShowed
        {
            get { return SkillPositionAnchor.activeSelf; }
            set { SkillPositionAnchor.SetActive(value); }
        }

        /// <summary>
        /// Reads through the selected cell, so it is only meaningful while isSkillSelected is true.
        /// </summary>
        public BaseActiveSkill SelectedSkill { get { return m_SelectedSkill.ActiveSkill; }}

        protected virtual void Start()
        {
            ShowSkills(GameSettings.Instance.Player, Faction.User);
        }

        /// <summary>
        /// Advances every active cooldown animation by the frame time. Mathf.Lerp clamps its factor
        /// to 0..1, so with the 1 second total a cell going from 0.5 to 0.25 shows 0.4 after 0.4 s
        /// and exactly 0.25 from 1 s on.
        /// </summary>
        private void Update()
        {
            if (m_isCooldownAnim)
            {
                foreach (InGameUIActiveSkill skillCell in m_StartEndCurCooldownAnimValues.Keys)
                {
                    CooldownAnim anim = m_StartEndCurCooldownAnimValues[skillCell];
                    if (anim.isActive)
                    {
                        anim.CurTime += Time.deltaTime;
                        skillCell.CooldownSprite.fillAmount = Mathf.Lerp(anim.StartValue, anim.DestValue, anim.CurTime/m_TotalCooldownAnimTime);
                        if (anim.CurTime >= m_TotalCooldownAnimTime)
                        {
                            anim.isActive = false;
                            anim.CurTime = 0;
                            // A destination at or below 0.05 counts as the end of the cooldown.
                            // The fill is reset from the skill's real CooldownLeft, which hides
                            // the sprite when that is 0, and the cell's collider is enabled again.
                            if (anim.DestValue <= 0.05f)
                            {
                                SetSkillCooldown(skillCell);
                                SetSkillEnableState(skillCell, true);
                            }
                        }
                    }  
                }

                //Check all anims need to play
                bool end = true;
                // m_isCooldownAnim is cleared only once no animation in the dictionary is active.
                foreach (CooldownAnim anim in m_StartEndCurCooldownAnimValues.Values)
                {
                    end &= !anim.isActive;
                }
                if (end)
                {
                    m_isCooldownAnim = false;
                }
            }
        }

        /// <summary>
        /// Places cells downwards from the anchor origin, each one icon scale plus 10 percent below
        /// the last. With an icon scale of 60 the cells sit at y 0, -66 and -132. Entries equal to
        /// ActiveSkillType.Max get no cell and do not advance the position.
        /// </summary>
        protected void ShowSkills(PlayerData player, Faction fact)
        {
            Vector3 pos = Vector3.zero; 
            foreach (ActiveSkillType skillType in player.PlayerCharacter.selectedActiveSkills)
            {
                if(skillType == ActiveSkillType.Max)
                {
                    continue;
                }
                GameObject curSkill = NGUITools.AddChild(SkillPositionAnchor, ActiveSkillPrefab);
                InGameUIActiveSkill uiSkill = curSkill.GetComponent<InGameUIActiveSkill>();
                curSkill.transform.localPosition = pos;
                pos.y -= uiSkill.SkillIcon.transform.localScale.x + uiSkill.SkillIcon.transform.localScale.x * 0.1f;

                uiSkill.ActiveSkill = BaseActiveSkill.CreateSkill(skillType, fact);
                // The cooldown event is subscribed here for every cell, even when SetSkillHandlers
                // is overridden, so cooldown animations run for all shown skills.
                uiSkill.ActiveSkill.OnSkillCooldown += SkillColldownHandler;
                // The icon sprite is looked up by the enum name, so the atlas needs a sprite named
                // after each shown skill type.
                uiSkill.SkillIcon.spriteName = skillType.ToString();

                SetSkillHandlers(uiSkill);

                // A skill still cooling down starts with its collider off and its fill set to the
                // remaining share of the cooldown.
                if(!uiSkill.ActiveSkill.SkillAvailableToUse)
                {
                    SetSkillEnableState(uiSkill, false); 
                    SetSkillCooldown(uiSkill);
                }

                m_StartEndCurCooldownAnimValues.Add(uiSkill, new CooldownAnim());
                m_ShowedSkills.Add(uiSkill.ActiveSkill, uiSkill);
            }
        }

        /// <summary>
        /// Hooks the animation-end and click events. Overrides can replace this to leave cells
        /// non-interactive.
        /// </summary>
        protected virtual void SetSkillHandlers(InGameUIActiveSkill skill)
        {
            skill.ActiveSkill.OnSkillAnimationEnd += ActiveSkill_OnSkillAnimationEnd;
            skill.ClickHandler.OnMouseUpClick += ClickHandler_OnMouseUpClick;
        }

        /// <summary>
        /// Sets the fill to CooldownLeft over the skill type's full Cooldown, so 2 of 4 gives 0.5,
        /// and hides the sprite when the result is 0.
        /// </summary>
        protected void SetSkillCooldown(InGameUIActiveSkill skill)
        {
            skill.CooldownSprite.fillAmount = (float)skill.ActiveSkill.CooldownLeft / (float)BaseActiveSkill.GetActiveSkillParam(skill.ActiveSkill.SkillType).Cooldown;
            skill.CooldownSprite.gameObject.SetActive(skill.CooldownSprite.fillAmount > 0.0f);
        }

        /// <summary>
        /// Starts an animation from the currently shown fill to the new share instead of jumping to
        /// it. An unchanged value starts nothing. Update later uses the destination to decide when
        /// the skill is usable again.
        /// </summary>
        private void SetSkillCooldownAnim(InGameUIActiveSkill uiSkill)
        {
            float newCooldown = (float)uiSkill.ActiveSkill.CooldownLeft / (float)BaseActiveSkill.GetActiveSkillParam(uiSkill.ActiveSkill.SkillType).Cooldown;
            if(uiSkill.CooldownSprite.fillAmount != newCooldown)
            {
                CooldownAnim anim = m_StartEndCurCooldownAnimValues[uiSkill];
                anim.StartValue = uiSkill.CooldownSprite.fillAmount;
                anim.DestValue = newCooldown;

                anim.isActive = true;
                m_isCooldownAnim = true;
            }
        }

        private void SetSkillEnableState(InGameUIActiveSkill uiSkill, bool state)
        {
            uiSkill.collider.enabled = state;
        }

        /// <summary>
        /// Only one skill is selected at a time: the previous selection and its markers are cleared
        /// first. The selection frame is then moved onto the cell's position.
        /// </summary>
        private void SelectSkill(InGameUIActiveSkill skill)
        {
            ClearSelectedSkill();

            SkillSelectionObj.transform.localPosition = skill.transform.localPosition;
            m_SelectedSkill = skill;

            // Skills marked positive are aimed at the user's own army with self markers, all
            // others at the AI army with attack markers. Only units that the skill's CanCast
            // accepts get a marker.
            Faction faction = Faction.AI;
            MarkersController.MarkerTypes markerType = MarkersController.MarkerTypes.AttackMarker;
            if(skill.ActiveSkill.isPositive)
            {
                faction = Faction.User;
                markerType = MarkersController.MarkerTypes.SelfMarker;
            }

            List<BaseObject> showedTiles = new List<BaseObject>();
            foreach (BaseObject unit in SceneManager.Instance.factions[(int)faction].Army)
            {
                if (skill.ActiveSkill.CanCast(unit))
                {
                    showedTiles.Add(unit);
                }
            }
            MarkersController.Instance.ShowMarkers(showedTiles, markerType);
        }

        private void ClickHandler_OnMouseUpClick(object sender)
        {
            if (CanUseActiveSkills)
            {
                UIButtonClick uiButton = sender as UIButtonClick;
                InGameUIActiveSkill skill = uiButton.GetComponent<InGameUIActiveSkill>();
                UIButtonClick.GUIClicked = true;
                SelectSkill(skill);
            }
        }

        /// <summary>
        /// Runs after a cast skill's animation ends. A false mission status check stops here and
        /// leaves input as it is.
        /// </summary>
        private void ActiveSkill_OnSkillAnimationEnd(BaseActiveSkill sender)
        {
            if(!Mission.Instance.CheckMissionStatus())
            {
                return;
            }

            // Short-circuit order matters. For an AI caster neither call runs. Otherwise markers
            // for the user are tried first, and the move check runs only if none could be shown.
            // The turn ends only when both fail; in every other case moving input is turned back
            // on and the previewed unit is reselected.
            if(sender.CastFaction != Faction.AI && !Unit.TryShowAttackMarkers(Faction.User) && 
               !Mission.isAnyUnitCanMove(SceneManager.Instance.factions[(int)sender.CastFaction].Units))
            {
                SceneManager.Instance.EndOfCurrnetTurn();
            }
            else
            {
                InputManager.Instance.EnableMovingInput = true;
                InputManager.Instance.SelectUnit(InputManager.Instance.PreviewSelectedUnit, true);
            }
        }

        private void SkillColldownHandler(BaseActiveSkill sender)
        {
            InGameUIActiveSkill uiSkill = m_ShowedSkills[sender];
            SetSkillCooldownAnim(uiSkill);
        }

        /// <summary>
        /// Returns the first shown cell of that type, or null when none is shown.
        /// </summary>
        public InGameUIActiveSkill GetSkillsCell(ActiveSkillType skillType)
        {
            foreach (InGameUIActiveSkill skillCell in m_ShowedSkills.Values)
            {
                if(skillCell.ActiveSkill.SkillType == skillType)
                {
                    return skillCell;
                }
            }
            return null;
        }

        public BaseActiveSkill[] GetSkills()
        {
            List<BaseActiveSkill> skills = new List<BaseActiveSkill>();
            foreach (BaseActiveSkill skill in m_ShowedSkills.Keys)
            {
                skills.Add(skill);
            }
            return skills.ToArray();
        }

        public void ClearSelectedSkill()
        {
            // Parks the selection frame off screen instead of hiding it.
            SkillSelectionObj.transform.localPosition = Constants.sOutOfScreen;
            m_SelectedSkill = null;
            MarkersController.Instance.ClearMarkers(); 
        }

        /// <summary>
        /// Requires a selected skill. Only a successful cast locks moving input, deselects the
        /// unit, shows a full cooldown fill, disables the cell's collider and plays the sound
        /// indexed by the skill type. A failed cast keeps the selection.
        /// </summary>
        public void GetCast(BaseObject target)
        {
            if(m_SelectedSkill.ActiveSkill.GetCast(target))
            {
                InputManager.Instance.EnableMovingInput = false;
                InputManager.Instance.SelectUnit(null);

                m_SelectedSkill.CooldownSprite.gameObject.SetActive(true);
                m_SelectedSkill.CooldownSprite.fillAmount = 1.0f;
                SetSkillEnableState(m_SelectedSkill, false);
                AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[(int)m_SelectedSkill.ActiveSkill.SkillType]);
                ClearSelectedSkill();
            }
        }
    }
}
