/*
 * Popup that lists what a login reward claim granted. Each AddReward call spawns one row from the
 * prefab and places it below the earlier rows. It picks the row icon from the configured
 * RewardIconParams by reward type, widens the background for every extra row, and resizes the
 * particle effects to match the row count. Show marks the window as shown and plays a sound. After
 * that, the next left mouse release in Update starts the TweenScale closing animation, and Hide
 * runs when the animation finishes.
 */
using UnityEngine;
using melritec.unity.pirates.windows;
using System.Collections.Generic;
using melritec.unity.pirates;
using melritec.unity;
using melritec.unity.pirates.ui.island;

public class LoginRewardData
{
	public int RewardID;
	public int Amount;

	public LoginRewardData(int rewardID, int amount)
	{
		RewardID = rewardID;
		Amount = amount;
	}
}

public class UILoginReward : MonoBehaviour
{
	public UISprite Icon;
	public UILabel Amount;
}
public class UILoginRewardWindow : BaseWindow 
{
	[System.Serializable]
	public class RewardIconParam
	{
		public string RewardType;
		public int RewardID;
		public UIAtlas Atlas;
		public string SpriteName;
	}
	public UILabel TitleLabel;
	
	public UILoginReward RewardPrefab;
	public GameObject InstantiateRoot;
	public Vector3 InstantiateOffset = new Vector3(0, -110, 0);
	
	public Vector2 ItemSize = new Vector2(110, 0);
	
	public UIWidget Background;
	private Vector2 m_InitialBGSize;
	public GameObject BackgroundShadow;

	public RewardIconParam[] RewardIconParams;

	private bool m_IsShowed = false;

	public ParticleSystem BoxParticlesVFX;
	public Vector3[] BoxParticleScales;
	public ParticleSystem StarsParticlesVFX;
	public Vector3[] StarsParticleScales;

	private List<UILoginReward> m_Items = new List<UILoginReward>();
	
	void Awake()
	{
		TitleLabel.text = LocalizationManager.GetText ("LoginRewardTitle");
		m_InitialBGSize = Background.localSize;
	}
	
	public void AddReward(string rewardType, int rewardID, int amount)
	{
		GameObject rewardObj = NGUITools.AddChild (InstantiateRoot, RewardPrefab.gameObject);
		UILoginReward reward = rewardObj.GetComponent<UILoginReward>();
		// The row offset is InstantiateOffset times the rows already added. With the default
		// offset, the first row sits at zero and the second at (0, -110, 0).
		reward.transform.localPosition = InstantiateOffset * m_Items.Count;
		switch (rewardType) {
		case "Resource":
			// Resource icons must match both type and ID. Item and experience icons match by type
			// only, and item rows take their sprite name from the inventory item's type name.
			RewardIconParam iconParam = GetIconParamOrNull (rewardType, rewardID);
			reward.Icon.atlas = iconParam.Atlas;
			reward.Icon.spriteName = iconParam.SpriteName;
			reward.Icon.MakePixelPerfect();
			reward.Amount.text = amount.ToString();
			break;

		case "RndItem":
		case "Item":
			RewardIconParam iconParam2 = GetIconParamOrNull (rewardType);
			InventoryItemType itemType = GameSettings.Instance.Player.PlayerInventory.GetInventoryItem (rewardID).ItemType;
			reward.Icon.atlas = iconParam2.Atlas;
			reward.Icon.spriteName = itemType.ToString ();
			reward.Icon.MakePixelPerfect();
			reward.Amount.text = amount.ToString();
			break;
		case "Experiance":
			RewardIconParam iconParam3 = GetIconParamOrNull (rewardType);
			reward.Icon.atlas = iconParam3.Atlas;
			reward.Icon.spriteName = iconParam3.SpriteName;
			reward.Icon.MakePixelPerfect();
			reward.Amount.text = amount.ToString();
			break;
		} 
		
		m_Items.Add (reward);
		// The background grows by ItemSize for each row after the first. For example, an initial
		// width of 200 with three rows gives 200 + 2 * 110 = 420, and the default ItemSize.y of 0
		// keeps the height unchanged.
		Background.SetDimensions ((int)(m_InitialBGSize.x + (m_Items.Count - 1)*ItemSize.x), (int)(m_InitialBGSize.y + (m_Items.Count - 1)*ItemSize.y));
		// Both scale arrays are indexed by the row count minus one, so they need an entry for
		// every row count the window can reach.
		BoxParticlesVFX.transform.localScale = BoxParticleScales [m_Items.Count - 1];
		ParticleSystem.ShapeModule shape = StarsParticlesVFX.shape;
		shape.scale = StarsParticleScales [m_Items.Count - 1];
	}
	
	public void Show()
	{
		m_IsShowed = true;
		AudioManager.Instance.Play (AudioManager.Instance.LoginRewardReceived);
	}

	/// <summary>
	/// Returns the first entry whose type and ID both match, or null if there is none.
	/// </summary>
	private RewardIconParam GetIconParamOrNull(string rewardType, int rewardID)
	{
		for(int i = 0; i < RewardIconParams.Length; i++)
		{
			RewardIconParam param = RewardIconParams[i];
			if(param.RewardType.Equals (rewardType) && param.RewardID.Equals (rewardID))
			{
				return param;
			}
		}
		return null;
	}
	private RewardIconParam GetIconParamOrNull(string rewardType)
	{
		for(int i = 0; i < RewardIconParams.Length; i++)
		{
			RewardIconParam param = RewardIconParams[i];
			if(param.RewardType.Equals (rewardType))
			{
				return param;
			}
		}
		return null;
	}
	void Update()
	{
		// m_IsShowed is cleared right away, so one click starts the close sequence only once per
		// Show.
		if(Input.GetMouseButtonUp (0) && m_IsShowed)
		{
			m_IsShowed = false;
			TweenScale tScale = GetComponent<TweenScale>();
			tScale.enabled = true;
			// The finished callback is added on each close, and when the tween finishes it hides
			// the window.
			tScale.onFinished.Add (new EventDelegate(CloseAnimationFinished));
			BackgroundShadow.SetActive (false);
			BoxParticlesVFX.gameObject.SetActive (false);
			StarsParticlesVFX.gameObject.SetActive (false);
		}
	}
	
	private void CloseAnimationFinished()
	{
		Hide ();
	}
}
