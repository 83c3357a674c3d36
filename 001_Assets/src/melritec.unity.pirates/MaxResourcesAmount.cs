/*
 * Holds caps for gold, rum and builders, built from ints or read from an SFSObject. The operators
 * combine two caps field by field into a new instance without clamping, so subtraction can give
 * negative values.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates
{
	[System.Serializable]
	public class MaxResourcesAmount
	{
		public int MaxGold;
		public int MaxRum;
		public int MaxBuilders;

		public MaxResourcesAmount(int maxMoney, int maxRum, int maxBuilders){
			MaxGold   = maxMoney;
			MaxRum    = maxRum;
			MaxBuilders = maxBuilders;
		}
		/// <summary>
		/// Keys are read exactly as written, including the capital M in "MaxBuilders".
		/// </summary>
		public MaxResourcesAmount(ISFSObject data){
			MaxGold = data.GetInt("maxGold");
			MaxRum = data.GetInt("maxRum");
			MaxBuilders = data.GetInt("MaxBuilders");
		}
		
		public static MaxResourcesAmount operator+(MaxResourcesAmount resourceA, MaxResourcesAmount resourceB) 
		{
			MaxResourcesAmount res = new MaxResourcesAmount(resourceA.MaxGold + resourceB.MaxGold,
			                                                resourceA.MaxRum + resourceB.MaxRum,
			                                                 resourceA.MaxBuilders + resourceB.MaxBuilders);
			return res;
		}
		
		public static MaxResourcesAmount operator-(MaxResourcesAmount resourceA, MaxResourcesAmount resourceB) 
		{
			MaxResourcesAmount res = new MaxResourcesAmount(resourceA.MaxGold - resourceB.MaxGold,
			                                                resourceA.MaxRum - resourceB.MaxRum,
			                                                resourceA.MaxBuilders - resourceB.MaxBuilders);
			return res;
		}
	}
}
