/*
 * Sets up a tournament variant of the multiplayer mission. It builds a tournament info panel from
 * the battle start data and puts the result screen into tournament-reward mode before the shared
 * finish logic runs.
 */
using melritec.unity.pirates.Battle.Mission;
using melritec.unity.pirates.Battle.UI.UIInfo;
using UnityEngine;

public class PvPTournamentMission : BaseMultiplayerMission
{
	protected override BaseUIInfo ShowMissionInfo(Sfs2X.Entities.Data.ISFSObject data, string[] objectives, int duration)
	{
		// The panel is created under ParentRoot and registered as the multiplayer info panel
		// before it is filled with the placement time and the battle creation date.
		GameObject uiInfoObj = NGUITools.AddChild(ParentRoot, MissionInfoPrefab);
		UIPvPTournamentInfo missionInfo = uiInfoObj.GetComponent<UIPvPTournamentInfo>();
		SetMultiplayerUIInfo(missionInfo);

		string playerId = melritec.unity.pirates.GameSettings.Instance.Player.PlayerCharacter.ID.ToString();
		int placementTime = data.GetInt("placeShipsTime");
		long battleCreateDate = data.GetLong("createBattleDate");

		missionInfo.ShowInfo(objectives, duration, placementTime, battleCreateDate);

		return missionInfo;
	}

	protected override void FinishBattle(Sfs2X.Entities.Data.ISFSObject data, melritec.unity.pirates.Battle.Mission.MissionActions.FinishResult result, melritec.unity.pirates.Battle.Mission.MissionActions.FinishReason reason, melritec.unity.pirates.Battle.UI.UIResultScreen resultScreen)
	{
		// Set first, so the shared multiplayer finish logic runs on a screen already in tournament
		// mode.
		resultScreen.SetPvPTournamentReward();
		base.FinishBattle(data, result, reason, resultScreen);
	}
}
