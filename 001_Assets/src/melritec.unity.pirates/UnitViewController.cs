/*
 * Creates one unit view at startup and moves it on and off screen as units are selected. Awake
 * publishes the component through the static Instance. Start instantiates the plain view prefab in
 * multiplayer and the bonus prefab otherwise, parks it at Constants.sOutOfScreen and subscribes to
 * its click. Showing moves the view to local zero under UnitViewPosition, and hiding moves it back
 * off screen.
 */
using Assets.Scripts.SeaFight.Battle.BattleObjects.Ships;
using DarkTonic.MasterAudio;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates {
    public class UnitViewController : MonoBehaviour {
        public GameObject UnitViewPrefab;
        public GameObject UnitViewBonusPrefab;
        public GameObject UnitViewPosition;
        public static UnitViewController Instance = null;
        /// <summary>
        /// Static, so every controller shares the view created by the most recent Start.
        /// </summary>
        private static UnitView m_ViewInstance;
        private Unit m_SelectedUnit;

        public bool isShowing { get; set; }


        public UnitView SelectedView {
            get { return m_ViewInstance; }
        }
    
        private void Awake() {
            Instance = this;
        }

        private void Start() {
            var newObj = NGUITools.AddChild(UnitViewPosition, (Mission.GameType == GameTypes.MultiPlayer) ? UnitViewPrefab : UnitViewBonusPrefab);
            newObj.transform.position = Constants.sOutOfScreen;
            m_ViewInstance = newObj.GetComponent<UnitView>();
            m_ViewInstance.UnitIcon.MakePixelPerfect();

            UIButtonClick uiButtonClick = newObj.GetComponent<UIButtonClick>();
            uiButtonClick.OnMouseUpClick += OnClick;
        }

        public void UpdateGUIHealth() {
            if(m_SelectedUnit != null) {
                m_ViewInstance.UpdateGUIHealth();
            }
        }

        public void ShowUnitInfo(Unit unit) {
            // The previous selection is cleared first so only one unit is selected at a time.
            if(m_SelectedUnit != null) {
                UnSelectUnit();
            }
        
            if(m_ViewInstance.isAnimPlayed) {
                m_ViewInstance.StopAnim();
            }

            m_ViewInstance.transform.localPosition  = Vector3.zero;

            m_SelectedUnit = unit;
            isShowing = true;
        }

        public void UnSelectUnit() {

            if ( m_SelectedUnit != null ) {
                m_ViewInstance.transform.position = Constants.sOutOfScreen;
                m_SelectedUnit = null;
            }

            isShowing = false;
        }

        private void OnClick(object sender) {
        }

    }
}
