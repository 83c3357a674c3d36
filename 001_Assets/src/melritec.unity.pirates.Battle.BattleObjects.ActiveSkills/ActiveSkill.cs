/*
 * Drives a skill button for one player: it holds the skill's cooldown, shows the remaining share
 * in a radial sprite, and enables the button only for the local player and only when the skill is
 * ready. Init sets the first state. Use resets the cooldown to full. SetSkillCooldownLeft then
 * lowers it as rounds pass, and each change is eased by Update over one second. When an eased
 * change ends with nothing left, the button and the ready particle effect come back. Subclasses
 * apply the actual effect and can raise OnSkillAnimationEnd, for example through the WaitCast
 * coroutine.
 */
using System.Collections;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.ActiveSkills
{
    public abstract class ActiveSkill : BaseEffect
    {
        public delegate void SkillUseHandler(ActiveSkill skill);
        /// <summary>
        /// Raised once a subclass's cast animation is over; listeners get the skill itself, so one
        /// handler can serve several skills.
        /// </summary>
        public event SkillUseHandler OnSkillAnimationEnd;

        public UISprite SkillIcon;
        public UISprite CooldownSprite;
        public UIButtonClick ClickHandler;
        public ParticleSystem ReadyEffect;

        private BattlePlayer m_Player;
        private SkillTypes m_SkillType;
        /// <summary>
        /// Full cooldown in rounds; it is the divisor for every fill fraction below.
        /// </summary>
        private int m_Cooldown;
        /// <summary>
        /// Rounds still to wait; zero or less means the skill is ready.
        /// </summary>
        private int m_CooldownLeft;

        /// <summary>
        /// True while Update is easing the sprite from m_StartCooldownVal to m_DestCooldownVal.
        /// </summary>
        private bool m_isCooldownAnim;
        private float m_StartCooldownVal;
        private float m_DestCooldownVal;

        /// <summary>
        /// Seconds elapsed in the current easing; it is reset to zero when the easing ends or is
        /// cancelled by Use.
        /// </summary>
        private float m_CurTime;
        private float m_TotalCooldownAnimTime = 1.0f;

        public bool IsAvailable
        {
            get { return m_CooldownLeft <= 0; }
        }

        public BattlePlayer Player
        {
            get { return m_Player; }
        }

        public SkillTypes SkillType
        {
            get { return m_SkillType; }
        }

        /// <summary>
        /// Sets the starting cooldown without animation, for example cooldown 4 with 1 left gives a
        /// quarter-filled sprite and a locked button.
        /// </summary>
        public void Init(BattlePlayer player, SkillTypes skillType, int cooldown, int cooldownLeft)
        {
            m_Player = player;
            m_SkillType = skillType;
            m_Cooldown = cooldown;
            m_CooldownLeft = cooldownLeft;

            CooldownSprite.gameObject.SetActive(m_CooldownLeft > 0);
            SetCooldown((float)m_CooldownLeft / (float)m_Cooldown);

            // The button is clickable only for the local player's own skill and only when no
            // cooldown remains.
            SetSkillEnableState(player.ItsMe() && !(m_CooldownLeft > 0));
        }

        /// <summary>
        /// Greys the icon and turns off the collider together, so a locked skill also cannot
        /// receive clicks.
        /// </summary>
        public void SetSkillEnableState(bool state)
        {
            SkillIcon.color = state ? Color.white : Color.grey;
            GetComponent<Collider>().enabled = state;
        }

        public void SetSkillCooldownLeft(int cooldownLeft)
        {
            m_CooldownLeft = cooldownLeft;
            // A value equal to the full cooldown means the skill was just used, and Use has
            // already set the fill to 1, so only later rounds animate; for example, cooldown 3
            // with 2 left eases the fill to about 0.67.
            if (m_CooldownLeft != m_Cooldown)
            {
                SetCooldownAnim((float)m_CooldownLeft / (float)m_Cooldown);
            }
        }

        void SetCooldown(float dest)
        {
            CooldownSprite.fillAmount = dest;
        }

        void SetCooldownAnim(float dest)
        {
            // Starts from the sprite's current fill, so a new target continues smoothly from where
            // the last one stopped.
            m_StartCooldownVal = CooldownSprite.fillAmount;
            m_DestCooldownVal = dest;
            m_isCooldownAnim = true;
        }

        protected virtual void Update()
        {
            if (m_isCooldownAnim)
            {
                m_CurTime += Time.deltaTime;

                // Mathf.Lerp clamps its factor to 0..1, so a frame that overshoots the one-second
                // length still lands exactly on the target fill.
                CooldownSprite.fillAmount = Mathf.Lerp(m_StartCooldownVal, m_DestCooldownVal, m_CurTime / m_TotalCooldownAnimTime);

                if (m_CurTime >= m_TotalCooldownAnimTime)
                {
                    // cur cooldown is zero
                    if (m_CooldownLeft <= 0)
                    {
                        // make enable button
                        if (m_Player.ItsMe())
                        {
                            SetSkillEnableState(true);
                            ReadyEffect.gameObject.SetActive(true);
                        }
                        
                        CooldownSprite.gameObject.SetActive(false);   
                    }

                    m_isCooldownAnim = false;
                    m_CurTime = 0.0f;
                }
            }
        }

        /// <summary>
        /// Coroutine for subclasses: it waits the given seconds of scaled game time and then
        /// notifies the listeners of OnSkillAnimationEnd.
        /// </summary>
        protected IEnumerator WaitCast(float delay)
        {
            yield return new WaitForSeconds(delay);
            RiseOnSkillAnimationEnd();
        }

        protected void RiseOnSkillAnimationEnd()
        {
            if (OnSkillAnimationEnd != null)
            {
                OnSkillAnimationEnd(this);
            }
        }

        /// <summary>
        /// Puts the skill on full cooldown and cancels any easing still running, so Update cannot
        /// later unlock the button or overwrite the full fill.
        /// </summary>
        public override void Use(BattleObject target, ISFSObject data)
        {
            m_CooldownLeft = m_Cooldown;
            if (m_isCooldownAnim)
            {
                m_isCooldownAnim = false;
                m_CurTime = 0.0f;
            }
            CooldownSprite.gameObject.SetActive(true);
            CooldownSprite.fillAmount = 1;
            SetSkillEnableState(false);
            ReadyEffect.gameObject.SetActive(false);
        }

        public override bool CanUse(BattlePlayer sender, BattleObject target)
        {
            // Adds two conditions to the base checks: the cooldown must be used up, and bombs can
            // never be targets.
            return base.CanUse(sender, target) && m_CooldownLeft <= 0 && !(target.ObjectType == ObjectTypes.Bomb);
        }
    }
}
