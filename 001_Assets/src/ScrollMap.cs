/*
 * Drags a region map sideways with the mouse, lets it coast after release, and eases it onto
 * chosen missions, keeping it inside clamp limits. Init reads saved player progress to pick a
 * target single mission and a target bonus mission, then jumps the map to one of them. Each frame,
 * Update moves the transform in one of three modes: dragging, momentum or smooth focus. After each
 * move it re-clamps the position, leapfrogs the two decoration objects in Obj, and shows or hides
 * the buttons for off-screen targets. Region changes pair this map with NextRegion's map through
 * one-shot OnMapShow/OnMapHide handlers, which HandleEvents fires and then clears.
 */
using UnityEngine;

public class ScrollMap : MonoBehaviour
{
	public UIWidget MapWidget;

	public melritec.unity.pirates.island.SelectMissionRegion CurrentRegion;
	public melritec.unity.pirates.island.SelectMissionRegion NextRegion;


	public GameObject BG;
	/// <summary>
	/// IncreasePosition and DecreasePosition use only indices 0 and 1, so two decoration objects
	/// are needed.
	/// </summary>
	public GameObject[] Obj;

	private Vector3 m_leftBorder;
	private Vector3 m_rightBorder;
	private Vector3 m_mouseWorld = Vector3.zero;
	
	private float m_MouseDeltaX;
	private bool m_scrollMap = false;
	private BoxCollider col;

	private bool m_MomentumMovement;

	/// <summary>
	/// Coasting lasts this many seconds, with the speed lerped from the release speed down to zero.
	/// </summary>
	private float m_MomentumTotalTime = 0.2f;
	private float m_MapPrevXPos;
	private float m_MapScrollSpeed;
	private float m_CurMomentumTime;
	private float m_MomentumStartSpeed;

	/// <summary>
	/// When the map drifts this far from m_BasePosition, one decoration object is shifted by
	/// m_Offset and the base moves one step.
	/// </summary>
	private float m_StepLentgth = 3500;
	private float m_Offset = 3300;

	/// <summary>
	/// Local x that the decoration layout was last aligned to; Init resets it to MapStartPosition.
	/// </summary>
	private float m_BasePosition;
	
	/// <summary>
	/// The object IncreasePosition moves next; DecreasePosition moves the one before it.
	/// </summary>
	private int m_MovingIndex;

	/// <summary>
	/// Direction of the last leapfrog; a reversal moves an object back at once, without waiting for
	/// a full step.
	/// </summary>
	private bool m_MoveLeft = true;

	private bool m_IsActive;

	private melritec.unity.pirates.RegionTypes m_CurRegion;

	private bool m_SmoothFocus;
	private float m_TotalSmoothFocusTime = 0.5f;
	private float m_CurTime;

	private Vector3 m_SmoothFocusStartPosition = Vector3.zero;
	private Vector3 m_SmoothFocusDestPosition = Vector3.zero;
	/// <summary>
	/// Vector3.one means not yet computed; IsOnScreen fills each of these once from the camera.
	/// </summary>
	private Vector3 m_ScreenCenter = Vector3.one;
	private Vector3 m_ScreenLeft = Vector3.one;
	private Vector3 m_ScreenRight = Vector3.one;


	private melritec.unity.pirates.island.BaseMissionItem m_TargetSingleMission;
	private melritec.unity.pirates.island.BaseMissionItem m_TargetBonusMission;



	/// <summary>
	/// HandleEvents clears both events after firing them, so each subscription runs once.
	/// </summary>
	public delegate void ChangeRegionHandler  ();
    public event ChangeRegionHandler OnMapHide;
	public event ChangeRegionHandler OnMapShow;


	public bool SetActive
	{
		set
		{
			m_IsActive = value;
		}
	}


	public GameObject TargetSingleMission
	{
		get
		{
			// Init sets this target to null for regions before the player's current one.
			return m_TargetSingleMission.gameObject;
		}
	}


	public GameObject TargetBonusMission
	{
		get
		{
			return m_TargetBonusMission.gameObject;
		}
	}
	
	
	void Awake()
	{
		// Screen edges at mid-height in world space, read once; CheckCameraOnBorder compares the
		// collider bounds with them.
		m_leftBorder = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ViewportToWorldPoint( new Vector3( 0, 0.5f, 0) );
		m_rightBorder = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ViewportToWorldPoint( new Vector3( 1, 0.5f, 0) );
		col =  gameObject.GetComponentInChildren<BoxCollider>();
	}


	/// <summary>
	/// The decoration reset must come before any FocusOn call, because
	/// CalculateDecorationToPosition leapfrogs from this layout.
	/// </summary>
	public void Init() 
	{

		m_BasePosition =  melritec.unity.pirates.island.SelectMission.Instance.MapStartPosition;

		// Start layout matching m_MovingIndex 0: object 0 at x 0 and object 1 at x 2000.
		Obj[0].transform.localPosition = new Vector3(0, Obj[0].transform.localPosition.y, Obj[0].transform.localPosition.z);
		Obj[1].transform.localPosition = new Vector3(2000, Obj[1].transform.localPosition.y, Obj[1].transform.localPosition.z);

		m_MovingIndex = 0;
		m_CurRegion = CurrentRegion.RegionType;

		// For regions ahead of the player's progress, no targets are picked, and
		// DetectTargetsPositions hides both buttons.
		if (m_CurRegion > melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.RegionType)
		{
			DetectTargetsPositions();
			return;
		}

		// For example, 4 open single missions and 1 open boss mission give index 5 into
		// SingleMissions.
		int missionIndex = melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.SingleMissionsOpen +melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.BossMissionsOpen;

		if (melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.RegionFinished)
		{
			missionIndex = CurrentRegion.SingleMissions.Count -1;
		}

		int bonusMissionIndex = -1;
		
		// The loop overwrites the index, so the last open bonus mission in list order wins.
		foreach (melritec.unity.pirates.island.BonusMissionItem bitem in melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions)
		{
			if (bitem.IsOpen)
			{
				bonusMissionIndex = bitem.MissionIndex;
			}
		}
		
		m_TargetSingleMission = melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].SingleMissions[missionIndex];
		
		if (bonusMissionIndex >=0)
		{
			// MissionIndex is used as one-based here: MissionIndex 2 selects BonusMissions[1].
			m_TargetBonusMission = melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions[bonusMissionIndex-1];
		}

		// In regions the player has already passed, there is no single target, and the first bonus
		// mission is the target.
		if (m_CurRegion < melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.RegionType)
		{
			m_TargetSingleMission = null;
			m_TargetBonusMission = melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions[0];
		}

		// The saved value is a bonus-mission number counted across all regions, or -1 when no
		// value is stored.
		int lastWinedBonusMissionIndex = PlayerPrefs.GetInt(melritec.unity.pirates.SelectMissionPath.BONUS_MISSION_WIN_KEY  + m_CurRegion, -1);
		
		// A stored 0 takes the same path as a missing key.
		if (lastWinedBonusMissionIndex > 0)
		{
			// Converts the number to a region-local one. If the per-region count were 3, region 2
			// with a saved 8 gives 2, which selects BonusMissions[1].
			lastWinedBonusMissionIndex -= (int)m_CurRegion * melritec.unity.pirates.playerData.RegionData.BONUS_MISSIONS_IN_REGION_COUNT;

			if(melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions[lastWinedBonusMissionIndex - 1].IsOpen)
			{
				m_TargetBonusMission = melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions[lastWinedBonusMissionIndex - 1];
				
				FocusOnBonusMission(lastWinedBonusMissionIndex - 1);
			}
			else
			{
				if (m_CurRegion == melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.RegionType)
				{
					FocusOnMission(missionIndex);
				}
				else
				{
					FocusOnBonusMission(0);
				}
			}
		}
		else
		{
			if (m_CurRegion == melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.RegionType)
			{
				FocusOnMission(missionIndex);				
			}
			else
			{
				FocusOnBonusMission(0);
			}
		}
	}
	
	/// <summary>
	/// Stops this map's input, activates and loads the next region's map, places it slideStep to
	/// the right of this one, and passes both positions to ChangeRegion. When HandleEvents later
	/// fires the events, the next map re-inits and this map hides.
	/// </summary>
	public void SlideRegionForward (float slideStep)
	{
		m_IsActive = false;
		
		NextRegion.ScrollMapManager.gameObject.SetActive(true);
		NextRegion.LoadData();
		
		NextRegion.ScrollMapManager.transform.localPosition = new Vector3(transform.localPosition.x + slideStep, NextRegion.ScrollMapManager.transform.localPosition.y, NextRegion.ScrollMapManager.transform.localPosition.z);

		// Subscribed on the next map's own event, so its Init runs when it is shown.
		NextRegion.ScrollMapManager.OnMapShow += this.NextRegion.ScrollMapManager.OnMapShowHandler;
		this.OnMapHide += OnMapHideHandler;

		NextRegion.ScrollMapManager.enabled = true;
		
		melritec.unity.pirates.island.SelectMission.Instance.ChangeRegion(this, - slideStep +  melritec.unity.pirates.island.SelectMission.Instance.MapStartPosition, melritec.unity.pirates.island.SelectMission.Instance.MapStartPosition);
	}
	
	/// <summary>
	/// Reverse slide: disables the next map, reactivates this one slideStep to its left, and queues
	/// the next map's hide and this map's show and Init.
	/// </summary>
	public void SlideRegionBackward (float slideStep)
	{
		NextRegion.ScrollMapManager.m_IsActive = false;

		CurrentRegion.SelectCurrentMission();

		gameObject.SetActive(true);
		
		transform.localPosition = new Vector3(NextRegion.ScrollMapManager.transform.localPosition.x - slideStep, transform.localPosition.y, transform.localPosition.z);
		
		NextRegion.ScrollMapManager.OnMapHide += NextRegion.ScrollMapManager.OnMapHideHandler;
		this.OnMapShow += OnMapShowHandler;

		melritec.unity.pirates.island.SelectMission.Instance.ChangeRegion(this, melritec.unity.pirates.island.SelectMission.Instance.MapStartPosition , melritec.unity.pirates.island.SelectMission.Instance.MapStartPosition + slideStep);

	}
	

	
	/// <summary>
	/// OnMapHide fires before OnMapShow; both events are nulled so a later call does nothing until
	/// new subscriptions are made.
	/// </summary>
	public void HandleEvents()
	{
		if (OnMapHide!=null)
		{
			OnMapHide();
			OnMapHide = null;
		}
		
		if (OnMapShow!=null)
		{
			OnMapShow();
			OnMapShow = null;
		}

	}
	

	public void OnMapShowHandler()
	{
		SetActive = true;
		Init();
	}
	
	
	void OnMapHideHandler()
	{
		gameObject.SetActive(false);
	}

	
	void Update ()
	{
		if (!m_IsActive)
		{
			return;
		}

		// A press starts a drag only when the ray hits a collider tagged Map, and any press on the
		// map stops coasting.
		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			
			if (Physics.Raycast(ray, out hit) && hit.collider.tag == "Map")
			{
				if (m_MomentumMovement)
				{
					m_MomentumMovement = false;
					m_CurMomentumTime = 0;
				}
				
				m_mouseWorld = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ScreenToWorldPoint (Input.mousePosition);
				// The offset keeps the grabbed point under the cursor for the rest of the drag.
				m_MouseDeltaX = gameObject.transform.position.x - m_mouseWorld.x;
				m_scrollMap = true;
			}
		}
		
		if(Input.GetMouseButton(0) && m_scrollMap)
		{

			m_MapPrevXPos = gameObject.transform.position.x;
			
			// Moves to the previous frame's sampled mouse position, then samples the new one, so
			// the map trails the cursor by one frame.
			gameObject.transform.position = new Vector3(m_mouseWorld.x + m_MouseDeltaX, gameObject.transform.position.y, gameObject.transform.position.z);
			
			m_mouseWorld = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ScreenToWorldPoint (Input.mousePosition);

		    CheckCameraOnBorder();

			// Per-frame x change after clamping; it becomes the coasting start speed on release.
			m_MapScrollSpeed = gameObject.transform.position.x - m_MapPrevXPos;

			CalculateDecoration ();

			DetectTargetsPositions();
		}
		
		if(Input.GetMouseButtonUp(0))
		{
            // A release without a drag zeroes the speed, so a stale speed cannot start coasting.
            if (m_scrollMap)
            {
                m_scrollMap = false;
            }
            else 
			{
				m_MapScrollSpeed = 0;
			}

			if (m_MapScrollSpeed!=0)
			{
				m_MomentumStartSpeed = m_MapScrollSpeed;
				m_MomentumMovement = true;
			}
		}
		
		if (m_MomentumMovement)
		{
		CheckCameraOnBorder();
		// The step is per frame and is not scaled by deltaTime.
		gameObject.transform.Translate(new Vector3 (m_MapScrollSpeed, 0));

		// For example, a start speed of 30 with 0.1 of 0.2 seconds elapsed gives 15.
		m_MapScrollSpeed = Mathf.Lerp(m_MomentumStartSpeed, 0, m_CurMomentumTime / m_MomentumTotalTime);

		CalculateDecoration ();
		
		DetectTargetsPositions();
		
		m_CurMomentumTime += Time.deltaTime;
		
		if (m_CurMomentumTime >= m_MomentumTotalTime)
		{
		CheckCameraOnBorder();
		m_MomentumMovement = false;
		m_CurMomentumTime = 0;
		}
		}


		if (m_SmoothFocus)
		{
			m_CurTime += Time.deltaTime;

		// Lerp clamps t at 1, so the last frame lands exactly on the destination.
		transform.position = Vector3.Lerp (m_SmoothFocusStartPosition, m_SmoothFocusDestPosition, m_CurTime / m_TotalSmoothFocusTime);

		CheckCameraOnBorder ();
		
		CalculateDecoration ();
			
			
		if (m_CurTime >= m_TotalSmoothFocusTime)
		{
		CheckCameraOnBorder();

		m_SmoothFocus = false;

		m_CurTime = 0;

		DetectTargetsPositions();
		}
		}
	}


	/// <summary>
	/// Applies at most one leapfrog per call. Base 0 and local x -3500 give a difference of 3500,
	/// so the base becomes -3500 and the current object moves +3300.
	/// </summary>
	void CalculateDecoration ()
	{
	
			float coordDif = m_BasePosition - transform.localPosition.x ;
			
			if (coordDif > 0)
			{
			if (coordDif >= m_StepLentgth)
			{
			m_BasePosition -= m_StepLentgth;
			m_MoveLeft = true;
			IncreasePosition();
			}
			// After the first branch m_MoveLeft is already true, so a single call never shifts
			// twice here.
			if (m_MoveLeft == false)
			{
			m_MoveLeft = true;
			IncreasePosition();
			}
			}
			else if (coordDif < 0)
			{
			if (coordDif <= -m_StepLentgth)
			{
			m_BasePosition += m_StepLentgth;
			m_MoveLeft = false;
			DecreasePosition();
			}
			if (m_MoveLeft == true)
			{
			m_MoveLeft = false;
			DecreasePosition();
			}
			}
			
	}


	/// <summary>
	/// Applies several leftward steps at once after a jump. A difference of 7400 gives 2 steps; the
	/// int cast truncates, so negative or partial differences give none.
	/// </summary>
	void CalculateDecorationToPosition ()
	{
		float coordDif = m_BasePosition - transform.localPosition.x;

		int multiplier = (int)(coordDif / m_StepLentgth);

		for (int i=0; i<multiplier; i++)
		{
			m_BasePosition -= m_StepLentgth;
			m_MoveLeft = true;
			IncreasePosition();
		}
	}
	
	
	/// <summary>
	/// Moves the current object forward, then advances the index 0→1→0.
	/// </summary>
	void IncreasePosition ()
	{
		Vector3 pos = Obj[m_MovingIndex].transform.localPosition;
		pos.x += m_Offset;
		Obj[m_MovingIndex].transform.localPosition = pos;
		m_MovingIndex ++;
		if(m_MovingIndex > 1)
		{
			m_MovingIndex = 0;
		}
	}
	
	/// <summary>
	/// Steps the index back first and then moves that object, which reverses the last
	/// IncreasePosition.
	/// </summary>
	void DecreasePosition ()
	{
		m_MovingIndex --;
		if(m_MovingIndex < 0)
		{
			m_MovingIndex = 1;
		}
		Vector3 pos = Obj[m_MovingIndex].transform.localPosition;
		pos.x -= m_Offset;
		Obj[m_MovingIndex].transform.localPosition = pos;
	}





/// <summary>
/// Mathf.Clamp takes min then max, so ClampMapEndPosition is the lower limit; coasting or focusing
/// that reaches a limit is stopped.
/// </summary>
void CheckCameraOnBorder()
{

	transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x,  melritec.unity.pirates.island.SelectMission.Instance.ClampMapEndPosition,  melritec.unity.pirates.island.SelectMission.Instance.ClampMapStartPosition), transform.localPosition.y, transform.localPosition.z);

	if (m_MomentumMovement)
		{
		if (transform.localPosition.x <= melritec.unity.pirates.island.SelectMission.Instance.ClampMapEndPosition || transform.localPosition.x >= melritec.unity.pirates.island.SelectMission.Instance.ClampMapStartPosition)
			{
			m_MomentumMovement = false;
			m_MapScrollSpeed = 0;
			}
		}


	if (m_SmoothFocus)
    {
    	if (transform.localPosition.x <= melritec.unity.pirates.island.SelectMission.Instance.ClampMapEndPosition || transform.localPosition.x >= melritec.unity.pirates.island.SelectMission.Instance.ClampMapStartPosition)
    	{
    	m_SmoothFocus = false;
    	m_CurTime = 0;
		    DetectTargetsPositions();
    	}
	}


	// The collider's left edge is inside the screen, so empty space shows: the drag ends and the
	// map tweens back.
	if (col.bounds.min.x > m_leftBorder.x)
	{
		if (m_MomentumMovement)
		{
			m_MomentumMovement = false;
		}

		m_scrollMap = false;
		MoveMapBack (new Vector3( melritec.unity.pirates.island.SelectMission.Instance.MapStartPosition, 0, transform.localPosition.z));
	}
	
	// Same check for the right edge.
	if (col.bounds.max.x < m_rightBorder.x)
	{
		if (m_MomentumMovement)
		{
			m_MomentumMovement = false;
		}

		m_scrollMap = false;
		MoveMapBack (new Vector3(melritec.unity.pirates.island.SelectMission.Instance.MapEndPosition, 0, transform.localPosition.z));
	}
}
	
	/// <summary>
	/// The incoming x is replaced by the current x clamped to MapEnd/MapStart; callers pass y as 0.
	/// The tween is linear, local and takes 5.5 seconds.
	/// </summary>
	void MoveMapBack (Vector3 pos)
{
	pos.x = Mathf.Clamp(transform.localPosition.x,  melritec.unity.pirates.island.SelectMission.Instance.MapEndPosition,  melritec.unity.pirates.island.SelectMission.Instance.MapStartPosition);

	melritec.unity.iTweens.iTween.MoveTo(gameObject, melritec.unity.iTweens.iTween.Hash ("position", pos, "time", 5.5f, "easetype", melritec.unity.iTweens.iTween.EaseType.linear, "islocal", true));

}





/// <summary>
/// Both buttons are hidden here; DetectTargetsPositions sets them again once the focus ends.
/// </summary>
public void SmoothFocusAndSelectOnSingleMission()
{
	SmoothFocusOnSingleMission();

	melritec.unity.pirates.island.SelectMission.Instance.SelectSingleMissionButton.gameObject.SetActive(false);
	melritec.unity.pirates.island.SelectMission.Instance.SelectBonusMissionButton.gameObject.SetActive(false);
	
	m_TargetSingleMission.Select();
	m_TargetSingleMission.ShowInfo();
}

public void SmoothFocusAndSelectOnBonusMission()
{
	SmoothFocusOnBonusMission();

	melritec.unity.pirates.island.SelectMission.Instance.SelectSingleMissionButton.gameObject.SetActive(false);
	melritec.unity.pirates.island.SelectMission.Instance.SelectBonusMissionButton.gameObject.SetActive(false);
	
	m_TargetBonusMission.Select();
	m_TargetBonusMission.ShowInfo();
}

	public void SmoothFocusOnSingleMission()
	{
	
	m_SmoothFocusDestPosition = MissionFocusPosition(m_TargetSingleMission.transform.position);
	m_SmoothFocusStartPosition = transform.position;
	m_SmoothFocus = true;
	}


	public  void SmoothFocusOnBonusMission()
	{
	// Falls back to the single mission when there is no bonus target.
	m_SmoothFocusDestPosition = MissionFocusPosition(m_TargetBonusMission != null ? m_TargetBonusMission.transform.position : m_TargetSingleMission.transform.position);
	m_SmoothFocusStartPosition = transform.position;
	m_SmoothFocus = true;
	}


	public  void FocusOnMission(int missionIndex)
	{
	// Only indices above 5 move the map; lower indices leave it where it is.
	if (missionIndex > 5)
	{
	transform.position = MissionFocusPosition(melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].SingleMissions[missionIndex].transform.position);	
	
	transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x,  melritec.unity.pirates.island.SelectMission.Instance.ClampMapEndPosition,  melritec.unity.pirates.island.SelectMission.Instance.ClampMapStartPosition), transform.localPosition.y, transform.localPosition.z);
	CalculateDecorationToPosition ();
		DetectTargetsPositions();
	}
	}


	public  void FocusOnBonusMission(int missionIndex)
	{
	// Index 0 leaves the map in place but is still selected and shown below.
	if (missionIndex > 0)
	{
	transform.position = MissionFocusPosition(melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions[missionIndex].transform.position);
	transform.localPosition = new Vector3(Mathf.Clamp(transform.localPosition.x,  melritec.unity.pirates.island.SelectMission.Instance.ClampMapEndPosition,  melritec.unity.pirates.island.SelectMission.Instance.ClampMapStartPosition), transform.localPosition.y, transform.localPosition.z);
	CalculateDecorationToPosition ();
	}	
	
	melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions[missionIndex].Select();
	melritec.unity.pirates.island.SelectMission.Instance.Regions[(int)m_CurRegion].BonusMissions[missionIndex].ShowInfo();
	
	DetectTargetsPositions();
	}


	/// <summary>
	/// Skipped during smooth focus; the end of the focus calls it again.
	/// </summary>
	void DetectTargetsPositions()
	{
		if (m_SmoothFocus)
		{
			return;
		}
		
		if (m_CurRegion > melritec.unity.pirates.GameSettings.Instance.Player.PlayerMissionsData.RegionType)
		{
			melritec.unity.pirates.island.SelectMission.Instance.SelectBonusMissionButton.gameObject.SetActive(false);
			melritec.unity.pirates.island.SelectMission.Instance.SelectSingleMissionButton.gameObject.SetActive(false);
			return;
		}
		
		if (m_TargetSingleMission != null)
		{
			
			if (!IsOnScreen(m_TargetSingleMission.transform.position))
			{
				melritec.unity.pirates.island.SelectMission.Instance.SelectSingleMissionButton.gameObject.SetActive(true);
				// Passes true when the mission lies right of the screen.
				melritec.unity.pirates.island.SelectMission.Instance.SetSingleMissionPosition((m_TargetSingleMission.transform.position.x > m_ScreenRight.x) ? true : false);
			}
			else
			{
				melritec.unity.pirates.island.SelectMission.Instance.SelectSingleMissionButton.gameObject.SetActive(false);
			}
		}
		
		if (m_TargetBonusMission != null)
		{
			
			if(!IsOnScreen(m_TargetBonusMission.transform.position))
			{
				melritec.unity.pirates.island.SelectMission.Instance.SelectBonusMissionButton.gameObject.SetActive(true);
				// Passes true when the mission lies left of the screen.
				melritec.unity.pirates.island.SelectMission.Instance.SetBonusMissionPosition((m_TargetBonusMission.transform.position.x < m_ScreenLeft.x) ? true : false);
			}
			else
			{
				melritec.unity.pirates.island.SelectMission.Instance.SelectBonusMissionButton.gameObject.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Returns the map position moved by the distance from screen centre to the mission. With the
	/// centre at x 0 and the mission at x 4 on the same y, the distance is 4 and the direction is
	/// -1, so the map moves to x-4. Only z is equalized, so any y gap adds to the distance.
	/// </summary>
	Vector3 MissionFocusPosition( Vector3 missionPos)
	{
		Vector3 cameraFocus = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
		
		cameraFocus = new Vector3(cameraFocus.x, cameraFocus.y, missionPos.z);
		
		float distance = Vector3.Distance(cameraFocus, missionPos);

		int directionMultiplier = 1;
		
		if((cameraFocus - missionPos).normalized.x < 0)
		{ 
			directionMultiplier *= -1;
		}
		
		return new Vector3(transform.position.x + directionMultiplier*distance, transform.position.y, transform.position.z);
	}

	bool IsOnScreen(Vector3 pos)
	{
		
		// Each edge is cached on the first call, with that call's pos.z; later calls compare only
		// x.
		if (m_ScreenCenter == Vector3.one)
		{
			m_ScreenCenter = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
			m_ScreenCenter = new Vector3(m_ScreenCenter.x, m_ScreenCenter.y, pos.z);
		}
		
		if (m_ScreenLeft == Vector3.one)
		{
			m_ScreenLeft = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ViewportToWorldPoint(new Vector3(0f, 0.5f, 0));
			m_ScreenLeft = new Vector3(m_ScreenLeft.x, m_ScreenLeft.y, pos.z);
		}
		
		if (m_ScreenRight == Vector3.one)
		{
			m_ScreenRight = melritec.unity.pirates.ui.island.IslandUIManager.Instance.cam.ViewportToWorldPoint(new Vector3(1f, 0.5f, 0));
			m_ScreenRight = new Vector3(m_ScreenRight.x, m_ScreenRight.y, pos.z);
		}
		
		
		if (pos.x > m_ScreenLeft.x && pos.x < m_ScreenRight.x)
		{
			return true;
		}
		
		return false;
	}
}
