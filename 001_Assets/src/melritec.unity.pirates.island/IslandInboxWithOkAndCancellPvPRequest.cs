/*
 * Shows one inbox entry for a private PvP battle invitation: Load fills the localized texts from
 * an InboxDataPvPInvite and starts loading the sender's Facebook icon when an id is present.
 * Accepting first lets a pending tip take over, then sends a rum-paid start request for the
 * invite's battle id and player ids. The reply can end the entry, report a problem, or, on
 * "NoResources", open a window offering a crystal-paid retry. Declining sends a cancel request for
 * the same ids. The m_Click flag blocks repeated start requests until the crystal window or a
 * "WaitAnotherPlayers" reply clears it.
 */
using System;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.windows.informationWindows;

namespace melritec.unity.pirates.island
{
    public class IslandInboxWithOkAndCancellPvPRequest : IslandInboxWithOkAndCancell, IFacebookIconLoader
    {
        public UITexture FacebookIcon;
        /// <summary>
        /// Set when a start request is sent; cleared by OkWndHandler, CloseWndHandler and the
        /// "WaitAnotherPlayers" reply, while the other replies leave it set.
        /// </summary>
        private bool m_Click = false;
        /// <summary>
        /// Crystal price from the last "NoResources" reply, compared with the player's CrystalMoney
        /// both when the window opens and again when its OK is pressed.
        /// </summary>
        private int m_CrystalCost;
        private InboxDataPvPInvite m_Data;

        public override void Load(int clickIndex, InboxData data)
        {
            base.Load(clickIndex, data);
            // base.Load receives the untyped data first; this cast throws InvalidCastException
            // unless the entry is an InboxDataPvPInvite.
            m_Data = (InboxDataPvPInvite)data;
            Title.text = LocalizationManager.GetText("InboxPvPTitle");
            // The invite's Message fills the placeholder in the localized "InboxPvPText" format
            // string.
            Description.text = string.Format(LocalizationManager.GetText("InboxPvPText"), m_Data.Message);
            OKTitle.text = LocalizationManager.GetText("GuildInboxAccept");
            CancelButtonLabel.text = LocalizationManager.GetText("GuildInboxDecline");

            // FacebookID must not be null, because Equals is called on it; an empty id skips the
            // icon load.
            if (m_Data.FacebookID.Equals(string.Empty) == false)
            {
                // clickIndex is passed as the index that the loader hands back to
                // LoadIconCallback.
                LoadIcon(m_Data.FacebookID, clickIndex);
            }
        }

        public override void ButtonOKHandler(object sender)
        {
            // Tips are checked before the click guard, so showing a tip returns without setting
            // m_Click and the next tap tries again.
            if (TipManager.Instance.CanShowUnitsToAttackAvailablePvPToolTip())
            {
                TipManager.Instance.ShowUnitsToAttackAvailablePvPToolTip();
                return;
            }


            if (TipManager.Instance.CanShowRepairShipsBeforeBattleEveryTimeToolTip())
            {
                TipManager.Instance.ShowRepairShipsBeforeBattleEveryTimeToolTip();
                return;
            }



            if (m_Click == true)
            {
                return;
            }

            m_Click = true;

            // The start handler is registered before the request is sent, so it is already in
            // place when the battle starts.
            GameSettings.Instance.Player.SetStartMultiplayerBattleHandler(StartMultiplayerBattleHandler);
            // The first attempt pays in Rum; crystals are used only after a "NoResources" reply,
            // through OkWndHandler.
            GameSettings.Instance.Player.RequestStartPrivateMultiplayerBattle(StartPrivateMultiplayerBattleReceived, ResourceTypes.Rum, m_Data.BattleID, m_Data.PlayerIDs);
        }

        public override void ButtonCancelHandler(object sender)
        {
            // Declining runs the base OK handling and then sends the cancel request, whose reply
            // is only logged.
            base.ButtonOKHandler(sender);
            GameSettings.Instance.Player.RequestCancelPrivateMultiplayerBattle(CancelPrivateMultiplayerBattleReceived, m_Data.BattleID, m_Data.PlayerIDs);
        }

        private void StartMultiplayerBattleHandler(Sfs2X.Entities.Data.SFSObject data)
        {
            Debug.Log(data.GetDump());

            base.ButtonOKHandler(null);

            // The static BattleData is set before LoadLevel, which replaces the current scene
            // along with this object.
            melritec.unity.pirates.Battle.MissionCreateObjects.BattleData = data;
            Application.LoadLevel("Multiplayer_map");
        }

        private void CancelPrivateMultiplayerBattleReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            Debug.Log(data.GetDump());
        }

        /// <summary>
        /// Reply keys are checked in order; a reply with none of these keys changes nothing and
        /// leaves m_Click set.
        /// </summary>
        private void StartPrivateMultiplayerBattleReceived(Sfs2X.Entities.Data.SFSObject data)
        {
            Debug.Log(data.GetDump());

            if (data.ContainsKey("NoResources"))
            {
                m_CrystalCost = data.GetInt("crystalsCost");

                // The as cast yields null unless the returned window is an
                // InformationWindowOkClose.
                InformationWindowOkClose win = IslandWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("CrystalTitle"),
                    LocalizationManager.GetText("CrystalDescritionRum"),
                    m_CrystalCost.ToString(),
                    OkWndHandler,
                    CloseWndHandler) as InformationWindowOkClose;

                Vector2 size = Utils.GetResourceSpriteSize(ResourceTypes.Crystals);
                win.ActionButtonIcon.spriteName = Utils.GetResourceSpriteName(ResourceTypes.Crystals);
                win.ActionButtonIcon.SetDimensions((int)size.x, (int)size.y);
                win.ActionButtonIcon.gameObject.SetActive(true);

                // For example, a cost of 50 against 30 crystals turns the OK text red; the button
                // still works and OkWndHandler checks the funds again.
                if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
                {
                    win.ButtonOkText.color = Color.red;
                }
            }
            else if (data.ContainsKey("BattleNotExists"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.PvPRequestNotActive);
                base.ButtonOKHandler(null);
            }
            else if (data.ContainsKey("NotAllPlayersIsOnline"))
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.PvPInvitePlayerIsOffline);
                base.ButtonOKHandler(null);
            }
            else if (data.ContainsKey("WaitAnotherPlayers"))
            {
                m_Click = false;
                Debug.LogError("Warning. Unimplemented behaivour");
            }
        }

        /// <summary>
        /// If crystals are short, all windows close and the treasure shop opens; otherwise the same
        /// request is resent paying Crystals, with the same reply handler, so a "NoResources" reply
        /// could come again.
        /// </summary>
        private void OkWndHandler(object sender)
        {
            m_Click = false;

            if (m_CrystalCost > GameSettings.Instance.Player.PlayerResources.CrystalMoney)
            {
                IslandWindowsManager.Instance.DisableAllWindows();
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
            }
            else
            {
                IslandWindowsManager.Instance.DisableAllWindows();
                GameSettings.Instance.Player.RequestStartPrivateMultiplayerBattle(StartPrivateMultiplayerBattleReceived, ResourceTypes.Crystals, m_Data.BattleID, m_Data.PlayerIDs);
            }
        }

        private void CloseWndHandler(object sender)
        {
            m_Click = false;
            // Only the topmost window is hidden.
            IslandWindowsManager.Instance.HideWindowOnTop();
        }

        public void LoadIcon(string playerID, int index)
        {
            // The coroutine runs on this MonoBehaviour, so Unity stops it if this GameObject is
            // deactivated or destroyed.
            StartCoroutine(FacebookIconLoader.Instance.LoadFacebookIcon(playerID, index, LoadIconCallback, true));
        }

        public void LoadIconCallback(Texture2D texture, int index, string playerID)
        {
            // The index and playerID arguments are ignored; the texture is applied and the icon is
            // shown.
            FacebookIcon.mainTexture = texture;
            FacebookIcon.gameObject.SetActive(true);
        }


        public void ClearTextures()
        {
            FacebookIconLoader.Instance.ClearTextures();
        }

    }
}
