/*
 * Keeps one MATManager reachable through the static Instance field and marks it to persist across
 * scene loads.
 */
using UnityEngine;

public class MATManager : MonoBehaviour {
	public static MATManager Instance;

	public const string MAT_AD_ID = "YOUR_MAT_ADVERTISER_ID";
	public const string MAT_CONVERSATION_KEY = "YOUR_MAT_CONVERSION_KEY";

	private bool m_IsInit = false;

	/// <summary>
	/// The first instance to wake claims Instance and sets its flag; a later instance, whose flag
	/// is still false, destroys its own game object.
	/// </summary>
	void Awake() 
	{
		if (Instance == null) {
			Instance = this;
			m_IsInit = true;
		} else if (!m_IsInit) {
			Destroy(gameObject);
		}
		
		DontDestroyOnLoad (this);
	}

	public void Initialize(bool isExistingUser){	}

	void OnApplicationPause(bool pauseStatus)
	{
	}
}
