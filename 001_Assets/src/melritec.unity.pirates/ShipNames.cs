using System.Collections.Generic;

namespace melritec.unity.pirates
{
    public static class ShipNames
    {
        public static List<string> BusyNames = new List<string>();

        private const string m_NAME_KEY = "ShipName";

        public static string GetFreeShipName()
        {
            int index = 1;
            while (BusyNames.Contains(m_NAME_KEY + index))
            {
                index++;
            }
            return m_NAME_KEY + index;
        }
    }
}
