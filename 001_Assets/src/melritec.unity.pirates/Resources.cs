/*
 * Carries a player's five resource counts. It converts them to and from an SFSObject under
 * matching keys and adds or subtracts them field by field. Because this class is named Resources,
 * code in this namespace that writes Resources resolves here. The static Load and unload methods
 * therefore forward to UnityEngine.Resources.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates {
    [System.Serializable]
    public class Resources {
        public int Gold;
        public int Rum;
        public int Builders;
        public int CrystalMoney;
        public int Trophy;
        
        public Resources() {
            Gold = 0;
            Rum = 0;
            Builders = 0;
            CrystalMoney = 0;
            Trophy = 0;
        }

        public Resources(int gold, int rum, int builders, int crystalMoney, int trophyCount) {
            Gold = gold;
            Rum = rum;
            Builders = builders;
            CrystalMoney = crystalMoney;
            Trophy = trophyCount;
        }

        /// <summary>
        /// Uses the same keys that ToSFSObject writes, so a round trip keeps every field; Trophy
        /// travels under "trophy" and CrystalMoney under "crystals".
        /// </summary>
        public Resources(ISFSObject data) {
            Gold = data.GetInt("gold");
            Rum = data.GetInt("rum");
            Builders = data.GetInt("builders");
            CrystalMoney = data.GetInt("crystals");
            Trophy = data.GetInt("trophy");
        }
        
        public SFSObject ToSFSObject() {
            SFSObject data = SFSObject.NewInstance();
            data.PutInt("gold", Gold);
            data.PutInt("rum", Rum);
            data.PutInt("builders", Builders);
            data.PutInt("crystals", CrystalMoney);
            data.PutInt("trophy", Trophy);
            return data;
        }
        
        /// <summary>
        /// Both operators build a new object and leave the operands unchanged. Sums wrap in C#'s
        /// default unchecked context, and differences are not clamped, so 5 gold minus 8 gives -3.
        /// </summary>
        public static Resources operator +(Resources resourceA, Resources resourceB) {
            return new Resources(resourceA.Gold + resourceB.Gold, resourceA.Rum + resourceB.Rum,
                resourceA.Builders + resourceB.Builders, resourceA.CrystalMoney + resourceB.CrystalMoney, resourceA.Trophy + resourceB.Trophy);
        }

        public static Resources operator -(Resources resourceA, Resources resourceB) {
            return new Resources(resourceA.Gold - resourceB.Gold, resourceA.Rum - resourceB.Rum,
                resourceA.Builders - resourceB.Builders, resourceA.CrystalMoney - resourceB.CrystalMoney, resourceA.Trophy - resourceB.Trophy);
        }

        public static UnityEngine.Object Load(string path) { return UnityEngine.Resources.Load(path); }
        public static void UnloadAsset(UnityEngine.Object asset) { UnityEngine.Resources.UnloadAsset(asset); }
        public static UnityEngine.AsyncOperation UnloadUnusedAssets() { return UnityEngine.Resources.UnloadUnusedAssets(); }
    }
}
