/*
 * Tips for island buildings. The base tip reads IslandBuilding from its target, shows an in-game
 * arrow, moves the camera there, and completes when the building is selected. The resource variant
 * also completes when the building's ResourceStructure reports a collect. Execute must run before
 * ExecuteHandler, because the handler unsubscribes through m_Structure.
 */
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.island.tutorial;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_Structure : QuestTip
	{
		protected IslandBuilding m_Structure;
		public QuestTip_Structure (System.Action onFinished, GameObject target)
			:base(onFinished, target)
		{
		}
		public override void Execute ()
		{
			m_Structure = m_Target.GetComponent<IslandBuilding> ();
			m_Structure.OnBuildingSselected += OnBuildingSelected;
			TutorialUtils.Instance.ShowIngameTutorialArrow (m_Target, null);
			CameraManager.Instance.MoveCameraToPosition(m_Target.transform.position);
		}
		public override void ExecuteHandler(System.Object sender)
		{
			m_Structure.OnBuildingSselected -= OnBuildingSelected;
			TutorialUtils.Instance.HideTutorialMovingObject();
			CallEvent();
		}

		void OnBuildingSelected()
		{
			ExecuteHandler(null);
		}
	}

	class QuestTip_Structure_ResourceStructure : QuestTip_Structure
	{
		public QuestTip_Structure_ResourceStructure (System.Action onFinished, GameObject target)
			:base(onFinished, target)
		{
		}
	
		public override void Execute ()
		{
			base.Execute ();
	
			// Selection and collect both route to ExecuteHandler, so whichever fires first
			// completes the tip.
			m_Structure.GetComponent<ResourceStructure>().OnCollect += OnCollect;
		}
	
		public override void ExecuteHandler(System.Object sender)
		{
			// Drops the collect handler before the base removes the selection handler and signals
			// completion.
			m_Structure.GetComponent<ResourceStructure>().OnCollect -= OnCollect;
			base.ExecuteHandler(sender);
		}
	
		void OnCollect()
		{
			ExecuteHandler(null);
		}
	}
}
