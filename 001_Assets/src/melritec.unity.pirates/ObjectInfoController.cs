/*
 * Keeps at most one info window on screen: every Show call destroys the current window, creates a
 * new one from ShowIslandPrefab under the given parent and sets it up for a player, a battle
 * record or a battle object. A left click that hits nothing, or hits a collider not tagged
 * PlayerInfoButton, closes the window. ShowPlayerIslandReceived instead builds Mission.EnemyPlayer
 * from server data and loads the island view scene.
 */
using System;
using melritec.unity.pirates.Battle.BattleObjects;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates
{
    public class ObjectInfoController : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so it is null for code that runs before this component's first frame; if
        /// several instances exist, the last one started wins.
        /// </summary>
        public static ObjectInfoController Instance;
        public ObjectInfoWindow ShowIslandPrefab;

        private ObjectInfoWindow m_Window;

        public bool IsShowing()
        {
            // Unity destroys the object at the end of the frame, so this stays true during the
            // frame in which HideWindow was called.
            return m_Window != null;
        }

        void Start()
        {
            Instance = this;
        }

        public void ShowPlayerInfo(ScoreDataPlayer data, GameObject parent, bool showGuild, Action<ScoreDataPlayer> onVisitPlayersGuild, GameObject objectParent,
            GameObject objBottom, GameObject objTop, bool isChat = false, bool playerIsMuted = false, UIButtonClick.MouseUpClickHeadler muteButtonHandler = null, bool canPvPRequest = false)
        {
            HideWindow();

            CreateWindow(parent);

            m_Window.Init(data, showGuild, onVisitPlayersGuild, objectParent, objBottom, objTop, isChat, playerIsMuted, muteButtonHandler, canPvPRequest);
        }

        public void ShowPlayerInfo(GameObject parent, GameObject objBottom, GameObject objTop, UIButtonClick.MouseUpClickHeadler visitButtonHandler, UIButtonClick.MouseUpClickHeadler replayButtonHandler, UIButtonClick.MouseUpClickHeadler revengeButtonHandler)
        {
            HideWindow();

            CreateWindow(parent);

            m_Window.Init(parent, objBottom, objTop, visitButtonHandler, replayButtonHandler, revengeButtonHandler);
        }

        public void ShowObjectInfo(GameObject parent, BattleObject obj)
        {
            // Uses a default offset of 200 units on x from the parent.
            ShowObjectInfo(parent, obj, new Vector3(200, 0, 0));
        }

        public void ShowObjectInfo(GameObject parent, BattleObject obj, Vector3 localPos)
        {
            HideWindow();

            CreateWindow(parent);

            // Replaces the 1.8 scale and the origin position that CreateWindow applies.
            m_Window.transform.localScale = Vector3.one;
            m_Window.transform.localPosition = localPos;

            m_Window.Init(null, obj);
        }

        public void ShowPlayerIslandReceived(SFSObject data)
        {
            // Replaces any previous enemy; the character, resources and resource caps are all read
            // from the same player_data object.
            Mission.EnemyPlayer = new PlayerData();

            // character
            ISFSObject character = data.GetSFSObject("player_data");

            Mission.EnemyPlayer.PlayerCharacter = new CharacterData(character, true);

            // resources
            Mission.EnemyPlayer.PlayerResources = new Resources(character);
            Mission.EnemyPlayer.MaxPlayerResourcesAmount = new MaxResourcesAmount(character);

            // structures
            ISFSArray structures = data.GetSFSArray("structures");
            foreach (SFSObject structure in structures)
            {
                // Each structure is stored under the value of its own id field.
                Mission.EnemyPlayer.PlayerBuildings.Add(structure.GetInt("id"),
                    new BuildingData(structure));
            }

            // ships
            ISFSArray ships = data.GetSFSArray("ships");
            foreach (ISFSObject ship in ships)
            {
                Mission.EnemyPlayer.AddUnit(new UnitData(ship), true, false);
            }

            if (data.ContainsKey("facebookIds"))
            {
                // Only the first entry of facebookIds is read; when the key is absent the ID is
                // cleared so that a previous visit's value does not carry over.
                PlayerIslandManager.PlayerFacebookID = data.GetSFSArray("facebookIds").GetSFSObject(0).GetUtfString("player_id");
            }
            else
            {
                PlayerIslandManager.PlayerFacebookID = string.Empty;
            }

            // Loads the scene by name only after the enemy data and Facebook ID are filled in.
            Application.LoadLevel("Show_Player_island");
        }

        public void HideWindow()
        {
            if (m_Window != null)
            {
                Destroy(m_Window.gameObject);
            }
        }

        private void CreateWindow(GameObject parent)
        {
            m_Window = Instantiate(ShowIslandPrefab) as ObjectInfoWindow;

            if (parent != null)
            {
                m_Window.transform.parent = parent.transform;
            }

            m_Window.transform.localScale = new Vector3(1.8f, 1.8f, 1.8f);
            m_Window.transform.localPosition = Vector3.zero;
        }

        void Update()
        {
            // Runs only on the frame the left button goes down, and only while an IslandUIManager
            // and its camera exist.
            if (Input.GetMouseButtonDown(0) && IslandUIManager.Instance != null)
            {
                Ray ray = IslandUIManager.Instance.cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitInfo;
                if (Physics.Raycast(ray, out hitInfo))
                {
                    if (!hitInfo.collider.CompareTag("PlayerInfoButton"))
                    {
                        HideWindow();
                    }
                }
                else
                {
                    HideWindow();
                }
            }
        }
    }
}
