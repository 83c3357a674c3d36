/*
 * Runs one battle scene as a singleton. Start registers every faction unit by id in m_Objects and
 * starts FirstInit, which pans to the first enemy and sets isInit when the pan is done. Turns
 * advance through EndOfCurrnetTurn: GetNextFaction picks the next faction, then StartNextTurn
 * updates bomb tiles, starts each unit's round and polls static flags until the matching receive
 * handlers clear them. Only after that does it raise OnStartNextTurn. Units come from respPoints
 * via AddSpawnedUnit, keyed to roundID, which UpBattleRoundHandler and SetRound overwrite.
 */
using melritec.unity.iTweens;
using melritec.unity.pirates.audio;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.localization;
using melritec.unity.pirates.map;
using melritec.unity.pirates.network;
using melritec.unity.pirates.network.battle;
using melritec.unity.pirates.network.fb;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.inGame;
using melritec.unity.pirates.ui.shipManager;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
	public class SceneManager : MonoBehaviour 
	{
		public static float LevelBonusPercent = 1.2f;
		
		public static SceneManager Instance;
		
		public FactionManager[] factions;
		
		public GameObject ParentOfStaticObjects;
		
		public float spawnDelay = 1.2f;
		
		public bool hasHostage;
		
		[NonSerialized]
		public int lockUnit;
		
		public Action OnShowToolTipUserTurn;
		#region Private Fields
		
		/// <summary>
		/// This sentinel means "no saved camera position"; SelectPreviewUnit compares against the
		/// same value.
		/// </summary>
		private Vector3 m_PrevCameraPos = new Vector3(1000f, 1000f , 1000f);

		/// <summary>
		/// Indexed by (int)faction, so only faction values 0 and 1 have a move direction here.
		/// </summary>
		private Vector3[] factionDir = new Vector3[] { Constants.sUpDirection, Constants.sDownDirection};

		private UILabel label = null;

		private bool m_isInit = false;
		private List<RespawnPoint> respPoints = new List<RespawnPoint>();

		private int roundID = 1;
		#endregion
		
		#region Public Events
		//событие выполняется после инициализации сцены
		public delegate void OnInitEndDelegate();
		public event OnInitEndDelegate OnInitEnd;

		public void AddEvent(OnInitEndDelegate del)
		{
			OnInitEnd += del;
		}

		/// <summary>
		/// Invokes then clears OnInitEnd, so each handler added through AddEvent runs at most once.
		/// </summary>
		public void PlayEvent()
		{
			if(OnInitEnd != null)
				OnInitEnd();

			OnInitEnd = null;
		}
		//событие возникает при начале новрего хода
		public delegate void StartNextTurnHandler(Faction faction);
		public event StartNextTurnHandler OnStartNextTurn;
		
		public bool FocusOnNextTurn
		{
			get
			{
				return m_FocusOnNextTurn;
			}
			set
			{
				m_FocusOnNextTurn = value;
			}
		}
		#endregion
		
		#region Properties
		public bool isInit
		{
			get{return m_isInit;}
		}

		public Faction CurFactionTurn
		{
			set;
			get;
		}
		
		public int RoundId
		{
			get { return roundID; }
		}
		
		public List<RespawnPoint> RespawnPoints
		{
			get { return respPoints; }
		}
		
		public List<Bomb> BombsOnScene
		{
			get { return m_BombsOnScene; }
		}
		
		public Dictionary<UnitClassType, ObjectPool<ParticleSystem> > MuzzlesPools
		{
			get { return m_MuzzlesPools; }
		}
		
		public ObjectPool<PopUpText> PopUpsPool
		{
			get { return m_PopUpsPool; }
		}
		#endregion
		
		#region MonoBehaviour
		
		void Awake()
		{
			m_PopUpsPool.Parent = new GameObject("PopUpTextPool");
			
			AudioManager.Instance.StopAll();
			
			Instance = this;
		}
		
		void Start()
		{
			if(MapGenerator.Instance != null)
			{
				FlagManager.Instance.ShowFlag(UIInfoBar.Instance.GUICamera.gameObject, null, FlagAnimationEndHanler);
				FlagManager.Instance.MoveFlag();
			}
			else if (EnemyIslandManager.Instance == null || (EnemyIslandManager.Instance != null && EnemyIslandManager.Instance.LoadDefault))
			{
				foreach(RespawnPoint respPt in respPoints)
				{
				}
			}
			
			StartCoroutine(FirstInit());
			
			if (UIShipManager.Instance != null)
			{
				UIShipManager.Instance.EnableInput = false;
			}
			// Each unit id must be unique across all factions, because Dictionary.Add throws on a
			// repeated key.
			foreach (FactionManager factman in Instance.factions) 		// в сцене мб юнитов уже навалом, поэтому += к коллекции
			{
				foreach (BaseObject unit in factman.Army) 
				{
					m_Objects.Add(unit.Id, unit);
				}
			}
			
			if (Mission.GameType == GameTypes.TUTORIAL)
				InitTutorialData();
		}
		#endregion
		
		#region Public Functions
		
		public BaseObject GetObjectById(int id)
		{
			// An id that was never registered throws KeyNotFoundException rather than returning
			// null.
			return m_Objects[id];
		}

		public void AddObject(BaseObject obj)
		{
			m_Objects.Add(obj.Id, obj);
		}
		#endregion
		
		#region Private Functions
		
		private void FlagAnimationEndHanler()
		{
			AudioManager.Instance.PlayRandomShuffleSound(AudioManager.Instance.BattleMusics);
		}
		
		/// <summary>
		/// Creates one unit for a respawn point on the point's cell, or on a reachable neighbour if
		/// that cell is blocked. It then wires the new unit into mission checks.
		/// </summary>
		private void AddSpawnedUnit(RespawnPoint respPoint)
		{
			Point point = respPoint.MapPoint;
			
			if (point == Point.Unspecified)
			{
				Log.Warning(String.Format("No place to spawn new unit around cell: {0}", respPoint.MapPoint));
				return;
			}
			
			if (MapManager.Instance.CheckObstacle(point))
			{
				// The neighbour search uses the spawned prefab's MoveType, so the new cell suits
				// how that unit moves.
				point = MapManager.Instance.GetCellNeighbourReachable(point, 
					respPoint.unitToSpawn.GetComponent<Unit>().MoveType);
			}

			Unit createdUnit = factions[(int)respPoint.faction].AddUnit(point.X, point.Y, respPoint.unitToSpawn, true);
			createdUnit.isDefender = respPoint.DefendNearestBuilding;
			createdUnit.SetMoveDirection(factionDir[(int)respPoint.faction]);
			createdUnit.FactionId = respPoint.faction;
			
			// A spawned unit that itself carries a RespawnPoint joins respPoints and is synced to
			// the current round, so it can spawn more units later.
			RespawnPoint rPoint = createdUnit.GetComponent<RespawnPoint>();
			if (rPoint != null)
			{
				respPoints.Add(rPoint);
				rPoint.UpdateRespawn(roundID);
			}
			
			Mission.Instance.SetUpStatusCheckHandlers(createdUnit);
			
			if(createdUnit.factionId == Faction.AI){
				CameraManager.Instance.MoveCameraToPosition(MapManager.Instance.GetPositionByCellIndex(createdUnit.MapPosition));
			}
		}
		
		/// <summary>
		/// Optionally waits for another coroutine, then spawns units for one faction. After round
		/// 1, AI spawns go through waitAndSpawn one by one with spawnDelay between them. Otherwise,
		/// every enabled point of that faction whose UpdateRespawn(roundID) returns true spawns
		/// immediately.
		/// </summary>
		private IEnumerator UpdateRespawnPoints(Faction faction, Coroutine waitOtherCoroutine)
		{
			if (waitOtherCoroutine != null)
			{
				yield return waitOtherCoroutine;
			}

			if(faction == Faction.AI && roundID > 1){//делаем паузу между новыми врагами
				yield return StartCoroutine(waitAndSpawn(spawnDelay, faction));
			}
			else{
				for (int i = 0; i < respPoints.Count; i++) 
				{
					if (!respPoints[i].enabled)
					{
						continue;
					}
					RespawnPoint respPoint = respPoints[i];
					if (respPoint.unitToSpawn != null && respPoint.faction == faction)
					{
						if (respPoint.UpdateRespawn(roundID))
						{
							AddSpawnedUnit(respPoint);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Places each player unit on the next user placement point in order. There must be at
		/// least as many points as units, or indexing runs past the array. Each unit's cell is
		/// cleared of obstacles before faction 0 sets the unit up.
		/// </summary>
		private void InitTutorialData()
		{			
			Point[] availablePoints = MapGenerator.Instance.GetPlacePoints (Faction.User);
			int iteratorAvailablePoints = 0;
			
			List<int> unitIDs = new List<int>();
			SFSObject data = SFSObject.NewInstance();
			foreach (var unitData in GameSettings.Instance.Player.PlayerUnits.Values) 
			{
				Unit unit = Unit.Instantiate(unitData, MapManager.Instance.GetPositionByCellIndex(availablePoints[iteratorAvailablePoints]), Quaternion.identity);
				unitIDs.Add(unitData.id);
				unit.MapPosition = availablePoints[iteratorAvailablePoints];
				unit.Init();
				
				SFSObject pointData = SFSObject.NewInstance();
				pointData.PutInt("pointX", availablePoints[iteratorAvailablePoints].X);
				pointData.PutInt("pointY", availablePoints[iteratorAvailablePoints].Y);
				data.PutSFSObject(unitData.id.ToString(), pointData);

				MapManager.Instance.SetCellObstacleType(unit.MapPosition, ObstacleType.None);

				Instance.factions[0].SetupUnit(unit, unit.MapPosition);
				Instance.AddObject(unit);
				
				iteratorAvailablePoints++;
			}	
			
			Mission.GoldReward = RegionData.SingleMissionsData[1].GoldReward;
			
			SFSObject enemyData = SFSObject.NewInstance();
			foreach (var unit in Instance.factions[1].Units)
			{
				SFSObject pointData = SFSObject.NewInstance();
				pointData.PutInt("pointX", unit.MapPosition.X);
				pointData.PutInt("pointY", unit.MapPosition.Y);
				enemyData.PutSFSObject(unit.Id.ToString(), pointData);
			}

			TutorialManager.CreateTutorialObject();
		}
		
		private void EnterToBattleHandler(SFSObject data)
		{
			Mission.EnterToBattle = true;
		}
		
		/// <summary>
		/// Blocks zooming until the intro pan ends. With CameraFocusSpeed 1 and m_EnemyShowTime 1,
		/// the second wait is 1*2+1 = 3 seconds after the initial 1.3. isInit turns true only at
		/// the very end.
		/// </summary>
		private IEnumerator FirstInit()
		{
			Mission.Instance.FillArrays();
			CameraManager.BlockZooming = true;
			
			
			yield return new WaitForSeconds(1.3f);
			if(factions[1].Units.Count>0)
			{
				Vector3 pos = MapManager.Instance.GetPositionByCellIndex(factions[1].Units[0].MapPosition);
				
				CameraManager.Instance.OnEndCameraAutoMove+=CallWaitShowEnemies;
				
				// The +2 on z offsets the camera target from the enemy cell.
				CameraManager.Instance.MoveCameraToPosition(new Vector3(pos.x, pos.y, pos.z+2));
			}
			
			yield return new WaitForSeconds(CameraManager.Instance.CameraFocusSpeed*2 + m_EnemyShowTime);
			
			CameraManager.BlockZooming = false;
			
			m_isInit = true;
		}
		
		private float m_EnemyShowTime = 1f;
		
		private void CallWaitShowEnemies()
		{
			StartCoroutine(WaitShowEnemies());
		}
		
		private IEnumerator WaitShowEnemies()
		{
			yield return new WaitForSeconds(m_EnemyShowTime);
		}

		private Faction m_prevFact = Faction.Max;
		private bool m_FocusOnNextTurn = true;

		private void ZoomAfterShowPlacementTiles()
		{
			CameraManager.Instance.ZoomCameraToValue(19f,null);
		}

		private IEnumerator showObjectiveText()
		{
			float Offset = 1.0f;
			Vector3 pos = UIInfoBar.Instance.GUICamera.transform.position;
			pos.z += 15f;
			pos.y -= Offset;
			
			yield return new WaitForSeconds(0.5f); 
			GameObject missionObjText = null;
			missionObjText.transform.parent = UIInfoBar.Instance.GUICamera.transform;
			if ((float)Screen.width / (float)Screen.height > 1.35f)
			{
				missionObjText.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			}
			else
			{
				missionObjText.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
			}
			label = missionObjText.transform.GetChild(0).GetComponent<UILabel>();
			label.effectStyle = UILabel.Effect.Outline;
			label.effectDistance = new Vector2(2, 2);
			label.alpha = 0;
			iTween.MoveTo(missionObjText, iTween.Hash("position", new Vector3(pos.x, pos.y + Offset, pos.z), "time", 0.2f, "easetype", iTween.EaseType.linear));
			TweenAlpha.Begin(missionObjText, 0.2f, 1);
			
			yield return new WaitForSeconds(0.2f);
			yield return new WaitForSeconds(1.5f);
			
			iTween.MoveTo(missionObjText, iTween.Hash("position", new Vector3(pos.x, pos.y + Offset * 2, pos.z), "time", 0.2f, "easetype", iTween.EaseType.linear));
			TweenAlpha.Begin(missionObjText, 0.2f, 0);
			
			yield return new WaitForSeconds(0.2f);
			Destroy(missionObjText);
		}
		
		/// <summary>
		/// Checks UpdateRespawn against roundID+1 and waits `time` seconds after each unit it
		/// spawns. Once the loop ends, it drops every point whose IsUseless is true.
		/// </summary>
		private IEnumerator waitAndSpawn(float time, Faction faction){
			for (int i = 0; i < respPoints.Count; i++) 
			{
				RespawnPoint respPoint = respPoints[i];
				if (respPoint.unitToSpawn == null || respPoint.faction != faction || !respPoints[i].enabled)
				{
					continue;
				}
				if (respPoint.UpdateRespawn(roundID + 1))
				{
					AddSpawnedUnit(respPoint);
					yield return new WaitForSeconds(time);
				}
			}
			respPoints.RemoveAll(pt => pt.IsUseless);
		}
		
		/// <summary>
		/// Steps cyclically through factions starting after cur, wrapping from Max back to User. It
		/// stops at the first faction for which CheckUnitsWontSpawn returns true. If none does
		/// within factions.Length steps, it returns the faction it reached last.
		/// </summary>
		private Faction GetNextFaction(Faction cur)
		{
			Faction nextFaction = cur;
			for (int i = Instance.factions.Length; i != 0; i--) 
			{
				nextFaction = nextFaction + 1;
				if(nextFaction == Faction.Max)
				{
					nextFaction = Faction.User;
				}
				if(CheckUnitsWontSpawn(nextFaction))
				{
					break;
				}
			}
			return nextFaction;
		}
		
		/// <summary>
		/// Returns true when the faction still has units. It also returns true when the faction has
		/// none but owns a respawn point with NextSpawn equal to 1, or one whose startingFrom
		/// equals the current round. Otherwise it returns false.
		/// </summary>
		private bool CheckUnitsWontSpawn(Faction fact)
		{
			if(Instance.factions[(int)fact].Units.Count==0){
				for(int i=0;i<Instance.RespawnPoints.Count;i++){
					if(Instance.RespawnPoints[i].faction == fact){
						if(Instance.RespawnPoints[i].NextSpawn == 1 || Instance.RoundId == Instance.RespawnPoints[i].startingFrom){
							return true;
						}
					}
				}	
			}
			else{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Leaves at once when Mission.EnterToBattle is false.
		/// </summary>
		private IEnumerator StartNextTurn(Faction faction)
		{
			if(!Mission.EnterToBattle)
				yield break;

			// Set before anything else; the final wait loop holds the turn until
			// UpBattleRoundHandler clears this flag.
			m_UpBattleRoundSended = true;
			// The AI turn always saves the screen center. Another faction saves it only when it
			// repeats the faction of the previous call.
			if(faction != Faction.AI)
			{
				if(m_prevFact == faction)
				{
					m_PrevCameraPos = CameraManager.Instance.GetScreenCenter();
				}
			}
			else
			{
				m_PrevCameraPos = CameraManager.Instance.GetScreenCenter();
			}
			m_prevFact = faction;
			
			foreach(var bomb in Instance.BombsOnScene)
			{
				// Bombs that have detected no units block their tiles only during their owner's
				// turn and leave them free on other turns.
				if(bomb.DetectedUnitsCount <= 0)
				{
					var curObstacleType = faction == bomb.factionId ? bomb.ObstacleKind : ObstacleType.None;
					foreach (var tile in bomb.OccupiedTiles)
					{
						MapManager.Instance.SetCellObstacleType(tile, curObstacleType);
					}
				}
			}

			// If the mission status check fails, the turn stops here and no OnStartNextTurn is
			// raised.
			if (!Mission.Instance.CheckMissionStatus(null)) 
			{
				yield break;
			}
			
			List<int> objsFireDamageIDs = new List<int>();
			List<int> objsShellHoleDamageIDs = new List<int>();
			
			foreach (var unit in factions[(int)faction].Army)
			{
				unit.StartNextRound();
				if (unit.HaveRoundDamageType(RoundDamage.DamageType.Fire))
				{
					objsFireDamageIDs.Add(unit.Id);
				}
				if (unit.HaveRoundDamageType(RoundDamage.DamageType.ShellHole))
				{
					objsShellHoleDamageIDs.Add(unit.Id);
				}
			}
			
			// The flags are raised only when at least one unit has that damage type. The loop
			// below then waits until FireDamageRecivedHandler or ShellHoleDamageRecivedHandler
			// resets them.
			if (objsFireDamageIDs.Count > 0)
			{
				m_FireDamageDataSended = true;
			}
			if (objsShellHoleDamageIDs.Count > 0)
			{
				m_ShellHoleDamageDataSended = true;
			}
			
			// Polls every 0.2 seconds, in order: damage results, then heal result, then round
			// update.
			while(m_ShellHoleDamageDataSended || m_FireDamageDataSended)
			{
				yield return new WaitForSeconds(0.2f);
			}
			
			while(m_HealDataSended)
			{
				yield return new WaitForSeconds(0.2f);
			}
			
			while(m_UpBattleRoundSended)
			{
				yield return new WaitForSeconds(0.2f);
			}
			
			if (OnStartNextTurn != null)
			{
				OnStartNextTurn(faction);
			}
		}
		
		private static bool m_FireDamageDataSended = false;
		private static bool m_ShellHoleDamageDataSended = false;
		
		/// <summary>
		/// Each key is an object id as a decimal string, and its int value is the damage. A
		/// non-numeric key makes int.Parse throw, and an unregistered id makes GetObjectById throw.
		/// </summary>
		private static void DamageDataReciveHandler(SFSObject data)
		{
			string[] idKeys = data.GetKeys();
			for (int i=0; i<idKeys.Length; i++)
			{
				int curId = int.Parse(idKeys[i]);
				BaseObject obj = Instance.GetObjectById(curId);
				int dmg = data.GetInt(idKeys[i]);
				obj.DamagingObject.TakeDmg(obj, dmg);
			}
		}
		
		private static void FireDamageRecivedHandler(SFSObject data)
		{
			DamageDataReciveHandler(data);
			m_FireDamageDataSended = false;
		}
		
		private static void ShellHoleDamageRecivedHandler(SFSObject data)
		{
			DamageDataReciveHandler(data);
			m_ShellHoleDamageDataSended = false;
		}
		
		private static bool m_HealDataSended = false;
		
		/// <summary>
		/// Calls the pending end-of-heal callback once with null, clears it, then releases the heal
		/// wait in StartNextTurn.
		/// </summary>
		private void HealDataReciveHandler(SFSObject data)
		{
			if (m_EndHealHandler != null)
			{
				m_EndHealHandler(null);
				m_EndHealHandler = null;
			}
			m_HealDataSended = false;
		}
		
		private static bool m_UpBattleRoundSended = false;
		
		private void UpBattleRoundHandler(SFSObject data)
		{
			// Integer division, so a received round of 7 becomes roundID 3.
			roundID = data.GetInt("round")/2;
			m_UpBattleRoundSended = false;
		}
		#endregion
		
		#region Units Supporn
		public delegate void SuppornEndHealHandler(Unit unit);
		
		private SuppornEndHealHandler m_EndHealHandler;
		
		public bool GetSupportsHeal(SuppornEndHealHandler supportEndHealHandler)
		{
			return false;
		}

		public static int GetUnitParamWithLevelBonus(UnitInfoParams paramType, int paramValue, int unitLevel)
		{
			return paramValue + GetLevelBonusUnitParam(paramType, paramValue, unitLevel);
		}
		
		/// <summary>
		/// Returns only the bonus part. Example: Health 200 at a level with BonusHealthPercent 15
		/// gives RoundToInt(200*15/100) = 30, and GetUnitParamWithLevelBonus returns 230. Parameter
		/// types other than Health and Damage get no bonus.
		/// </summary>
		public static int GetLevelBonusUnitParam(UnitInfoParams paramType, int paramValue, int unitLevel)
		{
			switch (paramType)
			{
			case UnitInfoParams.Health :
				return Mathf.RoundToInt(paramValue * PlayerTables.GetShipInfo(unitLevel).BonusHealthPercent / 100f);
			case UnitInfoParams.Damage:
				return Mathf.RoundToInt(paramValue * PlayerTables.GetShipInfo(unitLevel).BonusAttackPercent / 100f);
			default:
				return 0;
			}
		}
		#endregion
		
		public void AddSpawn(RespawnPoint respPoint)
		{
			Point point = respPoint.MapPoint;
			
			if (point == Point.Unspecified)
			{
				Log.Warning(String.Format("No place to spawn new unit around cell: {0}", respPoint.MapPoint));
				return;
			}
			
			if (MapManager.Instance.CheckObstacle(point))
			{
				point = MapManager.Instance.GetCellNeighbourReachable(point, 
					respPoint.unitToSpawn.GetComponent<Unit>().MoveType);
			}
			
			// Registers the point and syncs it to the current roundID so later spawn checks count
			// from this round.
			if (respPoint != null)
			{
				respPoints.Add(respPoint);
				respPoint.UpdateRespawn(roundID);
			}
		}


		public void UserTurn(Faction fact){

			SelectPreviewUnit(fact);
			
			if(OnShowToolTipUserTurn != null)
			{
				OnShowToolTipUserTurn();
			}
		}
		
		/// <summary>
		/// Clears the hit-sound flag and the selection, makes the next faction current, then runs
		/// its turn start as a coroutine. CurFactionTurn changes before the waits in StartNextTurn
		/// finish.
		/// </summary>
		public void EndOfCurrnetTurn(){
			Unit.HitSoundIsPlaying = false;
			UnitViewController.Instance.UnSelectUnit();
			

			Faction nextFaction = GetNextFaction(CurFactionTurn);
			Instance.CurFactionTurn = nextFaction;
			
			StartCoroutine(StartNextTurn(nextFaction));
		}
		
		public void UpdateHealthBarPositions()
		{
			// Dead units and units without a health bar controller are skipped;
			// UpdateHealthBarRotations below does the same.
			foreach(var faction in factions)
			{
				foreach(var unit in faction.Army)
				{
					if (!unit.IsDead)
					{
						if (unit.HealthBarCntr != null)
						{
							unit.HealthBarCntr.UpdateHealthBarPos();
						}
					}
				}
			}
		}
		
		public void UpdateHealthBarRotations()
		{
			foreach(var faction in factions)
			{
				foreach(var unit in faction.Army)
				{
					if (!unit.IsDead)
					{
						if (unit.HealthBarCntr != null)
						{
							unit.HealthBarCntr.UpdateHealthBarRot();
						}
					}
				}
			}
		}
		
		public void SetRound(int round)
		{
			roundID = round;
		}
		

		public void SelectPreviewUnit(Faction faction)
		{
			Unit unit = null;
			if (unit != null)
			{
				if(FocusOnNextTurn)
				{
					if(m_PrevCameraPos != new Vector3(1000f, 1000f, 1000f))
					{
						CameraManager.Instance.MoveCameraToPosition(m_PrevCameraPos);
					}
					else
					{
						CameraManager.Instance.MoveCameraToPosition(MapManager.Instance.GetPositionByCellIndex(unit.MapPosition));
					}
				}
				UnitViewController.Instance.ShowUnitInfo(unit);
			}
		}
		#region Private Fields
		
		private Dictionary< UnitClassType, ObjectPool<ParticleSystem> > m_MuzzlesPools =
			new Dictionary< UnitClassType, ObjectPool<ParticleSystem> >();
		
		private ObjectPool<PopUpText> m_PopUpsPool = new ObjectPool<PopUpText>();
		private List<Bomb> m_BombsOnScene = new List<Bomb>();
		/// <summary>
		/// Registry of scene objects keyed by BaseObject.Id, filled in Start and by AddObject and
		/// read by the damage handler.
		/// </summary>
		private Dictionary<int, BaseObject> m_Objects = new Dictionary<int, BaseObject>();
		#endregion
	}
}
