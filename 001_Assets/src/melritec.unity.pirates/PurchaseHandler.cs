/*
 * Declares a callback type for purchase state changes and builds, on first use of the class, a
 * static parameter dictionary that holds the player ID under the key "TAG".
 */
using System.Collections.Generic;

namespace melritec.unity.pirates
{
    public class PurchaseHandler
    {
        public delegate void PurchaseStateChanedDelegate(int product, int state, Dictionary<string, string> AdditionalParams);

        private static Dictionary<string, string> m_Params;

        static PurchaseHandler()
        {
            m_Params = new Dictionary<string, string>
            {
                { "TAG", GameSettings.Instance.Player.PlayerID }
            };
        }
    }
}
