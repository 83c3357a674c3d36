/*
 * Exercises the PlayerData request methods with several players at once: it creates up to
 * PlayerCount PlayerData instances one after another and has each send a random request every
 * RandomRequestDelay seconds. Creation is chained through the receiver's OnDataInit callback, so
 * the next player is made only after the previous one reports its data ready. Progress lines are
 * collected as text and drawn on screen by OnGUI, and OnDestroy disconnects any player still
 * connected.
 */
using melritec.unity.pirates.playerData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class TestRequests : MonoBehaviour
    {
        /// <summary>
        /// Every created player, kept so OnDestroy can disconnect them.
        /// </summary>
        private List<PlayerData> m_Players = new List<PlayerData>();
        public int PlayerCount = 10;
        public float RandomRequestDelay = 0.5f;


        /// <summary>
        /// Only the first player is created here; the rest follow from OnDataInit.
        /// </summary>
        private void Start()
        {
            CreatePlayer();
        }

        /// <summary>
        /// Shared by CreatePlayer and OnDataInit, this holds the most recently created player,
        /// whose OnDataInit is the one pending.
        /// </summary>
        PlayerData m_PlayerTemp;
        private void CreatePlayer()
        {
            // Names come from the list count before adding, so they run request_test0,
            // request_test1 and so on.
            m_PlayerTemp = new PlayerData("request_test" + m_Players.Count, new SFSPlayerData());
            m_Players.Add(m_PlayerTemp);
            m_PlayerTemp.Reciver.OnDataInit = OnDataInit;
        }

        private void OnDataInit()
        {
            AppendTest("Connected: " + m_Players.Count);
            // This must run before the CreatePlayer call below, which overwrites m_PlayerTemp, so
            // the coroutine gets the player that has just finished initialising.
            StartCoroutine(StartSendRandomRequests(m_PlayerTemp));
            // With PlayerCount 10, the chain stops after the tenth player's callback. A
            // PlayerCount of 1 or less still creates the single player made in Start.
            if (m_Players.Count < PlayerCount)
                CreatePlayer();
        }

        /// <summary>
        /// Loops for as long as this MonoBehaviour exists, since Unity stops its coroutines when it
        /// is destroyed.
        /// </summary>
        IEnumerator StartSendRandomRequests(PlayerData player)
        {
            while (true)
            {
                yield return new WaitForSeconds(RandomRequestDelay);

                // The int overload of Random.Range excludes its upper bound, giving 0 to 35.
                // Values 0, 1, 2 and 5 send nothing, so 32 of the 36 picks issue a request.
                int rnd = Random.Range(0, 36);
                switch (rnd)
                {
                    case 0:
                        break;
                    case 1:
                        break;
                    case 2:
                        break;
                    case 3:
                        // Every request passes null as its first argument and uses fixed ids,
                        // names, points and resource types.
                        player.RequestBuildShip(null, Battle.BattleObjects.Ships.ShipTypes.Scout.ToString(), "testtest_1", ResourceTypes.Gold);
                        break;
                    case 4:
                        player.RequestBuildStructure(null, StructureTypes.Banner, new Point(1, 30), ResourceTypes.Gold);
                        break;
                    case 5:
                        break;
                    case 6:
                        player.RequestBuyEquipment(null, InventoryItemType.GoldenPlate, ResourceTypes.Gold);
                        break;
                    case 7:
                        player.RequestBuyInventoryItem(null, InventoryItemType.Lantern);
                        break;
                    case 8:
                        player.RequestBuyShield(null, CharacterData.ShieldTypes.NormalShield);
                        break;
                    case 9:
                        player.RequestCancelConstructionStructure(null, 23);
                        break;
                    case 10:
                        player.RequestCollectStructureResources(null, 23);
                        break;
                    case 11:
                        player.RequestConstarctionStructure(null, 124);
                        break;
                    case 12:
                        player.RequestConstarctionStructures(null);
                        break;
                    case 13:
                        player.RequestConvertResToCrystal(null, ResourceTypes.Gold, 100);
                        break;
                    case 14:
                        player.RequestCreateCollection(null, 1);
                        break;
                    case 15:
                        player.RequestEquipItem(null, InventoryItemType.LifeBuoy);
                        break;
                    case 16:
                        player.RequestFillResources(null, ResourceTypes.Gold);
                        break;
                    case 17:
                        player.RequestLearningShipSkill(null);
                        break;
                    case 18:
                        player.RequestLearnShipSkill(null, Battle.BattleObjects.Ships.ShipTypes.Scout.ToString(), ResourceTypes.Gold);
                        break;
                    case 19:
                        player.RequestPlaceDefenceShip(null, 14, new Point(8, 8));
                        break;
                    case 20:
                        player.RequestPlaceStructure(null, 235, new Point(15, 15));
                        break;
                    case 21:
                        player.RequestRenameHero(null, "TEST_REQUEST", 0);
                        break;
                    case 22:
                        player.RequestRepairingShip(null);
                        break;
                    case 23:
                        player.RequestRepairShip(null, 161, ResourceTypes.Gold);
                        break;
                    case 24:
                        player.RequestSelectActiveSkill(null, 1, activeSkills.ActiveSkillType.DevilFish.ToString());
                        break;
                    case 25:
                        player.RequestSellStructure(null, 151);
                        break;
                    case 26:
                        player.RequestServerTime(null);
                        break;
                    case 27:
                        player.RequestSetViewedDefenceReports(null);
                        break;
                    case 28:
                        player.RequestShieldCancel(null);
                        break;
                    case 29:
                        player.RequestShieldLeftSeconds(null);
                        break;
                    case 30:
                        player.RequestStructuresCollectedResources(null);
                        break;
                    case 31:
                        player.RequestTopPlayers(null);
                        break;
                    case 32:
                        player.RequestUpgradeShip(null, 262, Battle.BattleObjects.Ships.UpgradeTypes.GunPowder.ToString(), ResourceTypes.Gold);
                        break;
                    case 33:
                        player.RequestUpgradeStructure(null, 152, ResourceTypes.Gold);
                        break;
                    case 34:
                        player.RequestUpgradingShip(null);
                        break;
                    case 35:
                        player.RequestUpHeroParam(null, CharacterData.HeroParams.Defence);
                        break;
                }
            }
        }

        /// <summary>
        /// Disconnects only players reporting IsConnected; the random-request coroutines end as
        /// this component goes away.
        /// </summary>
        private void OnDestroy()
        {
            foreach (PlayerData player in m_Players)
            {
                if (player.IsConnected)
                    player.Disconnect();
            }
        }

        private string m_Text = string.Empty;
        private int m_TextLnCount;
        private void AppendTest(string text)
        {
            // After 120 lines the whole text is cleared rather than trimmed, so the label starts
            // again from one line.
            if (m_TextLnCount >= 120)
            {
                m_Text = string.Empty;
                m_TextLnCount = 0;
            }

            m_Text += string.Format("{0}\n", text);
            m_TextLnCount++;
        }

        private void OnGUI()
        {
            // Redrawn on each GUI event, with the label spanning nearly the whole screen from a
            // 10-pixel margin.
            GUI.Label(new Rect(10, 10, Screen.width - 10, Screen.height - 10), m_Text);
        }
    }
}
