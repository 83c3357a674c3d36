/*
 * Shows the upgrade pop-up for an island building and sends the upgrade request to the server. A
 * caller passes a building to one of the ShowBuildingUpgrade overloads. The overload fills in the
 * name, cost, 3D icon and upgrade time, can build one stat bar per parameter, and then
 * ShowBuildingUpgradeInfo picks a panel for that kind of building. Pressing Upgrade runs
 * OnUpgradeBuilding, which checks the port level and busy states, then requests directly for gold
 * or asks the player to confirm a crystal price first. OnUpgradeStructureReceived handles the
 * server reply. m_curBuilding, m_cost and the m_Click flag carry state from the show call through
 * these handlers.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using static melritec.unity.pirates.windows.StringShow;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.analytics;
using melritec.unity.pirates;
using TMPro;

namespace melritec.unity.pirates.island
{
	/// <summary>
	/// Groups the extra panels for each kind of building; ShowBuildingUpgradeInfo activates the
	/// controls of at most one group per show.
	/// </summary>
	[System.Serializable]
	public class AddUpgradeInfo
	{
		public BuildingInfoPort PortInfo;
		public BuildingInfoShipyard ShipyardInfo;
		public BuildingInfoAdd AddInfo;
		public BuildingInfoDock DockInfo;
	}

	[System.Serializable]
	public class BuildingInfoPort
	{
		public UISprite AttackUnit;
		public UISprite DefenceUnit;
		public UILabel AttackLabel;
		public UILabel DefenceLabel;
	}

	[System.Serializable]
	public class BuildingInfoShipyard
	{
		public UILabel Unit;
		public UISprite UnitIcon;
	}

	[System.Serializable]
	public class BuildingInfoAdd
	{
		public UILabel UpgradeInfo;
	}

	[System.Serializable]
	public class BuildingInfoDock
	{
		public GameObject CellIcon;
	}

	/// <summary>
	/// Drop-down window that is filled by the show methods and then drives the upgrade request and
	/// its reply handling.
	/// </summary>
	public class BuildingUpgrade : DropDownWindow
	{
		/// <summary>
		/// Assigned in Start, so it refers to the most recently started window.
		/// </summary>
		public static BuildingUpgrade Instance;

		public TextMeshPro Title;

		public UILabel BuildingName;
		public UILabel NextLevelUpgradeTime;
		public UILabel UpgradeCost;
		public UILabel PortCountInfo;

		public UISprite TypeIcon;
		public UISprite BuildingIconPergament;
		public BuildingInfoTypes InfoTypes;
		public GameObject InfoTypesStartPos;

		public UIButtonClick Upgrade;
		public UIButtonClick Close;

		/// <summary>
		/// Resource whose icon and affordability colour UpdateResources shows. It comes from the
		/// building, except that the bar-building overload takes a dock's next-upgrade build
		/// resource.
		/// </summary>
		public ResourceTypes CurType;

		public AddUpgradeInfo UpgradeInfo;
		public Transform icon3dHelper;

		/// <summary>
		/// Building shown by the last show call; the upgrade handlers and the server reply all act
		/// on it.
		/// </summary>
		private IslandBuilding m_curBuilding;
		/// <summary>
		/// Resource sent with the upgrade request, fixed when Upgrade is pressed so that the
		/// crystal confirm handler reuses it.
		/// </summary>
		private ResourceTypes m_UpgradeResType;
		/// <summary>
		/// Price shown and compared with the player's balance; both show methods overwrite it from
		/// the building.
		/// </summary>
		private int m_cost;

		/// <summary>
		/// True when the building needs a higher port level than the port has. The cost label then
		/// shows the required level and is painted red.
		/// </summary>
		private bool m_Port;

		/// <summary>
		/// Guards against sending a second request while one is pending. It is cleared on Upgrade
		/// press and set back by CancelClick or the crystal close handler.
		/// </summary>
		private bool m_Click = true;

		/// <summary>
		/// Horizontal offset applied to every stat bar created in the bar-building overload.
		/// </summary>
		private float m_BarPos = -90f;

		/*---------------Properties-------------------------*/
		public IslandBuilding CurBuilding
		{
			get{ return this.m_curBuilding; }
		}

		/// <summary>
		/// Write-only override of m_cost; a later show call replaces whatever was set here.
		/// </summary>
		public int CurCost
		{
			set
			{ 
				this.m_cost = value;
			}
		}

		// Use this for initialization
		void Start()
		{
			Instance = this;

			this.Title.text = LocalizationManager.GetText( "BuildingUpgradeTitle" );

			// OnUpgradeBuilding runs on the Upgrade button; Close only hides the window.
			Upgrade.AddCallback( OnUpgradeBuilding );

			Close.OnMouseUpClick += Close_OnMouseUpClick;
		}

		void OnDestroy()
		{
			// Clean-up for the 3D icons created in the show methods.
			Icon3DMaker.Cleanup();
		}

		public override void Init()
		{
			base.Init();

			///////для айфона х///
			float curAspektRatio = (float)Screen.width / (float)Screen.height;

			if( curAspektRatio <= 1.47f )
			{
				float k = ( curAspektRatio / 1.47f );
				transform.localScale *= k;
			}
		}

		private void Close_OnMouseUpClick( object sender )
		{
			Hide();
		}

		/// <summary>
		/// Info, InfoNew and InfoMax are read in parallel with InfoType by index (current,
		/// next-level and maximum value), so each needs at least InfoType.Length entries.
		/// </summary>
		public void ShowBuildingUpgrade( IslandBuilding b, BuildingParamTypes[] InfoType, int[] Info, int[] InfoNew, int[] InfoMax )
		{
			// The port-level lock is decided before anything else, because both the cost text and
			// UpdateResources branch on it.
			if( b.PortLvl > Port.Instance.CurLevel )
			{
				this.m_Port = true;
			}

			this.BuildingName.text = LocalizationManager.GetText( b.CurBuildingClass.ToString()+b.CurBuildingType.ToString() );
			this.m_cost = b.UpgradeCost;

			Icon3DMaker.Create3DIcon( icon3dHelper, BuildingIconPergament, (int)b.CurBuildingType, b.CurLevel );

			if( !this.m_Port )
			{
				this.UpgradeCost.text = this.m_cost.ToString();
			}
			else
			{
				// When the port is too low, the label shows the required port level instead of a
				// price, is moved to x=0, and the resource icon is hidden.
				this.UpgradeCost.text = LocalizationManager.GetText( "UpgradePortLevel" ) + " " + b.PortLvl;
				//////Стоимость во всю длину///////
				this.UpgradeCost.transform.localPosition = new Vector3( 0, this.UpgradeCost.transform.localPosition.y, this.UpgradeCost.transform.localPosition.z );
				this.TypeIcon.gameObject.SetActive( false );
			}

			this.m_curBuilding = b;
			this.CurType = b.CurResourceType;

			// Docks are paid in their next upgrade's build resource rather than their current
			// resource type.
			if( b.CurBuildingType == StructureTypes.Dock )
			{
				CurType = b.GetComponent<Dock>().NextUpgrade.BuildResourceType;		
			}

			// Sets the cost icon and colour and also re-enables m_Click through CancelClick.
			UpdateResources();

			// One bar instance per parameter, stacked downward 160 units apart; for example, the
			// third bar (i=2) sits at y=-320.
			for( int i = 0; i < InfoType.Length; i++ )
			{
				BuildingInfoTypes Instans = Instantiate( this.InfoTypes ) as BuildingInfoTypes;
				Instans.gameObject.transform.parent = this.InfoTypesStartPos.transform;
				Instans.gameObject.transform.localPosition = new Vector3( m_BarPos, -( i * 160 ), 0 );
				Instans.gameObject.transform.localScale = new Vector3( 1f, 1f, 1f );
				BuildingInfoTypes.InfoBarDataContainer container = Instans.GetBarType( b, InfoType[ i ] );
				Instans.TypeIcon.spriteName = Instans.GetBarIcon( b, InfoType[ i ] );
				Instans.TypeIcon.MakePixelPerfect();
				Instans.ProgressBar.color = container.BarColor;
				Instans.ProgressBar.MakePixelPerfect();
				Instans.ProgressBarNext.color = container.NextBarColor;
				Instans.ProgressBarNext.gameObject.SetActive( true );

				// Both fills are ratios to the maximum, capped at 1. With Info=30, InfoNew=45 and
				// InfoMax=60, the bars fill 0.5 and 0.75, nextLvlInfo is 15, and the label reads
				// the attack text followed by "30 + 15".
				float progressDelta = (float)Info[ i ] / (float)InfoMax[ i ];
				if( progressDelta > 1f )
				{
					progressDelta = 1f;
				}
				float progressDeltaNext = (float)InfoNew[ i ] / (float)InfoMax[ i ];
				if( progressDeltaNext > 1f )
				{
					progressDeltaNext = 1f;
				}
								
				int nextLvlInfo = InfoNew[ i ] - Info[ i ];

				Instans.FillBar( progressDelta );
				Instans.FillNextBar( progressDeltaNext );

				// The magic types are mapped only after GetBarType and GetBarIcon have used them,
				// so the bar colour and icon keep the magic variant while the label uses the plain
				// attack key. The change is written back into the caller's array.
				if( InfoType[i] == BuildingParamTypes.MagicAttck )
				{
					InfoType[i] = BuildingParamTypes.Attack;
				}
				if( InfoType[i] == BuildingParamTypes.MagicAttackRange )
				{
					InfoType[i] = BuildingParamTypes.AttackRange;
				}
				// A gain is shown only when the next level is higher; an equal or lower value
				// shows the current number alone.
				if( nextLvlInfo > 0 )
				{
					Instans.ParamType.text = LocalizationManager.GetText( InfoType[i].ToString() ) + " " + Info[ i ].ToString() + " + " + nextLvlInfo.ToString();
				}
				else
				{
					Instans.ParamType.text = LocalizationManager.GetText( InfoType[i].ToString() ) + " " + Info[ i ].ToString();
				}

				if( InfoType[ i ] == BuildingParamTypes.ProductionRate )
				{
					Instans.ParamType.text += " " + LocalizationManager.GetText( "ProductionRatePer" );
				}
			}

			this.NextLevelUpgradeTime.text = Utils.TimeToStringDays( b.UpgradeTime );

			ShowBuildingUpgradeInfo( b );
		}

		/// <summary>
		/// Same header setup as the overload above, but without stat bars and without the dock
		/// resource override; CurType stays the building's own resource type.
		/// </summary>
		public void ShowBuildingUpgrade( IslandBuilding b )
		{
			if( b.PortLvl > Port.Instance.CurLevel )
			{
				this.m_Port = true;
			}

			this.BuildingName.text = LocalizationManager.GetText( b.CurBuildingClass.ToString()+b.CurBuildingType.ToString() );
			this.m_cost = b.UpgradeCost;

			Icon3DMaker.Create3DIcon( icon3dHelper, BuildingIconPergament, (int)b.CurBuildingType, b.CurLevel );

			if( !this.m_Port )
			{
				this.UpgradeCost.text = this.m_cost.ToString();
			}
			else
			{
				this.UpgradeCost.text = LocalizationManager.GetText( "UpgradePortLevel" ) + " " + b.PortLvl;
				//////Стоимость во всю длину///////
				this.UpgradeCost.transform.localPosition = new Vector3( 0, this.UpgradeCost.transform.localPosition.y, this.UpgradeCost.transform.localPosition.z );
				this.TypeIcon.gameObject.SetActive( false );
			}

			this.m_curBuilding = b;
			this.CurType = b.CurResourceType;

			UpdateResources();

			this.NextLevelUpgradeTime.text = Utils.TimeToStringDays( b.UpgradeTime );

			ShowBuildingUpgradeInfo( b );
		}

		/// <summary>
		/// Checks components in a fixed order (Shipyard, Port, Dock) and returns after the first
		/// match; any other building gets the generic text panel.
		/// </summary>
		private void ShowBuildingUpgradeInfo( IslandBuilding b )
		{
			Shipyard shipyard = b.GetComponent<Shipyard>();
			if( shipyard != null )
			{
				UpgradeInfo.ShipyardInfo.UnitIcon.gameObject.SetActive( true );
				UpgradeInfo.ShipyardInfo.Unit.gameObject.SetActive( true );
				// The building level is cast straight to ShipTypes, and that enum name gives both
				// the sprite name and the localization key.
				UpgradeInfo.ShipyardInfo.UnitIcon.spriteName = ((ShipTypes)b.CurLevel).ToString();
				UpgradeInfo.ShipyardInfo.UnitIcon.MakePixelPerfect();
				UpgradeInfo.ShipyardInfo.Unit.text = LocalizationManager.GetText( ((ShipTypes)b.CurLevel).ToString()+"Shipyard" );
				return;
			}

			Port port = b.GetComponent<Port>();
			if( port != null )
			{
				UpgradeInfo.PortInfo.AttackUnit.gameObject.SetActive( true );
				UpgradeInfo.PortInfo.DefenceUnit.gameObject.SetActive( true );
				UpgradeInfo.PortInfo.DefenceLabel.gameObject.SetActive( true );
				UpgradeInfo.PortInfo.AttackLabel.gameObject.SetActive( true );
				// Only positive differences get a "+n" suffix; for example, 3 current and 5 next
				// attack units show "+2".
				int deltaAttack = port.NextUpgrade.AttackUnitsCount - port.CurrentUpgrade.AttackUnitsCount;
				int deltaDefence = port.NextUpgrade.DefenceUnitsCount - port.CurrentUpgrade.DefenceUnitsCount;
				string attackSign = string.Empty;
				if( deltaAttack > 0 )
				{
					attackSign = "+"+deltaAttack.ToString();
				}
				string defenceSign = string.Empty;
				if( deltaDefence > 0 )
				{
					defenceSign = "+"+deltaDefence.ToString();
				}
				UpgradeInfo.PortInfo.AttackLabel.text = LocalizationManager.GetText( "AttackUnits" ) + " " + port.CurrentUpgrade.AttackUnitsCount + " " + attackSign;
				UpgradeInfo.PortInfo.DefenceLabel.text = LocalizationManager.GetText( "DefenceUnits" ) + " " + port.CurrentUpgrade.DefenceUnitsCount + " " + defenceSign;
				// The port count hint appears only for ports.
				this.PortCountInfo.gameObject.SetActive( true );
				PortCountInfo.text = LocalizationManager.GetText( "BuildingUpgradePortCountInfo" );

				return;
			}

			Dock dock = b.GetComponent<Dock>();
			if( dock != null )
			{
				// Docks reuse the shipyard's unit label for their text.
				UpgradeInfo.DockInfo.CellIcon.gameObject.SetActive( true );
				UpgradeInfo.ShipyardInfo.Unit.gameObject.SetActive( true );
				UpgradeInfo.ShipyardInfo.Unit.text = LocalizationManager.GetText( "BuildingsDockU" );
				return;
			}

			UpgradeInfo.AddInfo.UpgradeInfo.gameObject.SetActive( true );
			// The generic text key is class plus type plus "U".
			UpgradeInfo.AddInfo.UpgradeInfo.text = LocalizationManager.GetText( b.CurBuildingClass.ToString()+b.CurBuildingType.ToString()+"U" );
		}

		/*---------------Handlers-------------------------*/
		private void OnUpgradeBuilding( object sender )
		{
			// Checks run in order: port level, then the occupied shipyard, the started dock repair
			// queue and an upgrading laboratory skill. The m_Click guard comes after these, so
			// their messages still appear while a request is pending.
			if( this.m_curBuilding.PortLvl <= Port.Instance.CurLevel )
			{
				if( m_curBuilding.CurBuildingType == StructureTypes.Shipyard )
				{
					if( m_curBuilding.GetComponent<Shipyard>().DisableActionWhenOcupied() )
					{
						return;
					}
				}
				
				if( m_curBuilding.CurBuildingType == StructureTypes.Dock && RepairQueueBuilder.Instance.QueueStarted )
				{
					IslandWindowsManager.Instance.ShowMessageString( StringsType.QueueStarted );
					return;
				}
				if( m_curBuilding.CurBuildingType == StructureTypes.Laboratory && SkillUpgrader.Instance.SkillIsUpgrading )
				{
					IslandWindowsManager.Instance.ShowMessageString( StringsType.SkillUpgrading );
					return;
				}

				if( !m_Click )
				{
					return;
				}

				m_Click = false;

				// Docks pay with their next upgrade's build resource; every other building pays
				// with its own resource type.
				m_UpgradeResType = m_curBuilding.CurBuildingType != StructureTypes.Dock ? m_curBuilding.CurResourceType : m_curBuilding.GetComponent<Dock>().NextUpgrade.BuildResourceType;

				// Gold is requested at once. Any other resource first opens a crystal confirm
				// window with the price, whose OK text turns red when the player cannot afford it.
				if( m_UpgradeResType == ResourceTypes.Gold )
				{
					GameSettings.Instance.Player.RequestUpgradeStructure( OnUpgradeStructureReceived, m_curBuilding.CurID, m_UpgradeResType );
				}
				else
				{
					InformationWindowOkClose win = IslandWindowsManager.Instance.ShowInfoWindowWithOkClose( LocalizationManager.GetText( "CrystalTitle" ), LocalizationManager.GetText( "WantToBuy" ), m_cost.ToString(), UpgradeForCrystalsOkHnalder, UpgradeForCrystalsCloseHanlder ) as InformationWindowOkClose;
					win.ActionButtonIcon.spriteName = "crystall";
					win.ActionButtonIcon.gameObject.SetActive( true );
					if( this.m_cost > GameSettings.Instance.Player.PlayerResources.CrystalMoney )
					{
						win.ButtonOkText.color = Color.red;
					}
				}
			}
			else
			{
				IslandWindowsManager.Instance.ShowMessageString( StringsType.UpgradePort );
			}
		}

		private void UpgradeForCrystalsOkHnalder( object sender )
		{
			// The balance is checked again on OK. An unaffordable price closes the confirm window,
			// opens the treasure shortage window and re-enables the button.
			if( m_cost > GameSettings.Instance.Player.PlayerResources.CrystalMoney )
			{
				IslandWindowsManager.Instance.HideWindowOnTop();
				IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
				CancelClick();
			}
			else
			{
				GameSettings.Instance.Player.RequestUpgradeStructure( OnUpgradeStructureReceived, m_curBuilding.CurID, m_UpgradeResType );
			}
		}

		private void UpgradeForCrystalsCloseHanlder( object sender )
		{
			// Cancelling the crystal purchase hides the window and allows another press.
			IslandWindowsManager.Instance.HideWindowOnTop();
			m_Click = true;
		}

		private void OnUpgradeStructureReceived( SFSObject data )
		{
			// "NoBuilders" means every builder is busy, and the player is offered to finish
			// another structure instead. "NoResources" means the chosen currency is short. With
			// neither key, the upgrade goes ahead.
			if( !data.ContainsKey( "NoBuilders" ) )
			{
				ResourceTypes currency = (ResourceTypes)data.GetInt( "currency" );
				if( !data.ContainsKey( "NoResources" ) )
				{
					// Starts the upgrade locally before the server balances below are applied.
					UpgradeBuilding();
					
					//товар куплен
					int crystalsChanged = data.GetInt( "playerCrystals" );
					if( currency == ResourceTypes.Crystals )
					{
						if( m_curBuilding.CurBuildingType != StructureTypes.BuilderHut && m_curBuilding.CurBuildingType != StructureTypes.Dock )
						{
							Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.UseCrystals ),
							                          string.Format( AnalyticsEvents.SubEventName( AnalyticsEvents.AnalyticsSubEventTypes.BuildingUpgradeBuyGold ), m_curBuilding.CurBuildingType.ToString() ),
							                         ( GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystalsChanged ).ToString(),
							                         ( crystalsChanged ).ToString(),
							                         m_curBuilding.CurLevel.ToString() );
						}
						else if( m_curBuilding.CurBuildingType == StructureTypes.BuilderHut )
						{
							Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.UseCrystals ),
							                          AnalyticsEvents.SubEventName( AnalyticsEvents.AnalyticsSubEventTypes.BuilderUpgrade ),
							                          ( GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystalsChanged ).ToString(),
									( crystalsChanged ).ToString(),
									m_curBuilding.CurLevel.ToString() );
						} 
						else if( m_curBuilding.CurBuildingType == StructureTypes.Dock )
						{
							Analytics.TrackAnalytics( AnalyticsEvents.EventName( AnalyticsEvents.AnalyticsEventTypes.UseCrystals ),
							                          AnalyticsEvents.SubEventName( AnalyticsEvents.AnalyticsSubEventTypes.UpgradeRepairDock ),
							                          ( GameSettings.Instance.Player.PlayerResources.CrystalMoney - crystalsChanged ).ToString(),
									( crystalsChanged ).ToString(),
									m_curBuilding.CurLevel.ToString() );
						}
					}					
					
					// Each balance the reply contains replaces the local value; missing keys leave
					// that resource unchanged.
					if( data.ContainsKey( "playerGold" ) )
					{
						int goldBeforeChange = GameSettings.Instance.Player.PlayerResources.Gold;
						GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt( "playerGold" );
						
						if( currency == ResourceTypes.Crystals )
						{
							Analytics.TrackCurrencyAccrualAnalytics( (int)( m_curBuilding.UpgradeCost - goldBeforeChange ), "gold", Analytics.AccuralTypes.Purchased );
						}
					}
					if( data.ContainsKey( "playerCrystals" ) )
					{						
						GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt( "playerCrystals" );						
					}
					if( data.ContainsKey( "playerRum" ) )
					{
						int rumBeforeChange = GameSettings.Instance.Player.PlayerResources.Rum;
						GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt( "playerRum" );
						
						if( currency == ResourceTypes.Crystals )
						{
							Analytics.TrackCurrencyAccrualAnalytics( (int)( m_curBuilding.UpgradeCost - rumBeforeChange ), "rum", Analytics.AccuralTypes.Purchased );
						}
					}

					// Refreshes the resource display after the new balances are stored.
					IslandUIManager.Instance.UpdateUIResources();

					AudioManager.Instance.Play( AudioManager.Instance.BuildingBuildStartSound );
				}
				else if( currency == ResourceTypes.Gold || currency == ResourceTypes.Rum )
				{
					// Offers to pay with crystals using the reply's crystalCost. It passes this
					// same method as callback, so the crystal reply re-enters here, and closing
					// the offer re-enables the button.
					IslandConfirm win = IslandWindowsManager.Instance.ShowConfirmScreen() as IslandConfirm;
					win.UpgradeStructureForPremiumCurrency( data.GetInt( "crystalCost" ), m_curBuilding.UpgradeCost, OnUpgradeStructureReceived, m_curBuilding.CurID, ResourceTypes.Crystals );
					win.OnCloseEvent += CancelClick;
					win.OnWindowDisabled += CancelClick;
					win.Show();
				}
				else if( currency == ResourceTypes.Crystals )
				{
					// Being short of crystals leads to the treasure shop window instead of another
					// offer.
					IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
					CancelClick();
				}
			}
			else
			{
				// An information window still on top is disabled first, so that the confirm screen
				// replaces it.
				InformationWindowOkClose infoWin = IslandWindowsManager.Instance.GetWindowOnTop() as InformationWindowOkClose;
				if( infoWin != null )
				{
					infoWin.DisableWindow();
				}

				IslandConfirm win = IslandWindowsManager.Instance.ShowConfirmScreen() as IslandConfirm;
				win.OnOkPress += CancelClick;
				win.OnCloseEvent += CancelClick;
				win.OnWindowDisabled += CancelClick;
				// Every way out of the finish-builder offer (OK, close or disable) re-enables the
				// Upgrade button.
				win.ReleaseBuidler( data.GetInt( "finishCost" ), data.GetInt( "finishStructureId" ) );
				win.Show();
			}
		}

		public void UpgradeBuilding()
		{
			// The building's timer countdown is stopped before the building upgrades itself, and
			// then every window is closed.
			m_curBuilding.GetComponent<melritec.unity.pirates.timer.Timer>().StopCountdown();
			m_curBuilding.UpgradeBuilding();
			IslandWindowsManager.Instance.HideAllWindows();
		}

		public void UpdateResources()
		{
			CancelClick();

			// When the port is too low, the cost stays red and the icon is left as the show method
			// set it.
			if( m_Port )
			{
				UpgradeCost.color = Color.red;
				return;
			}

			if( this.CurType == ResourceTypes.Gold )
			{
				this.TypeIcon.spriteName = Utils.GetResourceSpriteName( ResourceTypes.Gold );
				if( this.m_cost > GameSettings.Instance.Player.PlayerResources.Gold )
				{
					this.UpgradeCost.color = Color.red;
				}
				else
				{
					this.UpgradeCost.color = Color.white;
				}
			}
			else if( this.CurType == ResourceTypes.Crystals )
			{
				this.TypeIcon.spriteName = Utils.GetResourceSpriteName( ResourceTypes.Crystals );
				// The crystal icon gets fixed 70x88 dimensions; the gold icon keeps its current
				// size.
				TypeIcon.SetDimensions( 70, 88 );
				if( this.m_cost > GameSettings.Instance.Player.PlayerResources.CrystalMoney )
				{
					this.UpgradeCost.color = Color.red;
				}
				else
				{
					this.UpgradeCost.color = Color.white;
				}
			}
		}

		private void CancelClick( object sender )
		{
			CancelClick();
		}

		/// <summary>
		/// Re-enables the Upgrade button; the overload above lets window events call it as a
		/// handler.
		/// </summary>
		public void CancelClick()
		{
			if( !m_Click )
			{
				m_Click = true;
			}
		}
	}
}
