/*
 * Limits how often the player can ask guild mates for an item or give one: each action is allowed
 * once per 28800 seconds, tracked by timestamps in PlayerPrefs. AskItem needs a Tavern and guild
 * membership, then posts a guild chat request and stamps the ask time. GiveItem checks the give
 * cooldown and the local inventory, then keeps the recipient and chat flag in static fields and
 * calls the server. SendItemToGuildMemberReceived, the server callback, reads those fields,
 * removes the item locally and stamps the give time. A second GiveItem before the reply arrives
 * overwrites the pending recipient and flag.
 */
using melritec.unity.pirates;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using melritec.unity.pirates.ui.island;
using melritec.unity.pirates.ui.island.playerInventory;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island
{
/// <summary>
/// Отправка и получение ресурсов в клане(запрос кораблей не учитывается)
/// </summary>
public class ItemsExchanger
{
    /// <summary>
    /// Set by GiveItem and read later in the server callback to decide whether a system chat
    /// message goes to the recipient.
    /// </summary>
    private static bool m_SendSystemChatMessage;
    /// <summary>
    /// 28800 seconds is eight hours between two asks, and the same gap applies between two gives.
    /// </summary>
    private const int m_TIME_BETWEEN_ASK_SECONDS = 28800;
    private const int m_TIME_BETWEEN_GIVE_SECONDS = 28800;
    /// <summary>
    /// PlayerPrefs keys holding the last ask or give moment as DateTime.Now.ToString() text, which
    /// is read back with DateTime.Parse.
    /// </summary>
    private const string m_ASK_TIME = "ask_time";
    private const string m_GIVE_TIME = "give_time";

    /// <summary>
    /// Returns true only when the request was posted to guild chat, and every false path shows the
    /// player a message explaining why.
    /// </summary>
    public static bool AskItem(InventoryItemType itemType)
    {
        if (Tavern.Instance == null)
        {
            IslandWindowsManager.Instance.MessageStringController.ShowString(StringShow.StringsType.GuildStructureShouldBuild, string.Empty, IslandWindowsManager.Instance.InstantiateRoot);
            return false;
        }
        if (Tavern.Instance != null && !GameSettings.Instance.Player.IsInGuild)
        {
            IslandWindowsManager.Instance.MessageStringController.ShowString(StringShow.StringsType.ReqToEnterGuild, string.Empty, IslandWindowsManager.Instance.InstantiateRoot);
            return false;
        }

        // An empty value means no ask was stored yet, so the cooldown check is skipped.
        string lastAskTime = PlayerPrefs.GetString(m_ASK_TIME, string.Empty);
        if (!lastAskTime.Equals(string.Empty))
        {   try {
                // Example: an ask stored three hours ago gives a difference of 10800, so 18000
                // seconds are shown as remaining and the request is refused.
                int difference = (int)(DateTime.Now - DateTime.Parse(lastAskTime)).TotalSeconds;
                if (difference < m_TIME_BETWEEN_ASK_SECONDS)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.WarningAskItemTime, Utils.TimeToStringDays(m_TIME_BETWEEN_ASK_SECONDS - difference));
                    return false;
                }

            }
            catch(FormatException)
            {
                Debug.Log("FORMAT ERROR");
            }
            catch
            {
                Debug.Log("ERROR");
            }        }
        else
        {
            Debug.Log("1");
        }

        Debug.Log("ASK " + itemType);
            ChatManager.Instance.SendGuildAskItemMessage(itemType);
        // The cooldown starts when the request is sent, whether or not anyone answers it.
        PlayerPrefs.SetString(m_ASK_TIME, DateTime.Now.ToString());
        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildItemRequestSent);

        return true;
    }

    /// <summary>
    /// Recipient of the pending give, kept until the server reply arrives; it is -1 before any
    /// give.
    /// </summary>
    private static int m_RecepientID = -1;
    /// <summary>
    /// A true result means the server request was made, not that the item arrived; the give
    /// cooldown is only stamped later, by the callback.
    /// </summary>
    public static bool GiveItem(InventoryItemType itemType, int recepientID, bool sendSystemChatMessage)
    {
        string lastGiveTime = PlayerPrefs.GetString(m_GIVE_TIME, string.Empty);

        if (!lastGiveTime.Equals(string.Empty))
        {   try {
                int difference = (int)(DateTime.Now - DateTime.Parse(lastGiveTime)).TotalSeconds;
                if (difference < m_TIME_BETWEEN_GIVE_SECONDS)
                {
                    IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.WarningCantSendItemTime, Utils.TimeToStringDays(m_TIME_BETWEEN_GIVE_SECONDS - difference));
                    return false;
                }
            
            }
            catch(FormatException)
            {
                Debug.Log("FORMAT ERROR");
            }
            catch
            {
                Debug.Log("ERROR");
            }        }

        m_SendSystemChatMessage = sendSystemChatMessage;
        m_RecepientID = recepientID;

        if (GameSettings.Instance.Player.PlayerInventory.ContainsItem(itemType))
        {
            // The item type travels as its enum name, and the callback turns removeItemType back
            // into the enum with Enum.Parse.
            GameSettings.Instance.Player.RequestSendItemToGuildMember(SendItemToGuildMemberReceived, recepientID, itemType.ToString());
        }
        else
        {
            InsufficientItemsHandler();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Acts only when the reply has no Error key and names removeItemType; any other successful
    /// reply changes nothing.
    /// </summary>
    private static void SendItemToGuildMemberReceived(SFSObject data)
    {
        if (!data.ContainsKey("Error"))
        {
            if (data.ContainsKey("removeItemType"))
            {
                InventoryItemType type = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), data.GetUtfString("removeItemType"));

                // The count comes from the server, and it is removed only if the local inventory
                // still holds that type.
                int itemCount = data.GetInt("itemCount");

                if (GameSettings.Instance.Player.PlayerInventory.ContainsItem(type))
                {
                    GameSettings.Instance.Player.PlayerInventory.RemoveItem(type, itemCount);
                }


                if (m_SendSystemChatMessage)
                {
                    ChatManager.Instance.SendSystemAskItem(m_RecepientID);
                }

                PlayerPrefs.SetString(m_GIVE_TIME, DateTime.Now.ToString());
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.GuildItemSent);
            }
        }
        else
        {
            // Error strings other than these two are ignored.
            switch (data.GetUtfString("Error"))
            {
                case "Insufficient items":
                    {
                        InsufficientItemsHandler();
                    }
                    break;

                case "Receiver is not a guild member":
                    {
                            Debug.Log("Receiver is not a guild member");
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// An item that is the result of any inventory collection can be neither asked for nor given.
    /// The loop returns false on the first match and true otherwise, including when the list is
    /// empty.
    /// </summary>
    public static bool CanAskOrGiveItem(InventoryItemType itemType)
    {
        for (int i = 0; i < UIInventoryCollectionsView.ItemCollectionList.Length; i++)
        {
            if (itemType == UIInventoryCollectionsView.ItemCollectionList[i].ResultItem.ItemType)
            {
                return false;
            }
        }

        return true;
    }

    private static void InsufficientItemsHandler()
    {
        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.WarningCantSendItemNoItem);
    }
}
}
