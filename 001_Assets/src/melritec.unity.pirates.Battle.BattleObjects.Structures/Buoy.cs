/*
 * Links each newly placed buoy to neighbouring buoys with ropes, and on destruction removes it
 * from the map and later moves it off screen. Init scans the cells at radius 1 for buoys already
 * on the map. Each link uses the next free rope slot on both buoys, so one buoy can take at most
 * RopeListObjs.Length links.
 */
using System.Collections;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects.Structures
{
    public class Buoy : Structure
    {
        public GameObject[] RopeListObjs;

        /// <summary>
        /// Index of the next unused rope in RopeListObjs. It is incremented both by this buoy and
        /// by neighbours that link to it.
        /// </summary>
        int m_FreeRopeIndex;

        public override void Init(int id, StructureTypes structureType, ObjectTypes objectType, Point mapPt, int level, int health, int currentHealth, int expForDestroy, bool objectiveReq)
        {
            base.Init(id, structureType, objectType, mapPt, level, health, currentHealth, expForDestroy, objectiveReq);
            
            Point[] neighbors = MapManager.Instance.GetCellNeighborsIndexes(mapPt, 1);
            foreach (Point point in neighbors)
            {
                BattleObject obj = BattleMapManager.BattleInstance.GetObjectByCellIndex(point);
                if ((obj != null) && (obj.ObjectType == ObjectTypes.Structure))
                {
                    Buoy buoy = obj as Buoy;
                    if (buoy != null)
                        ConnectRoupe(buoy);
                }
            }
            // The collider is turned off, so the buoy cannot be picked by raycast clicks.
            this.GetComponent<Collider>().enabled = false;
        }

        void ConnectRoupe(Buoy other)
        {
            GameObject otherRope = other.RopeListObjs[other.m_FreeRopeIndex++];
            GameObject thisRope = RopeListObjs[m_FreeRopeIndex++];

            EnableRope(otherRope, transform);
            EnableRope(thisRope, other.transform);
        }

        void EnableRope(GameObject rope, Transform targetRotation)
        {
            rope.SetActive(true);
            rope.transform.LookAt(targetRotation);
        }

        protected override void DestroyTarget()
        {
            base.DestroyTarget();
            BattleMapManager.BattleInstance.RemoveObject(this);
            GetAnimationManager().gameObject.SetActive(false);
            // After destruction the object stays in place for 3 seconds before it is moved off
            // screen.
            StartCoroutine(WaitDestroy(3f));
        }

        IEnumerator WaitDestroy(float delay)
        {
            yield return new WaitForSeconds(delay);

            transform.position = Constants.sOutOfScreen;
        }
    }
}
