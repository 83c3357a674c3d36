/*
 * Keeps the local friend lists and the player's inbox in step with friend-related server
 * responses. Awake registers five handlers on the player object. Each handler reads an ISFSObject
 * payload and first checks a flag key that marks the request as having had no effect. It then
 * looks up the affected id in FriendsManager's received-invite or sent-invite records. An incoming
 * invite adds a FriendsManager entry plus an inbox message; removal, acceptance and decline drop
 * that entry and search the inbox for the message created for it. All handlers except friend
 * removal can refresh the island reports badge with the current inbox size.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.windows;

/// <summary>
/// A MonoBehaviour, so the handlers are registered when the scene object holding it awakes, and
/// they call back into this instance.
/// </summary>
public class IslandFriends : MonoBehaviour {

    void Awake()
    {
        // Each kind of friend response from the server gets its own handler; the five Set calls
        // are independent of one another.
        GameSettings.Instance.Player.SetFriendInviteHandler(new ResponseReciver.DataRecivedHandler(this.FriendInviteRecived));
        GameSettings.Instance.Player.SetRemoveFriendInviteHandler(new ResponseReciver.DataRecivedHandler(this.RemoveFriendInviteRecived));
        GameSettings.Instance.Player.SetAcceptFriendHandler(new ResponseReciver.DataRecivedHandler(this.FriendAcceptRecived));
        GameSettings.Instance.Player.SetDeclineFriendHandler(new ResponseReciver.DataRecivedHandler(this.FriendDeclineRecived));
        GameSettings.Instance.Player.SetRemoveFriendHandler(new ResponseReciver.DataRecivedHandler(this.RemoveFriendRecived));
    }

    /// <summary>
    /// The same response reaches both sides of an invite. If the payload carries AlreadySent or
    /// AlreadyFriend, nothing is stored and the badge is not refreshed.
    /// </summary>
    private void FriendInviteRecived(ISFSObject data)
    {
        if (!data.ContainsKey("AlreadySent") && !data.ContainsKey("AlreadyFriend"))
        {
            ISFSObject friend = data.GetSFSObject("friend");

            // id goes into FriendsManager and into the sender's inbox message. The receiver's
            // inbox message stores senderID instead, and the removal handlers later match received
            // invites by SenderID.
            int id = friend.GetInt("id");

            int senderID = friend.GetInt("senderID");
            string heroName = friend.GetUtfString("heroName");
            int heroLevel = friend.GetInt("heroLevel");

            // Comparing the sender with the local character's ID decides which side this client is
            // on. Trophy is passed as 0 on both sides.
            if (senderID == GameSettings.Instance.Player.PlayerCharacter.ID)
            {
                //sender
                FriendsManager.AddFriendInviteSent(heroName, heroLevel, 0, id, senderID);

                // The sender gets an OK-only message of type InviteSent. The later handlers scan
                // the inbox for exactly this pair of inbox type and message type.
                var inboxData = new InboxDataInviteFriendSent(
                        InboxDataWithOK.MessageTypes.InviteSent,
                        "ya poslal Invite",
                        id,
                        heroName,
                        heroLevel
                    );

                GameSettings.Instance.Player.AddInboxMessage(inboxData);
            }
            else
            {
                //target
                FriendsManager.AddFriendInvite(heroName, heroLevel, 0, id, senderID);

                // The receiver gets an OK-and-cancel message of type InviteRecived, keyed by the
                // sender's ID.
                var inboxData = new InboxDataInviteFriend(
                        InboxDataWithOKAndCancell.MessageTypes.InviteRecived,
                        "mne prishol Invite",
                        senderID,
                        heroName,
                        heroLevel
                    );

                GameSettings.Instance.Player.AddInboxMessage(inboxData);
            }

            // The refresh is skipped when there is no island UI instance or no inbox list. The
            // badge shows the total message count; for example, 3 messages gives 3.
            if (IslandUIManager.Instance != null && GameSettings.Instance.Player.PlayerInboxData!=null)
            {
                IslandUIManager.Instance.ShowReportsNotification(GameSettings.Instance.Player.PlayerInboxData.Count);
            }
        }
    }

    /// <summary>
    /// Handles a withdrawn invite. A NotExists key means the server had nothing to remove. targetID
    /// is checked against received invites first and sent invites second, so only one of the two
    /// branches runs for any id.
    /// </summary>
    private void RemoveFriendInviteRecived(ISFSObject data)
    {
        if (!data.ContainsKey("NotExists"))
        {
            int id = data.GetInt("targetID");

            if (FriendsManager.IsFriendInviteExists(id))
            {//Получили
                FriendsManager.RemoveFriendInvite(id);
                // Only the first matching inbox message is taken. It is removed after the loop,
                // because standard .NET collections reject changes while a foreach is enumerating
                // them.
                InboxData removeInboxData = null;

                foreach (var inboxData in GameSettings.Instance.Player.PlayerInboxData)
                {
                    if (inboxData.InboxType == InboxTypes.MessageWithOKAndCancel)
                    {
                        var messageWithOKAndCancel = inboxData as InboxDataWithOKAndCancell;

                        if (messageWithOKAndCancel != null && messageWithOKAndCancel.MessageType == InboxDataWithOKAndCancell.MessageTypes.InviteRecived)
                        {

                            InboxDataInviteFriend inboxInviteFriend = messageWithOKAndCancel as InboxDataInviteFriend;
                            if (inboxInviteFriend.SenderID == id)
                            {
                                removeInboxData = inboxData;
                                break;
                            }
                        }
                    }
                }

                if (removeInboxData!=null)
                {
                    GameSettings.Instance.Player.RemoveInboxMessage(removeInboxData);
                }
            }
            else if (FriendsManager.IsFriendInviteSent(id))
            {//Отправили
                // The sent record is removed by its stored AccountID, while the inbox search
                // compares message AccountID values with the incoming targetID.
                FriendInviteData inviteData = FriendsManager.GetFriendInviteSentData(id);
                if (inviteData != null)
                {
                    FriendsManager.RemoveFriendInviteSent(inviteData.AccountID);

                    InboxData removeInboxData = null;

                    foreach (var inboxData in GameSettings.Instance.Player.PlayerInboxData)
                    {
                        if (inboxData.InboxType == InboxTypes.MessageWithOK)
                        {
                            var messageWithOkData = inboxData as InboxDataWithOK;

                            if (messageWithOkData != null && messageWithOkData.MessageType == InboxDataWithOK.MessageTypes.InviteSent)
                            {
                                InboxDataInviteFriendSent inboxDataInviteFriendSent = messageWithOkData as InboxDataInviteFriendSent;

                                if (inboxDataInviteFriendSent != null && inboxDataInviteFriendSent.AccountID == id)
                                {
                                    removeInboxData = inboxData;
                                    break;
                                }
                            }
                        }
                    }

                    if (removeInboxData != null)
                    {
                        GameSettings.Instance.Player.RemoveInboxMessage(removeInboxData);
                    }
                }
            }
        }
        // This refresh runs even when NotExists was set, so the badge is redrawn on every response
        // of this kind.
        if (IslandUIManager.Instance != null)
        {
            IslandUIManager.Instance.ShowReportsNotification(GameSettings.Instance.Player.PlayerInboxData.Count);
        }
    }

    /// <summary>
    /// Turns an invite into a friendship for whichever side this client is on, then removes the
    /// matching inbox message the same way the withdrawal handler does.
    /// </summary>
    private void FriendAcceptRecived(ISFSObject data)
    {
        if (!data.ContainsKey("NotExists"))
        {
            int id = data.GetInt("targetID");

            if (FriendsManager.IsFriendInviteExists(id))
            {//Получили
                // The invite data must be read before RemoveFriendInvite, because AddFriend needs
                // the name, level and trophy taken from it.
                FriendInviteData inviteData = FriendsManager.GetFriendInviteData(id);

                FriendsManager.RemoveFriendInvite(id);
                FriendsManager.AddFriend(id, inviteData.HeroName, inviteData.HeroLevel,inviteData.Trophy);
                InboxData removeInboxData = null;

                foreach (var inboxData in GameSettings.Instance.Player.PlayerInboxData)
                {
                    if (inboxData.InboxType == InboxTypes.MessageWithOKAndCancel)
                    {
                        var messageWithOKAndCancel = inboxData as InboxDataWithOKAndCancell;

                        if (messageWithOKAndCancel != null && messageWithOKAndCancel.MessageType == InboxDataWithOKAndCancell.MessageTypes.InviteRecived)
                        {

                            InboxDataInviteFriend inboxInviteFriend = messageWithOKAndCancel as InboxDataInviteFriend;
                            if (inboxInviteFriend.SenderID == id)
                            {
                                removeInboxData = inboxData;
                                break;
                            }
                        }
                    }
                }

                if (removeInboxData != null)
                {
                    GameSettings.Instance.Player.RemoveInboxMessage(removeInboxData);
                }
            }
            else if (FriendsManager.IsFriendInviteSent(id))
            {//Отправили
                FriendInviteData inviteData = FriendsManager.GetFriendInviteSentData(id);
                if (inviteData != null)
                {
                    FriendsManager.RemoveFriendInviteSent(inviteData.AccountID);
                    // On the sender's side, the friend is added under the AccountID stored with
                    // the sent invite.
                    FriendsManager.AddFriend(inviteData.AccountID, inviteData.HeroName, inviteData.HeroLevel, inviteData.Trophy);

                    // The popup naming the accepting hero appears only when an island windows
                    // manager exists; the friend list and inbox change either way.
                    if (IslandWindowsManager.Instance != null)
                    {
                        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.FriendAccept, inviteData.HeroName);
                    }

                    InboxData removeInboxData = null;

                    foreach (var inboxData in GameSettings.Instance.Player.PlayerInboxData)
                    {
                        if (inboxData.InboxType == InboxTypes.MessageWithOK)
                        {
                            var messageWithOkData = inboxData as InboxDataWithOK;

                            if (messageWithOkData != null && messageWithOkData.MessageType == InboxDataWithOK.MessageTypes.InviteSent)
                            {
                                InboxDataInviteFriendSent inboxDataInviteFriendSent = messageWithOkData as InboxDataInviteFriendSent;

                                if (inboxDataInviteFriendSent != null && inboxDataInviteFriendSent.AccountID == id)
                                {
                                    removeInboxData = inboxData;
                                    break;
                                }
                            }
                        }
                    }

                    if (removeInboxData != null)
                    {
                        GameSettings.Instance.Player.RemoveInboxMessage(removeInboxData);
                    }
                }
            }
        }
        if (IslandUIManager.Instance != null)
        {
            IslandUIManager.Instance.ShowReportsNotification(GameSettings.Instance.Player.PlayerInboxData.Count);
        }
    }

    /// <summary>
    /// Works like the accept handler, except that no friend is added and the sender's side shows a
    /// FriendDecline popup instead.
    /// </summary>
    private void FriendDeclineRecived(ISFSObject data)
    {
        if (!data.ContainsKey("NotExists"))
        {
            int id = data.GetInt("targetID");

            if (FriendsManager.IsFriendInviteExists(id))
            {//Получили
                FriendInviteData inviteData = FriendsManager.GetFriendInviteData(id);
                FriendsManager.RemoveFriendInvite(id);
                InboxData removeInboxData = null;

                foreach (var inboxData in GameSettings.Instance.Player.PlayerInboxData)
                {
                    if (inboxData.InboxType == InboxTypes.MessageWithOKAndCancel)
                    {
                        var messageWithOKAndCancel = inboxData as InboxDataWithOKAndCancell;

                        if (messageWithOKAndCancel != null && messageWithOKAndCancel.MessageType == InboxDataWithOKAndCancell.MessageTypes.InviteRecived)
                        {

                            InboxDataInviteFriend inboxInviteFriend = messageWithOKAndCancel as InboxDataInviteFriend;
                            if (inboxInviteFriend.SenderID == id)
                            {
                                removeInboxData = inboxData;
                                break;
                            }
                        }
                    }
                }

                if (removeInboxData != null)
                {
                    GameSettings.Instance.Player.RemoveInboxMessage(removeInboxData);
                }
            }
            else if (FriendsManager.IsFriendInviteSent(id))
            {//Отправили
                FriendInviteData inviteData = FriendsManager.GetFriendInviteSentData(id);
                if (inviteData != null)
                {
                    FriendsManager.RemoveFriendInviteSent(inviteData.AccountID);

                    if (IslandWindowsManager.Instance != null)
                    {
                        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.FriendDecline, inviteData.HeroName);
                    }

                    InboxData removeInboxData = null;

                    foreach (var inboxData in GameSettings.Instance.Player.PlayerInboxData)
                    {
                        if (inboxData.InboxType == InboxTypes.MessageWithOK)
                        {
                            var messageWithOkData = inboxData as InboxDataWithOK;

                            if (messageWithOkData != null && messageWithOkData.MessageType == InboxDataWithOK.MessageTypes.InviteSent)
                            {
                                InboxDataInviteFriendSent inboxDataInviteFriendSent = messageWithOkData as InboxDataInviteFriendSent;

                                if (inboxDataInviteFriendSent != null && inboxDataInviteFriendSent.AccountID == id)
                                {
                                    removeInboxData = inboxData;
                                    break;
                                }
                            }
                        }
                    }

                    if (removeInboxData != null)
                    {
                        GameSettings.Instance.Player.RemoveInboxMessage(removeInboxData);
                    }
                }
            }
        }
        if (IslandUIManager.Instance != null)
        {
            IslandUIManager.Instance.ShowReportsNotification(GameSettings.Instance.Player.PlayerInboxData.Count);
        }
    }

    /// <summary>
    /// Drops the id from the friend list only if it is there. The inbox and the badge are left
    /// untouched.
    /// </summary>
    private void RemoveFriendRecived(ISFSObject data)
    {
        if (!data.ContainsKey("NotExists"))
        {
            int id = data.GetInt("targetID");

            if (FriendsManager.IsFriendExists(id))
            {
                FriendsManager.RemoveFriend(id);
            }            
        }
    }
}
