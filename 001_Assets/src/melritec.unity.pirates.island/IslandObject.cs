/*
 * Base for island scene objects: each adds itself to IslandManager's ObjectsInScene on Start, and
 * Hide removes it from that list before destroying its GameObject. Subclasses implement Select,
 * may override UpdateUI, and can turn a GameObject to face the camera's horizontal direction with
 * UpdateRotation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public abstract class IslandObject : MonoBehaviour
    {
        public virtual void Start()
        {
            if (IslandManager.Instance != null)
            {
                IslandManager.Instance.ObjectsInScene.Add(this);
            }
        }
        public virtual void UpdateUI()
        {

        }
        protected void UpdateRotation(GameObject obj)
        {
            Vector3 camForward = Camera.main.transform.forward;
            Vector3 lookAtForward = obj.transform.forward;
            camForward.y = 0;
            lookAtForward.y = 0;
            // Vector3.Angle is unsigned (0 to 180), so the sign of the cross product's y picks
            // whether to turn about up or down.
            float angle = Vector3.Angle(lookAtForward, camForward);
            Vector3 cross = Vector3.Cross(lookAtForward, camForward);
            Vector3 axis = Vector3.up;
            if (cross.y < 0)
            {
                axis *= -1;
            }
            obj.transform.RotateAround(obj.transform.position, axis, angle);
        }
        protected virtual void Hide()
        {
            if (IslandManager.Instance != null)
            {
                if (IslandManager.Instance.ObjectsInScene.Contains(this))
                {
                    IslandManager.Instance.ObjectsInScene.Remove(this);
                }
            }
            Destroy(gameObject);
        }
        public abstract void Select();
    }
}
