/*
 * Plays one-shot, looping and shuffled sounds and music through a pool of AudioSource objects
 * parented to the manager. Each play takes a free pool node, creating a child AudioSource when
 * none is free, and configures it with SetAudioSource. For one-shots a coroutine releases the node
 * after the clip ends. SetAudioSource records each busy source in a music or sound map, which the
 * volume setters use to rescale playing sources and which OnNodeFree clears. Volumes persist in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity
{
	public class AudioManager : MonoBehaviour
	{
		/// <summary>
		/// Assigned only by the Instance getter, so a manager placed in a scene any other way is
		/// not the one returned.
		/// </summary>
		static private AudioManager m_Instance;
		/// <summary>
		/// Applied only when a source is created; changing it later leaves existing pooled sources
		/// unchanged.
		/// </summary>
		public bool Mute;
		public AudioClipObj[] IslandMusics;
		public AudioClipObj[] BattleMusics;
		public AudioClipObj[] UnitsShootSounds;
		public AudioClipObj UnitHitSound;
		public AudioClipObj ShipDestroySound;
		public AudioClipObj ShipConstructionStart;
		public AudioClipObj ShipConstructionFinish;
		public AudioClipObj HealSound;
		public AudioClipObj StartMoveSound;
		public AudioClipObj MoveSound;
		public AudioClipObj EndMoveSound;
		public AudioClipObj TurningSound;
		public AudioClipObj ShipWaterPlaceSound;
		public AudioClipObj BuildingHitSound;
		public AudioClipObj BuildingDestroySound;
		public AudioClipObj BuildingBuildStartSound;
		public AudioClipObj BuildingBuildFinishSound;
		public AudioClipObj BuildingUpgradeStartSound;
		public AudioClipObj BuildingUpgradeFinishSound;
		public AudioClipObj BuildingCollectGoldSound;
		public AudioClipObj BuildingCollectRumSound;
		public AudioClipObj BuildingSelectSound;
		public AudioClipObj BuildingPortSelectSound;
		public AudioClipObj BuildingIslandPlaceSound;
		public AudioClipObj BuildingWaterPlaceSound;
		public AudioClipObj[] GettingBonusesSounds;
		public AudioClipObj[] ActiveSkillsSounds;
		public AudioClipObj MortarTowerShootSound;
		public AudioClipObj CannonTowerShootSound;
		public AudioClipObj MagicTowerShootSound;
		public AudioClipObj WhaleSound;
		public AudioClipObj MonsterSound;
		public AudioClipObj SeagullSound;
		public AudioClipObj WinSound;
		public AudioClipObj LoseSound;
		public AudioClipObj GUIClickSound;
		public AudioClipObj OpenWindowSound;
		public AudioClipObj UnitRespawnSound;
		public AudioClipObj FireSound;
		public AudioClipObj ShellHoleSound;
		public AudioClipObj GettingAchivementSound;
		public AudioClipObj OpenSelectMissionSound;
		public AudioClipObj AddGoldSound;
		public AudioClipObj AddRumSound;
		public AudioClipObj InfoMessageSound;
		public AudioClipObj CrystallsAndItemsReceived;
		public AudioClipObj LoginRewardReceived;

		private ObjectPool<AudioSource> m_SourcesPool = new ObjectPool<AudioSource> ();
		/// <summary>
		/// Removing a node from this list is what ends its shuffle coroutine.
		/// </summary>
		private List<ObjectPool<AudioSource>.Node> m_ShufflePlayingSounds = new List<ObjectPool<AudioSource>.Node> ();
		/// <summary>
		/// Busy sources mapped to the AudioClipObj last set on them, so volume changes can
		/// recompute each source's level.
		/// </summary>
		private Dictionary<AudioSource, AudioClipObj> m_PlayedSounds = new Dictionary<AudioSource, AudioClipObj> ();
		private Dictionary<AudioSource, AudioClipObj> m_PlayedMusics = new Dictionary<AudioSource, AudioClipObj> ();
		private float m_SoundVolume = 0.5f;
		private float m_MusicVolume = 0.5f;

		public static AudioManager Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = (AudioManager)Instantiate (PrefabsLibrary.Instance.AudioManager);
					DontDestroyOnLoad (m_Instance);
				}
				return m_Instance;
			}
		}

		public float MusicVolume
		{
			set
			{
				// Each playing music source gets its clip's Volume times the new level, e.g. 0.8
				// at level 0.5 gives 0.4.
				m_MusicVolume = value;
				foreach (AudioSource source in m_PlayedMusics.Keys)
					source.volume = m_PlayedMusics[source].Volume * value;
				SaveMusicVolume ();
			}
			get
			{ return m_MusicVolume; }
		}

		public float SoundVolume
		{
			set
			{
				m_SoundVolume = value;
				foreach (AudioSource source in m_PlayedSounds.Keys)
					source.volume = m_PlayedSounds[source].Volume * value;
				SaveSoundsVolume ();
			}
			get
			{ return m_SoundVolume; }
		}
		//=============================	private	============================================

		void Awake ()
		{
			// Must be set before any play, because GetFreeSourceNode parents new sources to it.
			m_SourcesPool.Parent = this.gameObject;
			// Runs through the property setters, so stored values (default 0.5) are applied and
			// written back to PlayerPrefs at once.
			LoadVolumes ();
		}

		//=============================	public	============================================
		#region Play

		public ObjectPool<AudioSource>.Node Play (AudioClipObj sound)
		{
			if (!LoadClip (sound))
				return null;
			
			ObjectPool<AudioSource>.Node item = GetFreeSourceNode ();
			SetAudioSource (item.Obj, sound);
			item.Obj.Play ();
			// The node is released after the clip length; the delayed overload waits delay plus
			// length, e.g. 2 s plus a 3 s clip frees it after 5 s.
			StartCoroutine (SetFreeNode (item, sound.Clip.length));
			return item;
		}

		public ObjectPool<AudioSource>.Node Play (AudioClipObj sound, float delay)
		{
			if (!LoadClip (sound))
				return null;
		
			ObjectPool<AudioSource>.Node item = GetFreeSourceNode ();
			SetAudioSource (item.Obj, sound);
			item.Obj.PlayDelayed (delay);
			StartCoroutine (SetFreeNode (item, delay + sound.Clip.length));
			return item;
		}

		static bool LoadClip (AudioClipObj sound)
		{
			if (sound == null)
				return false;

			// Loads only when no clip is assigned and a resource name exists; a failed load leaves
			// Clip null and Play returns null.
			if (sound.Clip == null && sound.LoadFromResources && !sound.ResourceName.Equals (string.Empty))
				sound.Clip = Resources.Load (string.Format ("Sounds/{0}", sound.ResourceName)) as AudioClip;
			return sound.Clip != null;
		}

		public ObjectPool<AudioSource>.Node PlayRandomSound (AudioClipObj[] sound)
		{
			return Play (GetRandomSound (sound));
		}

		public ObjectPool<AudioSource>.Node PlayLoopSound (AudioClipObj sound)
		{
			// No LoadClip call and no release coroutine: nothing here frees the node, and StopAll
			// only stops and unloops it.
			ObjectPool<AudioSource>.Node item = GetFreeSourceNode ();
			SetAudioSource (item.Obj, sound);
			item.Obj.loop = true;
			item.Obj.Play ();
			return item;
		}

		public ObjectPool<AudioSource>.Node PlayLoopSound (AudioClipObj sound, float delay)
		{
			ObjectPool<AudioSource>.Node item = GetFreeSourceNode ();
			SetAudioSource (item.Obj, sound);
			item.Obj.loop = true;
			item.Obj.PlayDelayed (delay);
			return item;
		}

		#endregion
		public void StopAll ()
		{
			// Stops and clears busy sources without freeing their nodes; one-shot nodes are still
			// freed by their pending SetFreeNode coroutines.
			for (int i = 0; i < m_SourcesPool.BusyNodes.Count; i++)
			{
				m_SourcesPool.BusyNodes [i].Obj.loop = false;
				m_SourcesPool.BusyNodes [i].Obj.Stop ();
				m_SourcesPool.BusyNodes [i].Obj.clip = null;
			}
			// Each shuffle coroutine then leaves its loop after its current wait and frees its
			// node.
			m_ShufflePlayingSounds.Clear ();
		}
		#region Play Shuffle Random

		public void PlayRandomShuffleSound (AudioClipObj[] sound)
		{
			if (sound == null || sound.Length == 0)
				return;
		
			ObjectPool<AudioSource>.Node item = GetFreeSourceNode ();
			m_ShufflePlayingSounds.Add (item);
			StartCoroutine (PlayShuffleRandomSound (sound, item));
		}

		IEnumerator<WaitForSeconds> PlayShuffleRandomSound (AudioClipObj[] sounds, ObjectPool<AudioSource>.Node usedNode)
		{
			AudioClipObj oldSound = null;
			while (m_ShufflePlayingSounds.Contains (usedNode))
			{
				AudioClipObj rnd = null;
				do
				{
					rnd = GetRandomSound (sounds);
					if (rnd == null)
						yield break;
				} while (rnd == oldSound && sounds.Length > 1);
	
				SetAudioSource (usedNode.Obj, rnd);
				usedNode.Obj.PlayScheduled (1);
				oldSound = rnd;
				// One second of silence is added after each track before the next pick.
				yield return new WaitForSeconds (rnd.Clip.length + 1);
			}
			usedNode.SetFree ();
		}
		#endregion
		private AudioClipObj GetRandomSound (AudioClipObj[] sounds)
		{
			// The int overload of Random.Range excludes the upper bound, giving indexes 0 to
			// Length-1. A resource-loaded entry with no name returns null, which callers treat as
			// nothing to play.
			AudioClipObj rnd = sounds [Random.Range (0, sounds.Length)];
			if (rnd.Clip == null && rnd.LoadFromResources)
			{
				if (rnd.ResourceName.Equals (string.Empty))
					return null;
				rnd.Clip = Resources.Load (string.Format ("Sounds/{0}", rnd.ResourceName)) as AudioClip;
			}
			return rnd;
		}

		private void SetAudioSource (AudioSource source, AudioClipObj sound)
		{
			source.clip = sound.Clip;
			if (sound.isMusic)
			{
				source.volume = sound.Volume * m_MusicVolume;
				// Pooled sources are reused, so an existing entry is overwritten rather than added
				// twice.
				if (!m_PlayedMusics.ContainsKey (source))
					m_PlayedMusics.Add (source, sound);
				else 
					m_PlayedMusics [source] = sound;
			}
			else
			{
				source.volume = sound.Volume * m_SoundVolume;
				if (!m_PlayedSounds.ContainsKey (source))
					m_PlayedSounds.Add (source, sound);
				else 
					m_PlayedSounds [source] = sound;
			}
		}

		private void SaveSoundsVolume ()
		{
			PlayerPrefs.SetFloat ("soundVol", m_SoundVolume);
			PlayerPrefs.Save ();
		}

		private void SaveMusicVolume ()
		{
			PlayerPrefs.SetFloat ("musicVol", m_MusicVolume);
			PlayerPrefs.Save ();
		}

		private void LoadVolumes ()
		{
			SoundVolume = (PlayerPrefs.GetFloat ("soundVol", m_SoundVolume));
			MusicVolume = (PlayerPrefs.GetFloat ("musicVol", m_MusicVolume));
		}

		private IEnumerator<WaitForSeconds> SetFreeNode (ObjectPool<AudioSource>.Node node, float time)
		{
			yield return new WaitForSeconds (time);
			node.SetFree ();
		}

		private ObjectPool<AudioSource>.Node GetFreeSourceNode ()
		{
			ObjectPool<AudioSource>.Node item = m_SourcesPool.GetFreeNode ();
			if (item == null)
			{
				GameObject source = new GameObject ("AudioSource");
				source.transform.parent = m_SourcesPool.Parent.transform;
				AudioSource temp = source.AddComponent<AudioSource> ();
				temp.mute = Mute;
				item = new ObjectPool<AudioSource>.Node (temp, false);
				// The release hook is wired once, when the source is created; reused nodes keep
				// it.
				item.OnNodeFree += OnNodeFree;
				m_SourcesPool.AddNode (item);
			}
			item.SetBusy ();
			return item;
		}

		private void OnNodeFree (ObjectPool<AudioSource>.Node sender)
		{
			// After removal, volume changes no longer touch a source that is idle or about to be
			// reused.
			if (m_PlayedMusics.ContainsKey (sender.Obj))
				m_PlayedMusics.Remove (sender.Obj);
			else if (m_PlayedSounds.ContainsKey (sender.Obj))
				m_PlayedSounds.Remove (sender.Obj);
		}

		public void ClearLoadedAssets ()
		{
			// Only clips that came from Resources are dropped, so they reload on next use;
			// inspector-assigned clips and other arrays are untouched.
			for (int i = 0; i < IslandMusics.Length; i++)
			{
				if (IslandMusics [i].Clip != null && IslandMusics [i].LoadFromResources)
					IslandMusics [i].Clip = null;
			}

			for (int i = 0; i < BattleMusics.Length; i++)
			{
				if (BattleMusics [i].Clip != null && BattleMusics [i].LoadFromResources)
					BattleMusics [i].Clip = null;
			}

			for (int i = 0; i < ActiveSkillsSounds.Length; i++)
			{
				if (ActiveSkillsSounds [i].Clip != null && ActiveSkillsSounds [i].LoadFromResources)
					ActiveSkillsSounds [i].Clip = null;
			}
		}
	}
}

namespace melritec.unity
{
	/// <summary>
	/// Volume multiplies the global sound or music level, isMusic picks which level applies, and
	/// ResourceName names a clip under Resources/Sounds loaded when Clip is empty.
	/// </summary>
	[System.Serializable]
	public class AudioClipObj
	{
		public AudioClip Clip;
		public bool isMusic;
		public float Volume = 1;
		public bool LoadFromResources;
		public string ResourceName = string.Empty;
	}
}
