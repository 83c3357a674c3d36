/*
 * Tab for timed login rewards. Selecting the tab builds one TimeLoginUIItem per configured ID,
 * each with its own position and icon. It also subscribes to each item's enable event so the
 * collect button lights up. Unselecting destroys those UI items and removes the subscriptions.
 * While the tab is showing, Update displays the controller's login time. The collect button sends
 * one reward request at a time. The reply marks the claimed items obtained, groups the rewards by
 * type, grants resources and random items to the player, and fills the reward window.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using System.Text;
using System.Collections.Generic;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.resources;
using melritec.unity.pirates.ui.island;
using melritec.pirates.island.dailyreward.timelogin;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.tabs.dailyLogin
{
	public class TabObjectTimeLogin : TabObject 
	{
		public UILabel TitleLabel;

		public GameObject TabSelectObject;
		public GameObject TabActionEffect;

		public UILabel TimeLoginText;

		public TimeLoginUIItem ItemPrefab;
		public GameObject ContentRoot;
		public GameObject[] InstantiatePositions;
		public GameObject[] ItemIcons;

		public UIButtonClick CollectButton;
		public GameObject CollectButtonActiveEffect;

		private TimeLoginController m_Controller;
		private bool m_IsRequestSent = false;
		private int m_PrevPlayerLoginTime = -1;
		private StringBuilder m_TimeStr;
		private List<TimeLoginUIItem> m_Items = new List<TimeLoginUIItem>();
		
		void Awake() 
		{
			m_Controller = TimeLoginController.Instance;
			CollectButton.OnMouseUpClick += CollectButton_OnMouseUpClick;
			TitleLabel.text = LocalizationManager.GetText("TimeRewardTitle");
			TabSelectObject.SetActive(false);
			if(IsAnyItemActive ())
				TabActionEffect.SetActive(true);
			else
				TabActionEffect.SetActive (false);
		}
		
		void Update() 
		{
			if(IsShowing)
			{
				int time = m_Controller.CurrentPlayerLoginTime;
				if(m_PrevPlayerLoginTime != time)
				{
					// Times of one hour or more use hours, minutes and seconds. For example, 3725
					// seconds uses the hour format, while 3599 seconds uses minutes and seconds.
					if(time >= 3600)
					{
						TimeLoginText.text = TimeStringUtils.SecondsToTimeHHMMSS (time);
					}
					else
					{
						TimeLoginText.text = TimeStringUtils.SecondsToTimeMMSS (time);
					}
				}
			}
		}
		private bool IsGetRewardAvailable()
		{
			List<int> idList = TimeLoginManager.GetTimeLoginIDs ();
			for(int i = 0; i < idList.Count; i++)
			{
				if(m_Controller.GetItem (idList[i]).IsEnabled)
				{
					return true;
				}
			}
			return false;
		}
		public override void TabSelectHandler()
		{
			TimeLoginText.text = "0";
			List<int> idList = TimeLoginManager.GetTimeLoginIDs ();
			// InstantiatePositions and ItemIcons share the same index as the ID list, so each
			// needs at least as many entries as there are IDs.
			for(int i = 0; i < idList.Count; i++)
			{
				TimeLoginData data = TimeLoginManager.GetTimeLoginData (idList[i]);
				GameObject item = NGUITools.AddChild (InstantiatePositions[i], ItemPrefab.gameObject);
				TimeLoginUIItem uiItem = item.GetComponent<TimeLoginUIItem>();
				NGUITools.AddChild (item, ItemIcons[i]);
				uiItem.Init (m_Controller, data.ID, data.Seconds);
				// This subscription is undone in TabUnSelectHandler and again in OnDestroy.
				m_Controller.GetItem (data.ID).OnItemEnabled += TabObjectTimeLogin_OnItemEnabled;
				m_Items.Add (uiItem);
			}

			// The collect button state is read from the UI items just created, which Init has
			// already set to enabled or disabled.
			if(IsAnyItemActive ())
				SetCollectBttonActive(true);
			else
				SetCollectBttonActive(false);
			base.TabSelectHandler ();
			TabActionEffect.SetActive(false);
			EnableTabEffect ();
			ContentRoot.SetActive (true);
		}
		public override void TabUnSelectHandler()
		{
			base.TabUnSelectHandler();
			// RemoveItem destroys each slot, and each slot drops its own item subscriptions in its
			// OnDestroy.
			for(int i = 0; i < m_Items.Count; i++)
			{
				m_Items[i].RemoveItem ();
			}
			m_Items.Clear ();
			
			List<int> idList = TimeLoginManager.GetTimeLoginIDs ();
			for(int i = 0; i < idList.Count; i++)
			{
				m_Controller.GetItem (idList[i]).OnItemEnabled -= TabObjectTimeLogin_OnItemEnabled;
			}
			ContentRoot.SetActive (false);
			DisableTabEffect ();
		}
		private void EnableTabEffect()
		{
			TweenAlpha tAlpha = TabSelectObject.GetComponent<TweenAlpha>();
			if (tAlpha == null)
			{
				tAlpha = TabSelectObject.AddComponent<TweenAlpha>();
			}
			
			TabSelectObject.SetActive(true);
			tAlpha.from = 0;
			tAlpha.to = 1;
			tAlpha.duration = 0.2f;
			tAlpha.PlayForward();
		}
		private void DisableTabEffect()
		{
			TweenAlpha tAlpha = TabSelectObject.GetComponent<TweenAlpha>();
			tAlpha.PlayReverse();
		}

		/// <summary>
		/// Checks the controller's items directly rather than the UI slots, so it gives a result
		/// even while the tab is not selected and has no slots.
		/// </summary>
		public override bool IsActionAvailable ()
		{
			List<int> idList = TimeLoginManager.GetTimeLoginIDs ();
			for(int i = 0; i < idList.Count; i++)
			{
				if(m_Controller.GetItem (idList[i]).IsEnabled)
				{
					return true;
				}
			}
			return false;
		}

		void TabObjectTimeLogin_OnItemEnabled (TimeLoginItem item)
		{
			SetCollectBttonActive (true);
		}
		private void SetCollectBttonActive(bool state)
		{
			CollectButtonActiveEffect.SetActive (state);
			// Toggles the button component together with its glow effect.
			CollectButton.enabled = state;
		}
		private bool IsAnyItemActive()
		{
			for(int i = 0; i < m_Items.Count; i++)
			{
				if(m_Items[i].IsEnabled)
					return true;
			}
			return false;
		}
		private void CollectButton_OnMouseUpClick (object sender)
		{
			// m_IsRequestSent blocks further requests until the reply handler clears it, and a
			// click with no enabled slot sends nothing.
			if(!m_IsRequestSent && IsAnyItemActive())
			{
				m_IsRequestSent = true;
				GameSettings.Instance.Player.RequestGetTimeLoginReward (GetTimeLoginRewardHandler);
			}
		}
		private void GetTimeLoginRewardHandler(ISFSObject data)
		{
			m_IsRequestSent = false;
			// A reply without "timeLogins" changes nothing except clearing the request flag.
			if(data.ContainsKey ("timeLogins"))
			{
				ISFSArray timeLogins = data.GetSFSArray ("timeLogins");
				
				Dictionary<string, List<LoginRewardData>> rewards = new Dictionary<string, List<LoginRewardData>>();
				
				for(int i = 0; i < timeLogins.Count; i++)
				{
					ISFSObject timeLoginObj = timeLogins.GetSFSObject (i);
					int id = timeLoginObj.GetInt ("id");
					long expired = timeLoginObj.GetLong ("expired");
					
					// Each claimed entry is recorded with its expiry and then marked obtained and
					// disabled. The item events then refresh any open slots.
					TimeLoginManager.AddObtainedLoginReward (id, expired);
					TimeLoginItem item = m_Controller.GetItem (id);
					item.Obtain ();
					item.Disable ();
					
					ISFSArray rewardArray = timeLoginObj.GetSFSArray ("rewards");
					for(int j = 0; j < rewardArray.Count; j++)
					{
						ISFSObject rewardObj = rewardArray.GetSFSObject (j);
						string rewardType 	= rewardObj.GetUtfString ("rewardType");
						int rewardID 		= rewardObj.GetInt ("rewardID");
						int amount 			= rewardObj.GetInt ("amount");
						
						// Rewards from all claimed entries are gathered into one list per reward
						// type.
						List<LoginRewardData> list = null;
						if(rewards.ContainsKey (rewardType))
						{
							list = rewards[rewardType];
						}
						else
						{
							list = new List<LoginRewardData>();
							rewards.Add (rewardType, list);
						}
						list.Add (new LoginRewardData (rewardID, amount));
					}
				}

				SetCollectBttonActive(false);
				AddRewardToPlayer (rewards);
			}
		}
		private void AddRewardToPlayer(Dictionary<string, List<LoginRewardData>> rewards)
		{
			BaseWindow window = IslandWindowsManager.Instance.ShowLoginRewardWindow ();
			UILoginRewardWindow rewardWindow = window.GetComponent<UILoginRewardWindow>();
			foreach(string rewardType in rewards.Keys)
			{
				switch (rewardType) 
				{
				case "Resource":
					List<LoginRewardData> dataList = rewards[rewardType];
					// Resource amounts are summed per resource ID. For example, two Gold entries
					// of 100 and 50 become a single row of 150.
					Dictionary<int, int> dict = new Dictionary<int, int>();
					foreach(LoginRewardData data in dataList)
					{
						if(dict.ContainsKey (data.RewardID))
						{
							dict[data.RewardID] += data.Amount;
						}
						else
						{
							dict.Add (data.RewardID, data.Amount);
						}
					}
					
					foreach(int id in dict.Keys)
					{
						ResourceTypes resType = DataTableResources.GetResourceTypeByID (id);
						switch (resType) 
						{
						case ResourceTypes.Gold:
							// Gold and rum are capped at the player's maximums, while crystals are
							// added without a cap.
							GameSettings.Instance.Player.PlayerResources.Gold = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold + dict[id],GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold);
							break;
						case ResourceTypes.Rum:
							GameSettings.Instance.Player.PlayerResources.Rum = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Rum + dict[id],GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum);
							break;
						case ResourceTypes.Crystals:
							GameSettings.Instance.Player.PlayerResources.CrystalMoney += dict[id];
							break;
						}
						rewardWindow.AddReward (rewardType, id, dict[id]);
						IslandUIManager.Instance.UpdateUIResourcesWithoutAnimation ();
					}
					break;
					
					// Random items are granted and listed one entry at a time, without merging.
					// Reward types other than "Resource" and "RndItem" get no grant and no row
					// here.
					case "RndItem":
					List<LoginRewardData> dataList2 = rewards[rewardType];
					foreach(LoginRewardData data in dataList2)
					{
						GameSettings.Instance.Player.PlayerInventory.AddItem (data.RewardID, data.Amount);
						rewardWindow.AddReward (rewardType, data.RewardID, data.Amount);
					}
					break;
				}
			}
			
			// Show comes after every row has been added, so the window opens with its final size.
			rewardWindow.Show ();
		}

		void OnDestroy() 
		{
			// Removes the enable subscription from every controller item.
			List<int> idList = TimeLoginManager.GetTimeLoginIDs ();
			for(int i = 0; i < idList.Count; i++)
			{
				m_Controller.GetItem (idList[i]).OnItemEnabled -= TabObjectTimeLogin_OnItemEnabled;
			}
		}
	}
}
