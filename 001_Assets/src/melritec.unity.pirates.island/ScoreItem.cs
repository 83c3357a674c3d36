/*
 * Fills and styles one ranked row of a score list. SetData writes rank, name and trophies,
 * SelectItemIndex tints the rank icon for the top three, and SelectItem swaps in the highlighted
 * background.
 */
using melritec.unity.pirates.playerData;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class ScoreItem : ScoreItemBase
    {
        public UILabel Index;
        public UILabel TrophyCount;
        public UISprite IndexIcon;
        public UISprite Online;
        public GameObject BGObj;
        public GameObject SelectionBGObj;

        public void SelectItem()
        {
            BGObj.gameObject.SetActive(false);
            SelectionBGObj.SetActive(true);
        }

        /// <summary>
        /// Takes a zero-based position: 0, 1 and 2 get the first, second and third place colors,
        /// and any other value hides the icon.
        /// </summary>
        public void SelectItemIndex(int i)
        {
            if (i == 0)
                IndexIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.FirstInTop);
            else if (i == 1)
                IndexIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.SecondInTop);
            else if (i == 2)
                IndexIcon.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.ThirdInTop);
            else
                IndexIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fills the shared base fields first, then writes the index as given with a trailing dot,
        /// so 7 shows as "7.".
        /// </summary>
        public virtual void SetData(ScoreDataPlayer playerData, int index)
        {
            SetData(playerData);
            Index.text = string.Format("{0}.", index);
            Name.text = playerData.PlayerName;
            TrophyCount.text = playerData.PlayerTrophy.ToString();           
        }

        /// <summary>
        /// Online may be unassigned. When present it is made visible and colored green for true and
        /// red for false.
        /// </summary>
        public override void SetOnlineStatus(bool state)
        {
            if (Online != null)
                Online.gameObject.SetActive(true);
            if (state)
            {
                if (Online != null)
                    Online.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColorReportItem);
            }
            else
            {
                if (Online != null)
                    Online.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.RedColor);
            }
        }        
    }
}
