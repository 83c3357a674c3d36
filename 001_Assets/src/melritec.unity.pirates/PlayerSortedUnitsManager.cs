/*
 * Keeps the player's chosen order of unit ids and stores it in PlayerPrefs as one separator-joined
 * string. The constructor loads the saved order, and FillDefaultSortedUnits and ResolveMatch
 * rebuild it from GameSettings.Instance.Player.PlayerUnits. AddUnit, RemoveUnit and both rebuilds
 * save at once. SwapSortedUnits changes only the in-memory list, so a caller must call
 * SaveSortedUnits to keep a swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class PlayerSortedUnitsManager : IEnumerable
    {
        private List<int> m_SortedUnitsID;

        private const string m_SORTED_KEY = "sorted_uData";
        private const char m_SORTED_SEPARATOR = '|';

        public PlayerSortedUnitsManager()
        {
            m_SortedUnitsID = new List<int>();

            // An empty or missing value means no saved order. int.Parse throws on any segment that
            // is not a whole number, such as the empty piece in "3||7".
            string sorted_s = PlayerPrefs.GetString(m_SORTED_KEY, string.Empty);
            if (!sorted_s.Equals(string.Empty))
            {
                string[] data = sorted_s.Split(m_SORTED_SEPARATOR);
                for (int i = 0; i < data.Length; i++)
                {
                    int id = int.Parse(data[i]);
                    m_SortedUnitsID.Add(id);
                }
            }
        }

        public int this[int index]
        {
            get { return m_SortedUnitsID[index]; }
        }

        public int SortedUnitsCount
        {
            get { return m_SortedUnitsID.Count; }
        }

        public void FillDefaultSortedUnits()
        {
            Debug.LogWarning("FillDefaultSortedUnits");


            if (m_SortedUnitsID.Count > 0)
                m_SortedUnitsID.Clear();

            // The default order is simply the enumeration order of PlayerUnits.Values.
            foreach (playerData.UnitData data in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                m_SortedUnitsID.Add(data.id);
            }

            SaveSortedUnits();
        }

        public void SaveSortedUnits()
        {
            // Joins ids with the separator and adds none after the last one, so [3, 7, 12] becomes
            // "3|7|12". An empty list saves an empty string, which the constructor reads back as
            // no ids.
            StringBuilder sb = new StringBuilder(m_SortedUnitsID.Count * 8);
            for (int i = 0; i < m_SortedUnitsID.Count; i++)
            {
                sb.Append(m_SortedUnitsID[i].ToString());
                if (i < m_SortedUnitsID.Count - 1)
                    sb.Append(m_SORTED_SEPARATOR);
            }

            PlayerPrefs.SetString(m_SORTED_KEY, sb.ToString());
        }

        /// <summary>
        /// Exchanges the positions of the first occurrences of the two ids and returns true. If
        /// either id is absent, it logs an error and returns false without changing the list.
        /// </summary>
        public bool SwapSortedUnits(int id1, int id2)
        {
            if (m_SortedUnitsID.Contains(id1) && m_SortedUnitsID.Contains(id2))
            {
                int index1 = m_SortedUnitsID.IndexOf(id1);
                int index2 = m_SortedUnitsID.IndexOf(id2);

                int temp_id = m_SortedUnitsID[index1];
                m_SortedUnitsID[index1] = m_SortedUnitsID[index2];
                m_SortedUnitsID[index2] = temp_id;

                return true;
            }
            else
            {
                if (!m_SortedUnitsID.Contains(id1))
                    Debug.LogError(string.Format("Ship ID {0} is not in sorted units list", id1));
                else if (!m_SortedUnitsID.Contains(id2))
                    Debug.LogError(string.Format("Ship ID {0} is not in sorted units list", id2));
                else
                    Debug.LogError(string.Format("Ship ID {0} and {1} are not in sorted units list", id1, id2));
            }

            return false;
        }

        public void AddUnit(int id, bool addAtBegin)
        {
            // There is no duplicate check, so an id already in the list is added a second time.
            if (!addAtBegin)
                m_SortedUnitsID.Add(id);
            else
                m_SortedUnitsID.Insert(0, id);

            SaveSortedUnits();
        }

        public void RemoveUnit(int id)
        {
            // Remove drops only the first occurrence, and the order is saved even when nothing was
            // removed.
            if (m_SortedUnitsID.Contains(id))
                m_SortedUnitsID.Remove(id);

            SaveSortedUnits();
        }

        /// <summary>
        /// Проверить сохраняемый кешем порядок кораблей с массивом кораблей игрока
        /// Корабли, которых у игрока нет, убираются из порядка
        /// Корабли, отсутствующие в кеше, добавляются в конец
        /// </summary>
        public void ResolveMatch()
        {
            Debug.LogWarning("Resolving match error in ships order");

            List<int> normalPos = new List<int>();
            List<int> tempRes = new List<int>();

            // Keeps the cached ids the player still owns, in their cached order: a cache of [5, 2,
            // 9] with owned units 2, 5 and 7 gives [5, 2].
            foreach (int id in m_SortedUnitsID)
            {
                foreach (playerData.UnitData data in GameSettings.Instance.Player.PlayerUnits.Values)
                {
                    if (id == data.id)
                    {
                        normalPos.Add(id);
                        break;
                    }
                }
            }

            // Owned units that were not kept are appended in PlayerUnits order, so the example
            // ends as [5, 2, 7]. This pass is skipped once the kept count reaches the unit count.
            if (normalPos.Count < GameSettings.Instance.Player.PlayerUnits.Count)
            {
                foreach (playerData.UnitData data in GameSettings.Instance.Player.PlayerUnits.Values)
                {
                    bool flag = true;
                    foreach (int id in normalPos)
                    {
                        if (id == data.id)
                            flag = false;
                    }

                    if (flag)
                        tempRes.Add(data.id);
                }
            }

            normalPos.AddRange(tempRes);

            m_SortedUnitsID = normalPos;

            this.SaveSortedUnits();
        }

        public IEnumerator GetEnumerator()
        {
            return m_SortedUnitsID.GetEnumerator();
        }
    }
}
