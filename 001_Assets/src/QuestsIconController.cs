/*
 * Swaps the quest icon between an effect object and an exclamation sprite in response to
 * QuestsController events. It subscribes in Start and unsubscribes in OnDestroy. CheckActions runs
 * after subscribing, so any event it raises reaches these handlers.
 */
using UnityEngine;

public class QuestsIconController : MonoBehaviour
{
	public GameObject EffectActionAvailable;
	public UISprite QuestsExclamations;
	public UIButtonClick ClickHandler;
	
	// Use this for initialization
	void Start ()
	{
		QuestsController.Instance.OnQuestActionAvailable += Instance_OnQuestActionAvailable;
		QuestsController.Instance.OnQuestActionUnAvailable += Instance_OnQuestActionUnAvailable;
		QuestsController.Instance.CheckActions();
	}

	void Instance_OnQuestActionUnAvailable()
	{
		EffectActionAvailable.SetActive(false);
		QuestsExclamations.enabled = true;
	}

	/// <summary>
	/// Shows the effect and hides the sprite; the unavailable handler does the reverse.
	/// </summary>
	void Instance_OnQuestActionAvailable()
	{
		EffectActionAvailable.SetActive(true);
		QuestsExclamations.enabled = false;
	}

	void OnDestroy()
	{
		QuestsController.Instance.OnQuestActionAvailable -= Instance_OnQuestActionAvailable;
		QuestsController.Instance.OnQuestActionUnAvailable -= Instance_OnQuestActionUnAvailable;
	}

}
