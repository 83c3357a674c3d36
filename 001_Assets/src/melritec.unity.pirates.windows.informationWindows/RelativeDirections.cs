/*
 * Eight directions: the four sides are numbered 0 to 3, then the four corners 4 to 7.
 */
namespace melritec.unity.pirates.windows.informationWindows
{
	public enum RelativeDirections
	{
		Left,
		Right,
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
