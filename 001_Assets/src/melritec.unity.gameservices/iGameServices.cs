namespace melritec.unity.gameservices
{
    public interface iGameServices
    {
        void Connect();
        void RegisterDevice();
        bool IsConnected();
        string DeviceID();
    }
}
