/*
 * Shared turn logic for battle missions, built on MissionAutoControl. On creation it hooks the
 * local player's skill-animation-end events so that attack markers come back after a skill plays.
 * At the start of each round that belongs to the local player and is not on auto control, it
 * checks whether any living ship can still move or shoot. Failing that, it checks whether any
 * available skill has a legal target. With neither, it asks for the next round at once; otherwise
 * it sets a selection and shows markers. When only skills remain, a one-shot Timer component later
 * shows an arrow beside the first usable skill, and clicking any skill before then cancels it. Win
 * and loss results can also be sent to analytics.
 */
using melritec.unity.analytics;
using melritec.unity.pirates.ArtImage;
using melritec.unity.pirates.Battle.AI;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.ActiveSkills;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.Battle.Inputs;
using melritec.unity.pirates.ErrorHandler;
using melritec.unity.pirates.Guis;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.Localization;
using melritec.unity.pirates.playerData;
using static melritec.unity.pirates.playerData.ResponseReciver;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.character;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.UI.Character.Params;
using melritec.unity.pirates.warnings;
using melritec.unity.pirates.windows.informationWindows;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.Battle.Mission
{
    public abstract class BaseMission : MissionAutoControl
    {
        /// <summary>
        /// Delay before the skill tip, in milliseconds; Init takes seconds, so 3000 becomes 3000 /
        /// 1000.0f = 3.0 seconds.
        /// </summary>
        private static int m_ShowUseSkillTipTime = 3000;
        /// <summary>
        /// Pending tip timer, non-null only between ScheduleShowUseSkillTip and
        /// ClearUseSkillTipSchedule; while it is set, no second schedule can start.
        /// </summary>
        private Timer m_ShowUseSkillTimer;

        protected BaseMission()
        { }

        public override void CreateMission(ISFSObject data)
        {
            base.CreateMission(data);

            int[] playerIDs = Battle.GetPlayerIDs();
            foreach (var pid in playerIDs)
            {
                BattlePlayer player = Battle.GetPlayer(pid);
                // Only the local player's skills are hooked, so skill_OnSkillAnimationEnd reacts
                // to this client's own skills; other players' skills get no handler here.
                if (player.ItsMe())
                {
                    //add event handler for skillAnimation Ends
                    Dictionary<BattleObjects.SkillTypes, ActiveSkill>.ValueCollection playerSkills = player.GetSkills();
                    foreach (ActiveSkill skill in playerSkills)
                    {
                        skill.OnSkillAnimationEnd += new ActiveSkill.SkillUseHandler(skill_OnSkillAnimationEnd);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after each hooked skill finishes animating and redraws attack markers for that
        /// skill's player in its battle, unless that player is under automatic control.
        /// </summary>
        protected virtual void skill_OnSkillAnimationEnd(ActiveSkill skill)
        {
            //---- If player on autocontrol - don't show attack markers
            if (!IsPlayerOnAutoControl(skill.Player.ID))
            {
                InputManager.Instance.ShowAttackMarkers(skill.Player.PlayerBattle, skill.Player);
            }
        }

        /// <summary>
        /// Adds to the base round start only for the local player when not on auto control; for
        /// anyone else, or under auto control, only the base logic runs.
        /// </summary>
        protected override void StartNextRound(ISFSObject data, BattlePlayer player)
        {
            base.StartNextRound(data, player);

            if (player.ItsMe() && !IsPlayerOnAutoControl(player.ID))
            {
                //если это ход игрока
                //1. проверяем, что у какого-то корабля есть возможность что-то сделать, если нет - нужно напомнить игроку об этом
                //2. выделяем первый из живых кораблей

                bool shipsCanDoActions = IsPlayerShipsCanDoActions(player);
                // Stays false when ships can act, because skills are only examined as a fallback;
                // the tip below therefore shows only when ships are stuck but some skill has a
                // target.
                bool skillCanUse = false;

                if (shipsCanDoActions == false)
                {
                    //проверяем, что есть хоть какая-то возможность применить у какой-либо карты
                    skillCanUse = IsHaveTargetsForSkills(player);
                }

                // Example: every living ship has MoveRadiusLeft 0, no shooter has an enemy it
                // CanShoot, and no available skill has a target, so the turn is ended for the
                // player with no selection or markers.
                if (shipsCanDoActions == false && skillCanUse == false)
                {
                    //если окажется, что игрок не может делать более никаких действий, то мы автоматически завершаем ход
                    GameSettings.Instance.Player.RequestStartNextRound();
                }
                else
                {
                    InputManager.Instance.UnselectObject();

                    // Selection is cleared and the input state reset before choosing what to
                    // select, so nothing from the last round stays selected by accident.
                    InputManager.Instance.SetState(InputManager.Instance.SelectPreviewObjectState);

                    // The previous selection counts only if it is set, not destroyed and not
                    // paralyzed; in that case SelectObject is given null instead of a ship.
                    if (InputManager.Instance.SelectPreviewObjectState.PrevSelection != null &&
                        InputManager.Instance.SelectPreviewObjectState.PrevSelection.IsDestroyed() == false &&
                        !InputManager.Instance.SelectPreviewObjectState.PrevSelection.HasEffect(EffectType.ParalizeMe))
                    {
                        InputManager.Instance.SelectObject(null);
                    }
                    else
                    {
                        //выделяем первый из живых кораблей
                        Dictionary<int, Ship> playerShips = player.GetShips();
                        // Picks the first living ship in the dictionary's enumeration order; if
                        // every ship is destroyed, nothing is selected.
                        foreach (Ship playerShip in playerShips.Values)
                        {
                            if (!playerShip.IsDestroyed())
                            {
                                InputManager.Instance.SelectObject(playerShip);
                                break;
                            }
                        }
                    }

                    // Markers are shown for the whole battle, whichever branch chose the
                    // selection.
                    InputManager.Instance.ShowAttackMarkers(Battle, player);

                    if (shipsCanDoActions == false && skillCanUse)
                    {
                        //показываем стрелку на карту, которую игрок может применить
                        ScheduleShowUseSkillTip(player);
                    }
                }
            }
        }

        private void ScheduleShowUseSkillTip(BattlePlayer player)
        {
            // Guard so that repeated round starts while a tip is pending don't add a second Timer
            // component or duplicate click handlers.
            if (m_ShowUseSkillTimer != null)
            {
                return;
            }

            // The timer lives as a component on this mission's GameObject, so
            // ClearUseSkillTipSchedule must Destroy it as well as stop it.
            m_ShowUseSkillTimer = gameObject.AddComponent<Timer>();
            m_ShowUseSkillTimer.OnTotalTimeElapsed += new Timer.TimeElapsedHandler(m_ShowUseSkillTimer_OnTotalTimeElapsed);
            m_ShowUseSkillTimer.Init(m_ShowUseSkillTipTime / 1000.0f);
            m_ShowUseSkillTimer.StartCountdown();

            //hide tips if player click on any skill ---- дополнительно вешаем обработчик событий на клик по любой из карт не зависимо, доступна она или нет
            foreach (var skill in player.GetSkills())
            {
                // Each handler added here is removed again in ClearUseSkillTipSchedule.
                skill.ClickHandler.OnMouseDownClick += new UIButtonClick.MouseDownClickHeadler(ClickSkillHandler_OnMouseDownClick);
            }
        }

        /// <summary>
        /// Cancels a pending tip: stops and destroys the Timer component, nulls the field so a
        /// later round can schedule again, and unhooks the click handlers. It looks up the local
        /// player itself. Removing a freshly built delegate works because delegates compare equal
        /// by target and method.
        /// </summary>
        private void ClearUseSkillTipSchedule()
        {
            if (m_ShowUseSkillTimer != null)
            {
                m_ShowUseSkillTimer.StopCountdown();
                Destroy(m_ShowUseSkillTimer);
                m_ShowUseSkillTimer = null;
            }

            BattlePlayer player = Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID);
            foreach (var skill in player.GetSkills())
            {
                skill.ClickHandler.OnMouseDownClick -= new UIButtonClick.MouseDownClickHeadler(ClickSkillHandler_OnMouseDownClick);
            }
        }

        private void ClickSkillHandler_OnMouseDownClick(object sender)
        {
            //click on any skill for using can show that player ALREADY know, that he can use any skill
            ClearUseSkillTipSchedule();
        }

        /// <summary>
        /// One-shot handler on the skill that got the arrow: it removes itself from the clicked
        /// button and hides the arrow, so later clicks do nothing here.
        /// </summary>
        private void ClickSkillShowedTips_OnMouseDownClick(object sender)
        {
            UIButtonClick btn = sender as UIButtonClick;
            btn.OnMouseDownClick -= new UIButtonClick.MouseDownClickHeadler(ClickSkillShowedTips_OnMouseDownClick);

            //unset movable arrow
            TutorialUtils.Instance.HideTutorialMovingObject();
        }

        /// <summary>
        /// Fires once when the delay ends; the schedule is cleared first, so the general skill
        /// click handlers are gone before the arrow's own handler is attached.
        /// </summary>
        private void m_ShowUseSkillTimer_OnTotalTimeElapsed(Timer sender)
        {
            ClearUseSkillTipSchedule();

            BattlePlayer player = Battle.GetPlayer(GameSettings.Instance.Player.PlayerCharacter.ID);
            foreach (var skill in player.GetSkills())
            {
                // Only an available skill with a target counts, and the loop stops at the first
                // one, so at most one arrow is shown; if none qualifies by now, no arrow appears.
                if (skill.IsAvailable)
                {
                    BattleObject skillTarget = GetTargetForSkill(player, skill);
                    if (skillTarget != null)
                    {
                        //show that skill can be used on that target
                        TutorialUtils.Instance.ShowGUITutorialArrow(skill.gameObject, RelativeDirections.Right);
                        skill.ClickHandler.OnMouseDownClick += new UIButtonClick.MouseDownClickHeadler(ClickSkillShowedTips_OnMouseDownClick);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first object the skill can be used on, searching the player's own objects
        /// before those of each other player that ItsEnemy reports as hostile. Players that are
        /// neither self nor enemy are skipped, and null means there is no legal target.
        /// </summary>
        private BattleObject GetTargetForSkill(BattlePlayer player, ActiveSkill skill)
        {
            Dictionary<int, BattleObject> objects = player.GetObjects();
            foreach (BattleObject bo in objects.Values)
            {
                if (skill.CanUse(player, bo))
                {
                    return bo;
                }
            }

            int[] playerIDs = player.PlayerBattle.GetPlayerIDs();
            foreach (var pid in playerIDs)
            {
                if (pid != player.ID)
                {
                    BattlePlayer enPlayer = player.PlayerBattle.GetPlayer(pid);
                    if (enPlayer.ItsEnemy(player))
                    {
                        Dictionary<int, BattleObject> objects2 = enPlayer.GetObjects();
                        foreach (BattleObject bo in objects2.Values)
                        {
                            if (skill.CanUse(player, bo))
                            {
                                return bo;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Short-circuits, so skill targets are searched only when no ship can act.
        /// </summary>
        private bool IsPlayerCanDoAction(BattlePlayer player)
        {
            bool canDoShipActions = IsPlayerShipsCanDoActions(player);
            if (canDoShipActions)
            {
                return true;
            }

            bool skillCanUse = IsHaveTargetsForSkills(player);
            return skillCanUse;
        }

        /// <summary>
        /// A living ship counts as able to act if it has movement left or, failing that, is not a
        /// healer and CanShoot accepts at least one enemy object. Destroyed ships, and healers with
        /// no movement left, never count.
        /// </summary>
        private bool IsPlayerShipsCanDoActions(BattlePlayer player)
        {
            Dictionary<int, Ship> playerShips = player.GetShips();
            foreach (Ship playerShip in playerShips.Values)
            {
                if (!playerShip.IsDestroyed())
                {
                    if (playerShip.MoveRadiusLeft > 0)
                    {
                        return true;
                    }

                    // Precondition: every ship type that IsHealShip rejects must be a ShootShip,
                    // or the cast below throws InvalidCastException.
                    if (Shipyard.IsHealShip(playerShip.ShipType) == false)
                    {
                        //любой корабль, который не лекарь - может теоретически стрелять

                        ShootShip ss = (ShootShip)playerShip;

                        //now ищем хотя бы одного врага в радиусе, в которого можно попасть
                        int[] playerIDs = player.PlayerBattle.GetPlayerIDs();
                        foreach (var pid in playerIDs)
                        {
                            if (pid != player.ID)
                            {
                                BattlePlayer enPlayer = player.PlayerBattle.GetPlayer(pid);
                                if (enPlayer.ItsEnemy(player))
                                {
                                    Dictionary<int, BattleObject> objects2 = enPlayer.GetObjects();
                                    foreach (BattleObject bo in objects2.Values)
                                    {
                                        if (ss.CanShoot(bo))
                                        {
                                            //can shoot at somebody
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same search as GetTargetForSkill, repeated for each available skill: returns true at the
        /// first skill with a target among own or enemy objects. Unavailable skills are skipped,
        /// and false means no skill can be used at all.
        /// </summary>
        private bool IsHaveTargetsForSkills(BattlePlayer player)
        {
            foreach (var skill in player.GetSkills())
            {
                if (skill.IsAvailable)
                {
                    Dictionary<int, BattleObject> objects = player.GetObjects();
                    foreach (BattleObject bo in objects.Values)
                    {
                        if (skill.CanUse(player, bo))
                        {
                            return true;
                        }
                    }

                    int[] playerIDs = player.PlayerBattle.GetPlayerIDs();
                    foreach (var pid in playerIDs)
                    {
                        if (pid != player.ID)
                        {
                            BattlePlayer enPlayer = player.PlayerBattle.GetPlayer(pid);
                            if (enPlayer.ItsEnemy(player))
                            {
                                Dictionary<int, BattleObject> objects2 = enPlayer.GetObjects();
                                foreach (BattleObject bo in objects2.Values)
                                {
                                    if (skill.CanUse(player, bo))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only BattleWin and BattleLose are sent, under the given sub-event; any other result
        /// sends nothing.
        /// </summary>
        protected void TrackMissionAnalytics(MissionActions.FinishResult result, AnalyticsEvents.AnalyticsSubEventTypes subEventType)
        {
            if (result == MissionActions.FinishResult.BattleWin)
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleWin), AnalyticsEvents.SubEventName(subEventType));
            }
            else if (result == MissionActions.FinishResult.BattleLose)
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.BattleLost), AnalyticsEvents.SubEventName(subEventType));
            }
        }

    }
}
