/*
 * Helpers for tutorial hints: a lazily created singleton that shows arrows, a pointing hand and a
 * tutorial character window. GUI and in-game arrows are handed to TutorialScreen. ShowArrowInCell
 * and ShowTutorialHand create an object held in m_TutorialMovingObject, which Update moves back
 * and forth between two stored positions. Only one moving object is tracked at a time, and the
 * hide methods stop that motion and destroy it. The character window is also kept in one field and
 * reused while its screen anchor is unchanged.
 */
using System;
using System.Collections;

using UnityEngine;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;
using melritec.unity.pirates.ui.shipManager;
using melritec.unity.pirates.tutorial;

namespace melritec.unity.pirates.island.tutorial
{
	class UnImplementedModuleFinishEventException : Exception
	{
		/// <summary>
		/// The message wraps the given module name in a fixed sentence about a missing finish
		/// event.
		/// </summary>
		public UnImplementedModuleFinishEventException(string message):base(string.Format("Finish event is null in moduele {0}",message))
		{}

	}
	public class TutorialUtils : MonoBehaviour
	{
		private static TutorialUtils m_Instance = null;
		
		public static TutorialUtils Instance
		{
			get
			{
				// The first access instantiates the prefab from PrefabsLibrary and caches its
				// component; later accesses reuse it.
				if(m_Instance == null)
				{
					GameObject obj = (GameObject)Instantiate(PrefabsLibrary.Instance.TutorialUtilsPrefab);
					m_Instance = obj.GetComponent<TutorialUtils>();
				}
				return m_Instance;
			}
		}
	


		public GameObject FingerPrefab;
		public GameObject ArrowPrefab;
		
		public GameObject MoveArrow;
		public GameObject AttackArrow;
		
		Vector3 m_StartArrowPos;
		Vector3 m_DestArrowPos;
		/// <summary>
		/// Time spent in the current leg and the leg length in seconds; the Create and Show methods
		/// set the length to 1 for arrows and 2 for the hand.
		/// </summary>
		float m_MoveOnjectCurTime = 0;
		float m_MoveOnjectDestTime = 1;
		GameObject m_TutorialMovingObject;
		bool m_MovingObjIsShowing = false;
		RelativeDirections m_PrevTutorialGirlDirection;
		TutorialInformation m_TutorGirl;

		void Update()
		{
			if(m_MovingObjIsShowing)
			{
				// Each leg lerps the local position from start to destination. When the leg ends,
				// the endpoints swap so the object ping-pongs, for example 10 to 14 and then 14 to
				// 10.
				m_MoveOnjectCurTime+=Time.deltaTime;
				if(m_TutorialMovingObject != null)
					m_TutorialMovingObject.transform.localPosition = Vector3.Lerp(m_StartArrowPos,m_DestArrowPos,m_MoveOnjectCurTime/m_MoveOnjectDestTime);

				if(m_MoveOnjectCurTime >= m_MoveOnjectDestTime )
				{
					m_DestArrowPos = m_StartArrowPos;
					if(m_TutorialMovingObject != null)
						m_StartArrowPos = m_TutorialMovingObject.transform.localPosition;
					m_MoveOnjectCurTime = 0;
				} 
			}
		}

		private GameObject CreateGUITutorialArrow(GameObject moveObjParent, Vector2 offset, Quaternion localRotation)
		{
			HideTutorialMovingObject();
			
			GameObject obj = NGUITools.AddChild(moveObjParent,ArrowPrefab);
			obj.transform.localPosition = offset;
			obj.transform.localRotation = localRotation;


			m_StartArrowPos = offset;
			// The bounce runs from the offset to 1.4 times it, so the arrow moves along the line
			// away from the parent's centre.
			m_DestArrowPos = offset*1.4f;
			m_MoveOnjectDestTime = 1;
			m_MovingObjIsShowing = true;

			return obj;
		}

		private GameObject CreateInGameTutorialArrow(GameObject moveObjParent, Vector2 offset, Quaternion localRotation)
		{
			HideTutorialMovingObject();
			
			GameObject obj = Instantiate(MoveArrow) as GameObject;
			obj.transform.parent = moveObjParent.transform;
			obj.transform.localPosition = offset;
			obj.transform.localRotation = localRotation;

			m_StartArrowPos = offset;
			m_DestArrowPos = offset*1.4f;
			m_MoveOnjectDestTime = 1;
			m_MovingObjIsShowing = true;

			return obj;
		}

		private GameObject CreateAnchorTutorialArrow(GameObject arrowParent, Vector2 parentSize, RelativeDirections screenAnchor)
		{
			// Only the arrow's x size is read, and it is used as the arrow's length on both axes.
			Vector2 arrowSize = ArrowPrefab.GetComponent<UIWidget>().localSize;
			
			
			Vector2 offset = Vector2.zero;
			Quaternion rot=Quaternion.identity;
			// Each anchor puts the arrow just outside the parent's edge, at half the parent size
			// plus half the arrow length from the centre. For example, a 200x100 parent and a
			// 60-wide arrow with Bottom give offset (0, -80) and a 90 degree turn. Unknown anchors
			// give a zero offset and no rotation.
			switch(screenAnchor)
			{
			case RelativeDirections.Bottom:
				rot = Quaternion.Euler(0,0,90);
				offset.y-=parentSize.y/2+arrowSize.x/2;
				break;
			case RelativeDirections.Top:
				rot = Quaternion.Euler(0,0,-90);
				offset.y+=parentSize.y/2+arrowSize.x/2;
				break;
			case RelativeDirections.Left:
				offset.x-=parentSize.x/2+arrowSize.x/2;
				break;
			case RelativeDirections.Right:
				rot = Quaternion.Euler(0,0,-180);
				offset.x+=parentSize.x/2+arrowSize.x/2;
				break;
			case RelativeDirections.BottomLeft:
				rot = Quaternion.Euler(0,0,45);
				offset.x-=parentSize.x/2+arrowSize.x/2;
				offset.y-=parentSize.y/2+arrowSize.x/2;
				break;
			case RelativeDirections.BottomRight:
				rot = Quaternion.Euler(0,0,135);
				offset.x+=parentSize.x/2+arrowSize.x/2;
				offset.y-=parentSize.y/2+arrowSize.x/2;
				break;
			case RelativeDirections.TopLeft:
				rot = Quaternion.Euler(0,0,-45);
				offset.x-=parentSize.x/2+arrowSize.x/2;
				offset.y+=parentSize.y/2+arrowSize.x/2;
				break;
			case RelativeDirections.TopRight:
				rot = Quaternion.Euler(0,0,-135);
				offset.x+=parentSize.x/2+arrowSize.x/2;
				offset.y+=parentSize.y/2+arrowSize.x/2;
				break;
			default:
				break;
			}

			return CreateGUITutorialArrow(arrowParent, offset, rot);
		}

		public void ShowGUITutorialArrow(GameObject arrowParent, RelativeDirections screenAnchor )
		{
			TutorialScreen.Instance.StartGUITutorial(arrowParent, screenAnchor, 0);
		}

		public void ShowIngameTutorialArrow(GameObject obj, GameObject arrowParent = null)
		{
			// The in-game arrow always anchors to the top; a non-null arrowParent also sets the
			// arrow's target.
			TutorialScreen.Instance.StartIngameTutorial(obj, RelativeDirections.Top,0);
			
			if(arrowParent != null)
			{	
				TutorialScreen.Instance.SetArrowTarget(arrowParent,RelativeDirections.Top);
			}
		}

		public void ShowIngameTutorialArrow(GameObject obj, GameObject arrowParent,float showTime)
		{
			ShowIngameTutorialArrow(obj,arrowParent);
			// The timed overload hides the arrow after showTime seconds through a coroutine on
			// this singleton.
			StartCoroutine(HideIngameTutorialArrow(showTime));
		}

		private IEnumerator HideIngameTutorialArrow(float delay)
		{
			yield return new WaitForSeconds(delay);
			HideTutorialMovingObject();
		}

		public void ShowAttackArrow(Vector3 pos, Vector3 startOffset, Vector3 offset)
		{
			ShowArrowInCell(pos,AttackArrow,startOffset,offset);
		}

		public void ShowMoveArrow(Vector3 pos,Vector3 startOffset, Vector3 offset)
		{
			ShowArrowInCell(pos,MoveArrow,startOffset,offset);
		}



		private void ShowArrowInCell(Vector3 pos, GameObject obj,Vector3 startOffset, Vector3 offset)
		{
			// Instantiated without a parent, so its local position equals its world position and
			// Update can tween the world positions stored here; the copy is scaled to 0.75.
			m_TutorialMovingObject = (GameObject)Instantiate(obj);
			m_TutorialMovingObject.transform.position = pos+startOffset;
			m_TutorialMovingObject.transform.localScale = new Vector3(0.75f,0.75f,0.75f);
			
			m_StartArrowPos = m_TutorialMovingObject.transform.position;
			m_DestArrowPos  = m_TutorialMovingObject.transform.position + offset;
			
			m_MoveOnjectDestTime = 1;
			m_MovingObjIsShowing = true;
		}

		public void HideTutorialMovingObject()
		{
			// Stops the TutorialScreen hint as well as the moving object, so this clears arrows
			// from either source.
			TutorialScreen.Instance.StopTutorial();
			m_MovingObjIsShowing = false;
			m_MoveOnjectCurTime = 0;
			if(m_TutorialMovingObject!=null)
				Destroy(m_TutorialMovingObject);
		}

		public void ShowTutorialHand(Vector3 startPosition, Vector3 endPosition,Camera fromCamera, Camera toCamera)
		{
			HideTutorialHand();
			
			GameObject attackP = UIShipManager.Instance.MainPanel.gameObject;

			// The end point goes through the viewport from fromCamera's world into toCamera's,
			// then into the main panel's local space; the start point is converted with the panel
			// transform only.
			Vector3 viewport = fromCamera.WorldToViewportPoint(endPosition);
			Vector3 ppedWorldPos = toCamera.ViewportToWorldPoint(viewport);

			Vector3 localToPB = attackP.transform.InverseTransformPoint(ppedWorldPos);
			Vector3 startLocalToPB = attackP.transform.InverseTransformPoint(startPosition);

			m_TutorialMovingObject = NGUITools.AddChild(attackP,FingerPrefab);
			
			m_StartArrowPos = startLocalToPB; 
			m_DestArrowPos  = localToPB;

			// The finger starts 500 units below its spawn point at depth 20, and both tween
			// endpoints take that z so the motion stays in one plane.
			m_TutorialMovingObject.transform.localPosition = new Vector3(m_TutorialMovingObject.transform.localPosition.x, m_TutorialMovingObject.transform.localPosition.y - 500, 20);
			
			m_StartArrowPos.z = m_DestArrowPos.z = m_TutorialMovingObject.transform.localPosition.z;

			m_MoveOnjectDestTime = 2;
			m_MovingObjIsShowing = true;
		}
		
		public void ShowTutorialHand(Vector3 startPosition, Vector3 endPosition, GameObject parentObj, float zLocalPosition,float scale,bool addPanel = false,int panelDepth = 0)
		{
			m_TutorialMovingObject = NGUITools.AddChild(parentObj,FingerPrefab);
			m_TutorialMovingObject.transform.localScale = new Vector3(scale,scale,scale);
			if(addPanel)
			{
				// An optional UIPanel with the given depth gives the finger its own draw layer.
				UIPanel panel = m_TutorialMovingObject.gameObject.AddComponent<UIPanel>();
				panel.depth = panelDepth;
			}

			// Both points are world positions converted into parentObj's local space, the space
			// Update writes.
			Vector3 localStartPos = parentObj.transform.InverseTransformPoint(startPosition);
			Vector3 localEndPos = parentObj.transform.InverseTransformPoint(endPosition);
			
			m_StartArrowPos = localStartPos; 
			m_DestArrowPos = localEndPos;

			m_TutorialMovingObject.transform.localPosition = new Vector3(m_TutorialMovingObject.transform.localPosition.x,m_TutorialMovingObject.transform.localPosition.y,zLocalPosition);
			
			m_StartArrowPos.z = m_DestArrowPos.z = m_TutorialMovingObject.transform.localPosition.z;
			
			m_MoveOnjectDestTime = 2;
			m_MovingObjIsShowing = true;
		}

		public void HideTutorialHand()
		{
			m_MovingObjIsShowing = false;
			m_MoveOnjectCurTime = 0;
			if(m_TutorialMovingObject!=null)
				Destroy(m_TutorialMovingObject);
		}

		public void ShowTutorialGirl(string tutorialText, RelativeDirections screenAnchor)
		{
			// A different anchor closes the current window; with the same anchor the window is
			// reused and only its text changes.
			if(m_PrevTutorialGirlDirection != screenAnchor )
				HideTutorialGirl();

			if(m_TutorGirl == null)
			{

				m_TutorGirl = InformationWindowsManager.Instance.ShowTutorialInformationWindow(screenAnchor, tutorialText,null);
				m_PrevTutorialGirlDirection = screenAnchor;

			}
			
			// tutorialText is a localization key, and the window text is replaced with its
			// localized value each time, even for a reused window.
			m_TutorGirl.Text.text =  LocalizationManager.GetText(tutorialText);

		}

		public void HideTutorialGirl()
		{
			if(m_TutorGirl!=null)
			{
				m_TutorGirl.Hide();
			}
			// Clearing the reference lets the next ShowTutorialGirl open a new window.
			m_TutorGirl = null;
		}
	}
}
