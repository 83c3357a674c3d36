/*
 * Caches a collected-seconds value in a static dictionary, keyed by resource structure id. Entries
 * are added one server object at a time after ClearData. An id that is not in the table reads as
 * 0. SetResourceStructureCollectTime changes only ids that are already loaded and ignores all
 * others.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using Sfs2X.Entities.Data;
namespace melritec.unity.pirates.playerData.tables
{
	public class ResourceStrucutresData
	{
		static Dictionary<int, int> m_ResourceStructures = new Dictionary<int, int>();

		public int ID;
		public int CollectedSeconds;

		public ResourceStrucutresData(SFSObject data)
		{
			ID = data.GetInt("id");
			CollectedSeconds = data.GetInt("collectedSeconds");
		}

		public static void ClearData()
		{
			m_ResourceStructures.Clear();
		}

		public static void SetResourceStrucutresData(SFSObject data)
		{
			// Add throws on an id that is already present, so ClearData has to run before the
			// table is loaded again.
			m_ResourceStructures.Add (data.GetInt ("id"), data.GetInt ("collectedSeconds"));
		}

		public static int GetResourceStructureCollectTime(int id)
		{
			if (m_ResourceStructures.ContainsKey (id)) {
				return m_ResourceStructures [id];
			}

			return 0;
		}

		public static void SetResourceStructureCollectTime(int id, int state)
		{
			if (m_ResourceStructures.ContainsKey (id)) {
				m_ResourceStructures [id] = state;
			}
		}
	}
}
