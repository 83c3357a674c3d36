namespace melritec.unity.pirates
{
    // Order of IslandShopManager.TabTypes (Buildings, Defence, Decorations).
    public enum StructureClass
    {
        Buildings,
        Defence,
        Decorations
    }
}
