/*
 * Battle HUD root. Awake registers the component as the static Instance and hides it until
 * StartBattle. It builds one info panel per player, placing the local player at a fixed slot and
 * enemies in successive slots, and keeps them by player ID. It also manages a single ship info
 * panel and the object info window. Subclasses extend ShowUI, StartBattle and Awake.
 */
using UnityEngine;

using System.Collections.Generic;

using melritec.unity.pirates.UI;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.UI.Character;
using melritec.unity.pirates.Battle.UI.Character;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.Battle.BattleObjects.Ships;

namespace melritec.unity.pirates.Battle.UI
{
	public class MainUI : MonoBehaviour
	{
		public static MainUI Instance;

		public GameObject PlayerInfoPrefab;
		public GameObject EnemyInfoPrefab;
		public GameObject PlayerInfoPosition;
		public GameObject[] EnemyInfoPositions;

		public GameObject ShipInfoPrefab;
		public GameObject ShipInfoPosition;

		public GameObject ShipParamsInfoPrefab;

		public GameObject MainUIRoot;

		/// <summary>
		/// Index of the next free enemy slot. It only grows, so more enemies than
		/// EnemyInfoPositions entries throws.
		/// </summary>
		private int m_EnemysInfoCount;
		
		private bool m_ShowUI = true;

		private UIShipInfo m_ShipInfo;

		private Ship m_SelectedShip;


		private Dictionary<int, UICharacter> m_PlayerInfos = new Dictionary<int, UICharacter>();


		public MainUI()
		{
		}

		public virtual bool ShowUI
		{
			get
			{
				return m_ShowUI;
			}

			set
			{
				// Because the property is virtual, the ShowUI = false in Awake also runs subclass
				// setters.
				MainUIRoot.SetActive(value);
				m_ShowUI = value;
			}
		}

		protected virtual void Awake()
		{
			Instance = this;

			ShowUI = false;
		}

		public virtual void StartBattle(BattlePlayer player)
		{
			ShowUI = true;
		}

        public virtual void BeginBattle()
        {
        }

		public virtual void Hide()
		{
			ShowUI = false;
			HideShipUI();
		}

		public UICharacterSkills CreatePlayerInfo(BattlePlayer player, IUICharacterParams iconLoader)
		{
			GameObject go = null;

			if (player.ItsMe())
			{
				go = NGUITools.AddChild(PlayerInfoPosition, PlayerInfoPrefab);
			}
			else
			{
				go = NGUITools.AddChild(EnemyInfoPositions[m_EnemysInfoCount++], EnemyInfoPrefab);
			}

			UICharacterSkills info = go.GetComponent<UICharacterSkills>();

			// Dictionary.Add throws on a repeated player ID, so each player can get only one
			// panel.
			m_PlayerInfos.Add(player.ID, info);

			info.Init(player, iconLoader.GetName(player.HeroName));

			info.Icon.spriteName = iconLoader.GetIconName();

            // The local player's Facebook ID is used only when logged in, and an enemy's ID is
            // always used. Otherwise an empty string goes to SetTexture.
            var socialID = string.Empty;
            if (player.ItsMe() && FacebookUtils.IsLoggedIn())
            {
                socialID = player.FacebookID;
            }
            else if (!player.ItsMe())
            {
                socialID = player.FacebookID;
            }

            iconLoader.SetTexture(info.Texture, socialID);

			return info;
		}

		public UICharacter GetPlayerInfo(int id)
		{
			// Throws KeyNotFoundException for an ID with no panel.
			return m_PlayerInfos[id];
		}

		public void ShowShipUI(Ship ship)
		{
			// Only one ship panel exists at a time. While one is shown, further calls are ignored
			// until HideShipUI runs.
			if (m_ShipInfo == null)
			{
				var go = NGUITools.AddChild(ShipInfoPosition, ShipInfoPrefab);

				m_ShipInfo = go.GetComponent<UIShipInfo>();

				m_ShipInfo.SetShip(ship);

				var unit = GameSettings.Instance.Player.GetUnit(ship.ID);
                // The guild icon appears only for the local player's ship whose unit, looked up by
                // ship ID, has Guild status.
                if (ship.GetPlayer().ItsMe() && unit != null && unit.status == playerData.UnitStatus.Guild)
                {
					m_ShipInfo.ShowGuildIcon();
                }

				m_SelectedShip = ship;
			}
		}

		public void HideShipUI()
		{
			if (m_ShipInfo != null)
			{
				// Destroy takes effect at the end of the frame, but the reference is cleared now,
				// so the next ShowShipUI builds a fresh panel.
				Destroy(m_ShipInfo.gameObject);
				m_ShipInfo = null;

				m_SelectedShip = null;
			}
		}

		public void ShowObjectInfoParams(BattleObject obj)
		{
			ObjectInfoController.Instance.ShowObjectInfo(windows.BattleWindowsManager.Instance.InstantiateRoot, obj);
			CameraManager.Instance.MoveCameraToPosition(obj.transform.position);
		}

		public void HideObjectInfoParams()
		{
			ObjectInfoController.Instance.HideWindow();
		}
	}
}
