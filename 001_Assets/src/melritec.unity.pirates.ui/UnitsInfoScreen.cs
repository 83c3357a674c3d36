/*
 * Drop-down window that shows a unit's parameters, name and preview. Awake records each parameter
 * row's starting local position, and Start then localizes labels, hooks the close button and shows
 * the window. ShowInfo picks a parameter-info object by unit class, fills the rows from the
 * player's stored data plus the live unit's bonuses and health, and returns that object. Disabling
 * the window turns the in-game bar UI back on.
 */
using UnityEngine;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island.infoParams;
using melritec.unity.pirates.ui.inGame;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.ui
{
    public class UnitsInfoScreen : DropDownWindow
    {

        public static UnitsInfoScreen Instance;

        //button 
        public UIButtonClick CloseButton;

        //title
        public UILabel TitleText;

        //unit type and name
        public UILabel ShipTitleText;

        //parameters
        public InfoParam[] UnitParams;

        //preview
        public UnitView SelectedView;

        private Vector3[] m_ParamPositions;

        void Awake()
        {
            Instance = this;
            // The positions are taken in Awake, before any ShowInfo call, and are passed to
            // SetUnitInfo on every fill.
            m_ParamPositions = GetInitialParamsPos();
        }
        protected virtual void Start()
        {
            Init();
            Localize();
            SetupHandlers();
            Show();
        }

        protected virtual void Localize()
        {
            TitleText.text = LocalizationManager.GetText("UnitInfoTitle");

            // Assumes at least five parameter rows. Row i is labelled by the ParamTypes value i,
            // using its name followed by "ParamText".
            for (int i = 0; i < 5; i++)
            {
                UnitParams[i].Name.text = LocalizationManager.GetText(string.Format("{0}ParamText", (ParamTypes)i));
            }
        }

        private void SetupHandlers()
        {
            CloseButton.OnMouseUpClick += CloseButton_OnMouseUpClick;
        }

        private void SetupViewInfo(Unit u)
        {
        }

#region button click handlers
        private void CloseButton_OnMouseUpClick(object sender)
        {
            Hide();
        }
#endregion
        public override void DisableWindow()
        {
            // The bar's UI, and with it the island button if enabled, comes back before the base
            // disable runs.
            UIInfoBar.Instance.ShowUI = true;
            base.DisableWindow();
        }

        private Vector3[] GetInitialParamsPos()
        {
            Vector3[] loReturn = new Vector3[UnitParams.Length];
            for (int i = 0; i < loReturn.Length; i++)
            {
                loReturn[i] = UnitParams[i].transform.localPosition;
            }
            return loReturn;
        }

        public virtual BaseParamInfo ShowInfo(Unit u)
        {
            BaseParamInfo loReturn = null;
            //ship container has special repair params
            if (u.unitType != UnitClassType.Support)
            {
                loReturn = new UnitParamInfo();
            }
            else
            {                
                loReturn = new RepairParamInfo();
            }

            // Stored data is looked up by the unit's id, while bonuses and health come from the
            // live unit object.
            UnitData loUnitData = GameSettings.Instance.Player.GetUnit(u.Id);

            loReturn.SetUnitInfo(UnitParams, m_ParamPositions, loUnitData);
            loReturn.SetBonusInfo(UnitParams, u);
            // Current health always goes into the first row.
            loReturn.SetCurrentHealth(UnitParams[0], u.CurHealth);

            // The type and the name are localized separately and joined with one space.
            ShipTitleText.text = string.Format("{0} {1}", LocalizationManager.GetText(u.unitType.ToString()), LocalizationManager.GetText(u.unitName));
            SetupViewInfo(u);
            return loReturn;
        }
    }
}
