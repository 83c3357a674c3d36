/*
 * A map pickup that grants rum to the player whose object collects it. Only the local player's
 * resource total changes, but the pickup animation, sound and delayed destruction happen on every
 * client.
 */
using melritec.unity.analytics;
using sfs = Sfs2X.Entities.Data; 
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Spawns
{
    public class RumBarrel : MapObject
    {
        /// <summary>
        /// Starts the idle animation by queueing the named clip.
        /// </summary>
        private void Start()
        {
            GetComponent<Animation>().CrossFadeQueued("palm tree sway");
        }

        /// <summary>
        /// The collector is found by "targetID". The rum total is capped at MaxRum: with 80 held, a
        /// cap of 100 and a pickup of 30, the total becomes 100, while the popup and analytics
        /// still report 30.
        /// </summary>
        public override void DoAction(BattleMission battle, Sfs2X.Entities.Data.ISFSObject data)
        {
            int playerResourcePickID = data.GetInt("targetID");
            BattleObject target = battle.GetBattleObject(playerResourcePickID);
            if (target.GetPlayer().ItsMe())
            {
                int rum = data.GetInt("rum");
                GameSettings.Instance.Player.PlayerResources.Rum =
                    Mathf.Min(GameSettings.Instance.Player.PlayerResources.Rum + rum, GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum);
                PopUpTextManager.Instance.Show(target.transform.position + Vector3.up * 2.5f, target.transform.position + Vector3.up * 8.0f,
                    Vector3.one * 0.5f, Vector3.one, string.Format("+{0} {1}", rum, LocalizationManager.GetText("RumPickup")), Color.blue);
                Analytics.TrackCurrencyAccrualAnalytics(rum, "rum", Analytics.AccuralTypes.Earned);
            }
            GetComponent<Animation>().Play("Pickup");
            AudioManager.Instance.Play(AudioManager.Instance.BuildingCollectRumSound);
            Destroy(gameObject, Utils.GetMaxParticleLifeTime(transform));
        }
    }
}
