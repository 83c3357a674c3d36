/*
 * Lets the player choose a guild icon's background color, decal color and decal texture, previews
 * each choice on a live icon, and prices the result. Init stores the caller's save callback, works
 * on a GuildIconData built from the given one, builds the three pickers and wires their clicks,
 * then applies the starting selections. Each Select method moves a selection marker, updates the
 * preview and the working data, records that part's cost, and recomputes the total. The total is
 * in gold, unless an unbought crystal-priced decal texture is selected; then the gold parts are
 * converted to crystals and the decal price is added. Save passes the working data, total and
 * currency to the callback and closes the window, while Close drops the data without calling back.
 */
namespace melritec.unity.pirates.island
{
	using data;
	using playerData;
	using TMPro;
	using UnityEngine;
	using windows;
	using System;
	using localization;

	public class GuildIconCostumizeManager : DropDownWindow
    {
        public UIButtonClick CloseButton;
        public UIButtonClick SaveButton;

        public TextMeshPro TitleLabel;

        public UILabel BackgroundColorLabel;
        public UILabel DecalColorLabel;
        public UILabel BackgroundColorPriceLabel;
        public UILabel DecalColorPriceLabel;
        public UILabel SaveButtonLabel;
        public UILabel TotalCostLabel;

        public GameObject ColorItemPrefab;
        public GameObject BackgroundColorParent;
        public GameObject DecalColorParent;
        public GameObject BackgroundSelection;
        public GameObject DecalSelection;

        public GameObject DecalTextureParent;
        public GameObject DecalTextureItemPrefab;
        public GameObject DecalTextureSelection;

        public GameObject GuildIconParent;

        public UIScrollView DecalsScrollView;

        public UISprite DecalColorResTypeIcon;
        public UISprite BackgroundColorPriceIcon;
        public UISprite TotalCostIcon;

        /// <summary>
        /// Extra horizontal gap added between neighbouring decal items, on top of 60% of an item's
        /// width.
        /// </summary>
        private int m_DecalOffsetX = 20;

        /// <summary>
        /// The color grids wrap after this many swatches: a swatch's row is i / 6 and its column is
        /// i % 6.
        /// </summary>
        private int m_MaxColorsPerLine = 6;

        private int m_ColorPickOffsetX = 15;

        private int m_ColorPickOffsetY = 30;

        /// <summary>
        /// Screen position at the last press on a decal item, compared on release to tell a tap
        /// from a drag of the decal scroll view.
        /// </summary>
        private Vector3 m_MouseClickPos = Vector3.zero;

        /// <summary>
        /// The Max value stands for "nothing selected", so a real enum value always differs from it
        /// and passes the change check in the Select methods.
        /// </summary>
        private GuildIconCostumizer.BackgroundColorTypes m_SelectedBackgroundColorType = GuildIconCostumizer.BackgroundColorTypes.Max;

        private GuildIconCostumizer.DecalColorTypes m_SelectedDecalColorType = GuildIconCostumizer.DecalColorTypes.Max;

        private GuildIconCostumizer.DecalTextureTypes m_SelectedDecal = GuildIconCostumizer.DecalTextureTypes.Max;

        /// <summary>
        /// Picker items indexed by their enum value; the fixed sizes of 12, 12 and 39 must cover
        /// every value below the matching enum's Max, or the assignment throws.
        /// </summary>
        private UIGuildColorItem[] m_ShowedBackgroundColors = new UIGuildColorItem[12];

        private UIGuildColorItem[] m_ShowedDecalColors = new UIGuildColorItem[12];

        private UIGuildDecalItem[] m_ShowedDecals = new UIGuildDecalItem[39];

        /// <summary>
        /// Receives the chosen icon data, the total cost and the currency of that cost when Save is
        /// pressed.
        /// </summary>
        private Action<GuildIconCostumizer.GuildIconData, int, ResourceTypes> m_OnGuildIconSave;
        
        /// <summary>
        /// Cost of each part: zero when the item is already bought, otherwise its listed price.
        /// </summary>
        private int m_BackgroundCost;
        private int m_DecalCost;
        private int m_TextureCost;
        private int m_TotalCost;

        private bool m_EditMode;

        /// <summary>
        /// Currency the total is shown and reported in; it is Gold once the selected decal texture
        /// is bought, even if that texture is priced in crystals.
        /// </summary>
        private ResourceTypes m_DecalTextureCurrency;
        private GuildIconController m_GuildIconController;
        private GuildIconCostumizer.GuildIconData m_CurGuildIconData;

        public void Init(GuildIconCostumizer.GuildIconData iconData, Action<GuildIconCostumizer.GuildIconData, int, ResourceTypes> onGuildIconSave, bool editMode)
        {
            m_OnGuildIconSave = onGuildIconSave;
            m_EditMode = editMode;
            // Edits go to this separate object, so the passed iconData is not the one the Select
            // methods change.
            m_CurGuildIconData = new GuildIconCostumizer.GuildIconData(iconData);
            
            TitleLabel.text = LocalizationManager.GetText("CostumizeGuildIconTitle");
            SaveButtonLabel.text = LocalizationManager.GetText("SaveGuildIconTitle");
            BackgroundColorLabel.text = LocalizationManager.GetText("CGuildEditIconBGColor");
            DecalColorLabel.text = LocalizationManager.GetText("CGuildEditIconDecalColor");

            SaveButton.AddCallback(SaveIconHandler);
            CloseButton.AddCallback(CloseButtonHandler);

            m_GuildIconController = PrefabsLibrary.Instance.CreateIslandGuildIcon(GuildIconParent, 1f);

            // The pickers must exist before the Select calls below, because each Select reads its
            // marker position from the m_Showed arrays these methods fill.
            ShowBackgroundColors();
            ShowDecalColors();
            ShowDecalsTextures();

            SelectBackgroundColor(iconData.BackgroundColorType);
            SelectDecalColor(iconData.DecalColorType);
            SelectDecalTexture(iconData.DecalTextureType);

            // The preview icon is shown only after all three parts have been applied.
            m_GuildIconController.Icon.SetActive(true);

            // Recomputes the total once all three selections are in place, in whichever currency
            // the selected decal texture set.
            if (m_DecalTextureCurrency == ResourceTypes.Gold)
            {
                UpdateTotalCostLabel();
            }
            else if (m_DecalTextureCurrency == ResourceTypes.Crystals)
            {
                if(!GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.decalTexture, GuildIconCostumizer.GetDecalTextureParamByType(m_SelectedDecal).ID))
                {
                    UpdateTotalCostCrystalsLabel();
                }
                else
                {
                    UpdateTotalCostLabel();
                }
            }
        }

        /// <summary>
        /// Creates one swatch per background color value and lays them out in a grid; e.g. i = 7
        /// gives row 1 and column 1, so x = width + 15 and y = -(height + 30).
        /// </summary>
        private void ShowBackgroundColors()
        {
            for (int i = 0; i < (int)GuildIconCostumizer.BackgroundColorTypes.Max; i++)
            {
                GuildIconCostumizer.BackgroundColorTypes bgType = (GuildIconCostumizer.BackgroundColorTypes)i;
                ShipCustomizer.ItemParams itemParams = GuildIconCostumizer.m_IconParams[GuildIconCostumizer.EquipType.backgroundColor][bgType.ToString()];
                //create color
                GameObject go = NGUITools.AddChild(BackgroundColorParent, ColorItemPrefab);
                UIGuildColorItem bgClr = go.GetComponent<UIGuildColorItem>();
                bgClr.BackgroundItemType = bgType;
                bgClr.Icon.color = GuildIconCostumizer.GetBackgroundColorByType(bgClr.BackgroundItemType);
                m_ShowedBackgroundColors[(int)bgClr.BackgroundItemType] = bgClr;
                int row = i / m_MaxColorsPerLine;
                go.transform.localPosition = new Vector3((i % m_MaxColorsPerLine) * (bgClr.BG.localSize.x + m_ColorPickOffsetX), -row * (bgClr.BG.localSize.y + m_ColorPickOffsetY), 0);
                UIButtonClick click = go.GetComponent<UIButtonClick>();
                click.OnMouseUpClick += ClickBackgroundColor;
            }
        }

        /// <summary>
        /// Builds the decal color grid the same way as the background grid, with its own parent,
        /// array and click handler.
        /// </summary>
        private void ShowDecalColors()
        {
            for (int i = 0; i < (int)GuildIconCostumizer.DecalColorTypes.Max; i++)
            {
                GuildIconCostumizer.DecalColorTypes decalType = (GuildIconCostumizer.DecalColorTypes)i;
                ShipCustomizer.ItemParams itemParams = GuildIconCostumizer.m_IconParams[GuildIconCostumizer.EquipType.decalColor][decalType.ToString()];
                //create color
                GameObject go = NGUITools.AddChild(DecalColorParent, ColorItemPrefab);
                UIGuildColorItem decalClr = go.GetComponent<UIGuildColorItem>();
                decalClr.DecalItemType = decalType;
                decalClr.Icon.color = GuildIconCostumizer.GetDecalColorByType(decalClr.DecalItemType);
                m_ShowedDecalColors[(int)decalClr.DecalItemType] = decalClr;
                int row = i / m_MaxColorsPerLine;
                go.transform.localPosition = new Vector3((i % m_MaxColorsPerLine) * (decalClr.BG.localSize.x + m_ColorPickOffsetX), -row * (decalClr.BG.localSize.y + m_ColorPickOffsetY), 0);
                UIButtonClick click = go.GetComponent<UIButtonClick>();
                click.OnMouseUpClick += ClickDecalColor; ;
            }
        }

        /// <summary>
        /// In edit mode every decal texture is shown at its enum index. Otherwise crystal-priced
        /// textures are skipped, and id numbers the rest 0, 1, 2… without gaps. A skipped type
        /// leaves its slot in m_ShowedDecals empty.
        /// </summary>
        private void ShowDecalsTextures()
        {
            int id = 0;
            for (int i = 0; i < (int)GuildIconCostumizer.DecalTextureTypes.Max; i++)
            {
                GuildIconCostumizer.DecalTextureTypes decalType = (GuildIconCostumizer.DecalTextureTypes)i;
                ShipCustomizer.ItemParams itemParams = GuildIconCostumizer.m_IconParams[GuildIconCostumizer.EquipType.decalTexture][decalType.ToString()];
                
                // id is incremented before the call, so id - 1 is the count of decals already
                // placed.
                if (!m_EditMode)
                {
                    if (GuildIconCostumizer.GetDecalTextureParamByType(decalType).Currency != ResourceTypes.Crystals)
                    {
                        id++;
                        CreateDecalItem(decalType, id - 1);
                    }
                }
                else
                {
                    CreateDecalItem(decalType, i);
                }
            }
        }

        /// <summary>
        /// Creates one decal item, fills its picture and price, stores it by enum value, places it
        /// in the strip, and hooks press and release for tap detection.
        /// </summary>
        private void CreateDecalItem(GuildIconCostumizer.DecalTextureTypes decalType, int index)
        {
            GameObject go = NGUITools.AddChild(DecalTextureParent, DecalTextureItemPrefab);
            UIGuildDecalItem decal = go.GetComponent<UIGuildDecalItem>();
            decal.DecalType = decalType;
            ShipCustomizer.ItemParams itemParams = GuildIconCostumizer.GetDecalTextureParamByType(decal.DecalType);
            decal.Icon.mainTexture = GuildIconCostumizer.GetDecalByType(decalType);
            // The decal the icon currently uses shows a text label instead of a price.
            if (decalType == m_CurGuildIconData.DecalTextureType)//current guild decal icon
            {
                decal.PriceRoot.SetActive(false);
                decal.Text.gameObject.SetActive(true);
                decal.Text.text = LocalizationManager.GetText("GuildIconDecalBuy");
            }
            else
            {
                // Bought decals show a price of "0" but keep the icon of their listed currency.
                decal.Price.text = GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.decalTexture, GuildIconCostumizer.GetDecalTextureParamByType(decalType).ID) ? "0" : itemParams.Price.ToString();
                decal.Currency.spriteName = Utils.GetResourceSpriteName(itemParams.Currency);
                decal.Currency.MakePixelPerfect();
            }
            m_ShowedDecals[(int)decal.DecalType] = decal;
            // x is (index - 1) × (0.6 × width + 20), so index 0 sits one step left of the origin;
            // with width 100 the step is 80, giving -80, 0, 80 for indices 0, 1, 2. y and z stay
            // as the prefab set them.
            go.transform.localPosition = new Vector3((index - 1) * (decal.BG.localSize.x * 0.6f + m_DecalOffsetX), go.transform.localPosition.y, go.transform.localPosition.z);
            UIButtonClick click = go.GetComponent<UIButtonClick>();
            click.OnMouseDownClick += ClickOnDecal_OnMouseDownClick;
            click.OnMouseUpClick += ClickOnDecal_OnMouseUpClick;
        }

        private void ClickOnDecal_OnMouseDownClick(object sender)
        {
            m_MouseClickPos = Input.mousePosition;
        }

        /// <summary>
        /// Only a release within 100 pixels of the press selects the decal; a longer movement is
        /// treated as scrolling the strip.
        /// </summary>
        private void ClickOnDecal_OnMouseUpClick(object sender)
        {
            if ((m_MouseClickPos - Input.mousePosition).magnitude < 100)
            {
                UIButtonClick click = sender as UIButtonClick;
                UIGuildDecalItem decal = click.GetComponent<UIGuildDecalItem>();
                SelectDecalTexture(decal.DecalType);
            }
        }

        private void ClickBackgroundColor(object sender)
        {
            UIButtonClick click = sender as UIButtonClick;
            UIGuildColorItem clrItem = click.GetComponent<UIGuildColorItem>();
            SelectBackgroundColor(clrItem.BackgroundItemType);
        }

        private void ClickDecalColor(object sender)
        {
            UIButtonClick click = sender as UIButtonClick;
            UIGuildColorItem clrItem = click.GetComponent<UIGuildColorItem>();
            SelectDecalColor(clrItem.DecalItemType);
        }

        /// <summary>
        /// The marker moves on every call, but prices, preview and data change only when the type
        /// differs from the stored one.
        /// </summary>
        private void SelectBackgroundColor(GuildIconCostumizer.BackgroundColorTypes colorType)
        {
            BackgroundSelection.transform.localPosition = m_ShowedBackgroundColors[(int)colorType].transform.localPosition;

            if (m_SelectedBackgroundColorType != colorType)
            {
                ShipCustomizer.ItemParams itemParams = GuildIconCostumizer.GetBackgroundColorParamByType(colorType);
                if (GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.backgroundColor, itemParams.ID))
                {
                    m_BackgroundCost = 0;
                }
                else
                {
                    m_BackgroundCost = itemParams.Price;
                }
                BackgroundColorPriceLabel.text = m_BackgroundCost.ToString();
                BackgroundColorPriceIcon.spriteName = Utils.GetResourceSpriteName(itemParams.Currency);
                BackgroundColorPriceIcon.MakePixelPerfect();
                m_GuildIconController.SetBackgroundColor(colorType);
                m_CurGuildIconData.BackgroundColorType = colorType;
                // With a crystal decal still unbought the total stays in crystals; if that decal
                // has since been bought, the total switches to gold and later updates use gold.
                if (m_DecalTextureCurrency == ResourceTypes.Gold)
                {
                    UpdateTotalCostLabel();
                }
                else if (m_DecalTextureCurrency == ResourceTypes.Crystals)
                {
                    if (!GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.decalTexture, GuildIconCostumizer.GetDecalTextureParamByType(m_SelectedDecal).ID))
                    {
                        UpdateTotalCostCrystalsLabel();
                    }
                    else
                    {
                        UpdateTotalCostLabel();
                        // Switching only after the gold label is drawn does not change the result,
                        // because UpdateTotalCostLabel does not read the currency.
                        m_DecalTextureCurrency = ResourceTypes.Gold;
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as SelectBackgroundColor, applied to the decal color, its price label and
        /// m_DecalCost.
        /// </summary>
        private void SelectDecalColor(GuildIconCostumizer.DecalColorTypes colorType)
        {
            DecalSelection.transform.localPosition = m_ShowedDecalColors[(int)colorType].transform.localPosition;

            if (m_SelectedDecalColorType != colorType)
            {
                ShipCustomizer.ItemParams itemParams = GuildIconCostumizer.GetDecalColorParamByType(colorType);
                if (GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.decalColor, itemParams.ID))
                {
                    m_DecalCost = 0;
                }
                else
                {
                    m_DecalCost = itemParams.Price;
                }
                DecalColorPriceLabel.text = m_DecalCost.ToString();
                DecalColorResTypeIcon.spriteName = Utils.GetResourceSpriteName(itemParams.Currency);
                DecalColorResTypeIcon.MakePixelPerfect();
                m_GuildIconController.SetDecalColor(colorType);
                m_CurGuildIconData.DecalColorType = colorType;
                if (m_DecalTextureCurrency == ResourceTypes.Gold)
                {
                    UpdateTotalCostLabel();
                }
                else if (m_DecalTextureCurrency == ResourceTypes.Crystals)
                {
                    if (!GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.decalTexture, GuildIconCostumizer.GetDecalTextureParamByType(m_SelectedDecal).ID))
                    {
                        UpdateTotalCostCrystalsLabel();
                    }
                    else
                    {
                        UpdateTotalCostLabel();
                        m_DecalTextureCurrency = ResourceTypes.Gold;
                    }
                }
            }
        }

        /// <summary>
        /// Reselecting the current decal does nothing; a change moves the marker, updates preview
        /// and data, then sets the currency and texture cost before the total.
        /// </summary>
        private void SelectDecalTexture(GuildIconCostumizer.DecalTextureTypes decalType)
        {
            if (m_SelectedDecal != decalType)
            {
                m_SelectedDecal = decalType;
                DecalTextureSelection.transform.localPosition = m_ShowedDecals[(int)decalType].transform.localPosition;
                m_GuildIconController.SetDecalTexture(decalType);
                m_CurGuildIconData.DecalTextureType = decalType;
                ShipCustomizer.ItemParams itemParams = GuildIconCostumizer.GetDecalTextureParamByType(decalType);
                // A bought texture costs nothing, so the total falls back to gold; an unbought one
                // uses its own currency, which makes the total crystals if it is priced in
                // crystals.
                m_DecalTextureCurrency = GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.decalTexture, itemParams.ID) ? ResourceTypes.Gold : itemParams.Currency;
                if (GuildIconCostumizer.IsItemBought(GuildIconCostumizer.EquipType.decalTexture, itemParams.ID))
                {
                    m_TextureCost = 0;
                }
                else
                {
                    m_TextureCost = itemParams.Price;
                }
                // A currency other than Gold or Crystals leaves the total label as it was.
                if (m_DecalTextureCurrency == ResourceTypes.Gold)
                {                  
                    UpdateTotalCostLabel();
                }
                else if(m_DecalTextureCurrency == ResourceTypes.Crystals)
                {
                    UpdateTotalCostCrystalsLabel();
                }
            }
        }

        /// <summary>
        /// Adds the three part costs as gold and shows a coin icon. For example, 100 + 50 + 0 =
        /// 150, shown in red when the player holds 120 gold.
        /// </summary>
        private void UpdateTotalCostLabel()
        {
            m_TotalCost = m_BackgroundCost + m_DecalCost + m_TextureCost;
            TotalCostLabel.text = m_TotalCost.ToString();
            TotalCostIcon.spriteName = "coin";
            TotalCostIcon.SetDimensions(79, 79);

            if (m_TotalCost > GameSettings.Instance.Player.PlayerResources.Gold)
            {
                TotalCostLabel.color = Color.red;
            }
            else
            {
                TotalCostLabel.color = Color.black;
            }
        }

        /// <summary>
        /// Converts the two color costs from gold together, then adds the texture price, which is
        /// already in crystals. The label turns red when the result exceeds the player's crystals.
        /// </summary>
        private void UpdateTotalCostCrystalsLabel()
        {
            m_TotalCost = CurrencyConverter.ConvertGoldToCrystals(m_BackgroundCost + m_DecalCost) + m_TextureCost;
            TotalCostLabel.text = m_TotalCost.ToString();
            TotalCostIcon.spriteName = "crystall";
            TotalCostIcon.SetDimensions(70, 88);

            if (m_TotalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                TotalCostLabel.color = Color.red;
            }
            else
            {
                TotalCostLabel.color = Color.black;
            }
        }

        /// <summary>
        /// The window closes whether or not a callback was given, and nothing is spent here; the
        /// callback gets the total as last computed and its currency.
        /// </summary>
        private void SaveIconHandler(object sender)
        {
            if (m_OnGuildIconSave != null)
            {
                m_OnGuildIconSave(m_CurGuildIconData, m_TotalCost, m_DecalTextureCurrency);
            }
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        /// <summary>
        /// Drops the working data and closes without calling the save callback, so no choice made
        /// here is passed on.
        /// </summary>
        private void CloseButtonHandler(object sender)
        {
            m_CurGuildIconData = null;
            IslandWindowsManager.Instance.HideWindowOnTop();
        }
    }
}
