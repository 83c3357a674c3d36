/*
 * Converts gold, rum and remaining time into crystal costs using tiered rates sent by the server.
 * Each tier holds a start value and a rate. A conversion picks the tier whose start is at or below
 * the amount and whose successor's start is above it, falling back to the last tier.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.playerData {
	public static class CurrencyConverter {
		private static Dictionary<ResourceTypes, List<RangeValue>> m_CurrecyData = new Dictionary<ResourceTypes, List<RangeValue>>();
		private static List<RangeValue> m_TimeData = new List<RangeValue>();
		
		
		public static void SetCurrencyConvertData(ISFSArray data) {
			m_CurrecyData.Clear();
			foreach (SFSObject currency in data) {
				// Rows are grouped per resource type in received order, so tiers only line up when
				// the server sends each group ascending by resAmount.
				ResourceTypes resType = (ResourceTypes) Enum.Parse(typeof (ResourceTypes), currency.GetUtfString("resType"));
				RangeValue value = new RangeValue(currency.GetInt("resAmount"), currency.GetInt("value"));
				List<RangeValue> list = null;
				if (m_CurrecyData.ContainsKey(resType)) {
					list = m_CurrecyData[resType];
				}
				else {
					list = new List<RangeValue>();
					m_CurrecyData.Add(resType, list);
				}
				list.Add(value);
			}
		}

		public static void SetTimeConvertData(ISFSArray data) {
			m_TimeData.Clear();
			foreach (SFSObject currency in data) {
				m_TimeData.Add(new RangeValue(currency.GetInt("timeSeconds"), (float)currency.GetDouble("crystalInMin")));
			}
		}

		private static int ConvertResourceToCrystals(ResourceTypes resType, int resAmount) {
			List<RangeValue> list = m_CurrecyData[resType];
			
			for (int i = 0; i < list.Count - 1; i++) {
				if (resAmount >= list[i].StartVal && resAmount < list[i + 1].StartVal) {
					// Divides by the tier rate as float, then rounds. With tiers (0, 100) and
					// (1000, 200), 500 gold gives 5 and 1250 gives 6. Amounts below the first
					// start also use the last tier, and a type with no rows throws.
					return Mathf.RoundToInt(resAmount / list[i].ResultVal);
				}
			}
			return Mathf.RoundToInt(resAmount / list[list.Count - 1].ResultVal);
		}
		
		public static int ConvertGoldToCrystals(int goldAmount) {
			return ConvertResourceToCrystals(ResourceTypes.Gold, goldAmount);
		}
		
		public static int ConvertRumToCrystals(int rumAmount) {
			return ConvertResourceToCrystals(ResourceTypes.Rum, rumAmount);
		}

		public static int ConvertTimeToCrystals(int seconds) {
			// Durations of a minute or less cost nothing. Longer ones cost minutes times the
			// per-minute rate: with tiers (0, 0.5) and (3600, 0.4), 600 s gives 10 × 0.5 = 5.
			if (seconds <= 60) return 0;
			for (int i = 0; i < m_TimeData.Count - 1; i++) {
				if (seconds >= m_TimeData[i].StartVal && seconds < m_TimeData[i + 1].StartVal) {
					return Mathf.RoundToInt(seconds / 60f * m_TimeData[i].ResultVal);
				}
			}
			return Mathf.RoundToInt(seconds / 60f * m_TimeData[m_TimeData.Count - 1].ResultVal);
		}

		private class RangeValue {
			public int StartVal;
			public float ResultVal;

			public RangeValue(int startVal, float resultVal) {
				StartVal = startVal;
				ResultVal = resultVal;
			}
		}

		
		
	}
}
