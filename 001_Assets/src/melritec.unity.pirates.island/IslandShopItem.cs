/*
 * Switches a shop item's visuals to a purchased state: SetItemAsBought hides every object in
 * ItemIsDisabledObjects, then shows ItemIsBoughtObject and fills its label with localized text and
 * its texture from the shop manager singleton. Start and SetItemAsBought are both virtual, so
 * subclasses can override them.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class IslandShopItem : MonoBehaviour
    {
        [Tooltip("Список объектов, которые будут отключаться, когда предмет куплен")]
        public GameObject[] ItemIsDisabledObjects;

        [Tooltip("Объект, который будет включаться, когда предмет куплен")]
        public GameObject ItemIsBoughtObject;

        [Tooltip("Надпись, что предмет куплен")]
        public UILabel BoughtLabel;

        [Tooltip("Текстура, что предмет куплен")]
        public UITexture BoughtTexure;

        protected virtual void Start()
        {
            
        }

        protected virtual void SetItemAsBought()
        {
            // The array and each element must be assigned, or this loop throws.
            for (int i = 0; i < ItemIsDisabledObjects.Length; i++)
            {
                ItemIsDisabledObjects[i].SetActive(false);
            }

            // The label and texture are updated only when ItemIsBoughtObject is set; otherwise
            // they are left as they are, even if assigned.
            if (ItemIsBoughtObject != null)
            {
                ItemIsBoughtObject.SetActive(true);

                if (BoughtLabel != null)
                {
                    BoughtLabel.text = LocalizationManager.GetText("ItemIsBought");
                }

                if (BoughtTexure != null)
                {
                    BoughtTexure.mainTexture = IslandShopManager.Instance.BoughtTexture;
                }
            }
        }
    }
}
