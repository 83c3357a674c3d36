/*
 * A battle AI that tries active skills before its ordinary turn. DoAction finds the first skill
 * that is off cooldown and has a target worth hitting, and asks the server to use it. The action
 * then pauses until that skill raises OnSkillAnimationEnd, which calls DoAction again. This
 * repeats until no skill fits, and only then does the base AIManager action run. Each skill type
 * has its own target rule, such as the weakest enemy, the strongest damage dealer, or a target
 * with enemies next to it.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using melritec.unity.pirates.island;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle
{
    public class AIManagerSkills : AIManager
    {
        public AIManagerSkills()
        {

        }

        /// <summary>
        /// Sends at most one skill request per call and then returns; the rest of the turn resumes
        /// from the animation-end handler.
        /// </summary>
        protected override void DoAction(BattlePlayer player)
        {
            // lets use some skills
            foreach (ActiveSkill skill in player.GetSkills())
            {
                // Use sets the cooldown back to full, so a skill already used this turn is skipped
                // on the next pass.
                if (skill.IsAvailable == false)
                    continue;

                BattleObject skillTarget = GetActiveSkillTargetOrNull(player.PlayerBattle, skill);
                if (skillTarget == null)
                    continue;

                // Subscribes before sending the request, so the end-of-animation callback cannot
                // be missed.
                skill.OnSkillAnimationEnd += skill_OnSkillAnimationEnd;
                GameSettings.Instance.Player.RequestUseSkill(player.ID, skill.SkillType.ToString(), skillTarget.ID);
                return;
            }

            base.DoAction(player);
        }

        /// <summary>
        /// Unsubscribes first so that a later use of the same skill does not fire this handler
        /// twice, then continues the same player's turn.
        /// </summary>
        private void skill_OnSkillAnimationEnd(ActiveSkill skill)
        {
            skill.OnSkillAnimationEnd -= skill_OnSkillAnimationEnd;
            DoAction(skill.Player);
        }

        /// <summary>
        /// Returns null when no object passes the skill's CanUse check, or when the skill type has
        /// no case here; DoAction then tries the next skill.
        /// </summary>
        private static BattleObject GetActiveSkillTargetOrNull(BattleMission battle, ActiveSkill skill)
        {
            BattleObject resultTarget = null;

            switch (skill.SkillType)
            {
                // Finishing skills: among all objects of enemy players, this picks the one with
                // the lowest current health. The strict less-than keeps the first one found on
                // ties.
                case SkillTypes.Meteorite:
                case SkillTypes.Lightning:
                case SkillTypes.Kraken:
                case SkillTypes.DevilFish:
                    int[] playerIDs = battle.GetPlayerIDs();
                    for (int i = 0; i < playerIDs.Length; ++i)
                    {
                        BattlePlayer player = battle.GetPlayer(playerIDs[i]);

                        if (player.ItsEnemy(skill.Player) == false)
                            continue;

                        Dictionary<int, BattleObject> objs = player.GetObjects();

                        foreach (BattleObject target in objs.Values)
                        {
                            if (skill.CanUse(skill.Player, target) == false)
                                continue;

                            if ((resultTarget == null) || (target.CurrentHealth < resultTarget.CurrentHealth))
                            {
                                resultTarget = target;
                            }
                        }
                    }

                    break;

                // This keeps the first valid target, but a heal ship always replaces it, so the
                // result is the last heal ship in iteration order or else the first target; for
                // example, normal A, heal B and heal C give C.
                case SkillTypes.Freeze:
                case SkillTypes.Petrification:
                    int[] playerIDs1 = battle.GetPlayerIDs();
                    for (int i = 0; i < playerIDs1.Length; ++i)
                    {
                        BattlePlayer player = battle.GetPlayer(playerIDs1[i]);

                        if (!player.ItsEnemy(skill.Player))
                            continue;

                        Dictionary<int, BattleObject> objs = player.GetObjects();
                        foreach (BattleObject target in objs.Values)
                        {
                            if (!skill.CanUse(skill.Player, target))
                                continue;

                            // The Ship cast relies on CanUse admitting only ships for these skill
                            // types.
                            Ship shipEnemy = (Ship)target;

                            if ((resultTarget == null) || Shipyard.IsHealShip(shipEnemy.ShipType))
                            {
                                resultTarget = target;
                            }
                        }
                    }

                    break;

                // Picks the enemy ShootShip with the highest Damage, so the strongest shooter
                // loses its shot.
                case SkillTypes.WetPowder:
                    int[] playerIDs2 = battle.GetPlayerIDs();
                    for (int i = 0; i < playerIDs2.Length; ++i)
                    {
                        BattlePlayer player = battle.GetPlayer(playerIDs2[i]);

                        if (player.ItsEnemy(skill.Player) == false)
                            continue;

                        Dictionary<int, BattleObject> objs = player.GetObjects();

                        foreach (BattleObject target in objs.Values)
                        {
                            if (skill.CanUse(skill.Player, target) == false)
                                continue;

                            // The cast assumes every target admitted by CanUse for this skill is a
                            // ShootShip.
                            melritec.unity.pirates.Battle.BattleObjects.Ships.ShootShip shipEnemy = (melritec.unity.pirates.Battle.BattleObjects.Ships.ShootShip)target;

                            if ((resultTarget == null) || (shipEnemy.Damage > ((melritec.unity.pirates.Battle.BattleObjects.Ships.ShootShip)resultTarget).Damage))
                            {
                                resultTarget = target;
                            }
                        }
                    }

                    break;

                // Unlike the finishing skills, this picks the enemy with the highest current
                // health.
                case SkillTypes.Influence:
                    int[] playerIDs3 = battle.GetPlayerIDs();
                    for (int i = 0; i < playerIDs3.Length; ++i)
                    {
                        BattlePlayer player = battle.GetPlayer(playerIDs3[i]);

                        if (player.ItsEnemy(skill.Player) == false)
                            continue;

                        Dictionary<int, BattleObject> objs = player.GetObjects();

                        foreach (BattleObject target in objs.Values)
                        {
                            if (skill.CanUse(skill.Player, target) == false)
                                continue;

                            if ((resultTarget == null) || (target.CurrentHealth > resultTarget.CurrentHealth))
                            {
                                resultTarget = target;
                            }
                        }
                    }

                    break;

                // Support skills look only at the AI's own objects and pick the most hurt one.
                case SkillTypes.Healing:
                case SkillTypes.Recovery:
                    Dictionary<int, BattleObject> objectsPlayer = skill.Player.GetObjects();

                    foreach (BattleObject target in objectsPlayer.Values)
                    {
                        if (skill.CanUse(skill.Player, target) == false)
                            continue;

                        if ((resultTarget == null) || (target.CurrentHealth < resultTarget.CurrentHealth))
                        {
                            resultTarget = target;
                        }
                    }

                    break;

                // Only own ships whose nearest shoot target is within their remaining shoot radius
                // count, and the highest Damage among them wins.
                case SkillTypes.Luck:
                    Dictionary<int, BattleObject> objectsPlayer2 = skill.Player.GetObjects();

                    foreach (BattleObject target in objectsPlayer2.Values)
                    {
                        if (skill.CanUse(skill.Player, target) == false)
                            continue;

                        ShootShip shipRes = (ShootShip)target;
                        // The cast is made before the null check; it is only read after
                        // resultTarget is known to be non-null, thanks to short-circuit
                        // evaluation.
                        ShootShip shipTarget = (ShootShip)resultTarget;
                        BattleObject nearestEnemy = AIManager.GetNearestShootTarget(shipRes);

                        if ((nearestEnemy != null) && (MapManager.Instance.CellsDistance(shipRes.MapPosition, nearestEnemy.MapPosition) <= shipRes.ShootRadiusLeft))
                        {
                            if ((resultTarget == null) || (shipRes.Damage > shipTarget.Damage))
                            {
                                resultTarget = target;
                            }
                        }
                    }
                    break;

                // This compares Health and not CurrentHealth, picking the own object with the
                // largest Health value.
                case SkillTypes.Resurrection:
                    Dictionary<int, BattleObject> objectsPlayer3 = skill.Player.GetObjects();

                    foreach (BattleObject target in objectsPlayer3.Values)
                    {
                        if (skill.CanUse(skill.Player, target) == false)
                            continue;

                        if ((resultTarget == null) || (target.Health > resultTarget.Health))
                        {
                            resultTarget = target;
                        }
                    }

                    break;

                // An own object qualifies when more than minEnemiesCount, that is at least two,
                // living enemy objects lie in the cells within distance 1 of it.
                case SkillTypes.SelfDestroy:
                    int minEnemiesCount = 1;
                    Dictionary<int, BattleObject> objectsPlayerEnemies = skill.Player.GetObjects();

                    foreach (BattleObject target in objectsPlayerEnemies.Values)
                    {
                        if (skill.CanUse(skill.Player, target) == false)
                            continue;

                        int enemiesCount = 0;

                        Point[] indexes = MapManager.Instance.GetCellNeighborsIndexes(target.MapPosition, 1);
                        foreach (Point idx in indexes)
                        {
                            BattleObject obs = BattleMapManager.BattleInstance.GetObjectByCellIndex(idx);
                            if (obs != null
                                && !obs.IsDestroyed()
                                && skill.Player.ItsEnemy(obs.GetPlayer()))
                            {
                                enemiesCount++;

                                if (enemiesCount > minEnemiesCount)
                                {
                                    resultTarget = target;
                                    // This break only stops the neighbour count; the outer loop
                                    // goes on, so a later qualifying object replaces an earlier
                                    // one.
                                    break;
                                }
                            }
                        }
                    }

                    break;

                // The first usable enemy is kept as a fallback. Any enemy with at least two other
                // living enemies within distance 1 replaces it, so the last such cluster found
                // wins.
                case SkillTypes.FireStorm:
                    int minEnemiesCount1 = 1;
                    int[] playerIDs4 = battle.GetPlayerIDs();

                    // iterate for enemies
                    for (int i = 0; i < playerIDs4.Length; ++i)
                    {
                        BattlePlayer player = battle.GetPlayer(playerIDs4[i]);

                        if (player.ItsEnemy(skill.Player) == false)
                            continue;

                        // iterate for enemy ships
                        Dictionary<int, BattleObject> objsEnemy = player.GetObjects();
                        foreach (BattleObject target in objsEnemy.Values)
                        {
                            if (skill.CanUse(skill.Player, target) == false)
                                continue;

                            // Enemies that cannot attack, and buoy structures, are never chosen as
                            // the centre.
                            if (target.CanAttack() == false)
                                continue;

                            if (target.ObjectType == ObjectTypes.Structure && ((Structure)target).StructureType == StructureTypes.Buoy)
                                continue;

                            int enemiesCount = 0;

                            Point[] indexes = MapManager.Instance.GetCellNeighborsIndexes(target.MapPosition, 1);

                            if (resultTarget == null)
                            {
                                resultTarget = target;
                            }

                            foreach (Point idx in indexes)
                            {
                                BattleObject obs = BattleMapManager.BattleInstance.GetObjectByCellIndex(idx);
                                if (obs != null
                                    && obs.ID != target.ID
                                    && !obs.IsDestroyed()
                                    && skill.Player.ItsEnemy(obs.GetPlayer()))
                                {
                                    enemiesCount++;

                                    if (enemiesCount > minEnemiesCount1)
                                    {
                                        resultTarget = target;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    break;
            }

            return resultTarget;
        }
    }
}
