namespace melritec.unity.pirates
{
    public enum InventoryItemClass
    {
        None,
        Equipable
    }
}
