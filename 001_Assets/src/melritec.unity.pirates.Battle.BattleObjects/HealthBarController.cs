/*
 * Keeps a battle object's health bar turned toward the camera and sized to its health. Awake
 * records the bar's initial size and the main camera and subscribes to camera rotation.
 * InitHealthBar binds the object and bar, then draws it once. SetHealth sizes the main sprite, and
 * ShowPossibleDemage sizes a preview sprite. DestroyHealthBar must run to unsubscribe from the
 * camera.
 */
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects
{
	public class HealthBarController : MonoBehaviour
	{
		public UISprite 			BarTexture;
		public UISprite 			PosibleDemageTex;
		public UISprite 			BarBGTex;

		private GameObject 			m_HealthBar;
		private BattleObject		m_Object;
		private Transform 			m_CamTransform;
		private Transform 			m_Transform;
		private Vector2 			m_InitSize;
		private const float 		m_HEALTHBAR_OFFSET 	= 0.8f;
		private const int 			m_MIN_BAR_SIZE 		= 12;
		private const int 			m_INIT_BAR_SIZE 	= 107;

		public Transform transform
		{
			get
			{
				return m_Transform;
			}
		}

		private void Awake()
		{
			m_InitSize 		= BarTexture.localSize;
			m_Transform 	= gameObject.transform;
			m_CamTransform 	= Camera.main.transform;
			CameraManager.Instance.OnCameraRotate += CameraRotateHandler;
		}

		private void CameraRotateHandler(Vector3 rot)
		{
			UpdateHealthBarRot();
		}

		public virtual void InitHealthBar(BattleObject obj, GameObject healthBarObj)
		{
			m_Object 	= obj;
			m_HealthBar = healthBarObj;
			m_HealthBar.transform.rotation = Camera.main.transform.rotation;
			ShowHealthBar();
		}

		public void updateHealth()
		{
			if (m_HealthBar == null || !m_HealthBar.activeSelf)
				return;
			SetHealth(m_Object.CurrentHealth, m_Object.Health);
		}

		public void ShowHealthBar()
		{
			updateHealth();
			UpdateHealthBarPos();
			UpdateHealthBarRot();
		}

		public void UpdateHealthBarPos()
		{
			if (m_HealthBar == null)
				return;
			// Both positions are flattened to the ground plane, so the bar is offset horizontally
			// toward the camera by m_HEALTHBAR_OFFSET, whatever the camera's height.
			Vector3 shipHealthBarDir = (new Vector3(m_CamTransform.position.x, 0, m_CamTransform.position.z) - 
				new Vector3(m_Object.transform.position.x, 0, m_Object.transform.position.z)).normalized;
			m_HealthBar.transform.position = m_Object.transform.position + shipHealthBarDir * m_HEALTHBAR_OFFSET;
		}

		public void UpdateHealthBarRot()
		{
			if (m_HealthBar == null)
				return;
			Vector3 camForward   	= m_CamTransform.forward;
			Vector3 healthBarForward = m_HealthBar.transform.forward;
			camForward.y   = 0;
			healthBarForward.y = 0;
			// Works in the horizontal plane. The unsigned angle between the flattened forwards
			// gets its sign from the cross product's y. The bar then orbits the object by that
			// angle until its forward matches the camera's.
			float angle  = Vector3.Angle(healthBarForward, camForward);
			Vector3 vecr = Vector3.Cross(healthBarForward, camForward);
			Vector3 axis = Vector3.up;
			if (vecr.y < 0)
				axis *= -1;
			m_HealthBar.transform.RotateAround(m_Object.transform.position, axis, angle);
		}

		public void SetHealth(int health, int maxHealth)
		{
			// Example: 30 of 100 health gives 0.3 * 107 = 32 wide. A result of 0 or less hides the
			// sprite, and the width is never set below 12.
			float barSize = (float)health / (float)maxHealth;
			int resultSize = (int)(barSize * m_INIT_BAR_SIZE);
			if (resultSize > 0 && !BarTexture.gameObject.activeSelf)
			{
				BarTexture.gameObject.SetActive(true);
			}
			else if (resultSize <= 0)
			{
				BarTexture.gameObject.SetActive(false);
			}
			BarTexture.SetDimensions(Mathf.Max(resultSize, m_MIN_BAR_SIZE), m_MIN_BAR_SIZE);  
		}

		public void ShowPossibleDemage(int demage, int health)
		{
			float possibleDemageSize = (float)demage / (float)health;
			// The preview width is the damage's share of health, capped at 1, times the current
			// bar width, with a floor of 12. Its height comes from the initial bar size.
			int resultSize = (int)(BarTexture.localSize.x * Mathf.Min(possibleDemageSize, 1));
			PosibleDemageTex.SetDimensions(resultSize <= m_MIN_BAR_SIZE ? m_MIN_BAR_SIZE : resultSize, (int)m_InitSize.y);
			PosibleDemageTex.transform.localPosition = BarTexture.transform.localPosition + new Vector3(580 * (BarTexture.localSize.x/m_INIT_BAR_SIZE), 0f, 0f);
			if(!PosibleDemageTex.enabled)
			{
				PosibleDemageTex.enabled = true;
			}
		}

		public void HidePossibleDmg()
		{
			if (PosibleDemageTex != null)
			{
				PosibleDemageTex.enabled = false;
				PosibleDemageTex.SetDimensions(0,0);
			}
		}

		public void DestroyHealthBar()
		{
			CameraManager.Instance.OnCameraRotate -= CameraRotateHandler;
			Destroy(m_HealthBar);
		}
	}
}
