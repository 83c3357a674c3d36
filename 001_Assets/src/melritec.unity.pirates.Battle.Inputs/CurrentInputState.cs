namespace melritec.unity.pirates.Battle.Inputs
{
    public enum CurrentInputState
    {
        WaitForInput,
        FirstClick,
        CameraMoving,
        CameraPush,
        ResetClick
    }
}
