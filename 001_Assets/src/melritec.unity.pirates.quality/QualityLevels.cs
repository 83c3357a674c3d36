/*
 * VeryLowQuality is -1, so LowQuality is 0 and MiddleAndHightQuality is 4.
 */
namespace melritec.unity.pirates.quality
{
	public enum QualityLevels
	{
		VeryLowQuality = -1,
		LowQuality,
		MiddleQuality,
		HightQuality,
		LowAndMiddleQuality,
		MiddleAndHightQuality
	}
}
