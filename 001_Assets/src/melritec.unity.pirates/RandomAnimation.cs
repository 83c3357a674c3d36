/*
 * Plays one of three effect routines at random after a random idle time. Start drops the routines
 * whose inspector entry is switched off. Update adds time while m_isReady is true; when the wait
 * is reached it clears the flag, runs a random routine and restarts the clock. A routine re-arms
 * the cycle by setting m_isReady back to true, and it can lengthen the next wait through
 * deltaWaitTime.
 */
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates {
    public class RandomAnimation : MonoBehaviour {
        #region Public Variables
        public List<AvailableEffects> AvailableAnimationEffects = new List<AvailableEffects>();
        /// <summary>
        /// Used as integer bounds for Random.Range, whose maximum is exclusive, so 10 and 20 give
        /// 10 to 19 seconds.
        /// </summary>
        public int TimeBetweenActiveMin = 10;
        public int TimeBetweenActiveMax = 20;
        #endregion

        #region Private vazriables
        private List<RandomEffectDelegate> RandomEffects = new List<RandomEffectDelegate>();
        private List<RandomEffectDelegate> UnavailableEffects = new List<RandomEffectDelegate>();
        private int m_RndWait; 
        private float m_Time;
        private bool m_isReady = true;
        private int m_effect;
        private int deltaWaitTime;
        #endregion
        void Start() {
            RandomEffects.Add(FirstEffect);
            RandomEffects.Add(SecondEffect);
            RandomEffects.Add(ThirdEffect);
            // The list is read by position and needs an entry for each of the three routines, in
            // the order they were added above.
            for (int i = 0; i < RandomEffects.Count; i++) {
                if (!AvailableAnimationEffects[i].availableEffect) {
                    UnavailableEffects.Add(RandomEffects[i]);
                }
            }
            // Removal runs in a second pass so the first loop's indices keep matching the
            // inspector list.
            for (int i = 0; i < UnavailableEffects.Count; i++) {
                RandomEffects.Remove(UnavailableEffects[i]);
            }
            if (RandomEffects.Count != 0) {
                m_RndWait = Random.Range(TimeBetweenActiveMin, TimeBetweenActiveMax);
            } else {
                m_isReady = false;
            }
        }
        void Update() {
            if (m_isReady) {
                m_Time += Time.deltaTime;
            }
            if (m_Time >= m_RndWait && RandomEffects.Count > 0) {
                // The flag is cleared before the call, so a routine that doesn't set it back stops
                // the cycle; the old wait then stays and time stops adding up.
                m_isReady = false;
                m_effect = Random.Range(0, RandomEffects.Count);
                RandomEffects[m_effect]();
                m_Time = 0;
                // A new wait is drawn only when the routine re-armed. After ThirdEffect, with min
                // 10, max 20 and a roll of 12, the next wait is 12 + 15 = 27 seconds. The bonus is
                // then zeroed so it applies only once.
                if (m_isReady) {
                    m_RndWait = Random.Range(TimeBetweenActiveMin, TimeBetweenActiveMax) + deltaWaitTime;
                    if (deltaWaitTime > 0) {
                        deltaWaitTime = 0;
                    }
                }
            }
        }

        private delegate void RandomEffectDelegate();

        /// <summary>
        /// Places a cube on the map cell under the screen center and one on each neighbor position
        /// MapManager returns for offset 6, then returns Vector3.zero.
        /// </summary>
        private Vector3 FindFreeCell()
        {
            int offSet = 6;
            Vector3 screenCenter = CameraManager.Instance.GetScreenCenter();
            Point mapPoint = MapManager.Instance.GetCellIndexByPosition(screenCenter);
            Vector3[] neighbors = MapManager.Instance.GetCellNeighbors(mapPoint, offSet);
            List<Point> freeCells = new List<Point>();
       
            GameObject marker = GameObject.CreatePrimitive(PrimitiveType.Cube);
            marker.transform.position = MapManager.Instance.GetPositionByCellIndex(mapPoint);

            for (int i = 0; i < neighbors.Length; i++) {
                marker = GameObject.CreatePrimitive(PrimitiveType.Cube);
                marker.transform.position = neighbors[i];
            }

            for (int i = 0; i < freeCells.Count; i++) {
            }
            return Vector3.zero;
        }

     
        private void FirstEffect() {
            Log.Info("FirstEffect");
            Vector3 cellPosition = FindFreeCell();
            GameObject marker = GameObject.CreatePrimitive (PrimitiveType.Cube);
            marker.transform.position = cellPosition;
            m_isReady = true;
        }

        /// <summary>
        /// Copies the main camera into a temporary object with the field of view scaled by 0.68 and
        /// takes its frustum planes. It destroys the copy, then tests the object's collider bounds
        /// against that narrower frustum.
        /// </summary>
        private bool OnCamera(GameObject c) {
            GameObject go = new GameObject();
            Camera cam = go.AddComponent<Camera>();
            cam.CopyFrom(Camera.main);
            cam.fieldOfView *= 0.68f;
            Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(cam);
            Destroy(go);
            return GeometryUtility.TestPlanesAABB(frustumPlanes, c.GetComponent<Collider>().bounds);
        }

        private void SecondEffect() {
            Log.Info("SecondEffect");
            m_isReady = true;
        }
        private void ThirdEffect() {
            Log.Info("ThirdEffect");
            m_isReady = true;
            deltaWaitTime = 15;
        }
    }
    /// <summary>
    /// Serializable so the list can be edited in the inspector; Start matches entries by position,
    /// not by effectName.
    /// </summary>
    [System.Serializable]
    public class AvailableEffects {
        public string effectName;
        public bool availableEffect;
    }
}
