namespace melritec.unity.pirates
{
    // Order not readable from the code (int BuildingData.StructureType / "structureType"); the server data must follow it.
    public enum StructureTypes
    {
        PiratePort,
        Shipyard,
        Dock,
        Villa,
        RumFactory,
        BuilderHut,
        Warehouse,
        PirateStash,
        Laboratory,
        HeroHouse,
        Guild,
        Banner,
        MainHall,
        Storage,
        ResourceMiner,
        ResourceDigger,
        Manufactory,
        Armory,
        Forge,
        CannonTower,
        MortarTower,
        MagicTower,
        BigBomb,
        SmallBomb,
        Buoy,
        Max
    }
}
