using System;
using System.Runtime.InteropServices;
using AOT;
using TalriNix.SDK.Tools;
using TalriNix.SDK.UnitySDK;

namespace TalriNix.SDK
{
    public static class ProfileManager
    {
        // No caller names a member: the values are the SDK's external network indices (property SSURL<n>).
        public enum SocialNetwork { }

        // No caller names a member: the values are the native SDK's social network numbers.
        public enum SocialNetworkProfiler { }

        public delegate void GetScoresResultDelegate(int error, int[] ranks, string[] names, long[] scores);
        public delegate void SubmitScoresResultDelegate(int error, int rank, int dayRank, int weekRank);
        public delegate void GetScoresInternalCallBack(int error, int count, IntPtr ranks, IntPtr names, IntPtr scores);
        public delegate void SubmitScoreCallBack(int error, int rank, int dayRank, int weekRank);
        public delegate void FriedListCallback(int network, int count, IntPtr friends);
        public delegate void NetworkResultCallback(int network, int result);
        public delegate void PurchaseStateInternalDelegate(int product, int state, IntPtr data);
        public delegate void PurchaseStateDelegate(int product, int state, string data);
        public delegate void BoolParamDelegate(bool value);
        public delegate void LoadInternalDelegate(IntPtr data, int size);
        public delegate void SaveInternalDelegate(int result);
        public delegate void RegisterProductsInfoLoadedDelegate(string[] skus, string[] prices, int count);
        public delegate void RegisterProductsInfoLoadedDelegatePrivate(IntPtr skus, IntPtr prices, int count);
        public delegate void SynchAchievementsInternalCallBack(int count, IntPtr achievements);

        private static readonly PurchaseStateInternalDelegate s_purchaseStateCb = OnPurchaseStateChanged;
        private static readonly RegisterProductsInfoLoadedDelegatePrivate s_productsInfoCb = OnProductsInfoLoaded;

        public static void openExternalNetworkURL(SocialNetwork network)
        {
            Natives.openExternalNetworkURL((int)network);
        }

        internal static void registerCallbacks()
        {
            Natives.profileRegisterPurchaseCallback(s_purchaseStateCb);
            Natives.profileRegisterProductsInfoLoadedCallback(s_productsInfoCb);
        }

        [MonoPInvokeCallback(typeof(PurchaseStateInternalDelegate))]
        private static void OnPurchaseStateChanged(int product, int state, IntPtr data)
        {
            if (ProfileManagerUnity.PurchaseStateChanedCb != null)
                ProfileManagerUnity.PurchaseStateChanedCb(product, state, new Utils.IntPtrReader(data).readString());
        }

        [MonoPInvokeCallback(typeof(RegisterProductsInfoLoadedDelegatePrivate))]
        private static void OnProductsInfoLoaded(IntPtr skus, IntPtr prices, int count)
        {
            if (ProfileManagerUnity.ProductInfoCb != null)
                ProfileManagerUnity.ProductInfoCb(ReadStrings(skus, count), ReadStrings(prices, count), count);
        }

        private static string[] ReadStrings(IntPtr array, int count)
        {
            if (array == IntPtr.Zero)
                return null;
            string[] result = new string[count];
            for (int i = 0; i < count; i++)
                result[i] = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(array, i * IntPtr.Size));
            return result;
        }
    }
}
