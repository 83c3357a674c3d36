/*
 * Turns this object to face a vampire position and puts the target effect there. It scales the
 * skull particles' lifetime and speed with the distance, then switches the effect on.
 */
using UnityEngine;

public class VampireEffect : MonoBehaviour
{
	public ParticleSystem targetEffect;
	public ParticleSystem skulls;
	
	private float minDistance = 2f;
	private float maxDistance = 20f;

	private float maxLifetime = 1.4f;
	private float minLifetime = 0.6f;
	private float minSpeed = 1f;
	private float maxSpeed = 14f;

	public void Play(Vector3 vampirePosition)
	{
		Vector3 direction = vampirePosition - transform.position;
		transform.rotation = Quaternion.LookRotation(direction, Vector3.up);

		targetEffect.transform.position = vampirePosition;

		// Distance is clamped to 2..20 and divided by 20. At 2, t = 0.1, giving lifetime 0.68 and
		// speed 2.3; at 20 they reach 1.4 and 14.
		float dist = Mathf.Clamp(direction.magnitude, minDistance, maxDistance);
		skulls.startLifetime = Mathf.Lerp(minLifetime, maxLifetime, dist/maxDistance);
		skulls.startSpeed = Mathf.Lerp(minSpeed, maxSpeed, dist/maxDistance);

		gameObject.SetActive(true);
	}
}
