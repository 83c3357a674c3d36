/*
 * Drives a ship unit's visuals. Start points every hull and sail mesh at the ship and sail
 * material instances, sorts cannons into front, right and left groups by firing direction, then
 * disables the component. While enabled, Update copies the serialized scale, lerp and colour
 * fields into both materials each frame, and SwitchShaderMode is what turns that on. The other
 * public methods toggle effect objects, particle looping and animations for each status or
 * creature event, and AttachShip must run before DetachShip for the ship's local position to be
 * restored.
 */
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using System.Collections.Generic;

namespace melritec.unity.pirates
{
	public class UnitAnimationHelper : MonoBehaviour {

		public GameObject ship;
		public GameObject sails;
		public GameObject trailEffect;
		public GameObject deathEffect;
		public GameObject freezeEffect;
		public GameObject rainEffect;
		public GameObject rockEffect;
		public GameObject petrificationEffect;
		public GameObject influenceEffect;
		public GameObject kraken;
		public GameObject krakenEffect;
		public GameObject devilFish;
		public GameObject devilFishEffect;
		public GameObject devilFishShip;
		public GameObject shipDebris;

		[SerializeField]
		private float _float;

		[SerializeField]
		private float _lerp;

		public GameObject[] rainSubEffects = new GameObject[0];
		private GameObject[] cannonsLeft = new GameObject[0];
		private GameObject[] cannonsRight = new GameObject[0];
		private GameObject[] cannonsFront = new GameObject[0];

		private Vector3 relativePosition = Vector3.zero;

		[SerializeField]
		private Color _color = Color.black;

		void Start() {
			// Reading .material gives each renderer its own material instance; the child meshes
			// are then pointed at these two instances so a single property write reaches every
			// part of this unit.
			Material mshipMat = ship.GetComponent<Renderer>().material;
			Material msailMat = sails.GetComponent<Renderer>().material;

			Renderer[] t_renders = ship.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer rend in t_renders) {
				if (rend.gameObject == sails)
					continue;
				// Meshes using the end-turn shader keep their own material.
				if (rend.sharedMaterial.shader == Shader.Find("Custom/End Turn")) {
					continue;
				}
				// Only the first two slots are remapped: a slot whose shader is Pirates/Ship gets
				// the hull material, any other shader gets the sail material.
				if (rend.sharedMaterials.Length > 1) { 
					Material[] t_mats = rend.sharedMaterials;
					t_mats[0] = t_mats[0].shader == Shader.Find("Pirates/Ship") ? mshipMat : msailMat;
					t_mats[1] = t_mats[1].shader == Shader.Find("Pirates/Ship") ? mshipMat : msailMat;
					// sharedMaterials hands back a copy of the array, so the edited array must be
					// assigned back.
					rend.sharedMaterials = t_mats;
				}
				else {
					rend.sharedMaterial = rend.sharedMaterial.shader == Shader.Find("Pirates/Ship") ? mshipMat : msailMat;
				}

				


			}

			UnitCannonPlacement cannonPlacements = ship.GetComponentInChildren<UnitCannonPlacement>();
			// Each placement is classified by its shoot direction in ship-local space: z > 0.1 is
			// front, x > 0.1 right, x < -0.1 left. A direction of (0.7, 0, 0.7) passes two tests
			// and fills both front and right, and a later placement facing the same way replaces
			// the earlier group rather than adding to it.
			for (int i = 0; i < cannonPlacements.CannonPlacements.Length; i++) {
				Vector3 tDirection = cannonPlacements.CannonPlacements[i].ShootDir.forward;
				tDirection = ship.transform.InverseTransformDirection(tDirection);
				if (tDirection.z > 0.1f) {
					int len = cannonPlacements.CannonPlacements[i].Cannons.Length;
					cannonsFront = new GameObject[len];
					for (int j = 0; j < cannonPlacements.CannonPlacements[i].Cannons.Length; j++) {
						cannonsFront[j] = cannonPlacements.CannonPlacements[i].Cannons[j].gameObject;
					}
				}
				if (tDirection.x > 0.1f) {
					int len = cannonPlacements.CannonPlacements[i].Cannons.Length;
					cannonsRight = new GameObject[len];
					for (int j = 0; j < cannonPlacements.CannonPlacements[i].Cannons.Length; j++) {
						cannonsRight[j] = cannonPlacements.CannonPlacements[i].Cannons[j].gameObject;
					}
				}
				if (tDirection.x < -0.1f) {
					int len = cannonPlacements.CannonPlacements[i].Cannons.Length;
					cannonsLeft = new GameObject[len];
					for (int j = 0; j < cannonPlacements.CannonPlacements[i].Cannons.Length; j++) {
						cannonsLeft[j] = cannonPlacements.CannonPlacements[i].Cannons[j].gameObject;
					}
				}
			}
			// Starting disabled keeps Update from writing material values until a mode other than
			// NONE_MODE is chosen.
			enabled = false;
		}
		void Update() {
			ship.GetComponent<Renderer>().sharedMaterial.SetFloat("_MultScale", _float);
			ship.GetComponent<Renderer>().sharedMaterial.SetColor("_AddColor", _color);
			ship.GetComponent<Renderer>().sharedMaterial.SetFloat("_LerpScale", _lerp);

			sails.GetComponent<Renderer>().sharedMaterial.SetFloat("_MultScale", _float);
			sails.GetComponent<Renderer>().sharedMaterial.SetColor("_AddColor", _color);
			sails.GetComponent<Renderer>().sharedMaterial.SetFloat("_LerpScale", _lerp);
		}

		public void ShootLeft()
		{
			// Each cannon needs an Animation component; before Start has run the arrays are empty
			// and nothing plays.
			foreach (GameObject go in cannonsLeft) {
				go.GetComponent<Animation>().Play();
			}
		}

		public void ShootRight()
		{
			foreach (GameObject go in cannonsRight) {
				go.GetComponent<Animation>().Play();
			}
		}

		public void ShootFront()
		{
			foreach (GameObject go in cannonsFront) {
				go.GetComponent<Animation>().Play();
			}
		}

		public void PlayDeath()
		{
		}

		public void PlayRespawn()
		{
		}

		/// <summary>
		/// All four mode keywords are removed first so only the requested mode remains among them;
		/// any other keywords on the material are kept.
		/// </summary>
		private void SwitchKeyword(Material mat, string keyword)
		{
			List<string> keywords = new List<string>(mat.shaderKeywords);
			if (keywords.Contains ("NONE_MODE")) {
				keywords.Remove ("NONE_MODE");
			}
			if (keywords.Contains ("MULT_MODE")) {
				keywords.Remove ("MULT_MODE");
			}
			if (keywords.Contains ("GLOW_MODE")) {
				keywords.Remove ("GLOW_MODE");
			}
			if (keywords.Contains ("LERP_MODE")) {
				keywords.Remove ("LERP_MODE");
			}
			keywords.Add(keyword);
			mat.shaderKeywords = keywords.ToArray();
		}

		/// <summary>
		/// Unlike SwitchKeyword this leaves existing modes in place and skips duplicates.
		/// </summary>
		private void AddKeyword(Material mat, string keyword)
		{
			List<string> keywords = new List<string>(mat.shaderKeywords);
			if (!keywords.Contains (keyword)) {
				keywords.Add (keyword);
			}
			mat.shaderKeywords = keywords.ToArray();
		}

		private void SwitchTexture(Material mat, Texture2D texture) {
			mat.SetTexture("_MaskTex", texture);
		}

		public void SwitchShaderMode(string mode) {

			// Enabling follows the mode even when a renderer is missing and the keywords end up
			// unchanged.
			if (mode.Equals ("NONE_MODE")) {
				enabled = false;
			} else {
				enabled = true;
			}
				
			// Both renderers must exist, otherwise neither material is touched.
			if (ship.GetComponent<Renderer> () != null && sails.GetComponent<Renderer> () != null) {
				SwitchKeyword (ship.GetComponent<Renderer> ().sharedMaterial, mode);
				SwitchKeyword (sails.GetComponent<Renderer> ().sharedMaterial, mode);
			}
		}

		public void AddShaderMode(string mode) {
			if (ship.GetComponent<Renderer> () != null && sails.GetComponent<Renderer> () != null) {
				AddKeyword (ship.GetComponent<Renderer> ().sharedMaterial, mode);
				AddKeyword (sails.GetComponent<Renderer> ().sharedMaterial, mode);
			}
		}

		public void PlayFreeze() {
			freezeEffect.SetActive(true);
			freezeEffect.GetComponent<Animator>().SetBool("Open", true);
		}

		public void PlayUnfreeze() {
			// Only the Open parameter is cleared; the freeze object itself stays active.
			freezeEffect.GetComponent<Animator>().SetBool("Open", false);
		}

		public void PlayWetPowder() {
			foreach (GameObject go in rainSubEffects) {
				// Turning looping off lets the particle systems finish their current cycle instead
				// of being cut off.
				go.GetComponent<ParticleSystem>().loop = true;
			}
			rainEffect.GetComponent<ParticleSystem>().loop = true;
		}

		public void StopWetPowder() {
			foreach (GameObject go in rainSubEffects) {
				go.GetComponent<ParticleSystem>().loop = false;
			}
			rainEffect.GetComponent<ParticleSystem>().loop = false;	
		}
		
		public void PlayInfluence() {
			// Depends on children named "stop" and "spot"; stopping shows the stop child and ends
			// spot looping instead of hiding the effect.
			influenceEffect.transform.Find("stop").gameObject.SetActive(false);
			influenceEffect.transform.Find("spot").GetComponent<ParticleSystem>().loop = true;
            influenceEffect.SetActive(true);
		}

		public void StopInfluence() {
            influenceEffect.transform.Find("spot").GetComponent<ParticleSystem>().loop = false;
            influenceEffect.transform.Find("stop").gameObject.SetActive(true);
		}


		public void PlayPetrification() {
			rockEffect.SetActive(true);
			petrificationEffect.SetActive(true);
			rockEffect.GetComponent<Animation>().Play("petrify stone float up");
		}

		public void StopPetrification() {
			// The rock plays its downward clip and both objects stay active until
			// OnPetrificationEnd deactivates them.
			petrificationEffect.SetActive(true);
            rockEffect.GetComponent<Animation>().Play("petrify stone float down");
		}

		public void OnPetrificationEnd() {
			petrificationEffect.SetActive(false);
			rockEffect.SetActive(false);
		}

		public void PlayKraken() {
			kraken.SetActive(true);
			foreach (Transform child in kraken.transform) {
				// Children without an Animation are skipped, and each other child draws its own
				// random attack clip, so they may differ.
				if (child.GetComponent<Animation>() == null) {
					continue;
				}
				string animName = RandomSelectAnimation();
				child.GetComponent<Animation>().Play(animName);
				
			}
			krakenEffect.SetActive(true);
		}

		public void OnKrakenEnd() {
			kraken.SetActive(false);
			krakenEffect.SetActive(false);
		}

		public void PlayDevilFish() {

			devilFish.SetActive(true);
			devilFish.GetComponent<Animation>().Play(RandomSelectAnimation());
			devilFishEffect.SetActive(true);
		}

		public void OnDevilFishEnd() {
			// Only devilFish is hidden here; devilFishEffect is left as it was.
			devilFish.SetActive(false);
		}

		private string RandomSelectAnimation() {
			string[] animationName = {"attack1", "attack2", "attack3"};
			// With int arguments the upper bound is excluded, so index is 0, 1 or 2.
			int index = Random.Range(0, 3);
			return animationName[index];
		}


		public void SetIdle() {
			// This sharedMaterial is the per-unit instance made in Start, so the vector reaches
			// every sail mesh remapped to it on this unit only.
			sails.GetComponent<Renderer>().sharedMaterial.SetVector("_Vector", new Vector4(-0.045f, 0.025f, 2.25f, 0.85f));
		}

		public void SetMove() {
			sails.GetComponent<Renderer>().sharedMaterial.SetVector("_Vector", new Vector4(0.015f, 0.055f, 0.85f, 1.25f));		
		}


		public void AttachShip() {
			// store relative position to restore
			relativePosition = ship.transform.localPosition;
			// Moving the carrier onto the ship first means the reparented ship keeps its world
			// position while now following the carrier.
			devilFishShip.transform.position = ship.transform.position;
			ship.transform.parent = devilFishShip.transform;
		}

		public void DetachShip() {
			ship.transform.parent = this.gameObject.transform;
			// Without a prior AttachShip, relativePosition is still zero and the ship lands at
			// this object's origin.
			ship.transform.localPosition = relativePosition;
		}

		public void PlayDebris() {
			shipDebris.SetActive(true);
		}

		public void DisableUnitEffect() {
			// Expects an Animator on this same object; only flags that are currently set are
			// cleared.
			Animator animator = GetComponent<Animator>();
			if (animator.GetBool("Freeze")) {
				animator.SetBool("Freeze", false);
			}
			if (animator.GetBool("WetPowder")) {
				animator.SetBool("WetPowder", false);
			}
			if (animator.GetBool("Petrification")) {
				animator.SetBool("Petrification", false);
			}
		}
	}
}
