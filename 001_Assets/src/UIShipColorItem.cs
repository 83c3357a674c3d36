/*
 * Unity component holding an icon sprite, a background sprite, and a sail color type and a decal
 * color type as settable properties.
 */
using UnityEngine;

using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;

public class UIShipColorItem : MonoBehaviour
{
    public UISprite Icon;
    public UISprite BG;

    public ShipCustomizer.SailColorTypes SailItemType { get; set; }
    public ShipCustomizer.DecalColorTypes DecalItemType { get; set; }
}
