/*
 * An abstract base holding the current region and mission numbers.
 */
namespace melritec.unity.pirates.island
{
	public abstract class SelectedMission
	{
		public int CurRegion;
		public int CurMission;
	}
}
