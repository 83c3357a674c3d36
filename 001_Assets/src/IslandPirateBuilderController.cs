/*
 * Drives a builder pirate through a flag-driven state machine: StartBuilding, StopBuilding,
 * PauseBuilding and UpdateHomePath only set flags, and the next Update acts on them in the order
 * start, resume, stop, home path. Build walks the pirate to the building's first builder position.
 * On each arrival OnAgentArrived plays the building animation and advances a wrapping index, and
 * after a timed spell Update walks it on to the next position, cycling until the building is
 * cleared. Stopping sends it to m_StartPosition, where a main builder idles and an additional
 * builder is routed to the create position and destroyed.
 */
using UnityEngine;
using melritec.unity.pirates.island;

public class IslandPirateBuilderController : IslandPirateController
{
    public string IdleAnimation;
    public string WalkAnimation;
    public string BuildingAnimation;

    private float m_TotalIdleAnimationTime = 5;
    private float m_TotalBuildingAnimationTime = 5;

    /// <summary>
    /// Idle loop flag; while it is set, Update fires the idle trigger every
    /// m_TotalIdleAnimationTime seconds.
    /// </summary>
    private bool m_IdleAimation;
    private bool m_IsBuildingAnimation;

    private Vector3 m_InitRotation = new Vector3(0, -180, 0);

    private IslandBuilding m_CurBuilding;

    private Animator m_Animator;

    /// <summary>
    /// One timer shared by the idle loop and the building spell; it is reset to 0 whenever either
    /// of them starts or ends.
    /// </summary>
    private float m_CutTime;
    /// <summary>
    /// Index into the current building's BuilderPositions for the next spot to walk to;
    /// OnAgentArrived advances it and wraps it to 0 after the last entry.
    /// </summary>
    private int m_CurBuildingIndex;

    private Vector3 m_StartPosition = Vector3.zero;
    public Vector3 StartPosition
    {
        set
        {
            m_StartPosition = value;
        }
    }

    public IslandBuilding Building
    {
        get
        {
            return m_CurBuilding;
        }
    }

    private bool m_IsOcupited;
    public bool IsOcupited
    {
        get 
        {
            return m_IsOcupited;
        }
    }

    private bool m_StartBuilding = false;
    private bool m_StopBuilding = false;
    private bool m_UpateHomePath = false;

    private bool m_ResumeBuilding = false; 

    /// <summary>
    /// Marks the pending path as an intermediate stop rather than the final spot. For an additional
    /// builder this is AddPirateStartPosition on the way in, or the home spot on the way out before
    /// it walks to the create position.
    /// </summary>
    private bool m_ToStartPosition = false;

    private bool m_IsAdditionalBuilder = false;
    public bool AdditionalBuilder
    {
        get 
        {
            return m_IsAdditionalBuilder;
        }
        set
        {
            m_IsAdditionalBuilder = value;
        }
    }

    protected override void Start()
    {
        base.Start();

        m_Animator = GetComponent<Animator>();

        transform.localEulerAngles = m_InitRotation;
    }

    protected override void Update()
    {
        base.Update();

        if(m_IdleAimation)
        {
            m_CutTime += Time.deltaTime;
            if(m_CutTime >= m_TotalIdleAnimationTime)
            {
                m_CutTime = 0;

                m_Animator.SetTrigger(IdleAnimation);
            }
        }

        if(m_IsBuildingAnimation)
        {
            m_CutTime += Time.deltaTime;
            if(m_CutTime >= m_TotalBuildingAnimationTime)
            {
                m_IsBuildingAnimation = false;
                m_CutTime = 0;

                m_Animator.SetBool(BuildingAnimation, false);
                m_Animator.SetBool(WalkAnimation, true);

                if(m_CurBuilding != null)
                {
                    // The index was already advanced on arrival, so this walks to the next builder
                    // position; with three positions the spots run 0, 1, 2, 0 and so on.
                    SetPath(m_CurBuilding.BuilderPositions[m_CurBuildingIndex].transform.position);
                }
                else
                {
                    // When the building has been cleared elsewhere, the cycle ends through the
                    // same deferred stop path.
                    StopBuilding();
                }
            }
        }

        // Start and resume both run Build, so work always restarts from builder position 0.
        if(m_StartBuilding)
        {
            m_StartBuilding = false;

            Build();
        }
        if(m_ResumeBuilding)
        {
            m_ResumeBuilding = false;

            Build();
        }

        if(m_StopBuilding)
        {
            m_StopBuilding = false;

            StopBuild();
        }

        if(m_UpateHomePath)
        {
            m_UpateHomePath = false;

            UpdateHomePathWhenBuilderFree();
        }
    }

    private void Build()
    {
        Agent.enabled = true;

        m_IdleAimation = false;

        if(m_Animator)
        {
            m_Animator.SetBool(WalkAnimation, true);
        }

        m_CurBuildingIndex = 0;

        if (!m_IsAdditionalBuilder)
        {
            SetPath(m_CurBuilding.BuilderPositions[m_CurBuildingIndex].transform.position);
        }
        else
        {
            // An additional builder that is not yet working first walks to AddPirateStartPosition.
            // One that is already occupied goes straight to position 0, but m_ToStartPosition is
            // still set, so its first arrival re-paths to position 0 and building begins on the
            // next arrival.
            if (this.m_IsOcupited)
            {
                SetPath(m_CurBuilding.BuilderPositions[m_CurBuildingIndex].transform.position);
            }
            else
            {
                SetPath(Builder.Instance.AddPirateStartPosition.transform.position);

            }

            m_ToStartPosition = true;

        }
        m_IsOcupited = true;
        m_CanMove = true;
    }
    private void StopBuild()
    {
        m_IsBuildingAnimation = false;
        m_Animator.SetBool(BuildingAnimation, false);
        m_Animator.SetBool(WalkAnimation, true);

        m_CurBuilding = null;
        m_CutTime = 0;

        // SetPath below sets m_CanMove back to true, so the walk home still runs.
        m_CanMove = false;

        if (m_IsAdditionalBuilder)
        {
            m_ToStartPosition = true;
        }
        SetPath(m_StartPosition);

        m_IsOcupited = false;
    }

    /// <summary>
    /// Chooses the home spot from the Builder singleton according to the builder type and walks
    /// there; UpdateHomePath queues this only while the pirate is not occupied.
    /// </summary>
    private void UpdateHomePathWhenBuilderFree()
    {
        if (!m_IsAdditionalBuilder)
        {
            m_StartPosition = Builder.Instance.StartPosition.transform.position;
        }
        else
        {
            m_StartPosition = Builder.Instance.AddPirateStartPosition.transform.position;
        }

        m_Animator.SetBool(WalkAnimation, true);
        SetPath(m_StartPosition);
        m_CanMove = true;
    }

    protected override void OnAgentArrived()
    {
        if(m_IsOcupited)
        {
            if(!m_ToStartPosition)
            {
                // Looks at the building mesh at the pirate's own height, so it turns only around
                // the vertical axis.
                transform.LookAt(new Vector3(m_CurBuilding.BuildingMeshRenderer.transform.position.x,
                                             transform.position.y,
                                             m_CurBuilding.BuildingMeshRenderer.transform.position.z));

                m_Animator.SetBool(WalkAnimation, false);
                m_Animator.SetBool(BuildingAnimation, true);

                m_CurBuildingIndex ++;
                // Example with three positions: index 2 becomes 3, 3 > 2, so it wraps to 0.
                if(m_CurBuildingIndex > m_CurBuilding.BuilderPositions.Count - 1)
                {
                    m_CurBuildingIndex = 0;
                }

                m_CutTime = 0;
                m_IsBuildingAnimation = true;
            }
            else
            {
                m_ToStartPosition = false;

                SetPath(m_CurBuilding.BuilderPositions[m_CurBuildingIndex].transform.position);
            }
        }
        else
        {
            if(!m_ToStartPosition)
            {
                if (m_IsAdditionalBuilder)
                {
                    // An additional builder that reaches the create position unregisters from
                    // Builder and removes itself.
                    Builder.Instance.RemovePirate(this);

                    Destroy(this.gameObject);
                }
                else
                {

                    // A main builder parks at home: it faces m_InitRotation, its agent is switched
                    // off and the idle loop starts.
                    transform.localEulerAngles = m_InitRotation;

                    m_Animator.SetBool(WalkAnimation, false);

                    Agent.enabled = false;

                    m_IdleAimation = true;
                }
            }
            else
            {
                m_ToStartPosition = false;

                // After the intermediate home stop, an additional builder heads for the create
                // position, where its next arrival destroys it.
                transform.LookAt(Builder.Instance.AddPirateCreatePositionn.transform.position);

                SetPath(Builder.Instance.AddPirateCreatePositionn.transform.position);
            }
        }
    }

    public void StartBuilding(IslandBuilding building)
    {
        m_CurBuilding = building;

        m_StartBuilding = true;
    }

    public void StopBuilding()
    {
        m_StopBuilding = true;
    }

    /// <summary>
    /// Pausing freezes the agent and clears both animation loops and the timer. Unpausing defers to
    /// Build, so work restarts at position 0 rather than where it stopped.
    /// </summary>
    public void PauseBuilding(IslandBuilding building, bool isPaused)
    {
        if(isPaused)
        {
            Agent.enabled = false;

            m_Animator.SetBool(BuildingAnimation, false);
            m_Animator.SetBool(WalkAnimation, false);

            m_CutTime = 0;
            
            m_IdleAimation = false;
            m_IsBuildingAnimation = false;
        }
        else
        {
            m_ResumeBuilding = true;
        }
    }

    public void UpdateHomePath()
    {
        if (!m_IsOcupited)
        {
            m_UpateHomePath = true;
        }
    }

    /// <summary>
    /// Replaces the base random walk: a builder only starts its idle loop and does not move.
    /// </summary>
    public override void StartAnimation()
    {
        m_IdleAimation = true;
    }
}
