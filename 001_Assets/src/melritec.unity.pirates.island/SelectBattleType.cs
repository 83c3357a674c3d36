/*
 * Runs a drop-down window where the player picks a PvE mission or a PvP battle. Init calls
 * SetHandler, which localizes the labels, attaches the button callbacks, loads both icons from
 * Resources and subscribes to the controller's appear and disappear events; the disappear handler
 * unloads the icons again. While an island or sea PvP tooltip is pending, input is disabled and
 * comes back through EnableInput once the tooltip window on top is disabled. LoadScene starts an
 * unused-asset unload, and Update polls it and loads the stored scene when it finishes.
 */
using UnityEngine;
using melritec.unity.pirates.windows;
using melritec.unity.localnotifications;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;


namespace melritec.unity.pirates.island
{
	/// <summary>
	/// Adds a rum requirement label to the shared fields; SetHandler resets its text to empty.
	/// </summary>
	[System.Serializable] // Unity editor have to serialized fields
	public class PvPInfo : MissionTypeInfo
	{
		public UILabel RequireRumLabel;
	}

	[System.Serializable] // Unity editor have to serialized fields
	public class MissionTypeInfo
	{
		/// <summary>
		/// Groups the widgets of one battle-type column, which Localize and SetHandler fill in.
		/// </summary>
		public UILabel Title;
		public UILabel RequireTitleLabel;
		public UILabel RewardTitleLabel;
		public UILabel ButtonLabel;
		public UIButtonClick ActionButton;
		public UITexture Icon;
	}
	
	public class SelectBattleType : DropDownWindow
	{
		/// <summary>
		/// Assigned in Awake, so it refers to the most recently awakened window.
		/// </summary>
		public static SelectBattleType Instance;
		
		public UIButtonClick ButtonClose;
		public TMPro.TextMeshPro Title;
		public PvPInfo PVPData;
		public MissionTypeInfo PVEData;
		
		private bool m_IsInit;
		private bool m_UnloadingAssets;
		private string m_SceneName = string.Empty;
		/// <summary>
		/// Read only while m_UnloadingAssets is true; LoadScene sets both together.
		/// </summary>
		private AsyncOperation m_UnloadAssetsAsyncOperation;
		/// <summary>
		/// Set by the PvE handler and cleared only by SelectBattleType_OnWindowDisabled.
		/// </summary>
		protected bool m_Click;
		protected int m_CrystallRumCost;

		private const string m_PVE_TEXTURE_RPATH   = "Textures/Island/UI/PVE";
		protected const string m_PVP_TEXTURE_RPATH = "Textures/Island/UI/PVP";


		public bool IsInit { get {return m_IsInit;}}

		protected virtual void Awake()
		{
			Instance = this;
		}

		protected virtual void Update()
		{
			// The flag is checked first so the operation is never read before LoadScene assigns
			// it, and clearing it makes the scene load only once.
			if (m_UnloadingAssets && m_UnloadAssetsAsyncOperation.isDone)
			{
				m_UnloadingAssets = false;
				Application.LoadLevel(m_SceneName);
			}
		}

		public override void Init ()
		{
			base.Init ();
			SetHandler();
			// Uses the same two checks as m_Controller_OnScreenAppeared, which shows the tooltip
			// and later re-enables input.
			if (TipManager.Instance.CanShowIslandPvPToolTip() || TipManager.Instance.CanShowSeaPvPToolTip())
			{
				DisableInput(true);
			}
		}
		
		protected virtual void Localize()
		{
			Title.text = LocalizationManager.GetText("MTTitle");

			PVPData.Title.text = LocalizationManager.GetText("MTPvPTitle");
			PVPData.RequireTitleLabel.text = LocalizationManager.GetText("MTPvPRequire"); 
			PVPData.RewardTitleLabel.text = LocalizationManager.GetText("MTPvPReward");

			// Below level 2 the button reads "Level 2" in red and its collider is disabled, so it
			// cannot be clicked.
			if (GameSettings.Instance.Player.PlayerCharacter.level >= 2)
			{
				PVPData.ButtonLabel.text = LocalizationManager.GetText("SelectPvPTypeButton");	
			}
			else
			{
				PVPData.ButtonLabel.text = string.Format("{0} {1}",LocalizationManager.GetText("Level"), 2);
				PVPData.ButtonLabel.color = Color.red;
				PVPData.ActionButton.GetComponent<Collider> ().enabled = false;
			}
			
			PVEData.Title.text = LocalizationManager.GetText("MTPvETitle");
			PVEData.RequireTitleLabel.text = LocalizationManager.GetText("MTPvERequire"); 
			PVEData.RewardTitleLabel.text = LocalizationManager.GetText("MTPvEReward");
			PVEData.ButtonLabel.text = LocalizationManager.GetText("MTPvEButtonTitle");
		}

		protected virtual void SetHandler()
		{
			Localize ();

			PVEData.ActionButton.AddCallback(PvEButtonHandler);
			PVPData.ActionButton.AddCallback(PvPButtonHandler);
			ButtonClose.OnMouseUpClick += Close_OnMouseUpClick;
			
			// Released again in m_Controller_OnScreenDisappeared.
			PVPData.Icon.mainTexture = Resources.Load(m_PVP_TEXTURE_RPATH) as Texture;
			PVEData.Icon.mainTexture = Resources.Load(m_PVE_TEXTURE_RPATH) as Texture;
			
			m_Controller.OnScreenAppeared += m_Controller_OnScreenAppeared;
			m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
			
			PVPData.RequireRumLabel.text = string.Empty;
		}

		protected void m_Controller_OnScreenAppeared (object sender)
		{
			// IsInit becomes true only after the window has first appeared. The island tooltip
			// takes priority over the sea one.
			m_IsInit = true;
			if (TipManager.Instance.CanShowIslandPvPToolTip())
			{
				TipManager.Instance.ShowIslandPvPToolTip();
				// The tooltip window shown just before is expected to be on top, so its disabling
				// re-enables this window's input.
				IslandWindowsManager.Instance.GetWindowOnTop().OnWindowDisabled += EnableInput;
			}
			else if (TipManager.Instance.CanShowSeaPvPToolTip())
			{
				TipManager.Instance.ShowSeaPvPToolTip();
				IslandWindowsManager.Instance.GetWindowOnTop().OnWindowDisabled += EnableInput;
			}
		}
		
		protected virtual void m_Controller_OnScreenDisappeared (object sender)
		{
			Resources.UnloadAsset(PVPData.Icon.mainTexture);
			Resources.UnloadAsset(PVEData.Icon.mainTexture);
		}

		
		private void PvEButtonHandler(object sender)
		{
			if (m_Click)
			{
				return;
			}

			// Set before DisableWindow so further clicks during the transition return early.
			m_Click = true;

			DisableWindow();

			IslandWindowsManager.Instance.ShowSelectMissionWindow();
		}

		protected virtual void PvPButtonHandler(object sender)
		{
			SelectPvPType pvPType = IslandWindowsManager.Instance.ShowSelectPvPTypeWindow() as SelectPvPType;
			pvPType.Show();
		}

		protected void ShowEnemyNotFound()
		{
			
			IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("SearchPvPNotFoundTitle"),
			                                                        LocalizationManager.GetText("SearchPvPNotFoundDesc"),
			                                                        LocalizationManager.GetText("SearchPvPNotFoundButton"),
			                                                        EnemyNotFoundHandlerOkButtonClick,
			                                                        EnemyNotFoundHandlerOkButtonClick);

			// Clears m_Click once the info window goes away, so the PvE button responds again.
			IslandWindowsManager.Instance.GetWindowOnTop().OnWindowDisabled += SelectBattleType_OnWindowDisabled;
		}

		private void EnemyNotFoundHandlerOkButtonClick(object sender)
		{
			DisableInput(false);
			IslandWindowsManager.Instance.HideWindowOnTop();
		}

		protected void OnCancelShield (object sender)
		{
			GameSettings.Instance.Player.RequestShieldCancel( ShieldCancelReceived );
		}

		protected void OnCancelShieldScreen (object sender)
		{
			IslandWindowsManager.Instance.HideWindowOnTop();
		}


		/// <summary>
		/// Applies the server reply: the shield flag and remaining seconds, then cancels the
		/// pending shield-finished notification and closes the top window.
		/// </summary>
		private void ShieldCancelReceived(SFSObject data)
		{
			GameSettings.Instance.Player.PlayerCharacter.IsShield = data.GetBool("isShield");
			
			IslandUIManager.Instance.UpdateShieldInfo(data.GetInt("shieldLeftSeconds"));
			
			LocalNotificationManager.Instance.CancelNotification(NotificationTypes.ShieldFinished);
			
			IslandWindowsManager.Instance.HideWindowOnTop();
		}

		protected void Close_OnMouseUpClick (object sender)
		{
			Hide ();
		}

		private void EnableInput (object sender)
		{
			DisableInput(false);
			// Localize runs after the re-enable because DisableInput(false) turns the PvP collider
			// back on even below level 2, and Localize disables it again.
			Localize();
		}

		
		/// <summary>
		/// True disables the close button, both action buttons and closing by Esc; false restores
		/// all four.
		/// </summary>
		public virtual void DisableInput (bool state)
		{
			ButtonClose.GetComponent<Collider>().enabled = !state;
			PVEData.ActionButton.GetComponent<Collider>().enabled = !state;
			PVPData.ActionButton.GetComponent<Collider>().enabled = !state;
			CloseByEsc = !state;
		}

		protected void LoadScene(string sceneName)
		{
			// Prefab and audio caches are cleared first so the unused-asset unload can release
			// them; the scene itself loads later from Update.
			PrefabsLibrary.Instance.ClearLoadedAssets();
			AudioManager.Instance.StopAll();
			AudioManager.Instance.ClearLoadedAssets();
			m_UnloadAssetsAsyncOperation = Resources.UnloadUnusedAssets();
			m_SceneName = sceneName;
			m_UnloadingAssets = true;
		}

		public override void Hide ()
		{
			base.Hide ();
		}

		protected void SelectBattleType_OnWindowDisabled(BaseWindow sender)
		{
			m_Click = false;
		}
		
		private void CloseHandler(object sender)
		{
			// Same steps as EnemyNotFoundHandlerOkButtonClick.
			DisableInput(false);
			IslandWindowsManager.Instance.HideWindowOnTop();
		}
	}
}
