namespace melritec.unity
{
    public enum NotificationTypes
    {
        None,
        ShieldFinished,
        TutorialQuit,
        EndBuildingConstruction,
        EndBuildingUpgrading,
        EndQueueConstruction,
        EndShipConstruction,
        EndShipReparing,
        EndShipUpgrading,
        EndPassiveSkillUpgrade,
        FewHours,
        OneDay,
        ThreeDays,
        OneWeek,
        TwoWeeks,
        ThreeWeeks
    }
}
