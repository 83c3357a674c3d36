using System.Collections.Generic;
using melritec.unity.pirates.playerData;

namespace melritec.unity.pirates.island
{
    /// <summary>
    /// Helper class which contains online state for every player in guild.
    /// Property of static class
    /// </summary>
    public static class OnlineGuildController
    {
        /// <summary>
        /// Guild player members and online status.
        /// Member of static class
        /// </summary>
        private static Dictionary<int, bool> m_MembersState;
        
        /// <summary>
        /// Static constructor for member initialization
        /// </summary>
        static OnlineGuildController()
        {
            // The static constructor runs on first use of this class. The player character must
            // already exist by then; otherwise the type fails to initialize and stays unusable.
            m_MembersState = new Dictionary<int, bool>();
            m_MembersState.Add(GameSettings.Instance.Player.PlayerCharacter.ID, true);  //We are online
        }

        /// <summary>
        /// Adds player online status
        /// </summary>
        /// <param name="id">Player account ID</param>
        /// <param name="state">Online status</param>
        public static void SetState(int id, bool state)
        {
            //Adding new one if player with such ID is not yet in guild list
            if (!m_MembersState.ContainsKey(id))
            {
                // Duplicate IDs never throw, because a known ID is overwritten instead.
                m_MembersState.Add(id, state);
            }
            else
            {
                //Or update otherwise
                m_MembersState[id] = state;
            }
        }

        /// <summary>
        /// Checks is player with selected ID is online
        /// </summary>
        /// <param name="id">Player ID</param>
        /// <returns>True when player online, false otherwise</returns>
        public static bool IsOnline(int id)
        {
            // An ID that was never set counts as offline.
            return m_MembersState.ContainsKey(id) && m_MembersState[id];
        }
        
        /// <summary>
        /// Clears guild data
        /// </summary>
        public static void Clear()
        {
            // This also removes the local player's entry. IsOnline then returns false for our own
            // ID until SetState adds it again.
            m_MembersState.Clear();
        }
    }
}
