/*
 * Shows or hides groups of scene content from seven button clicks. Start subscribes each button's
 * mouse-up event to one toggle method. Root objects flip their own active state, while animations
 * and units take the first item's state and set the opposite on all of them. The lights button
 * does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.pirates
{
    public class PerformanceTest : MonoBehaviour {
        
        public UIButtonClick OffAnimationButtons;
        public UIButtonClick OffLights;
        public UIButtonClick OffUnits;
        public UIButtonClick OffUIs;
        public UIButtonClick OffBGs;
        public UIButtonClick OffDecor;
        public UIButtonClick OffGroud;

        public GameObject UIRoot;
        public GameObject DecotarionRoot;
        public GameObject GroundRoot;
        public GameObject BGRoot;

        List<BaseObject> UnitObjs;
        void Start () {
            OffAnimationButtons.OnMouseUpClick += sender=>OffAnims();
            OffLights.OnMouseUpClick += sender=>OffLight();
            OffUnits.OnMouseUpClick += sender=>OffUnit();
            OffUIs.OnMouseUpClick += sender=>OffUI();
            OffBGs.OnMouseUpClick += sender=>OffBG();
            OffDecor.OnMouseUpClick += sender=>OffDecoration();
            OffGroud.OnMouseUpClick += sender=>OffGround();
        }

        void OffAnims()
        {
            Animation [] atrs = FindObjectsOfType(typeof(Animation)) as Animation [];
            // The first component's state decides for all: mixed states become the opposite of
            // element 0. At least one Animation must exist.
            bool isOn = atrs[0].enabled;
            for (int i = 0; i < atrs.Length; i++)
                atrs[i].enabled = !isOn;
        }

        void OffLight()
        {
        }

        void OffUnit()
        {
            // The list is built once and cached, so hidden units stay reachable after they are
            // deactivated. Units or buildings created later are not included.
            if (UnitObjs == null)
            {
                UnitObjs = new List<BaseObject>(FindObjectsOfType(typeof(Unit)) as Unit[]);
                UnitObjs.AddRange(FindObjectsOfType(typeof(Building)) as Building[]);
            }
            // Toggles together like animations, taking the first unit's state.
            bool isOn = UnitObjs[0].gameObject.activeSelf;
            for (int i = 0; i < UnitObjs.Count; i++)
                    UnitObjs[i].gameObject.SetActive(!isOn);
        }

        void OffUI()
        {
            // Each click flips the root, so two clicks restore it.
            UIRoot.SetActive(!UIRoot.activeSelf);
        }

        void OffBG()
        {
            BGRoot.SetActive(!BGRoot.activeSelf);
        }

        void OffDecoration()
        {
            DecotarionRoot.SetActive(!DecotarionRoot.activeSelf);
        }

        void OffGround()
        {
            GroundRoot.SetActive(!GroundRoot.activeSelf);
        }
    }
}
