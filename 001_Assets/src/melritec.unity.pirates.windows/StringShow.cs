/*
 * Shows one localized message label that fades in, stays for three seconds and fades out. Show
 * picks the text by using the enum value as an index into the key array, and a new message
 * replaces the current one only when its type differs. Update runs the steps in turn: a fade
 * toward m_TargetFade, then the hold timer, then a reverse fade that ends by destroying the label.
 */
using UnityEngine;
using melritec.unity.pirates.global;

namespace melritec.unity.pirates.windows
{
    public class StringShow : MonoBehaviour
    {
        public enum StringsType
        {
            RequestStorage,
            RequestRum,
            RequestShips,
            ShipInRepair,
            ShipIsUpgrading,
            ShipIsBuilding,
            TileRequest,
            LabRequest,
            SkillUpgrading,
            NoShipsAvailable,
            UpgradePort,
            RevangeEnemyOnShield,
            RevangeEnemyIsOnline,
            RevangeEnemyIsUnderAttack,
            RevangeEnemyIsObserve,
            RequestStorageNoWarehouse,
            RequestStorageWarehouseLastLevel,
            ItemBought,
            StructureBought,
            WarehouseFull,
            MinShipRequired,
            BuildMoreShips,
            RepairShips,
            RepairShipsBeforeBattle,
            DefenceShipsNotAvailable,
            GuildNameToShort,
            GuildStructureShouldBuild,
            GuildEnterLevelRequire,
            GuildEnterRequestSent,
            GuildEntered,
            GuildRequestPlayerInGuild,
            GuildKickedFromGuild,
			GuildInviteGuildIsFull,
            InvitedToGuild,
            ReceivedInviteToGuild,
            GuildReinforcementSend,
            GuildRequestWasSended,
            GuildRinforcementGuildUnitExist,
            RequestCooldown,
            UpgradeDockForCells,
            QueueStarted,
			PvPRequestDecline,
			PvPRequestNotActive,
			HeroItemReqRegion,
            CantLeaveGuildTournamentTime,
            RewardedVideoFailed,
            AutoBattleState,
            PvPInvitePlayerIsOffline,
            PvPInviteReceived,
            BannedInChat,
            ReqToBuild,
            WarningAskItemTime,
            WarningCantSendItemTime,
            WarningCantSendItemNoItem,
            ReqToEnterGuild,
            UpgradeGuild,
            GuildBonusAlreadyActivated,
            GuildBonusLimitExceeded,
            GuildBonusReqGuild,
            ReqToBuildGuildBonus,
            GuildItemRequestSent,
            GuildItemSent,
			PVPTournamentNotAvailable,
            NeedMoreHeroLevel,
            FriendAccept,
            FriendDecline,
            ChatBanned,
            PlayerReported,
            AlreadyReported,
			PVPTournamentStart,
            GuildTournamentStart,
			/// <summary>
			/// Max marks that no message is showing and has no entry in the key array.
			/// </summary>
			Max
        }

        /// <summary>
        /// Template label; each shown message is a new copy of it.
        /// </summary>
        public UILabel message;

        private UILabel m_CurMessage;
        /// <summary>
        /// Starts at Max so the first call to Show always makes a label.
        /// </summary>
        private StringsType m_CurType = StringsType.Max;

        /// <summary>
        /// Seconds the message stays fully visible between the two fades.
        /// </summary>
        private float m_TotalTime = 3f;
        private bool m_CalculateTime;
        private float m_CurTime;

        private float m_TotalFadeTime = 0.2f;
        private bool m_FadeAnimation;
        private float m_CurFadeTime;
        /// <summary>
        /// Alpha the fade starts from; with m_TargetFade it is 0 to 1 for the fade-in and 1 to 0
        /// for the fade-out.
        /// </summary>
        private int m_CurFade;

        /// <summary>
        /// True during the fade-in, so its end starts the hold timer; false during the fade-out, so
        /// its end clears the label.
        /// </summary>
        private bool m_ShowAfterFade = true;
        private int m_TargetFade = 1;

        /// <summary>
        /// Indexed by the StringsType value, so its order must match the enum; the keys need not
        /// equal the enum names, for example TileRequest reads "TilesRequest".
        /// </summary>
        private string[] m_string = 
        {
            "RequestStorage",
            "RequestRum",
            "RequestShips",
            "ShipInRepair",
            "ShipIsUpgrading",
            "ShipIsBuilding",
            "TilesRequest",
            "LabRequest",
            "SkillIsUpgrading",
            "NoShipsAvailable",
            "UpgradePortRequest",
            "RevangeEnemyOnShield",
            "RevangeEnemyIsOnline",
            "RevangeEnemyIsUnderAttack",
            "RevangeEnemyIsObserve",
            "RequestStorageNoWarehouse",
            "RequestStorageWarehouseLastLevel",
            "ItemBought",
            "StructureBought",
            "WarehouseFull",
            "MinShipRequired",
            "BuildMoreShips",
            "RequestShipsrepair",
            "TipRepairShipBeforeBattle",
            "TipShipsInDefence",
            "GuildNameToShort",
            "GuildStructureShouldBuild",
            "GuildEnterLevelRequire",
            "GuildEnterRequestSent",
            "GuildEntered",
            "GuildRequestPlayerInGuild",
            "GuildKickedFromGuild",
            "GuildInviteGuildIsFull",
            "InvitedToGuild",
            "ReceivedInviteToGuild",
            "GuildReinforcementSend",
            "GuildRequestWasSended",
            "AlreadyHaveGuildShip",
            "RequestCooldown",
            "UpgradeDockForCells",
            "QueueStarted",
			"PlayerNotAcceptedPvP",
			"InboxPvPNotActive",
            "HeroItemReqRegion",
            "CantLeaveGuildTournamentTime",
            "RewardedVideoFailed",
            "AutoBattleState",
            "PvPInvitePlayerIsOffline",
            "PvPInviteReceived",
            "BannedInChat",
            "ReqToBuild",
            "WarningAskItemTime",
            "WarningCantSendItemTime",
            "WarningCantSendItemNoItem",
            "ReqToEnterGuild",
            "UpgradeGuild",
            "GuildBonusAlreadyActivated",
            "GuildBonusLimitExceeded",
            "GuildBonusReqGuild",
            "ReqToBuildGuildBonus",
            "GuildItemRequestSent",
            "GuildItemSent",
			"PVPTournamentNotAvailable",
            "NeedMoreHeroLevel",
            "FriendAccept",
            "FriendDecline",
            "ChatBanned",
            "PlayerReported",
            "AlreadyReported",
			"PVPTournamentStart",
			"GuildTournamentStart",
        };

        public void ShowString(StringsType type, string message, GameObject root, bool center = false)
        {
            Show(type, message, root, center);
        }

        private void Show(StringsType type, string messageData, GameObject root, bool center)
        {
            // The sound plays even when the message is the same type and nothing new is shown.
            AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);

            // Asking for the type already on screen does not restart it; once the label is cleared
            // the type is Max again, so the same type can show anew.
            if (type != m_CurType)
            {
                Clear();

                m_CurType = type;

                m_CurMessage = Instantiate(message) as UILabel;
                m_CurMessage.transform.parent = root.transform;
                m_CurMessage.transform.localScale = Vector3.one;
                // With empty messageData the localized text is shown as is; otherwise it is a
                // format string with messageData as {0}, so "Need {0} gold" with "500" becomes
                // "Need 500 gold".
                m_CurMessage.text = messageData.Equals(string.Empty) ? LocalizationManager.GetText(m_string[(int)type]):
                                                                       string.Format(LocalizationManager.GetText(m_string[(int)type]), messageData);

                // Alpha starts at 0 so the fade-in begins from invisible.
                m_CurMessage.color = new Color(m_CurMessage.color.r, m_CurMessage.color.g, m_CurMessage.color.b, 0f);
                // Centered messages sit at height 0, others 80 above; z is 150.
                m_CurMessage.transform.localPosition = new Vector3(0, center ? 0 : 80, 150);

               

                // These values set up the fade-in from alpha 0 to 1, after which the hold timer
                // starts.
                m_CurFade = 0;
                m_TargetFade = 1;
                m_CurFadeTime = 0;
                m_ShowAfterFade = true;
                m_FadeAnimation = true;
            }
        }

        private void Clear()
        {
            if (m_CurMessage != null) Destroy(m_CurMessage.gameObject);
            m_CurType = StringsType.Max;
        }

        private void Update()
        {
            if (m_CalculateTime)
            {
                m_CurTime += Time.deltaTime;

                if (m_CurTime >= m_TotalTime)
                {
                    m_CalculateTime = false;
                    m_CurTime = 0f;
                    m_CurFadeTime = 0f;

                    // The fade-out reuses the fade step with the reversed endpoints set when the
                    // fade-in finished.
                    m_FadeAnimation = true;
                }
            }

            if (m_FadeAnimation)
            {
                m_CurFadeTime += Time.deltaTime;

                // Mathf.Lerp clamps its fraction, so a last frame that overshoots the fade time
                // lands exactly on the target; halfway through the fade-in, 0.1 of 0.2 seconds,
                // alpha is 0.5.
                m_CurMessage.color = new Color(m_CurMessage.color.r, m_CurMessage.color.g, m_CurMessage.color.b, Mathf.Lerp(m_CurFade, m_TargetFade, m_CurFadeTime / m_TotalFadeTime));

                if (m_CurFadeTime >= m_TotalFadeTime)
                {
                    m_FadeAnimation = false;
                    m_CurFadeTime = 0f;

                    // Ending the fade-out destroys the label and resets the type to Max.
                    if (!m_ShowAfterFade)
                    {
                        Clear();
                    }
                    else
                    {
                        m_ShowAfterFade = false;
                        m_CurTime = 0f;
                        m_CalculateTime = true;

                        // Reversed endpoints make the next fade, started when the hold ends, go
                        // from 1 to 0.
                        m_CurFade = 1;
                        m_TargetFade = 0;
                    }
                }
            }
        }
    }
}
