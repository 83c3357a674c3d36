/*
 * Revives a Phoenix at round start when the server data carries "ressurected". It halts any
 * running ShipDestroy, restores "restoredHP" health, puts the ship back on its MapPosition cell
 * with no rotation, resets round state and the health bar, and replays the respawn animation,
 * effect and sound before the base round start runs.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

public class Phoenix : Support
{
	public GameObject RespawnEffect;

	public override void StartNextRound(ISFSObject data)
	{
		if (data.ContainsKey("ressurected"))
		{
			int healthRestored = data.GetInt("restoredHP");

			ShipDestroy shipDestroy = GetComponent<ShipDestroy>();
			if (shipDestroy != null)
			{
				shipDestroy.Stop();
			}

			RestoreHP(healthRestored);
			transform.position = MapManager.Instance.GetPositionByCellIndex(MapPosition);
			transform.rotation = Quaternion.identity;
			RestoreRoundSettings();
            InitHealthBarController();
			GetShipAnimManager().Respawn();

			GameObject effectObj = Instantiate(RespawnEffect, transform.position, Quaternion.Euler(-90, 0, 0));
			// The effect object is removed once its longest particle lifetime has passed.
			Destroy(effectObj, Utils.GetMaxParticleLifeTime(effectObj.transform));

			AudioManager.Instance.Play(AudioManager.Instance.ActiveSkillsSounds[11]);
		}
		base.StartNextRound(data);
	}
}
