/*
 * Fills a guild-donation inbox entry. After the base load, it casts the data to the donation type
 * and picks the description text by message type. It then shows the donated unit's ship type,
 * icon, name, level, experience and health on TargetUnit.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class InboxItemWithOkGuildDonation : IslandInboxWithOkItem
    {
        #region Public Properties
        public UnitView TargetUnit;
        #endregion

        #region Public members

        public override void Load(int clickIndex, playerData.InboxData data)
        {
            base.Load(clickIndex, data);

            // The cast throws InvalidCastException if data is not InboxDataWithOKGuildDonations.
            playerData.InboxDataWithOKGuildDonations currentData = (playerData.InboxDataWithOKGuildDonations)data;

            // Message types other than these two leave Description.text unchanged.
            switch (this.m_Data.MessageType)
            {
                case playerData.InboxDataWithOK.MessageTypes.ShipWasBack:
                    // A returned ship is named by its localized unit name, while a received ship
                    // shows the raw message text.
                    this.Description.text = string.Format(LocalizationManager.GetText("GuildInboxDonatedUnitBack"), LocalizationManager.GetText(currentData.TargetUnitData.unitName));
                    break;
                case playerData.InboxDataWithOK.MessageTypes.ShipWasReceived:
                    this.Description.text = string.Format(LocalizationManager.GetText("GuildInboxReceiveDonatedUnit"), this.m_Data.Message);
                    break;
            }
            TargetUnit.CurShipType = currentData.TargetUnitData.shipType;
            
            // The icon's sprite name and the name's localization key both come from the ship
            // type's string form.
            TargetUnit.UnitIcon.spriteName = currentData.TargetUnitData.shipType.ToString(); 
            TargetUnit.UnitName.text = LocalizationManager.GetText(currentData.TargetUnitData.shipType.ToString());
            TargetUnit.UnitLevel.text = string.Format("{0} {1}", LocalizationManager.GetText("Level"), currentData.TargetUnitData.level);
            TargetUnit.SetExpVal(currentData.TargetUnitData.experience, currentData.TargetUnitData.level);
            TargetUnit.SetHealthVal(currentData.TargetUnitData.currentHealth, currentData.TargetUnitData.health);
            TargetUnit.SetIsGuildUnit();
        }

        #endregion
    }
}
