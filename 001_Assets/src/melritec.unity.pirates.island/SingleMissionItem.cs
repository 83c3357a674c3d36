/*
 * A single mission marker on the mission map whose sprite name is the mission_single_ prefix plus
 * current, finish or closed. A click selects it and asks the SelectMission singleton to show info
 * for its MissionIndex.
 */
using UnityEngine;

namespace melritec.unity.pirates.island
{
	public class SingleMissionItem : BaseMissionItem
	{
		#region MonoMethods
		protected override void Awake ()
		{
			base.Awake ();
			m_SpriteBaseName = "mission_single_";
			m_SelectionPosition = new Vector3(7.2f, -29.3f, 0f);
		}
		#endregion

		public override void Select()
		{
			base.Select();
			m_Sprite.spriteName = m_SpriteBaseName + "current";
		}

		public override void SetFinish()
		{
			// Only SetFinish sets m_IsFinish, while SetClose changes the sprite alone.
			m_IsFinish = true;
			m_Sprite.spriteName = m_SpriteBaseName + "finish";
		}

		public override void SetClose()
		{
			m_Sprite.spriteName = m_SpriteBaseName + "closed";
		}

		public override void ShowInfo()
		{
			SelectMission.Instance.SelectSingleMission(MissionIndex);
		}

		#region Event Handler
		protected override void ClickHanldler (object sender)
		{
			Select();
			ShowInfo();
		}
		#endregion
	}
}
