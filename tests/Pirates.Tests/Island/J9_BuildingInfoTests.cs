using System.Linq;
using melritec.unity.pirates.island;
using melritec.unity.pirates.windows;
using UnityEngine;
using Xunit;

namespace Pirates.Tests.Island
{
    public class J9_BuildingInfoTests
    {
        [Fact]
        public void InfoButtonShowsThePortsLocalizedNameDescriptionAndParams()
        {
            IslandScene.Start();
            VillaIsland.ClickMenu(Port.Instance, IslandBuilding.MenuIconTypes.InfoBuildingButton);

            var info = Assert.IsType<BuildingInfo>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("Building info", info.Title.text);
            Assert.Equal("Pirate port", info.BuildingName.text);
            Assert.Equal("The heart of your island: it stores gold and rum and sets how many ships you command.", info.BuildingDescription.text);
            Assert.Equal(new[] { "Health 1000 / 1000", "Gold storage 1000 / 5000", "Rum storage 500 / 5000" },
                info.InfoTypesStartPos.GetComponentsInChildren<BuildingInfoTypes>().Select(bar => bar.ParamType.text));
            Assert.Equal("Attack ships 3", info.UpgradeInfo.PortInfo.AttackLabel.text);
            Assert.Equal("Defence ships 2", info.UpgradeInfo.PortInfo.DefenceLabel.text);
        }

        [Fact]
        public void InfoButtonShowsTheShipyardsEnglishNameAndDescription()
        {
            IslandScene.Start();
            VillaIsland.ClickMenu(Shipyard.Instance, IslandBuilding.MenuIconTypes.InfoBuildingButton);

            var info = Assert.IsType<BuildingInfo>(IslandWindowsManager.Instance.GetWindowOnTop());
            Assert.Equal("Shipyard", info.BuildingName.text);
            Assert.Equal("Builds new ships. A higher level opens stronger ships.", info.BuildingDescription.text);
        }
    }
}
