/*
 * Makes a pirate wander in cycles. It walks between random points, stops at intervals to play a
 * standing animation a random number of times, then walks home, plays the home animation and
 * starts a new cycle. Update runs two timers that share m_CurTime: the wait between animations and
 * the animation itself. OnAgentArrived keeps choosing random points until m_GoHome redirects the
 * pirate to m_StartPosition. Subclasses hook the end of each standing animation and the reset at
 * home through two virtual methods.
 */
using UnityEngine;
using melritec.unity.pirates.island;

public class IslandPirateBuildingController : IslandPirateController 
{
    public string WalkAnimations;
    public string HomeAnimation;

    private bool m_IsBetweenAnimations;
    private bool m_IsAnimation;

    protected int m_WalkAnimationRepeat;
    protected int m_CurWalkAnimationRepeat = 0;

    private int m_MinTimeBetweenAnimations = 10;
    private int m_MaxTimeBetweenAnimations = 20;

    private float m_TimeBetweenAnimations = 15;

    private int m_MinAnimationTime = 2;
    private int m_MaxAnimationTime = 10;
    private float m_AnimationTime = 5;

    private int m_MinWalkAnimationRepeat = 1;
    private int m_MaxWalkAnimationRepeat = 3;

    protected Animator m_Animator;

    private float m_CurTime;

    private Vector3 m_StartPosition = Vector3.zero;
    public Vector3 StartPosition
    {
        set
        {
            m_StartPosition = value;
        }
    }

    private bool m_GoHome = false;
    private bool m_HomeArrived = false;

    protected override void Start()
    {
        base.Start();

        m_Animator = GetComponent<Animator>();
    }

    protected override void Update()
    {
        base.Update();

        if(m_IsAnimation)
        {
            m_CurTime += Time.deltaTime;
            if(m_CurTime >= m_AnimationTime)
            {
                m_CurTime = 0;
                m_IsAnimation = false;

                if(!m_HomeArrived)
                {
                    m_Animator.SetBool(WalkAnimations, false);

                    Agent.enabled = true;

                    // Runs after the repeat counter has been incremented, so a subclass sees how
                    // many of this cycle's repeats are done.
                    OnAnimationWalkEndHandler();

                    SetRandomPath();

                    // Integer Random.Range excludes its maximum, hence the +1: the wait is 10 to
                    // 20 whole seconds.
                    m_TimeBetweenAnimations = UnityEngine.Random.Range(m_MinTimeBetweenAnimations, m_MaxTimeBetweenAnimations + 1);

                    m_IsBetweenAnimations = true;
                }
                else
                {
                    m_HomeArrived = false;

                    m_Animator.SetBool(HomeAnimation, false);

                    ResetAnimationEvents();

                    // StartAnimation also sets a new random path through the base class, so the
                    // pirate walks off again.
                    StartAnimation();
                }
            }
        }

        if(m_IsBetweenAnimations)
        {
            m_CurTime += Time.deltaTime;
            if(m_CurTime >= m_TimeBetweenAnimations)
            {
                m_CurTime = 0;
                m_IsBetweenAnimations = false;

                // Once all repeats have played, the agent keeps walking and m_GoHome takes effect
                // at its next arrival.
                if(m_CurWalkAnimationRepeat < m_WalkAnimationRepeat)
                {
                    m_Animator.SetBool(WalkAnimations, true);

                    // The agent is disabled so the pirate stands still while the animation plays.
                    Agent.enabled = false;

                    m_CurWalkAnimationRepeat++;

                    m_AnimationTime = UnityEngine.Random.Range(m_MinAnimationTime, m_MaxAnimationTime + 1);

                    m_IsAnimation = true;
                }
                else
                {
                    m_GoHome = true;
                }
            }
        }
    }

    public override void StartAnimation()
    {
        base.StartAnimation();

        Walk();
    }

    protected override void OnAgentArrived()
    {
        if(!m_GoHome)
        {
            base.OnAgentArrived();
        }
        else
        {
            // The first arrival after m_GoHome sets the path home and marks m_HomeArrived at once.
            // The next arrival, at home, starts the home animation, and the m_IsAnimation branch
            // in Update ends it by restarting the cycle.
            if(!m_HomeArrived)
            {
                SetPath(m_StartPosition);
                m_HomeArrived = true;
            }
            else
            {
                m_GoHome = false;

                m_Animator.SetBool(HomeAnimation, true);

                // Reuses the m_AnimationTime left by the last standing animation.
                m_IsAnimation = true;
            }
        }
    }

    protected virtual void OnAnimationWalkEndHandler()
    {
    }

    protected virtual void ResetAnimationEvents()
    {
    }

    /// <summary>
    /// Picks 1 to 3 standing animations for this cycle and a 10 to 20 second first wait, then
    /// starts the wait timer.
    /// </summary>
    private void Walk()
    {
        m_WalkAnimationRepeat =  UnityEngine.Random.Range(m_MinWalkAnimationRepeat, m_MaxWalkAnimationRepeat + 1);

        m_TimeBetweenAnimations = UnityEngine.Random.Range(m_MinTimeBetweenAnimations, m_MaxTimeBetweenAnimations + 1);

        m_CurWalkAnimationRepeat = 0;

        m_IsBetweenAnimations = true;
    }

    private void GoHome()
    {
        m_TargetPosition = m_StartPosition;
    }
}
