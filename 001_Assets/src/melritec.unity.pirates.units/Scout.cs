/*
 * Lets a user-faction scout reveal non-user bombs within a radius set by its skill value. Each
 * scout keeps a list of the bombs it sees. It increments a bomb's DetectedUnitsCount when it
 * starts seeing the bomb and decrements it when it stops, so the count tracks how many scouts see
 * that bomb.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.units
{
    public class Scout : Unit
    {
        public int VisibleRadius = 2;

        private List<Bomb> m_VisibleBombs = new List<Bomb>(); 

        protected override void Start()
        {
            base.Start();

            VisibleRadius = CharacterData.GetSkillValue(UnitClassType.Scout, factionId);
            isSkillOpen = VisibleRadius > 0;
            if(isSkillOpen && factionId == Faction.User)
            {
                CheckBombVisible();
                // After each move, bombs out of range are released before new ones are searched.
                EndMove += EndMoveHandler; 
            }
        }

        private bool EndMoveHandler(object sender)
        {
            if (factionId == Faction.User)
            {
                CheckBombAlreadyVisible();
                CheckBombVisible();
            }
            return true; 
        }

        protected override void DestroyTarget()
        {
            base.DestroyTarget();

            if (isSkillOpen && factionId == Faction.User)
            {
               CheckBombAlreadyVisible(); 
            }
        }

        private void CheckBombVisible()
        {
            // A bomb counts as seen if any of its occupied tiles is within VisibleRadius. The
            // break keeps one bomb from being counted twice by this scout.
            foreach(Bomb bomb in SceneManager.Instance.BombsOnScene)
            {
                if(!m_VisibleBombs.Contains(bomb) && bomb.factionId != Faction.User && !bomb.IsDead)
                {
                    foreach(Point bombPoint in bomb.OccupiedTiles)
                    {
                        if(MapManager.Instance.CellsDistance(MapPosition, bombPoint) <= VisibleRadius)
                        {
                            m_VisibleBombs.Add(bomb);
                            bomb.DetectedUnitsCount++;
                            break; 
                        }
                    }
                }
            }
        }

        /// <summary>
        /// RemoveAt followed by i-- keeps the next element from being skipped. Null or dead bombs
        /// are dropped from the list. Distance here uses the bomb's MapPosition, so a bomb seen
        /// only through another tile is released and then, in EndMoveHandler, added again, for a
        /// net count change of 0. When IsDead is true, every live bomb is released.
        /// </summary>
        private void CheckBombAlreadyVisible()
        {
            for(int i = 0; i < m_VisibleBombs.Count; i++)
            {
                if(m_VisibleBombs[i] == null || m_VisibleBombs[i].IsDead)
                {
                    m_VisibleBombs.RemoveAt(i);
                    i--;
                    continue;
                }

                if(IsDead || MapManager.Instance.CellsDistance(m_VisibleBombs[i].MapPosition, MapPosition) > VisibleRadius)
                {
                    m_VisibleBombs[i].DetectedUnitsCount--;
                    m_VisibleBombs.RemoveAt(i);
                    i--;
                    continue; 
                }
            }
        }
    }
}
