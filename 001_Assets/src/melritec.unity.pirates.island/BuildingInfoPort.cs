/*
 * Serializable field groups that Unity shows in the inspector: BuildingPort holds a port's unit
 * sprites and labels, BuildingLaboratory a single string, and AddInformation bundles both for
 * BuildingInfo.UpgradeInfo.
 */
using TMPro;
using UnityEngine;

//======================================================================

namespace melritec.unity.pirates.island {
[System.Serializable]
public class BuildingPort {
    public UISprite AttackUnit;
    public UISprite DefenceUnit;

    public UILabel AttackLabel;
    public UILabel DefenceLabel;
}

//======================================================================

[System.Serializable]
public class BuildingLaboratory
{
    public string s;
}

//======================================================================

[System.Serializable]
public class AddInformation
{
    /// <summary>
    /// BuildingInfo.ShowBuildingAddInfo reads only this group, enabling its four widgets for Port
    /// buildings.
    /// </summary>
    public BuildingPort PortInfo;
    public BuildingLaboratory Laboratorynfo;
}

//======================================================================
    
} // namespace
