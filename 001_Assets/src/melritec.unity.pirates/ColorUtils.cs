using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
    public static class ColorUtils
    {
        public enum PlayerColors
        {
            AutoBattleEnabled,
            BlackFlag,
            FirstInTop,
            SecondInTop,
            ThirdInTop,
            GoldBar,
            GoldBarNext,
            RumBar,
            RumBarNext,
            HealthBarNext,
            GreenColor,
            GreenColorReportItem,
            RedColor,
            ResourceStructure,
            PackTypeBestOffer,
            PackTypePopular,
            ShipUpgradeSelected,
            ShipUpgradeUnselected,
            UnitViewBlue,
            UnitViewGray,
            UnitViewGreen
        }

        // Colours whose name says what they are; the others stay white.
        private static readonly Dictionary<PlayerColors, Color> m_Colors = new Dictionary<PlayerColors, Color>
        {
            { PlayerColors.BlackFlag, new Color32(20, 20, 20, 255) },
            { PlayerColors.FirstInTop, new Color32(255, 215, 0, 255) },
            { PlayerColors.SecondInTop, new Color32(192, 192, 192, 255) },
            { PlayerColors.ThirdInTop, new Color32(205, 127, 50, 255) },
            { PlayerColors.GoldBar, new Color32(255, 200, 40, 255) },
            { PlayerColors.GoldBarNext, new Color32(255, 230, 150, 255) },
            { PlayerColors.RumBar, new Color32(150, 75, 25, 255) },
            { PlayerColors.RumBarNext, new Color32(205, 140, 90, 255) },
            { PlayerColors.HealthBarNext, new Color32(150, 255, 150, 255) },
            { PlayerColors.GreenColor, new Color32(0, 200, 0, 255) },
            { PlayerColors.GreenColorReportItem, new Color32(120, 230, 120, 255) },
            { PlayerColors.RedColor, new Color32(230, 30, 30, 255) },
            { PlayerColors.UnitViewBlue, new Color32(80, 140, 255, 255) },
            { PlayerColors.UnitViewGray, new Color32(128, 128, 128, 255) },
            { PlayerColors.UnitViewGreen, new Color32(80, 220, 80, 255) }
        };

        public static Color GetColorOrWhite(PlayerColors color)
        {
            Color result;
            return m_Colors.TryGetValue(color, out result) ? result : Color.white;
        }
    }
}
