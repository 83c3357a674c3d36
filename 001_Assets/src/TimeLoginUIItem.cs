/*
 * Shows one timed login reward slot. Init writes the time and reward labels, fetches the matching
 * TimeLoginItem from the controller, subscribes to its enable, disable and obtain events, and sets
 * the starting look. After that, only those event handlers change the slot by toggling the active
 * and obtained effects. OnDestroy unsubscribes from the same item, so Init has to run before the
 * object is destroyed.
 */
using UnityEngine;
using melritec.pirates.island.dailyreward.timelogin;
using System.Collections.Generic;
using melritec.unity.pirates;
using melritec.unity;
using System.Text;

public class TimeLoginUIItem : MonoBehaviour 
{
	public UILabel TimeText;
	public UILabel MinText;
	public UILabel RewardText;
	
	public GameObject ItemActiveEffect;
	public UISprite ItemActiveTimeBorderColor;
	public UISprite ItemActiveTimeBGColor;

	public GameObject ItemObtainedEffect;

	private bool m_IsEnabled = false;
	private bool m_RequestSent = false;

	public bool IsEnabled
	{
		get
		{
			return m_IsEnabled;
		}
	}
	
	private TimeLoginItem m_Item;

	public void Init(TimeLoginController controller, int id, int seconds)
	{
		// Joins all reward amounts with slashes. For example, amounts 100 and 5 give "100/5", and
		// an empty reward list gives empty text.
		StringBuilder sb = new StringBuilder ();
		List<TimeLoginRewardData> rewards = TimeLoginManager.GetTimeLoginRewardData (id);
		for(int i = 0; i < rewards.Count; i++)
		{
			TimeLoginRewardData reward = rewards[i];
			if(sb.Length > 0)
				sb.Append ("/");
			sb.Append (reward.Amount);
		}
		TimeText.text = TimeStringUtils.SecondsToTimeMM (seconds);
		MinText.text = LocalizationManager.GetText ("MinutesShort");
		RewardText.text = sb.ToString ();
		
		m_Item = controller.GetItem (id);
		m_Item.OnItemEnabled += Item_OnItemEnabled;
		m_Item.OnItemDisabled += Item_OnItemDisabled;
		m_Item.OnItemObtain += m_Item_OnItemObtain;
		// An obtained item shows its obtained effect and is still put into the disabled state, so
		// IsEnabled stays false for it.
		if(m_Item.IsObtained)
		{
			Obtain ();
			Disable ();
		}
		else if(m_Item.IsEnabled)
			Enable ();
		else
			Disable ();
	}

	void Item_OnItemEnabled (TimeLoginItem item)
	{
		Enable ();
	}
	
	void Item_OnItemDisabled (TimeLoginItem item)
	{
		Disable ();
	}

	void m_Item_OnItemObtain (TimeLoginItem item)
	{
		// Restarts every child Animation from scratch before the obtained effect is switched on.
		Animation[] animes = GetComponentsInChildren<Animation>();
		if(animes != null)
		{
			foreach(Animation anim in animes)
			{
				anim.Play (PlayMode.StopAll);
			}
		}
		Obtain ();
	}

	private void Enable()
	{
		m_IsEnabled = true;
		ItemActiveTimeBGColor.color = new Color32(80, 142, 96, 255);
		ItemActiveTimeBorderColor.color = new Color32(255, 248, 9, 255);
		ItemActiveEffect.SetActive (true);
		// Enabling hides the obtained effect. Disable leaves that effect alone, so an obtained
		// slot keeps showing it.
		ItemObtainedEffect.SetActive (false);
	}
	private void Disable()
	{
		m_IsEnabled = false;
		ItemActiveEffect.SetActive (false);
	}
	private void Obtain()
	{
		ItemObtainedEffect.SetActive (true);
	}

	public void RemoveItem()
	{
		Destroy (gameObject);
	}

	void OnDestroy()
	{
		m_Item.OnItemEnabled -= Item_OnItemEnabled;
		m_Item.OnItemDisabled -= Item_OnItemDisabled;
		m_Item.OnItemObtain -= m_Item_OnItemObtain;
	}
}
