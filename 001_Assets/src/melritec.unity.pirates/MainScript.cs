/*
 * Sets up the game's shared objects: Awake passes five assigned prefabs with fixed names to
 * Utils.createSingleton. Start keeps the app running in the background and stops the screen from
 * sleeping.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
	public class MainScript : MonoBehaviour {
		public GameObject settingsPrefab;
		public GameObject prefabsLibraryPrefab;
		public GameObject qualityPrefab;
		public GameObject windowsController;
		public GameObject notificationManager;

		private void Awake()
		{
			Log.Info("MainScript::Awake");
			Utils.createSingleton("PrefabsLibraryGO", prefabsLibraryPrefab);
			Utils.createSingleton("WindowsController", windowsController);
			Utils.createSingleton("GameSettingsGO", settingsPrefab);
			Utils.createSingleton("QualityPrefabGO", qualityPrefab);
			Utils.createSingleton("LocalNotificationManager", notificationManager);
		}

		private void Start()
		{
        	Application.runInBackground = true;
        	Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
	}
}
