/*
 * Keeps a battle object's health bar facing the camera and sized to its health. InitHealthBar
 * links the bar to a BattleObject and its bar GameObject. After that, UpdateHealthBarPos,
 * UpdateHealthBarRot and updateHealth track the object each time they are called. SetHealth and
 * ShowPossibleDemage resize sprites against a full width of 107 units.
 */
using UnityEngine;

namespace melritec.unity.pirates
{
    public class HealthBarController : MonoBehaviour
    {
        public UISprite BarTexture;
        public UISprite PosibleDemageTex;
        public UISprite BarBGTex;
        public UISprite BarIconTex;

        public UISprite UnitLevelIconBG;
        public UILabel UnitLevel;
        private GameObject m_HealthBar;
        private Battle.BattleObjects.BattleObject m_Object;
        private Transform m_CamTransform;
        private Transform m_Transform;
        /// <summary>
        /// The bar sprite's size at Awake; its height is reused for the possible-damage sprite.
        /// </summary>
        private Vector2 m_InitSize;
        private const float HEALTHBAR_OFFSET = 0.8f;
        /// <summary>
        /// Returns the Transform cached in Awake, hiding the inherited transform property for code
        /// that uses this type.
        /// </summary>
        public Transform transform
        {
            get
            {
                return m_Transform;
            }
        }

        void Awake()
        {
            m_InitSize = BarTexture.localSize;

            m_Transform = gameObject.transform;
            m_CamTransform = Camera.main.transform;
        }

        public void InitHealthBar(Battle.BattleObjects.BattleObject obj, string iconName, GameObject healthBarObj)
        {
            UnitLevel.gameObject.SetActive(false);
            UnitLevelIconBG.gameObject.SetActive(false);
            InitHealthBar(obj, iconName, healthBarObj, -1);
        }

        /// <summary>
        /// The level is always written to the label; the overload without a level passes -1 and
        /// hides the level label and its background first.
        /// </summary>
        public void InitHealthBar(Battle.BattleObjects.BattleObject obj, string iconName, GameObject healthBarObj,int level)
        {
            m_Object = obj;
            m_HealthBar = healthBarObj;
            BarIconTex.spriteName = "Lifebar-" + iconName;
            m_HealthBar.transform.rotation = Camera.main.transform.rotation;

            UnitLevel.text = level.ToString();
            ShowHealthBar();
        }

        /// <summary>
        /// Used without a BattleObject: the bar is parented under parentObj at a fixed 45-degree
        /// tilt, and m_HealthBar stays unset, so the update methods return early.
        /// </summary>
        public void InitHealthBar(GameObject parentObj)
        {
            if (BarIconTex != null)
            {
                BarIconTex.spriteName = string.Empty;
            }
            if (UnitLevel != null)
            {
                UnitLevel.gameObject.SetActive(false);
            }
            if (UnitLevelIconBG != null)
            {
               UnitLevelIconBG.gameObject.SetActive(false);
            }
            transform.parent = parentObj.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.Euler(45.0f, 0.0f, 0.0f);
        }

        public void updateHealth() // Update healthBar
        {
            if (m_HealthBar == null || !m_HealthBar.activeSelf)
            {
                return;
            }

            SetHealth(m_Object.CurrentHealth,m_Object.Health);
        }

        public void ShowHealthBar()
        {
            UpdateHealthBarPos();
            updateHealth();
        }

        public void UpdateHealthBarPos()
        {
            if (m_HealthBar == null)
            {
                return;
            }
            // Direction from the object to the camera, flattened to the ground. The bar sits 0.8
            // units from the object toward the camera. With the camera straight above, the vector
            // is zero and the bar stays at the object's position.
            Vector3 showVect = (new Vector3(m_CamTransform.position.x, 0.0f, m_CamTransform.position.z) - new Vector3(m_Object.transform.position.x, 0.0f, m_Object.transform.position.z)).normalized;

            m_HealthBar.transform.position = m_Object.transform.position + showVect * HEALTHBAR_OFFSET;
        }

        public void UpdateHealthBarRot() // Changing healthBar y axis rotation
        {
            if (m_HealthBar == null)
            {
                return;
            }
            Vector3 camA = m_CamTransform.forward;
            Vector3 healthA = m_HealthBar.transform.forward;

            camA.y = 0.0f;
            healthA.y = 0.0f;

            // Vector3.Angle is unsigned, so the y sign of the cross product picks the turn
            // direction; rotating around the object keeps the bar at its offset while it turns to
            // match the camera's flat heading.
            float angle = Vector3.Angle(healthA, camA);

            Vector3 eulerAngel = Vector3.Cross(healthA, camA);

            Vector3 axis = Vector3.up;

            if (eulerAngel.y < 0.0f)
            {
                axis *= -1;
            }

            m_HealthBar.transform.RotateAround(m_Object.transform.position, axis, angle);

        }

        public void SetHealth(int health, int maxHealth)
        {
            float percent = (float)health / maxHealth;

            // Full width is 107; for example, 50 of 100 health gives 0.5 × 107 = 53.5, truncated
            // to 53.
            int sizeX = (int)(percent * 107);

            if (sizeX > 0 && !BarTexture.gameObject.activeSelf)
            {
                BarTexture.gameObject.SetActive(true);
            }
            else if(sizeX<=0)
            {
                BarTexture.gameObject.SetActive(false);
            }

            // The sprite is never set narrower than 12, and it is hidden at width 0 or less, so a
            // near-empty bar still draws at the minimum width.
            BarTexture.SetDimensions(Mathf.Max(sizeX,12), 12);
        }

        public void ShowPossibleDemage(int demage, int health)
        {
            float percent = (float)demage / health;
            // The width is the current bar width times damage over health, capped at 1; for
            // example, a 53-wide bar with 30 damage against 50 health gives 53 × 0.6 = 31.8, so
            // 31.
            PosibleDemageTex.SetDimensions((int)(BarTexture.localSize.x * Mathf.Min(percent, 1)), (int)m_InitSize.y);
            PosibleDemageTex.transform.localPosition = BarTexture.transform.localPosition + new Vector3(580.0f * (BarTexture.localSize.x / 107.0f), 0.0f, 0.0f);

            // Damage previews 12 wide or less are hidden, matching the minimum width of the main
            // bar.
            if (PosibleDemageTex.localSize.x <= 12)
            {
                PosibleDemageTex.enabled = false;
            }
            else if (PosibleDemageTex.enabled == false)
            {
                PosibleDemageTex.enabled = true;
            }
        }

        public void HidePossibleDmg()
        {
            if (PosibleDemageTex != null)
            {
                PosibleDemageTex.enabled = false;
                PosibleDemageTex.SetDimensions(0, 0);
            }
        }

        public void DestroyHealthBar()
        {
            Destroy(m_HealthBar);
        }
    }
}
