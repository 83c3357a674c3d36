/*
 * Holds the state shared by all ships: name, type, levels, sail look, upgrade models and the move
 * budget per round. Move takes server move data, smooths a map path, optionally turns the ship in
 * place, then lets Update step along the path each frame. When the path ends, EndMove commits the
 * destination cell, runs the server's actions and map events, and finally calls the stored
 * callback. Sail colour and decal go into the material taken from the sail upgrade model, so Init
 * must set that model first.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

using melritec.unity.pirates.Battle.BattleObjects.Effects;
using melritec.unity.pirates.Battle.BattleObjects.Animations;

namespace melritec.unity.pirates.Battle.BattleObjects.Ships
{
	public abstract class Ship : BattleObjectHealth
	{
		/// <summary>
		/// Called with the ship once a move or rotation has finished.
		/// </summary>
		public delegate void EndOfTaskDelegate(Ship ship);

		/// <summary>
		/// Seconds spent on each segment of the smoothed path; a frame may cross several segments.
		/// </summary>
		public float TimeBetweenPoints = 0.01f;
		public float MoveRotationSpeed = 20;
		/// <summary>
		/// The largest roll in degrees, reached when the ship turns at a right angle to its path.
		/// </summary>
		public float MoveTurnAngle = 50;
		/// <summary>
		/// Turns smaller than this many degrees skip the in-place rotation, and updateRotation
		/// stops once the remaining angle falls to this value.
		/// </summary>
		public float NoMoveRotationMinAngle = 5;

		public float RotateSpeed = 1;

		public UnitMoveType MoveType;

		public GameObject UpgradesParent;

        public GameObject InfoParamsScreenPrefab;

		protected string m_ShipName;
		protected ShipTypes m_ShipType;
		protected int m_Experience;
		protected int m_BodyLevel;
		protected int m_SailLevel;
		protected int m_SailColor;
		protected int m_SailDecal;
		protected int m_SailDecalColor;
		protected int m_MoveRadius;
		/// <summary>
		/// Cells still available to move this round. It is zeroed on destruction and refilled in
		/// RestoreRoundSettings.
		/// </summary>
		protected int m_MoveRadiusLeft;
		
		public int MoveRadius
		{
			get
			{
				return m_MoveRadius;
			}
		}
		public int MoveRadiusLeft
		{
			get
			{
				return m_MoveRadiusLeft;
			}
		}

		public bool CanMove
		{
			get
			{
				return !IsDestroyed() && m_MoveRadiusLeft > 0;
			}
		}

		public ShipTypes ShipType
		{
			get
			{
				return m_ShipType;
			}
		}
		public int Experience
		{
			get
			{
				return m_Experience;
			}
		}
		public string ShipName
		{
			get
			{
				return m_ShipName;
			}
		}
		public int BodyLevel
		{
			get
			{
				return m_BodyLevel;
			}
		}
		public int SailLevel
		{
			get
			{
				return m_SailLevel;
			}
		}
		public int SailColor
		{
			get
			{
				return m_SailColor;
			}
		}
		public int SailDecal
		{
			get
			{
				return m_SailDecal;
			}
		}
		public int SailDecalColor
		{
			get
			{
				return m_SailDecalColor;
			}
		}

		/// <summary>
		/// Holds one upgrade model per UpgradeTypes value, indexed by that value.
		/// </summary>
		protected ShipUpgrade m_UpgradesInst = new ShipUpgrade();

		protected void Awake()
		{
			moveDirection = Constants.sUpDirection;
		}
		
		/// <summary>
		/// The flags set by MoveAfterRotate and Rotate decide which animation step runs each frame.
		/// </summary>
		protected virtual void Update()
		{
			if (m_UpdateMoving)
			{
				updateMoving();
			}
			if (m_UpdateRotation)
			{
				updateRotation();
			}
		}

		/// <summary>
		/// The ship walks movePath from its last point toward index 0. movePathStep is the index it
		/// is currently heading to.
		/// </summary>
		protected Vector3[] movePath;
		protected int movePathStep;
		protected Vector3 moveDirection;

		public void Init(int id, ObjectTypes objectType, Point mapPos, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq, string shipName, ShipTypes shipType, int exp, 
						int bodyLevel, int sailLevel, int moveRadius, int sailColor, int sailDecal, int sailDecalColor)
		{
			// The base Init runs first so id, position and health are in place before the ship
			// fields and models are set.
			Init(id, objectType, mapPos, level, health, currentHealth, expForDestroy, objectiveReq);
			m_ShipName = shipName;
			m_ShipType = shipType;
			m_Experience = exp;
			m_BodyLevel = bodyLevel;
			m_SailLevel = sailLevel;
			m_SailColor = sailColor;
			m_SailDecal = sailDecal;
			m_SailDecalColor = sailDecalColor;
			m_MoveRadius = moveRadius;

			SetUpgrade(UpgradeTypes.Body, bodyLevel);

			// The sail renderer's material must be captured before the three setters below write
			// into it.
			GameObject sailsUpgrade = SetUpgrade(UpgradeTypes.Sail, sailLevel);
			SetSailMaterial(sailsUpgrade.GetComponent<ShipSailsPlacement>().SailsRenderer.material);

			SetSailColor(ShipCustomizer.GetSailColorByID(sailColor, ShipType));
			SetDecal(ShipCustomizer.GetDecalByID(sailDecal, ShipType));
			SetDecalColor(ShipCustomizer.GetDecalColorByID(sailDecalColor, ShipType));
		}

		/// <summary>
		/// Holds at most one effect per bonus type. Add throws on a duplicate, and GetBonusEffect
		/// throws for an absent type, so check HasBonusEffect first.
		/// </summary>
		private Dictionary<BonusTypes, BonusEffect> m_BonusEffects = new Dictionary<BonusTypes, BonusEffect>();

		public void AddBonusEffect(BonusTypes bonusType, BonusEffect effect)
		{
			m_BonusEffects.Add(bonusType, effect);
			AddEffect((int)bonusType, effect);
		}
		public BonusEffect GetBonusEffect(BonusTypes bonusType)
		{
			return m_BonusEffects[bonusType];
		}
		public bool HasBonusEffect(BonusTypes bonusType)
		{
			return m_BonusEffects.ContainsKey(bonusType);
		}
		public void RemoveBonusEffect(BonusTypes bonusType)
		{
			// Removes the effect from this dictionary only, not the copy registered through
			// AddEffect.
			m_BonusEffects.Remove(bonusType);
		}
		public void SetMoveRadius(int radius)
		{
			m_MoveRadius = radius;
		}

		public void SetMoveRadiusLeft(int radius)
		{
			m_MoveRadiusLeft= radius;
		}
		public GameObject SetUpgrade(UpgradeTypes upgradeType, int upgradeLvl)
		{
			// Any model already in this slot is destroyed, so each upgrade type has only one model
			// at a time.
			if (m_UpgradesInst.Upgrades[(int)upgradeType] != null)
			{
				Destroy(m_UpgradesInst.Upgrades[(int)upgradeType]);
			}
			
			GameObject upgrade = PrefabsLibrary.Instance.GetShipUpgradePrefab(ShipType, upgradeType, upgradeLvl);
			GameObject inst = (GameObject)Instantiate(upgrade, UpgradesParent.transform.position, transform.rotation);
			inst.transform.parent = UpgradesParent.transform;
			// The scale is reset after parenting so that the parent's scale does not change the
			// model's size.
			inst.transform.localScale = Vector3.one;
			m_UpgradesInst.Upgrades[(int)upgradeType] = inst;

			return inst;
		}

		private Material m_SailsMaterial;

		public void SetSailMaterial(Material mat)
		{
			m_SailsMaterial = mat;
		}
		
		public void SetDecal(Texture texture)
		{
			// These shader property writes need m_SailsMaterial, which SetSailMaterial provides
			// during Init.
			m_SailsMaterial.SetTexture("_DecalTex", texture);
		}

		public void SetDecalColor(Color color)
		{
			m_SailsMaterial.SetColor("_DecalColor", color);
		}

		public void SetSailColor(Color color)
		{
			m_SailsMaterial.SetColor("_MainColor", color);
		}

		public Color GetSailColor()
		{
			return m_SailsMaterial.GetColor("_MainColor");
		}

		public void Move(ISFSObject moveData, EndOfTaskDelegate moveEnd)
		{
			int pointX = moveData.GetInt("pointX");
			int pointY = moveData.GetInt("pointY");
			m_DestPoint = new Point(pointX, pointY);
			// The destination and data are kept for EndMove, which moves the ship to that cell and
			// runs the data's actions.
			m_MoveData = moveData;
			
			Vector3[] outPath = MapManager.Instance.GetPathPosition(MapPosition, m_DestPoint, MoveType);

			Move(outPath, moveEnd);
		}

		public void Move(Vector3[] path, EndOfTaskDelegate moveEnd)
		{
			// A path with fewer than two points does nothing, and moveEnd is neither stored nor
			// called.
			if (path.Length < 2)
			{
				return;
			}
				
			Waypoint.CatmullRom(path, out movePath, 20);
		
			// Starts at the second-to-last point because updateMoving moves from step+1 to step.
			movePathStep = movePath.Length - 2;
			// Adds to any pending callbacks. EndMove calls them once and then clears them.
			mthMoveEnd += moveEnd;
		
			Vector3 forwardPathDir = movePath[movePathStep] - transform.position;
			Vector3 forwardShip = transform.forward;
			forwardPathDir.y = 0;
			forwardShip.y = 0;
		
			float rotAngle = Utils.Angle(forwardShip, forwardPathDir);
			// With the default minimum of 5, a 3° difference starts moving at once, while a 40°
			// difference first turns in place and then moves through the rotation callback.
			if (Mathf.Abs(rotAngle) >= NoMoveRotationMinAngle)
			{
				Rotate(rotAngle, MoveAfterRotate);
			}
			else
			{
				MoveAfterRotate(this);
			}
		}

		public override void RestoreRoundSettings()
		{
			if (!IsDestroyed())
			{
				base.RestoreRoundSettings();
				// Max keeps a larger leftover. For example, with a radius of 3, a leftover of 5
				// stays 5 and a leftover of 1 becomes 3.
				m_MoveRadiusLeft = Mathf.Max(m_MoveRadius, m_MoveRadiusLeft);
			}
		}

		public void SetMoveDirection(Vector3 dir)
		{
			moveDirection = dir;
			transform.rotation = Quaternion.LookRotation(dir);
		}
		
		protected void MoveAfterRotate(Ship ship)
		{
			m_UpdateMoving = true;
			GetShipAnimManager().StartMove();
			// The looping move sound is kept in a pool node so EndMove can stop it and free the
			// node.
			m_MoveSoundNode = AudioManager.Instance.PlayLoopSound(AudioManager.Instance.MoveSound);
		}

		protected void Rotate(float angle, EndOfTaskDelegate rotateEnd)
		{
			mthEndRotate = rotateEnd;
			m_RotateAngle = angle;
			// m_RotateAngle keeps the sign of the turn, and m_RotateAngleDest counts down the
			// unsigned amount left to turn.
			m_RotateAngleDest = Mathf.Abs(angle);
			m_UpdateRotation = true;			
			GetShipAnimManager().StartMove();
			AudioManager.Instance.Play(AudioManager.Instance.TurningSound);
		}

		protected void updateRotation()
		{			
			// Stops short by up to the minimum angle. With a 90° turn, RotateSpeed 1 and frames of
			// 0.02 s, each frame turns 1.8°, and the turn stops after about 86.4°. The Slerp in
			// updateMoving removes the remainder.
			if (m_RotateAngleDest <= NoMoveRotationMinAngle)
			{
				m_UpdateRotation = false;
				m_RotateAngle = 0;
				moveDirection = transform.forward;
				EndRotate();
			}
            else
			{
				float add = m_RotateAngle * Time.deltaTime * RotateSpeed;
				m_RotateAngleDest = Mathf.Max(m_RotateAngleDest - Mathf.Abs(add), 0);
				transform.rotation *= Quaternion.Euler(0, add, 0);

                healthController.UpdateHealthBarRot();
            }
		}

		protected void EndRotate()
		{
			GetShipAnimManager().StopMove();
			if (mthEndRotate != null)
			{
				// The callback is cleared before it runs, so it can start a new rotation without
				// that rotation's callback being wiped.
				EndOfTaskDelegate md = mthEndRotate;
				mthEndRotate = null;
				md(this);
			}
		}

        public EndOfTaskDelegate mthMoveEnd;
		public EndOfTaskDelegate mthEndRotate;
		
		private bool m_UpdateRotation;
		private float m_RotateAngle;
		private float m_RotateAngleDest;

		private bool m_UpdateMoving;
		private float m_Time;
		private float m_OldRotate = 0;
		private ObjectPool<AudioSource>.Node m_MoveSoundNode;

		private Point m_DestPoint;
		private ISFSObject m_MoveData;
		
		private GameObject m_DebrisObj;

		protected void updateMoving()
		{	
			Vector3 forwardPathDir = movePath[movePathStep] - transform.position;
			Vector3 forwardShip = transform.forward;
			forwardPathDir.y = 0;
			forwardShip.y = 0;
			
			// The position blends from point step+1 to point step by the share of the segment time
			// that has passed.
			transform.position = Vector3.Lerp(movePath[movePathStep + 1], movePath[movePathStep], m_Time / TimeBetweenPoints);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(forwardPathDir), Time.deltaTime * MoveRotationSpeed);
			
			Vector3 cross = Vector3.Cross(forwardShip, forwardPathDir.normalized);
			// cross.y grows with the sine of the turn toward the next point, so a 30° turn with
			// MoveTurnAngle 50 aims for about 25° of roll, smoothed from the previous frame's
			// value.
			float rot = Mathf.Lerp(m_OldRotate, cross.y * MoveTurnAngle, Time.deltaTime * MoveRotationSpeed);
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, rot);
			
			m_OldRotate = rot;
			
			m_Time += Time.deltaTime;
			if (m_Time >= TimeBetweenPoints)
			{
				// Skips as many segments as the frame covered. For example, with 0.01 s segments
				// and m_Time at 0.035, inc is 3, movePathStep drops by 3 and 0.005 s carries over.
				int inc = (int)(m_Time / TimeBetweenPoints);
				m_Time -= TimeBetweenPoints * inc;
				if (movePathStep >= inc)
				{
					movePathStep -= inc;
				}
				else
				{
					// Once fewer segments remain than were crossed, the ship snaps to the final
					// point and the move ends.
					m_UpdateMoving = false;
					m_Time = 0;
					
					transform.position = movePath[0];
					
					EndMove(m_MoveData);
					m_MoveData = null;
				}
			}

            healthController.UpdateHealthBarPos();
        }

		public abstract ShipAnimationManager GetShipAnimManager();

		protected virtual void EndMove(ISFSObject data)
		{
			GetShipAnimManager().StopMove();

			m_MoveSoundNode.Obj.Stop();
			m_MoveSoundNode.Obj.loop = false;
			// Returns the looping sound's node to the pool after stopping the sound and clearing
			// its loop flag.
			m_MoveSoundNode.SetFree();
			
			// The destination cell is committed before actions and events run, so they see the
			// ship at its new cell.
			SetPosition(m_DestPoint);
			
			if (data.ContainsKey("actions"))
			{
                ISFSArray actions = data.GetSFSArray("actions");

				foreach (SFSObject action in actions)
				{
					DoAction(action);
				}
			}

			if (data.ContainsKey("mapEvents"))
			{
				ISFSArray mapEvents = data.GetSFSArray("mapEvents");

				foreach (SFSObject mapEvent in mapEvents)
				{
					// Each map event is dispatched to the battle object named by "targetID" with
					// its "eventType".
					int targetId = mapEvent.GetInt("targetID");
                    BattleObject targetObj = GetPlayer().PlayerBattle.GetBattleObject(targetId);
					string eventType = mapEvent.GetUtfString("eventType");
					targetObj.DoEvent(eventType, mapEvent);
				}
			}
			
			// The move callback runs last, once the actions and events are done, and is cleared
			// before it is called.
			if (mthMoveEnd != null)
			{
				EndOfTaskDelegate md = mthMoveEnd;
				mthMoveEnd = null;
				md(this);
			}
		}

		public virtual void SetPosition(Point pt)
		{
			// The battle map records the move before MapPosition changes. The Scout relies on this
			// when it overrides this method.
			BattleMapManager.BattleInstance.MoveObject(this, pt);
			MapPosition = pt;
		}

		public override void DoEvent(string eventType, ISFSObject data)
		{
			switch (eventType)
			{
				// "mapObj" is the only event a ship handles: it runs the map object's action with
				// this player's battle. Other event types are ignored.
				case "mapObj":
					int mapObjId = data.GetInt("id");
                    MapObject mapObj = GetPlayer().PlayerBattle.GetMapObject(mapObjId);
                    mapObj.DoAction(GetPlayer().PlayerBattle, data);
					break;
			}
		}

		protected override void DestroyTarget()
		{
			// Zeroing the remaining move radius first keeps the ship from moving before the base
			// destroy runs.
			m_MoveRadiusLeft = 0;
			base.DestroyTarget();		
			GetShipAnimManager().Destroy();

			AudioManager.Instance.Play(AudioManager.Instance.ShipDestroySound);
		}

		public override AnimationManager GetAnimationManager()
		{
			return GetShipAnimManager();
		}
	}
}
