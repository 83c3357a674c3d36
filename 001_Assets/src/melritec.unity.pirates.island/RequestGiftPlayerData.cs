/*
 * Pairs a player's display name with a Facebook ID; both are set by the constructor.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class RequestGiftPlayerData
    {
        public string PlayerName;
        public string FacebookID;

        public RequestGiftPlayerData(string playerName, string facebookID)
        {
            PlayerName = playerName;
            FacebookID = facebookID;
        }
    }
}
