/*
 * Declares a market connector class that has only an empty constructor and holds no state.
 */
using UnityEngine;
using SA.Common.Models;
using SA.Common.Pattern;

namespace melritec.unity.pirates.market
{
    public class AndroidMarketConnector
    {
        #region Constructor

        public AndroidMarketConnector()
        {
        }

        #endregion
    }
}
