namespace melritec.unity.pirates.island
{
    public class IslandTreasureShopItem : IslandShopItem
    {
        public UILabel Name;
        public UILabel AmountLabel;
        public UILabel CostLabel;
        public UISprite Icon;
        public UISprite CostIcon;

        protected bool isActive = true;

        public virtual void OnTreasureBuy()
        {
        }
    }
}
