/*
 * A guild chat item that shows only the message text, with no timed label updates, and sizes its
 * box collider through the base Calculate helper.
 */
using UnityEngine;

namespace melritec.unity.pirates.ui.island {
   public class GuildPlayersChatMessageItem : GuildChatMessageItem {
      #region Public Methods
      public override void Display(DeserializedChatMessage deserializedChatMessage, long date, bool isRead, bool playerIsMuted, bool receivedFromHistory) {
         SenderMessage.text = deserializedChatMessage.Message;

         m_Collider = GetComponent<BoxCollider>();
         // A stored centre of zero means the collider's starting centre and size have not been
         // recorded yet. They are captured on the first Display and reused by every later
         // recalculation.
         if (m_ColliderCenterInit == 0) {
            m_ColliderCenterInit = m_Collider.center.y;
            m_ColliderSizeInit = m_Collider.size.y;
         }
         RecalculateColliderSizeAndPosition();
      }
      #endregion

      #region Private Methods
      protected override void UpdateLabels(float curTimeState) {
      }

      protected override void RecalculateColliderSizeAndPosition() {
         Calculate(0, 35, -70);
         // The 85 is subtracted after Calculate, so this text-only layout reports a smaller size
         // than the base computation gives.
         m_Size -= 85;
      }
      #endregion
   }
}
