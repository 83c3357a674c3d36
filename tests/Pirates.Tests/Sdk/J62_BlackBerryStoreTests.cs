using System.Collections.Generic;
using TalriNix.SDK.Components;
using TalriNix.SDK.UnitySDK;
using TalriNix.SDK.UnitySDK.PlatformWarper;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Sdk
{
    public class J62_BlackBerryStoreTests
    {
        [Fact]
        public void BlackBerryPurchaseAfterAnUnknownProductStaysUnpaid_PricesAndScoresFail()
        {
            using (var host = new SdkHost(RuntimePlatform.BB10Player))
            {
                host.Answers[SdkHost.Analytics] = "ok";
                host.StartSdk();
                var store = CoreCmp.Instance.GetComponentInChildren<ProfileManagerBlackberry>();
                var states = new List<string>();
                string[] prices = { "none" };
                ProfileManagerUnity.PurchaseStateChanedCb = (product, state, data) => states.Add(product + ":" + state);
                ProfileManagerUnity.ProductInfoCb = (skus, p, count) => prices = p;

                Assert.False(ProfileManagerUnity.purchaseProduct(7));
                Assert.False(ProfileManagerUnity.purchaseProduct(6));
                Assert.Equal(new[] { "6:1" }, states);
                Assert.Contains(host.Sent(SdkHost.Analytics), r => r.EndsWith("\tiap\t6"));
                Assert.DoesNotContain(host.Sent(SdkHost.Analytics), r => r.Contains("\tiap_ok\t"));
                ProfileManagerUnity.requestProductsInfo(new[] { 0, 1 });
                Assert.Null(prices);

                int error = 0;
                int[] ranks = { 0 };
                store.setScore("league", 120);
                store.submitServerScores("league", (e, rank, day, week) => error = e);
                store.getServerScores("league", 0, 10, 0, 0, (e, r, names, scores) => ranks = r);
                Assert.Equal(-1, error);
                Assert.Null(ranks);
                Assert.Equal(120, store.getScore("league"));
            }
        }
    }
}
