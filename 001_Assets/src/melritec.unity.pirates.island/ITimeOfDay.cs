/*
 * Callbacks an implementer receives when the day starts and when the night starts.
 */
namespace melritec.unity.pirates.island
{
	public interface ITimeOfDay
	{
		void OnDayStart();

		void OnNightStart();
	}
}
