/*
 * Serializable set of three bonus values, each defaulting to 300.
 */
namespace melritec.unity.pirates
{
	[System.Serializable]
	public class MissionBonuses
	{
		public int FirstComplete = 300;
		public int CaptainKill   = 300;
		public int BackShoot     = 300;
		
		public MissionBonuses()
		{
		}
	}
}
