/*
 * Keeps a static rank table loaded from a server array and maps a trophy count to a rank title.
 */
using melritec.unity.pirates.pvp;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates {
  public class Ranks : MonoBehaviour {
      private static RankInfo[] m_Ranks;
      private class RankInfo {
          public string Title;
          public int TrophyCount;
          
          public RankInfo(SFSObject data) {
              Title = data.GetUtfString("title");
              TrophyCount = data.GetInt("trophyCount");
          }
      }

      /// <summary>
      /// Entries keep the array's order, which GetRank treats as ascending by TrophyCount; each
      /// element must be an SFSObject.
      /// </summary>
      public static void SetRanks(ISFSArray data) {
          m_Ranks = new RankInfo[data.Count];

          int idx = 0;
          foreach(SFSObject rankInfo in data) {
              m_Ranks[idx++] = new RankInfo(rankInfo);
          }
      }

      /// <summary>
      /// SetRanks must run first, since m_Ranks is null until then. With thresholds 0, 100 and 500,
      /// a count of 600 returns the top title at once. A count of 250 is tested with
      /// Utils.IsBetween against (0, 100), then (100, 500); if no pair matches, the result is an
      /// empty string.
      /// </summary>
      public static string GetRank(int trophyCount) {
          if (m_Ranks.Length <= 0) {
              return string.Empty;
          }
          if (trophyCount >= m_Ranks[m_Ranks.Length - 1].TrophyCount) {
              return m_Ranks[m_Ranks.Length - 1].Title;
          }
          for (int i = 0; i < m_Ranks.Length - 1; i++) {
              if (Utils.IsBetween(trophyCount, m_Ranks[i].TrophyCount, m_Ranks[i + 1].TrophyCount)) {
                  return m_Ranks[i].Title;
              }
          }
          return string.Empty;
      }
  }
}
