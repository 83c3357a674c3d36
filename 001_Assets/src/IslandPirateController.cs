/*
 * Base pirate movement. SetPath points the NavMeshAgent at a position and sets m_CanMove, and
 * Update then polls for arrival and calls the virtual OnAgentArrived. Its default picks another
 * random point, so the pirate wanders endlessly. Subclasses change this behaviour by overriding
 * StartAnimation and OnAgentArrived.
 */
using UnityEngine;
using UnityEngine.AI;

public class IslandPirateController : MonoBehaviour 
{
    public NavMeshAgent Agent;
    public GameObject target;

    protected Vector3 m_TargetPosition;
    public Vector3 TargetPosition
    {
        get 
        {
            return m_TargetPosition;
        }
        set
        {
            m_TargetPosition = value;
        }
    }

    protected bool m_CanMove;

    protected virtual void Start()
    {
    }


    protected virtual void Update()
    {
        if(m_CanMove)
        {
            Move();
        }
    }


    private void Move()
    {
        // Arrival means a complete path with remainingDistance exactly 0. m_CanMove is cleared
        // first so that an override calling SetPath can set it again.
        if (Agent.pathStatus == NavMeshPathStatus.PathComplete)
        {
            if(Agent.remainingDistance == 0)
            {
                m_CanMove = false;

                OnAgentArrived();
            }
        }
    }

    public virtual void StartAnimation()
    {
        SetRandomPath();
    }

	protected void SetRandomPath()
	{
        SetPath(IslandPiratesManager.Instance.GetRandomPosition());
	}

    protected virtual void SetPath(Vector3 targetPosition)
    {
        m_TargetPosition = targetPosition;

        if(!Agent.enabled)
        {
            Agent.enabled = true;
        }
        Agent.SetDestination(m_TargetPosition);

        // A marker GameObject named "Target" is created on first use and moved to each new
        // destination.
        if (target == null)
        {
            target = new GameObject("Target");
            target.transform.position = m_TargetPosition;
        }
        else
        {
            target.transform.position = m_TargetPosition;
        }

        m_CanMove = true;
    }

    protected virtual void OnAgentArrived()
    {
        SetRandomPath();
    }
}
