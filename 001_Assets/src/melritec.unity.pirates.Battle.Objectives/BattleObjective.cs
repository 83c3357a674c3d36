/*
 * Base for battle objectives. It holds the mission and player passed to the constructor and leaves
 * setup to subclasses through Initalize. It keeps the last type and status given to SetStatus,
 * which also notifies subscribers.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.Objectives
{
    public abstract class BattleObjective
    {
        /// <summary>
        /// Both fields are written before the event fires, so a handler that reads ObjectiveStatus
        /// or ObjectiveType already sees the new values.
        /// </summary>
        public void SetStatus(MissionObjectiveTypes objectiveType,MissionObjectiveStatus status)                //Set Status of objective
        {
            m_ObjectiveType = objectiveType;
            m_Status = status;
            // With no subscribers the event is null and nothing is raised.
            if (OnObjectiveStatusChanged != null)
            {
                OnObjectiveStatusChanged(objectiveType, status);
            }
        }

        public event ObjectiveStatusHandler OnObjectiveStatusChanged;
        public delegate void ObjectiveStatusHandler(MissionObjectiveTypes objectiveType, MissionObjectiveStatus status);
        public MissionObjectiveStatus ObjectiveStatus 
        { 
            get 
            { 
                return m_Status; 
            }  
        }
        public MissionObjectiveTypes ObjectiveType
        {
            get
            {
                return m_ObjectiveType;
            }
        }

        protected BattleMission m_Battle;
        protected BattlePlayer m_Player;
        private MissionObjectiveStatus m_Status;
        private MissionObjectiveTypes m_ObjectiveType;

        public BattleObjective(BattleMission battle, BattlePlayer player)          //Constructor
        {
            m_Battle = battle;
            m_Player = player;
        }

        public abstract void Initalize();                   
    }
}
