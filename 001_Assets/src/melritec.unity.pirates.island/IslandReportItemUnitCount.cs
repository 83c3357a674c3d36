/*
 * Holds the label and icon references for one unit count.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
	public class IslandReportItemUnitCount : MonoBehaviour
	{
		public UILabel UnitCount;
		public UISprite UnitIcon;
	}
}
