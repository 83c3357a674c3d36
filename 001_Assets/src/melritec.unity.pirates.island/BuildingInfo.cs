/*
 * Drop-down window showing a building's localized name and description, a 3D icon, and one
 * progress bar per parameter. Start registers the static Instance, sets the title and wires Close
 * to Hide, while Init shrinks the window on narrow screens. The array overload of ShowBuildingInfo
 * builds the bars from the BuildingInfoTypes prefab and remembers the Capacity bar so that
 * UpdateBar can refresh it later. The icon comes from Icon3DMaker, and OnDestroy releases the
 * temporary materials it made.
 */
using UnityEngine;
using TMPro;
using melritec.unity.pirates.ui;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island {
public class BuildingInfo: DropDownWindow {

    public static BuildingInfo Instance;

    public TextMeshPro Title;    

    public UILabel BuildingName;
    public UILabel BuildingDescription;

    public UISprite BuildingIconPergament;

    public BuildingInfoTypes InfoTypes;
    public GameObject InfoTypesStartPos;

	public UIButtonClick Close;

    public AddInformation UpgradeInfo;

    public Transform icon3dHelper;

    /// <summary>
    /// Label and bar of the Capacity entry from the latest ShowBuildingInfo call; UpdateBar writes
    /// to them, so such a call must have created a Capacity bar first.
    /// </summary>
    private UILabel m_label;
    private BuildingInfoTypes m_bar;

    private IslandBuilding m_selectedBuilding;
    
    /// <summary>
    /// X offset of every bar under InfoTypesStartPos; the bars stack downward 160 units apart.
    /// </summary>
    private float m_BarPos = -90f;

    protected virtual void Start()
    {
        Instance = this;

        Title.text = LocalizationManager.GetText("BuildingInfoTitle");
        Close.OnMouseUpClick += Close_OnMouseUpClick;
    }

    private void OnDestroy()
    {
        // Destroys the material copies made for the 3D icon's renderers.
        Icon3DMaker.Cleanup();
    }

    public override void Init()
    {
        base.Init();
        // On a 4:3 screen the ratio is about 1.333, so the scale is multiplied by about 1.333 /
        // 1.47 = 0.907; at 1.47 or wider the scale stays unchanged.
        float ratio = (float)Screen.width / (float)Screen.height;
        if (ratio <= 1.47f)
        {
            float k = ratio / 1.47f;
            transform.localScale *= k;
        }
    }

    void Close_OnMouseUpClick(object sender)
    {
        Hide();
    }

    /// <summary>
    /// Bundles the three parallel arrays that the array overload of ShowBuildingInfo takes.
    /// </summary>
    public class InfoParams
    {
        public BuildingParamTypes[] InfoType;
        public int[] Info;
        public int[] InfoMax;

        public InfoParams(BuildingParamTypes[] types, int[] infos, int[] max)
        {
            InfoType = types;
            Info = infos;
            InfoMax = max;
        }
    }
    
    /// <summary>
    /// The arrays are parallel: Info[i] and InfoMax[i] belong to InfoType[i], so both must be at
    /// least as long as InfoType. Each call instantiates a new set of bars.
    /// </summary>
    public void ShowBuildingInfo(IslandBuilding b, BuildingParamTypes[] InfoType, int[] Info, int[] InfoMax)
    {
        // The localization key is the building class followed by the type name; the description
        // key adds a trailing D.
        BuildingName.text = LocalizationManager.GetText(b.CurBuildingClass + b.CurBuildingType.ToString());
        BuildingDescription.text = LocalizationManager.GetText(b.CurBuildingClass + b.CurBuildingType.ToString() + "D");

        // Passes CurLevel - 1 as the level for the prefab lookup.
        Icon3DMaker.Create3DIcon(icon3dHelper, BuildingIconPergament, (int)b.CurBuildingType, b.CurLevel - 1);

        for (int i = 0; i < InfoType.Length; i++)
        {
             BuildingInfoTypes BarInstance = Instantiate(InfoTypes) as BuildingInfoTypes;
            BarInstance.gameObject.transform.parent = InfoTypesStartPos.transform;
            // Bar i sits at (-90, -i * 160), so the third bar (i = 2) lands at (-90, -320).
            BarInstance.gameObject.transform.localPosition = new Vector3(m_BarPos, -i * 160, 0);
            BarInstance.gameObject.transform.localScale = Vector3.one;

            BarInstance.TypeIcon.spriteName = BarInstance.GetBarIcon(b, InfoType[i]);
            BarInstance.TypeIcon.MakePixelPerfect();

            BarInstance.ProgressBar.color = BarInstance.GetBarType(b,InfoType[i]).BarColor;
            BarInstance.ProgressBar.MakePixelPerfect();

            // With several Capacity entries, the last one is the one UpdateBar refreshes.
            if (InfoType[i] == BuildingParamTypes.Capacity)
            {
                m_label = BarInstance.ParamType;
                m_bar = BarInstance;
            }

            //Если макс ХП - 0, то инфы в баре нет
            if (InfoMax[i] != 0)
            {
                float k;

                // Example: Info 50 and InfoMax 200 give 0.25; Info 250 and InfoMax 200 give 1.25,
                // which is clamped to a full bar.
                k = (float) Info[i]/ (float)InfoMax[i];
                if (k>1.0f) k=1;

                // The remap writes into the caller's array, so after the call these entries read
                // Attack or AttackRange, and MagicAttck is then labelled as Attack without its
                // maximum.
                if (InfoType[i] == BuildingParamTypes.MagicAttck) 
                {
                    InfoType[i] = BuildingParamTypes.Attack;
                }
                if (InfoType[i] == BuildingParamTypes.MagicAttackRange)
                {
                    InfoType[i] = BuildingParamTypes.AttackRange;    
                }

               

                // These types show only the current value in the text, although the bar is still
                // filled with the ratio.
                if (InfoType[i] == BuildingParamTypes.ProductionRate
                    || InfoType[i] == BuildingParamTypes.Builder
                    || InfoType[i] == BuildingParamTypes.PirateStashGoldCapacity
                    || InfoType[i] == BuildingParamTypes.PirateStashRumCapacity
                    || InfoType[i] == BuildingParamTypes.Attack)
                {

                    BarInstance.ParamType.text = LocalizationManager.GetText(InfoType[i].ToString()) + " " + Info[i].ToString();
                }
                else
                {
                    // Yields the localized name followed by a value and maximum, such as
                    // "<Capacity text> 30 / 50".
                    BarInstance.ParamType.text = LocalizationManager.GetText(InfoType[i].ToString()) + " " + Info[i].ToString() + " / " + InfoMax[i].ToString();
                }

                BarInstance.FillBar(k);
            }
            else
            {
                // With InfoMax 0 no ratio exists, so FillBar is skipped and only the text changes.
                if (InfoType[i] == BuildingParamTypes.BonusReloadTime || InfoType[i] == BuildingParamTypes.BonusTime)
                {
                    BarInstance.ParamType.text = LocalizationManager.GetText(InfoType[i].ToString()) + " "
                                                 + Utils.TimeToStringDays(Info[i]);
                }
                else if (InfoType[i] == BuildingParamTypes.ManufactoryType
                         || InfoType[i] == BuildingParamTypes.ForgeType
                         || InfoType[i] == BuildingParamTypes.ArmoryType)
                {
                    BarInstance.ParamType.text = LocalizationManager.GetText(InfoType[i].ToString()) + " " + Info[i].ToString() + "%";
                }
                else
                {
                    BarInstance.ParamType.text = LocalizationManager.GetText(InfoType[i].ToString()) + " " + Info[i].ToString();
                }
                
            }

            // The per-rate suffix is appended after either branch has set the text.
            if (InfoType[i] == BuildingParamTypes.ProductionRate)
            {
                BarInstance.ParamType.text += " " + LocalizationManager.GetText("ProductionRatePer");
            }
            // Runs once per entry, so with an empty InfoType array the port info is never shown.
            ShowBuildingAddInfo(b);
		}
    }

    /// <summary>
    /// Shows only the name, description and icon: no bars, and no port info.
    /// </summary>
    public void ShowBuildingInfo(IslandBuilding b)
    {
        BuildingName.text = LocalizationManager.GetText(b.CurBuildingClass + b.CurBuildingType.ToString());
        BuildingDescription.text = LocalizationManager.GetText(b.CurBuildingClass + b.CurBuildingType.ToString() + "D");

        Icon3DMaker.Create3DIcon(icon3dHelper, BuildingIconPergament, (int)b.CurBuildingType, b.CurLevel-1);
    }

    /// <summary>
    /// Acts only on buildings with a Port component: it enables the four port widgets, shows the
    /// current upgrade's attack and defence unit counts, and moves the description down to y -270.
    /// Other buildings are left unchanged.
    /// </summary>
    void ShowBuildingAddInfo(IslandBuilding b)
    {
        var port = b.GetComponent<Port>();
        if (port != null)
        {
            UpgradeInfo.PortInfo.AttackUnit.gameObject.SetActive(true);
            UpgradeInfo.PortInfo.AttackLabel.gameObject.SetActive(true);
            UpgradeInfo.PortInfo.DefenceUnit.gameObject.SetActive(true);
            UpgradeInfo.PortInfo.DefenceLabel.gameObject.SetActive(true);

            UpgradeInfo.PortInfo.AttackLabel.text = LocalizationManager.GetText("AttackUnits") + " " + port.CurrentUpgrade.AttackUnitsCount;
            UpgradeInfo.PortInfo.DefenceLabel.text = LocalizationManager.GetText("DefenceUnits") + " " + port.CurrentUpgrade.DefenceUnitsCount;

            BuildingDescription.transform.localPosition = new Vector3(BuildingDescription.transform.localPosition.x, -270, BuildingDescription.transform.localPosition.z);
        }

    }

    public void UpdateBar(IslandBuilding b, int curState, int maxState)
    {
        // The label keeps the same "name cur / max" layout as the Capacity bar built in
        // ShowBuildingInfo.
        m_label.text = LocalizationManager.GetText("Capacity") + " " + curState.ToString() + " / " + maxState.ToString();

        // With maxState 0 and a positive curState the division gives infinity, which the clamp
        // turns into a full bar.
        var k = (float) curState/(float)maxState;
        if (k>1) k=1.0f;

        m_bar.FillBar(k);
    }
    
}
	
} // namespace
