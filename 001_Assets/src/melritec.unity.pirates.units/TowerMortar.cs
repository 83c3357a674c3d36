/*
 * Mortar tower with the same destruction sequence as the cannon tower. Health is set to 0 so the
 * mission check sees it dead, and an explosion and debris for its level are spawned. The
 * grandparent object then plays its destroy clip and is destroyed after the clip's length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.units
{
    public class TowerMortar : Tower
    {
        protected override void DestroyTarget()
        {
            curHealth = 0;
            Mission.Instance.CheckMissionStatus();

            Instantiate(Effects.Instance.buildingExplosion, gameObject.transform.position, Quaternion.identity);
            Instantiate(PrefabsLibrary.Instance.TowerDebrisPrefabs[(int)TowerTypes.TowerMortar].BuildingDebris[level - 1], transform.position, Quaternion.identity);  
            aniMgr.Death();

            OnDeath();

            gameObject.transform.parent.transform.parent.gameObject.animation.Play("Building destroy");
            StartCoroutine(WaitAnimation(gameObject.transform.parent.transform.parent.gameObject.animation["Building destroy"].length));

            AudioManager.Instance.Play(AudioManager.Instance.ShipDestroySound);
        }

        IEnumerator WaitAnimation(float animationTime)
        {
            yield return new WaitForSeconds(animationTime);
            Destroy(gameObject.transform.parent.transform.parent.gameObject);
        }

        protected override void ShowHitEffect(GameObject target)
        {
            // Mortar-specific hit effect, removed after 3 seconds.
            GameObject hit = Instantiate(Effects.Instance.mortarTowerHitEffect, target.transform.position, Quaternion.identity) as GameObject;
            Destroy(hit, 3);
        }
    }
}
