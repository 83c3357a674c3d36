/*
 * Drives a ship-customization panel where the player picks a sail decal, decal color and sail
 * color for one unit and pays for or equips them. Start builds the two color grids, and Init
 * builds the decal strip and records the unit's equipped items. Every pick goes through a Select
 * method that moves a highlight, resets conflicting picks and reprices the buy button. Buying
 * equips owned items, sends a purchase, or opens a crystal confirmation or the shop, and
 * CustomizeShipRecived applies the server reply before resetting all picks. Whatever differs
 * between the selected and equipped value of each slot is what gets priced and requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using melritec.unity;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.island;
using TMPro;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.ui.island;
using melritec.unity.analytics;

public class UIShipCustomize : MonoBehaviour
{
    #region UI public
    /// <summary>
    /// Instantiated eight times under each of the two color anchors; each instance must carry
    /// UIShipColorItem and UIButtonClick.
    /// </summary>
    public GameObject ColorPickPrefab;
    /// <summary>
    /// One decal tile; CreateDecalItem expects UIDecalItem and UIButtonClick on it and adds a
    /// UIDragScrollView itself.
    /// </summary>
    public GameObject DecalPrefab;
    public TextMeshPro Title;
    /// <summary>
    /// UpdatePriceButton hides this root when there is neither an owned pick to equip nor a
    /// positive price to pay.
    /// </summary>
    public GameObject BuyButtonRoot;
    public UIButtonClick BuyButton;
    /// <summary>
    /// UpdatePriceButton shows either this price text with the currency sprite or the plain label
    /// below, never both at once.
    /// </summary>
    public UILabel BuyButtonMoneyText;
    public UILabel BuyButtonText;
    public UISprite BuyButtonCurrency;

    /// <summary>
    /// Shown with a price only while the chosen sail color differs from the equipped one.
    /// </summary>
    public GameObject SailColorRoot;
    public UILabel SailColorTitle;
    public UILabel SailColorPrice;
    public UISprite SailColorResType;
    /// <summary>
    /// Shown with a price only while the chosen decal color differs from the equipped one.
    /// </summary>
    public GameObject DecalColorRoot;
    public UILabel DecalColorTitle;
    public UILabel DecalColorPrice;
    public UISprite DecalColorResType;

    public GameObject DecalsAnchor;
    public GameObject SailColorsAnchor;
    public GameObject DecalColorsAnchor;
    /// <summary>
    /// Highlight frames that are moved to the localPosition of the picked tile.
    /// </summary>
    public GameObject DecalSelection;
    public GameObject SailColorSelection;
    public GameObject DecalColorSelection;

    /// <summary>
    /// Holds the decal tiles; Start rescales its panel's clip region width to the camera aspect.
    /// </summary>
    public UIScrollView DecalsScrollView;
    #endregion

    #region UI data
    /// <summary>
    /// Column count of both color grids; with eight colors this gives two rows of four.
    /// </summary>
    private int m_MaxColorsPerLine = 4;
    /// <summary>
    /// Gap added after each decal tile's scaled background width.
    /// </summary>
    private int m_DecalOffsetX = 20;
    /// <summary>
    /// Horizontal and vertical gaps between color tiles in the grid.
    /// </summary>
    private int m_ColorPickOffsetX = 15;
    private int m_ColorPickOffsetY = 30;
    /// <summary>
    /// Aspect that the decal clip width is scaled against in Start; at a camera aspect equal to
    /// this value the width is unchanged.
    /// </summary>
    private float m_OriginalAspect = 1.3322423f;
    #endregion

    #region Item's params
    /// <summary>
    /// Picked values for the three slots; compared against the m_Ship values below to decide what
    /// is priced and requested.
    /// </summary>
    private ShipCustomizer.DecalTypes m_SelectedDecal = ShipCustomizer.DecalTypes.artillery;
    private ShipCustomizer.SailColorTypes m_SelectedSailColor;
    private ShipCustomizer.DecalColorTypes m_SelectedDecalColor;
    /// <summary>
    /// Equipped values, set in Init and updated in CustomizeShipRecived when the server reports an
    /// item as equipped.
    /// </summary>
    private ShipCustomizer.DecalTypes m_ShipDecal = ShipCustomizer.DecalTypes.artillery;
    private ShipCustomizer.SailColorTypes m_ShipSailColor;
    private ShipCustomizer.DecalColorTypes m_ShipDecalColor;
    #endregion

    #region Other data
    /// <summary>
    /// Tiles keyed by decal type; Count doubles as the next tile's slot index, and ClearSelection
    /// empties it so a later Init starts again at slot zero.
    /// </summary>
    private Dictionary<ShipCustomizer.DecalTypes, UIDecalItem> m_ShowedDecals = new Dictionary<ShipCustomizer.DecalTypes, UIDecalItem>(34);
    /// <summary>
    /// Indexed by the color enum's integer value, so every color value used must lie in the range 0
    /// to 7.
    /// </summary>
    private UIShipColorItem[] m_ShowedSailColors = new UIShipColorItem[8];
    private UIShipColorItem[] m_ShowedDecalColors = new UIShipColorItem[8];
    /// <summary>
    /// Pointer position at mouse down on a decal tile, compared on mouse up to tell a tap from a
    /// drag.
    /// </summary>
    private Vector3 m_MouseClickPos = Vector3.zero;
    /// <summary>
    /// Unit being customized; its id keys ownership checks and requests, and its sail ids are
    /// rewritten after a successful equip.
    /// </summary>
    private UnitData m_UnitData;
    /// <summary>
    /// Missing gold or rum computed by the buy handler, reported to analytics when the reply shows
    /// a crystal conversion.
    /// </summary>
    private int m_RequestResource;
    /// <summary>
    /// Open confirmation window or null; both confirm callbacks hide it and clear the field.
    /// </summary>
    private BaseWindow m_ConfirmWnd;
    #endregion

    /// <summary>
    /// These callbacks fire after every selection, including automatic resets to the equipped item,
    /// with the decal texture or the resolved color.
    /// </summary>
    public delegate void SelectDecalHandler(Texture decalTexture);
    public SelectDecalHandler OnDecalSelect;
    public delegate void SelectColorHandler(Color color);
    public SelectColorHandler OnSailColorSelect;
    public SelectColorHandler OnDecalColorSelect;

    private void Start()
    {
        //correct scroll view to any resolution
        UIPanel panel = DecalsScrollView.gameObject.GetComponent<UIPanel>();
        // Example: clip width 800 with a camera aspect 1.5 times m_OriginalAspect gives a new
        // width of 1200 and a delta of 400.
        float newClipRegionWidth = panel.baseClipRegion.z * panel.anchorCamera.aspect / m_OriginalAspect;
        float deltaClipRegionWidth = newClipRegionWidth - panel.baseClipRegion.z;
        // Moving the center by half the delta keeps the left edge fixed and grows the region to
        // the right; in the example the center moves by 200.
        panel.baseClipRegion = new Vector4(
            panel.baseClipRegion.x + deltaClipRegionWidth / 2,
            panel.baseClipRegion.y,
            newClipRegionWidth,
            panel.baseClipRegion.w);

        // Subscribed once here, so repeated Init calls add no extra buy handlers.
        BuyButton.OnMouseUpClick += this.BuyButton_OnMouseUpClick;

        Localize();
        // The color grids are built only here, so SelectSailColor and SelectDecalColor, including
        // the calls from Init, need Start to have run first.
        ShowSailColors();
        ShowDecalColors();
    }

    public void Init(UnitData unitData)
    {
        // Must be set before ShowDecals, because CreateDecalItem reads it to choose the bought and
        // equipped labels.
        m_UnitData = unitData;
        ShowDecals(unitData.shipType);
        // Maps the stored item ids to enum values through their names; Enum.Parse throws if the
        // returned name is not a member of the enum.
        m_ShipDecal = (ShipCustomizer.DecalTypes)Enum.Parse(typeof(ShipCustomizer.DecalTypes),
            ShipCustomizer.GetItemTypeByID(ShipCustomizer.EquipType.sailDecal, unitData.shipType, unitData.sailDecal));
        m_ShipDecalColor = (ShipCustomizer.DecalColorTypes)Enum.Parse(typeof(ShipCustomizer.DecalColorTypes),
            ShipCustomizer.GetItemTypeByID(ShipCustomizer.EquipType.sailDecalColor, unitData.shipType, unitData.sailDecalColor));
        m_ShipSailColor = (ShipCustomizer.SailColorTypes)Enum.Parse(typeof(ShipCustomizer.SailColorTypes),
            ShipCustomizer.GetItemTypeByID(ShipCustomizer.EquipType.sailColor, unitData.shipType, unitData.sailColor));
        // Selecting the equipped values makes selected equal equipped in every slot, so both price
        // rows and the buy button end up hidden.
        SelectDecal(m_ShipDecal);
        SelectDecalColor(m_ShipDecalColor);
        SelectSailColor(m_ShipSailColor);
    }

    /// <summary>
    /// Tears down only the decal strip between units; the color grids built in Start are kept.
    /// </summary>
    public void ClearSelection()
    {
        BuyButtonRoot.SetActive(false);
        foreach (ShipCustomizer.DecalTypes type in m_ShowedDecals.Keys)
        {
            // Destroying while iterating Keys is fine because the dictionary itself changes only
            // in the Clear after the loop.
            Destroy(m_ShowedDecals[type].gameObject);
        }
        m_ShowedDecals.Clear();
        // Reads m_UnitData, so Init must have run before this is called.
        if (m_UnitData.isDefence)
        {
            DefenceUnitPlacer.Instance.LoadUnits();
        }
    }

    private void Localize()
    {
        // Only the titles are set here; the buy button texts are set in UpdatePriceButton.
        Title.text = LocalizationManager.GetText("CustomizeShipsTitle");
        SailColorTitle.text = LocalizationManager.GetText("CustomizeShipsSailsColor");
        DecalColorTitle.text = LocalizationManager.GetText("CustomizeShipsIconsColor");
    }

    #region Decals
    public void ShowDecals(melritec.unity.pirates.Battle.BattleObjects.Ships.ShipTypes shipType)
    {
        //first decal is default ship decal
        CreateDecalItem(ShipCustomizer.GetDefaultDecalForShip(shipType));

        // Casts 0 to 33 to decal types and skips those IsDefaultShipDecal reports; the type added
        // above must be one of those, or Dictionary.Add in CreateDecalItem would throw on the
        // repeat.
        for (int i = 0; i < 34; i++)
        {
            ShipCustomizer.DecalTypes decalType = (ShipCustomizer.DecalTypes)i;
            if (!ShipCustomizer.IsDefaultShipDecal(decalType))
            {
                CreateDecalItem(decalType);
            }
        }
    }

    private void CreateDecalItem(ShipCustomizer.DecalTypes decalType)
    {
        GameObject decalObj = NGUITools.AddChild(DecalsAnchor, DecalPrefab);
        UIDecalItem decaltIcon = decalObj.GetComponent<UIDecalItem>();
        decaltIcon.DecalType = decalType;
        ShipCustomizer.ItemParams itemPrice = ShipCustomizer.GetDecalParamByType(decaltIcon.DecalType);
        decaltIcon.Icon.mainTexture = ShipCustomizer.GetDecalByType(decaltIcon.DecalType);
        // Owned tiles hide the price and show a label, "equipped" being the one whose id matches
        // the unit's current sailDecal.
        if (ShipCustomizer.IsItemBought(m_UnitData.id, itemPrice.ID))
        {
            decaltIcon.PriceRoot.SetActive(false);
            decaltIcon.Text.gameObject.SetActive(true);
            decaltIcon.Text.text = itemPrice.ID == m_UnitData.sailDecal ? LocalizationManager.GetText("SailDecalEquiped") : LocalizationManager.GetText("SailDecalBought");
        }
        else
        {
            decaltIcon.Price.text = itemPrice.Price.ToString();
            decaltIcon.Currency.spriteName = Utils.GetResourceSpriteName(itemPrice.Currency);
            decaltIcon.Currency.MakePixelPerfect();
        }
        // Tiles step left to right by 0.6 of the background width plus m_DecalOffsetX; a 100-wide
        // background gives a step of 80, so the third tile sits at x 160.
        decalObj.transform.localPosition = Vector3.right 
            * (m_ShowedDecals.Count * (decaltIcon.BG.localSize.x * 0.6f + m_DecalOffsetX));
        // Adding after positioning keeps Count equal to this tile's slot index in the line above.
        m_ShowedDecals.Add(decalType, decaltIcon);

        // Lets drags that start on a tile scroll the strip, which is why the mouse-up handler
        // checks how far the pointer moved.
        UIDragScrollView dragScrollView = decalObj.AddComponent<UIDragScrollView>();
        dragScrollView.scrollView = DecalsScrollView;

        UIButtonClick btnClick = decalObj.GetComponent<UIButtonClick>();
        btnClick.OnMouseDownClick += this.ClickOnDecal_OnMouseDownClick;
        btnClick.OnMouseUpClick += this.ClickOnDecal_OnMouseUpClick;
    }

    /// <summary>
    /// Only turns tiles into their owned state and never restores a price; equipped versus bought
    /// text follows m_UnitData.sailDecal as updated by the server reply.
    /// </summary>
    private void UpdateBoughtItems()
    {
        foreach (ShipCustomizer.DecalTypes decalType in m_ShowedDecals.Keys)
        {
            // Unity's overloaded null check also treats tiles whose objects were destroyed as
            // null.
            if (m_ShowedDecals[decalType] != null)
            {
                ShipCustomizer.ItemParams itemPrice = ShipCustomizer.GetDecalParamByType(decalType);
                if (ShipCustomizer.IsItemBought(m_UnitData.id, itemPrice.ID))
                {
                    UIDecalItem decaltIcon = m_ShowedDecals[decalType];
                    decaltIcon.PriceRoot.SetActive(false);
                    decaltIcon.Text.gameObject.SetActive(true);
                    decaltIcon.Text.text = itemPrice.ID == m_UnitData.sailDecal ? LocalizationManager.GetText("SailDecalEquiped") : LocalizationManager.GetText("SailDecalBought");
                }
            }
        }
    }

    private void ClickOnDecal_OnMouseDownClick(object sender)
    {
        m_MouseClickPos = Input.mousePosition;
    }

    private void ClickOnDecal_OnMouseUpClick(object sender)
    {
        // A release within 100 pixels of the press counts as a tap; longer moves are taken as a
        // scroll and leave the selection unchanged.
        if ((m_MouseClickPos - Input.mousePosition).magnitude < 100)
        {
            UIButtonClick btn = sender as UIButtonClick;
            UIDecalItem item = btn.GetComponent<UIDecalItem>();
            SelectDecal(item.DecalType);
        }
    }

    #endregion

    #region Sail color
    private void ShowSailColors()
    {
        for (int i = 0; i < 8; i++)
        {
            GameObject colorObj = NGUITools.AddChild(SailColorsAnchor, ColorPickPrefab);
            UIShipColorItem colorItem = colorObj.GetComponent<UIShipColorItem>();
            // The loop index becomes the enum value, so item i sits at array slot i and at grid
            // cell i.
            colorItem.SailItemType = (ShipCustomizer.SailColorTypes)i;
            colorItem.Icon.color = ShipCustomizer.GetSailColorByType(colorItem.SailItemType);
            m_ShowedSailColors[(int)colorItem.SailItemType] = colorItem;
            int line = i / m_MaxColorsPerLine;
            colorObj.transform.localPosition = new Vector3(
                i % m_MaxColorsPerLine * (colorItem.BG.localSize.x + m_ColorPickOffsetX),
                -line * (colorItem.BG.localSize.y + m_ColorPickOffsetY),
                0);

            UIButtonClick btnClick = colorObj.GetComponent<UIButtonClick>();
            btnClick.OnMouseUpClick += this.ClickSailColor;
        }
    }

    private void ClickSailColor(object sender)
    {
        UIButtonClick btn = sender as UIButtonClick;
        UIShipColorItem item = btn.GetComponent<UIShipColorItem>();
        SelectSailColor(item.SailItemType);
    }
    #endregion

    #region Decal color

    private void ShowDecalColors()
    {
        for (int i = 0; i < 8; i++)
        {
            GameObject colorObj = NGUITools.AddChild(DecalColorsAnchor, ColorPickPrefab);
            UIShipColorItem colorItem = colorObj.GetComponent<UIShipColorItem>();
            // Same layout as the sail colors, under its own anchor and into its own array.
            colorItem.DecalItemType = (ShipCustomizer.DecalColorTypes)i;
            colorItem.Icon.color = ShipCustomizer.GetDecalColorByType(colorItem.DecalItemType);
            m_ShowedDecalColors[(int)colorItem.DecalItemType] = colorItem;
            int line = i / m_MaxColorsPerLine;
            colorObj.transform.localPosition = new Vector3(
                i % m_MaxColorsPerLine * (colorItem.BG.localSize.x + m_ColorPickOffsetX),
                -line * (colorItem.BG.localSize.y + m_ColorPickOffsetY),
                0);

            UIButtonClick btnClick = colorObj.GetComponent<UIButtonClick>();
            btnClick.OnMouseUpClick += this.ClickDecalColor;
        }
    }

    private void ClickDecalColor(object sender)
    {
        UIButtonClick btn = sender as UIButtonClick;
        UIShipColorItem item = btn.GetComponent<UIShipColorItem>();
        SelectDecalColor(item.DecalItemType);
    }
    #endregion

    #region selection, chosen new items for equip ship
    /// <summary>
    /// Picking a non-equipped decal resets both colors to their equipped values, and picking a new
    /// color resets the decal, so a purchase holds either one decal or one or two colors, never
    /// both kinds.
    /// </summary>
    private void SelectDecal(ShipCustomizer.DecalTypes decalType)
    {
        m_SelectedDecal = decalType;
        DecalSelection.transform.localPosition = m_ShowedDecals[decalType].transform.localPosition;
        if (m_ShipDecal != decalType)
        {
            // The reset calls SelectDecalColor with the equipped color, which takes its else
            // branch and skips UnSelectDecal, so the recursion stops after one level.
            if (m_SelectedDecalColor != m_ShipDecalColor)
            {
                UnSelectDecalColor();
            }
            if (m_SelectedSailColor != m_ShipSailColor)
            {
                UnSelectSailColor();
            }
        }
        // Repriced after the resets above so the button reflects the final combination.
        UpdatePriceButton();
        if (OnDecalSelect != null)
        {
            OnDecalSelect(ShipCustomizer.GetDecalByType(decalType));
        }    
    }

    private void UnSelectDecal()
    {
        // Selecting the equipped decal triggers no further resets, since the decal then equals
        // m_ShipDecal.
        m_SelectedDecal = m_ShipDecal;
        SelectDecal(m_SelectedDecal);
    }

    private void SelectDecalColor(ShipCustomizer.DecalColorTypes colorType)
    {
        m_SelectedDecalColor = colorType;
        // Indexes by the enum value, matching how ShowDecalColors stored the tiles.
        DecalColorSelection.transform.localPosition = m_ShowedDecalColors[(int)colorType].transform.localPosition;
        // A non-equipped color shows its own price row; the button total is computed separately in
        // UpdatePriceButton.
        if (m_ShipDecalColor != colorType)
        {
            ShipCustomizer.ItemParams price = ShipCustomizer.GetDecalColorParamByType(colorType);
            DecalColorPrice.text = price.Price.ToString();
            DecalColorResType.spriteName = Utils.GetResourceSpriteName(price.Currency);
            DecalColorResType.MakePixelPerfect();
            if (!DecalColorRoot.activeSelf)
            {
                DecalColorRoot.SetActive(true);
            }
            // Drops a pending decal pick, keeping decal and color purchases apart.
            if (m_SelectedDecal != m_ShipDecal)
            {
                UnSelectDecal();
            }
        }
        else
        {
            // Choosing the equipped color hides its row, since nothing would be bought for this
            // slot.
            DecalColorRoot.SetActive(false);
        }
        UpdatePriceButton();
        if (OnDecalColorSelect != null)
        {
            OnDecalColorSelect(ShipCustomizer.GetDecalColorByType(colorType));
        }
    }

    private void UnSelectDecalColor()
    {
        m_SelectedDecalColor = m_ShipDecalColor;
        SelectDecalColor(m_SelectedDecalColor);
    }

    private void SelectSailColor(ShipCustomizer.SailColorTypes colorType)
    {
        m_SelectedSailColor = colorType;
        SailColorSelection.transform.localPosition = m_ShowedSailColors[(int)colorType].transform.localPosition;
        if (m_ShipSailColor != colorType)
        {
            ShipCustomizer.ItemParams price = ShipCustomizer.GetSailColorParamByType(colorType);
            SailColorPrice.text = price.Price.ToString();
            SailColorResType.spriteName = Utils.GetResourceSpriteName(price.Currency);
            SailColorResType.MakePixelPerfect();
            if (!SailColorRoot.activeSelf)
            {
                SailColorRoot.SetActive(true);
            }
            // Also cancels a pending decal but leaves a pending decal color in place, so both
            // colors can be bought together.
            if (m_SelectedDecal != m_ShipDecal)
            {
                UnSelectDecal();
            }
        }
        else
        {
            SailColorRoot.SetActive(false);
        }
        UpdatePriceButton();
        if (OnSailColorSelect != null)
        {
            OnSailColorSelect(ShipCustomizer.GetSailColorByType(colorType));
        }
    }

    private void UnSelectSailColor()
    {
        m_SelectedSailColor = m_ShipSailColor;
        SelectSailColor(m_SelectedSailColor);
    }
    #endregion

    /// <summary>
    /// Calculate buy button price from all chosen equip ship after selection
    /// </summary>
    private void UpdatePriceButton()
    {
        // Ends up holding the params of the last differing slot, checked in order decal, decal
        // color, sail color, so the sail color's currency wins when both colors are picked; the
        // total adds prices without converting between currencies.
        ShipCustomizer.ItemParams currency = null;
        int totalPrice = 0;
        if (m_SelectedDecal != m_ShipDecal)
        {
            currency = ShipCustomizer.GetDecalParamByType(m_SelectedDecal);
            totalPrice = currency.Price;            
        } 
        if (m_SelectedDecalColor != m_ShipDecalColor)
        {
            currency = ShipCustomizer.GetDecalColorParamByType(m_SelectedDecalColor);
            totalPrice += currency.Price;
        }
        if (m_SelectedSailColor != m_ShipSailColor)
        {
            currency = ShipCustomizer.GetSailColorParamByType(m_SelectedSailColor);
            totalPrice += currency.Price;
        }

        // A non-null currency means at least one slot differs; if every differing item is already
        // owned, the button offers to equip with no price shown.
        if (currency != null && IsAllBought(GetSelectedItemsParams()))
        {
            this.BuyButtonRoot.SetActive(true);
            this.BuyButtonCurrency.gameObject.SetActive(false);
            this.BuyButtonMoneyText.gameObject.SetActive(false);
            this.BuyButtonText.gameObject.SetActive(true);
            this.BuyButtonText.text = LocalizationManager.GetText("CustomizeEquipItem");
        }
        else if (totalPrice > 0)
        {
            // The total turns red when the player holds less of that currency. Example: decal
            // color 100 gold plus sail color 200 gold against 250 gold shows a red 300.
            switch (currency.Currency)
            {
                case ResourceTypes.Crystals:
                    if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < totalPrice)
                    {
                        BuyButtonMoneyText.color = Color.red;
                    }
                    else
                    {
                        BuyButtonMoneyText.color = Color.white;
                    }
                    break;
                case ResourceTypes.Gold:
                    if (GameSettings.Instance.Player.PlayerResources.Gold < totalPrice)
                    {
                        BuyButtonMoneyText.color = Color.red;
                    }
                    else
                    {
                        BuyButtonMoneyText.color = Color.white;
                    }
                    break;
                case ResourceTypes.Rum:
                    if (GameSettings.Instance.Player.PlayerResources.Rum < totalPrice)
                    {
                        BuyButtonMoneyText.color = Color.red;
                    }
                    else
                    {
                        BuyButtonMoneyText.color = Color.white;
                    }
                    break;
            }
            this.BuyButtonRoot.SetActive(true);
            this.BuyButtonCurrency.gameObject.SetActive(true);
            this.BuyButtonCurrency.spriteName = Utils.GetResourceSpriteName(currency.Currency);
            this.BuyButtonCurrency.MakePixelPerfect();
            this.BuyButtonText.gameObject.SetActive(false);
            this.BuyButtonMoneyText.gameObject.SetActive(true);
            this.BuyButtonMoneyText.text = totalPrice.ToString();
        }
        else
        {
            // Hidden when nothing differs, and also when the differing items are unowned but
            // priced at zero.
            this.BuyButtonRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Create params for all selected equip ship items
    /// </summary>
    private SelectedItemsParams GetSelectedItemsParams()
    {
        // Starts with Gold, no ids and a zero total; ids, prices and the currency of the last
        // differing slot are added in the same order UpdatePriceButton uses.
        SelectedItemsParams selectedParams = new SelectedItemsParams();
        if (m_SelectedDecal != m_ShipDecal)
        {
            ShipCustomizer.ItemParams decalParams = ShipCustomizer.GetDecalParamByType(m_SelectedDecal);
            selectedParams.IDs.Add(decalParams.ID);
            selectedParams.Currency = decalParams.Currency;
            selectedParams.TotalPrice += decalParams.Price;
        }
        if (m_SelectedDecalColor != m_ShipDecalColor)
        {
            ShipCustomizer.ItemParams colorParams = ShipCustomizer.GetDecalColorParamByType(m_SelectedDecalColor);
            selectedParams.IDs.Add(colorParams.ID);
            selectedParams.Currency = colorParams.Currency;
            selectedParams.TotalPrice += colorParams.Price;
        }
        if (m_SelectedSailColor != m_ShipSailColor)
        {
            ShipCustomizer.ItemParams colorParams = ShipCustomizer.GetSailColorParamByType(m_SelectedSailColor);
            selectedParams.IDs.Add(colorParams.ID);
            selectedParams.Currency = colorParams.Currency;
            selectedParams.TotalPrice += colorParams.Price;
        }
        return selectedParams;
    }

    private bool IsAllBought(SelectedItemsParams itemsParams)
    {
        // The Count check matters because All returns true for an empty list, which would
        // otherwise treat an empty pick as owned.
        return itemsParams.IDs.Count > 0 && itemsParams.IDs.All(id => ShipCustomizer.IsItemBought(m_UnitData.id, id));
    }

    #region buy selected decals    
    /// <summary>
    /// Accumulates the request for the differing slots: item ids, the currency of the last one
    /// added and the summed price.
    /// </summary>
    private class SelectedItemsParams
    {
        public List<int> IDs;
        public ResourceTypes Currency;
        public int TotalPrice;

        public SelectedItemsParams()
        {
            IDs = new List<int>();
            Currency = ResourceTypes.Gold;
            TotalPrice = 0;
        }
    }

    private void BuyButton_OnMouseUpClick(object sender)
    {
        SelectedItemsParams itemsParams = GetSelectedItemsParams();
        // When every pick is owned, the request goes out at once with the ids and currency,
        // without any resource check.
        bool needBuyNIstAndCustomize = IsAllBought(itemsParams);
        //this time we dont need buy ist, but customize ship
        if (needBuyNIstAndCustomize)
        {
            GameSettings.Instance.Player.RequestCustomizeShip(this.CustomizeShipRecived, m_UnitData.id, itemsParams.IDs.ToArray(), itemsParams.Currency);
            return;
        }
        //need buy items
        int crystalPrice = 0;
        // A crystal shortfall opens the shop; a gold or rum shortfall gets a crystal price for the
        // missing amount instead.
        switch (itemsParams.Currency)
        {
            case ResourceTypes.Gold:
                if (GameSettings.Instance.Player.PlayerResources.Gold < itemsParams.TotalPrice)
                {
                    m_RequestResource = itemsParams.TotalPrice - GameSettings.Instance.Player.PlayerResources.Gold;
                    // Example: total 300 gold with 250 held gives m_RequestResource 50 and the
                    // crystal price of 50 gold, raised to at least 1 so a tiny shortfall is never
                    // free.
                    crystalPrice = Mathf.Max(CurrencyConverter.ConvertGoldToCrystals(itemsParams.TotalPrice - GameSettings.Instance.Player.PlayerResources.Gold), 1);
                }
                break;
            case ResourceTypes.Rum:
                if (GameSettings.Instance.Player.PlayerResources.Rum < itemsParams.TotalPrice)
                {
                    m_RequestResource = itemsParams.TotalPrice - GameSettings.Instance.Player.PlayerResources.Rum;
                    crystalPrice = Mathf.Max(CurrencyConverter.ConvertRumToCrystals(itemsParams.TotalPrice - GameSettings.Instance.Player.PlayerResources.Rum), 1);
                }
                break;
            case ResourceTypes.Crystals:
                if (GameSettings.Instance.Player.PlayerResources.CrystalMoney < itemsParams.TotalPrice)
                {
                    // Returns before the subscription below, so no confirmation window is opened
                    // for a crystal shortfall.
                    IslandUIManager.Instance.ShowTreasure(null, CloseTreasure);
                    return;               
                }
                break;
        }
        // Non-zero only after a gold or rum shortfall.
        if (crystalPrice > 0)
        {
            //if have crystals to convert
            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney >= crystalPrice)
            {
                // Shows the crystal cost together with the missing amount; OK resends the picks
                // paid in crystals.
                m_ConfirmWnd = IslandWindowsManager.Instance.ShowWindowCurrencyButton(
            LocalizationManager.GetText("CrystalTitle"),
                string.Format("{0} {1}", LocalizationManager.GetText("CrystalDescritionGold"), m_RequestResource.ToString()),
            crystalPrice.ToString(),
                this.ConfirmCrystalsBuy_OkPress,
                this.ConfirmCrystalsBuy_CancelPress,
                ResourceTypes.Crystals);
            }
            //open shop for crystal
            else
            {
                IslandUIManager.Instance.ShowTreasure(null, CloseTreasure);
            }
        }
        //buy without any confirmation window
        else if (itemsParams.Currency != ResourceTypes.Crystals)
        {
            // Enough gold or rum: sent straight away in the items' own currency.
            GameSettings.Instance.Player.RequestCustomizeShip(this.CustomizeShipRecived, m_UnitData.id, itemsParams.IDs.ToArray(), itemsParams.Currency);
        }
        //show window for buying bt crystals
        else
        {
            // Enough crystals for crystal-priced items still needs an explicit confirmation.
            m_ConfirmWnd = IslandWindowsManager.Instance.ShowWindowCurrencyButton(
                    LocalizationManager.GetText("CustomizeCrystalsConfirmTitle"),
                    LocalizationManager.GetText("CustomizeCrystalsConfirmText"),
                    itemsParams.TotalPrice.ToString(),
                    this.ConfirmCrystalsBuy_OkPress,
                    this.ConfirmCrystalsBuy_CancelPress,
                    itemsParams.Currency);
        }
        // Closing the confirmation window re-enables the island resources UI, as CloseTreasure
        // does for the shop.
        if (m_ConfirmWnd != null)
        {
            m_ConfirmWnd.OnWindowDisabled += this.m_ConfirmWnd_OnWindowDisabled;
        }
    }

    private void CloseTreasure(bool ob = false)
    {
        // Same effect as m_ConfirmWnd_OnWindowDisabled; the bool argument is not read.
        IslandUIManager.Instance.EnableResourcesUI = true;
    }

    private void CustomizeShipRecived(Sfs2X.Entities.Data.SFSObject data)
    {
        // Read before the branch because both the success path and the NoResources path decide by
        // the payment currency.
        ResourceTypes responseResType = (ResourceTypes)data.GetInt("currency");
        // A reply without the NoResources key is handled as success and carries the item list and
        // new resource totals.
        if (!data.ContainsKey("NoResources"))
        {
            Sfs2X.Entities.Data.ISFSArray items = data.GetSFSArray("itemsData");
            foreach (Sfs2X.Entities.Data.SFSObject itemData in items)
            {
                int shipID = itemData.GetInt("shipID");
                int itemID = itemData.GetInt("itemID");
                ShipCustomizer.EquipType itemType = (ShipCustomizer.EquipType)Enum.Parse(typeof(ShipCustomizer.EquipType), itemData.GetUtfString("equipType"));
                bool isEquiped = itemData.GetBool("isEquiped");
                // Every returned item is recorded as owned, equipped or not, so the tiles
                // refreshed at the end show it as bought.
                ShipCustomizer.AddBoughtItem(shipID, itemID);
                // Looked up only for its shipType, which GetItemTypeByID needs to map the id back
                // to an enum name.
                UnitData u = GameSettings.Instance.Player.GetUnit(shipID);
                if (isEquiped)
                {
                    switch (itemType)
                    {
                        case ShipCustomizer.EquipType.sailDecal:
                            string itemStr = ShipCustomizer.GetItemTypeByID(ShipCustomizer.EquipType.sailDecal, u.shipType, itemID);
                            ShipCustomizer.DecalTypes decalType = (ShipCustomizer.DecalTypes)Enum.Parse(typeof(ShipCustomizer.DecalTypes), itemStr);
                            // Updating both the equipped enum and the unit's id makes the final
                            // reset land on the new item and lets UpdateBoughtItems label it as
                            // equipped.
                            m_ShipDecal = decalType;
                            m_UnitData.sailDecal = itemID;
                            break;
                        case ShipCustomizer.EquipType.sailDecalColor:
                            string itemStr2 = ShipCustomizer.GetItemTypeByID(ShipCustomizer.EquipType.sailDecalColor, u.shipType, itemID);
                            ShipCustomizer.DecalColorTypes decalColorType = (ShipCustomizer.DecalColorTypes)Enum.Parse(typeof(ShipCustomizer.DecalColorTypes), itemStr2);
                            m_ShipDecalColor = decalColorType;
                            m_UnitData.sailDecalColor = itemID;
                            break;
                        case ShipCustomizer.EquipType.sailColor:
                            string itemStr3 = ShipCustomizer.GetItemTypeByID(ShipCustomizer.EquipType.sailColor, u.shipType, itemID);
                            ShipCustomizer.SailColorTypes sailColorType = (ShipCustomizer.SailColorTypes)Enum.Parse(typeof(ShipCustomizer.SailColorTypes), itemStr3);
                            m_ShipSailColor = sailColorType;
                            m_UnitData.sailColor = itemID;
                            break;
                    }
                }
            }
            // Captured before the crystals key overwrites the balance so the spend can be
            // reported; 120 before and 100 after reports 20.
            int prevCrystals = GameSettings.Instance.Player.PlayerResources.CrystalMoney;
            if (data.ContainsKey("gold"))
            {
                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                // A crystals key alongside gold marks a converted purchase, reported with the
                // shortfall the buy handler stored.
                if (data.ContainsKey("crystals"))
                {
                    Analytics.TrackCurrencyAccrualAnalytics(m_RequestResource, "gold", Analytics.AccuralTypes.Purchased);
                }
            }
            if (data.ContainsKey("crystals"))
            {
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
            }
            if (data.ContainsKey("rum"))
            {
                Debug.Log("Rum");
                GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("rum");
                if (data.ContainsKey("crystals"))
                {
                    Analytics.TrackCurrencyAccrualAnalytics(m_RequestResource, "rum", Analytics.AccuralTypes.Purchased);
                }
            }
            // The crystal spend event is sent only when the reply's currency is Crystals.
            if (responseResType == ResourceTypes.Crystals)
            {
                Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.UseCrystals),
                AnalyticsEvents.SubEventName(AnalyticsEvents.AnalyticsSubEventTypes.BuyShipDecal),
                (prevCrystals - GameSettings.Instance.Player.PlayerResources.CrystalMoney).ToString(),
                GameSettings.Instance.Player.PlayerResources.CrystalMoney.ToString());
            }
            IslandUIManager.Instance.UpdateUIResources();
        }
        else
        {
            if (responseResType == ResourceTypes.Crystals)
            {
                IslandUIManager.Instance.ShowTreasure(null, null);
            }
            else
            {
                // The server's crystal cost for the missing resources is offered through the same
                // confirmation window the buy handler uses.
                int crystalPrice = data.GetInt("crystalsCost");
                if (GameSettings.Instance.Player.PlayerResources.CrystalMoney >= crystalPrice)
                {
                    m_ConfirmWnd = IslandWindowsManager.Instance.ShowWindowCurrencyButton(
                    LocalizationManager.GetText("CrystalTitle"),
                    LocalizationManager.GetText("CrystalDescritionGold"),
                    crystalPrice.ToString(),
                    this.ConfirmCrystalsBuy_OkPress,
                    this.ConfirmCrystalsBuy_CancelPress,
                    ResourceTypes.Crystals);
                    m_ConfirmWnd.OnWindowDisabled += this.m_ConfirmWnd_OnWindowDisabled;
                    // Returning keeps the current picks, which ConfirmCrystalsBuy_OkPress reads
                    // again to resend the request.
                    return;
                }
                else
                {
                    IslandUIManager.Instance.ShowTreasure(null, CloseTreasure);
                }
            }
        }
        //clear chosen items
        UnSelectDecal();
        // These resets, with the decal reset above, select the equipped values, which a successful
        // reply may just have changed, so highlights move to the new items; replies that opened
        // the shop also drop the picks here.
        UnSelectDecalColor();
        UnSelectSailColor();
        UpdatePriceButton();
        // Runs after the unit's sailDecal id is updated so the equipped label moves to the new
        // decal.
        UpdateBoughtItems();
    }

    private void m_ConfirmWnd_OnWindowDisabled(BaseWindow sender)
    {
        IslandUIManager.Instance.EnableResourcesUI = true;
    }


    //Accept crystal converion to gold for buy selected items
    private void ConfirmCrystalsBuy_OkPress(object sender)
    {
        // Hides the window and clears the field before sending, so the next buy starts with no
        // window reference.
        if (m_ConfirmWnd != null)
        {
            m_ConfirmWnd.Hide();
            m_ConfirmWnd = null;
        }
        SelectedItemsParams itemsParams = GetSelectedItemsParams();
        // Always names Crystals as the payment currency, whatever the items are priced in, and
        // rebuilds the ids from the current picks, which must be unchanged since the window
        // opened.
        GameSettings.Instance.Player.RequestCustomizeShip(this.CustomizeShipRecived, m_UnitData.id, itemsParams.IDs.ToArray(), ResourceTypes.Crystals);
    }

    //cancel crystal converion to gold for buy selected items
    private void ConfirmCrystalsBuy_CancelPress(object sender)
    {
        // Cancelling keeps the picks and the priced button as they were.
        if (m_ConfirmWnd != null)
        {
            m_ConfirmWnd.Hide();
            m_ConfirmWnd = null;
        }
    }

    #endregion
}
