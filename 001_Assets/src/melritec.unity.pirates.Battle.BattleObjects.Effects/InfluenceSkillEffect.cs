/*
 * Triggering this does nothing. On removal it moves the target ship from its current player to the
 * player named by the data's playerID. That player is looked up through the current player's
 * PlayerBattle.
 */
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.Battle.BattleObjects.Effects
{
	public class InfluenceSkillEffect : IObjectEffect
	{
		public InfluenceSkillEffect () {}
		#region IObjectEffect implementation

		public void DoAction(BattleObject target, ISFSObject data)
		{
		}

		public void RemoveEffect(BattleObject target, ISFSObject data)
		{
			int playerId = data.GetInt("playerID");
			BattlePlayer oldPlayer 	= target.GetPlayer();
			BattlePlayer newPlayer 	= oldPlayer.PlayerBattle.GetPlayer(playerId);
			oldPlayer.RemoveShip(target.ID);
			newPlayer.AddShip(target as Ship);
		}

		#endregion
	}
}
