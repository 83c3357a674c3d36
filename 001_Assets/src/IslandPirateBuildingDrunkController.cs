/*
 * Makes a wandering pirate look drunker as a cycle goes on: the weight of animator layer 1 rises
 * with each standing animation and is reset to 0 at home.
 */
using UnityEngine;

public class IslandPirateBuildingDrunkController : IslandPirateBuildingController
{
    protected override void OnAnimationWalkEndHandler ()
	{
        // The float casts avoid integer division: after 2 of 3 repeats the weight is 0.67, not 0.
        m_Animator.SetLayerWeight(1, (float)m_CurWalkAnimationRepeat / (float)m_WalkAnimationRepeat);
	}

    protected override void ResetAnimationEvents()
    {
        m_Animator.SetLayerWeight(1, 0);
    }
	
}
