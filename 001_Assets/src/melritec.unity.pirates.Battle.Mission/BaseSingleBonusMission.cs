/*
 * Extends the single-mission round start so that, after the base handling, each object listed
 * under "spawnData" is built by its id and added to the battle map.
 */
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.Mission
{
    public abstract class BaseSingleBonusMission : BaseSingleMission
    {
        protected BaseSingleBonusMission()
            : base()
        { }

        protected override void StartNextRound(ISFSObject data, BattlePlayer player)
        {
            base.StartNextRound(data, player);

            // Rounds without spawn data only get the base handling.
            if (data.ContainsKey("spawnData"))
            {
                ISFSArray spawnData = data.GetSFSArray("spawnData");
                foreach (SFSObject obj in spawnData)
                {
                    int objID = obj.GetInt("id");
                    Battle.AddMapObject(objID, CreateMapObject(objID, obj));
                }
            }
        }
    }
}
