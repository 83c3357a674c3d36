namespace melritec.unity.pirates
{
    public class AppRequestData
    {
        public string FriendID;
        public string RequestID;
        public string RequestData;
        public string RequestIDGetGift;
    }
}
