/*
 * A map pickup that grants gold to the player whose object collects it. Only the local player's
 * resource total changes, but the chest animation, sound and delayed destruction happen on every
 * client.
 */
using sfs = Sfs2X.Entities.Data;
using melritec.unity.analytics;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Spawns
{
    public class TreasureGold : MapObject
    {
        private void Start()
        {
            GetComponent<Animation>().CrossFadeQueued("palm tree sway");
        }

        /// <summary>
        /// The collector is found by "targetID". The gold total is capped at MaxGold: with 950
        /// held, a cap of 1000 and a pickup of 100, the total becomes 1000, while the popup and
        /// analytics still report 100.
        /// </summary>
        public override void DoAction(BattleMission battle, Sfs2X.Entities.Data.ISFSObject data)
        {
            int goldPickTargetID = data.GetInt("targetID");
            BattleObject target = battle.GetBattleObject(goldPickTargetID);
            if (target.GetPlayer().ItsMe())
            {
                int gold = data.GetInt("gold");
                GameSettings.Instance.Player.PlayerResources.Gold = 
                    Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold + gold, GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
                PopUpTextManager.Instance.Show(target.transform.position + Vector3.up * 2.5f, target.transform.position + Vector3.up * 8.0f,
                    Vector3.one * 0.5f, Vector3.one, string.Format("+{0} {1}", gold, LocalizationManager.GetText("GoldPickup")), Color.yellow);
                Analytics.TrackCurrencyAccrualAnalytics(gold, "gold", Analytics.AccuralTypes.Earned);
            }
            GetComponent<Animation>().Play("TreasureChest_Pickup");
            AudioManager.Instance.Play(AudioManager.Instance.BuildingCollectGoldSound);
            Destroy(gameObject, Utils.GetMaxParticleLifeTime(transform));
        }
    }
}
