using System.Collections.Generic;
using melritec.unity.pirates;
using UnityEngine;

namespace melritec.unity
{
    public static class Utils
    {
        public const string GOLD_SPRITE = "coin";
        public const string GOLD_TWICE_SPRITE = "coin2";
        public const string RUM_SPRITE = "bottle";
        public const string RUM_TWICE_SPRITE = "bottle_2";
        private const string CRYSTAL_SPRITE = "crystall";
        public const string TIME_SPRITE = "time";
        public const string HP_SPRITE = "health";
        public const string ATTACK_SPRITE = "attack";
        public const string ATTACK_RANGE = "attack_range";
        public const string MAGIC_ATTACK = "magic_attack";
        public const string MAGIC_ATTACK_RANGE = "magic_attack_range";
        public const string BUILDER_SPRITE = "builder";
        public const string ARMORY_SPRITE = "armory";
        public const string FORGE_SPRITE = "forge";
        public const string MANUFACTORY_SPRITE = "manufactory";

        public const int ProgressBarMinWidth = 20;

        private static readonly List<GameObject> m_Singletons = new List<GameObject>();

        #region Time
        public static string TimeToStringDays(this int seconds)
        {
            return TimeToString(seconds, true);
        }

        public static string TimeToStringDays(this float seconds)
        {
            return TimeToString((long)seconds, true);
        }

        public static string TimeToStringDaysNoSeconds(this long seconds)
        {
            return TimeToString(seconds, false);
        }

        public static string TimeToStringDaysNoSeconds(this float seconds)
        {
            return TimeToString((long)seconds, false);
        }

        public static string TimeToStringHoursMinutes(float seconds)
        {
            long s = (long)seconds;
            return string.Format("{0:00}:{1:00}", s / 3600, s / 60 % 60);
        }

        public static string TimeToStringHoursMinutesSeconds(float seconds)
        {
            long s = (long)seconds;
            return string.Format("{0:00}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
        }

        // The two largest non-zero units, e.g. "1d 2h", "5m 3s".
        private static string TimeToString(long seconds, bool withSeconds)
        {
            if (seconds < 0)
                seconds = 0;
            long[] values = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
            string[] units = { "d", "h", "m", "s" };
            int count = withSeconds ? 4 : 3;
            int first = 0;
            while (first < count - 1 && values[first] == 0)
                first++;
            string result = values[first] + units[first];
            if (first + 1 < count && values[first + 1] > 0)
                result += " " + values[first + 1] + units[first + 1];
            return result;
        }
        #endregion

        #region Resources
        public static string GetResourceSpriteName(ResourceTypes type)
        {
            switch (type)
            {
                case ResourceTypes.Gold:
                    return GOLD_SPRITE;
                case ResourceTypes.Rum:
                    return RUM_SPRITE;
                case ResourceTypes.Crystals:
                    return CRYSTAL_SPRITE;
                case ResourceTypes.Time:
                    return TIME_SPRITE;
                default:
                    return string.Empty;
            }
        }

        public static Vector2 GetResourceSpriteSize(ResourceTypes type)
        {
            return type == ResourceTypes.Crystals ? new Vector2(80, 100) : new Vector2(96, 96);
        }

        public static AudioClipObj GetResourceSound(ResourceTypes type)
        {
            switch (type)
            {
                case ResourceTypes.Gold:
                    return AudioManager.Instance.BuildingCollectGoldSound;
                case ResourceTypes.Rum:
                    return AudioManager.Instance.BuildingCollectRumSound;
                default:
                    return null;
            }
        }
        #endregion

        public static string GetUnitSeries(int index)
        {
            string[] numerals = { "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };
            return index >= 0 && index < numerals.Length ? numerals[index] : (index + 1).ToString();
        }

        public static float GetMaxParticleLifeTime(Transform root)
        {
            float max = 0f;
            foreach (ParticleSystem ps in root.GetComponentsInChildren<ParticleSystem>(true))
                max = Mathf.Max(max, ps.startDelay + ps.duration + ps.startLifetime);
            return max;
        }

        public static GameObject createSingleton(string name, GameObject prefab)
        {
            GameObject go = GameObject.Find(name);
            if (go == null && prefab != null)
            {
                go = Object.Instantiate(prefab);
                go.name = name;
                Object.DontDestroyOnLoad(go);
                m_Singletons.Add(go);
            }
            return go;
        }

        public static void clearSingletons()
        {
            foreach (GameObject go in m_Singletons)
            {
                if (go != null)
                    Object.Destroy(go);
            }
            m_Singletons.Clear();
        }

        public static void SetLayerRecursively(GameObject go, int layer)
        {
            go.layer = layer;
            foreach (Transform child in go.transform)
                SetLayerRecursively(child.gameObject, layer);
        }

        // Signed angle in degrees around the Y axis.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float angle = Vector3.Angle(from, to);
            return Vector3.Cross(from, to).y < 0f ? -angle : angle;
        }

        public static bool IsBetween(int value, int min, int max)
        {
            return value >= min && value < max;
        }
    }
}
