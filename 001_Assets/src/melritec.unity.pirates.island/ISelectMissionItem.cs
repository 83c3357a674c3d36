/*
 * Contract for a mission list item: it can be selected and set to finished, open or closed.
 */
namespace melritec.unity.pirates.island
{
	public interface ISelectMissionItem
	{
		void Select();

		void SetFinish();

		void SetOpen();

		void SetClose();
	}
}
