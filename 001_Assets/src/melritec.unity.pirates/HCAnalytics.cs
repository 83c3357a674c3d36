/*
 * Declares HCAnalytics as a class with no fields, methods or base type.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
	public class HCAnalytics 
	{
	
	}

}
