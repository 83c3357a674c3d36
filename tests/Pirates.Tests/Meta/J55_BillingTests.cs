using melritec.unity.pirates.playerData;
using Sfs2X.StandIn;
using Xunit;

namespace Pirates.Tests.Meta
{
    public class J55_BillingTests
    {
        [Fact]
        public void PurchasesTheServerHoldsForThePlayerAreCreditedWhenTheIslandLoads()
        {
            PlayerData player = Game.StartGame();
            GameServer.AnswerOnce("RequestObtainBuyedItems", GameServer.FromJson(
                "{\"order-1\": {\"addedCrystals\": 100, \"payment\": true}}"));
            IslandScene.Load();

            Assert.Equal(player.PlayerID, Game.Sent("RequestObtainBuyedItems").GetUtfString("playerId"));
            Assert.Equal(150, player.PlayerResources.CrystalMoney);
            Assert.True(player.PlayerCharacter.IsPayment);
            Assert.Contains("CurrencyAccrual amount=100 currencyName=crystals accuralType=0", SA.AndroidNative.Firebase.Analytics.Events);
        }
    }
}
