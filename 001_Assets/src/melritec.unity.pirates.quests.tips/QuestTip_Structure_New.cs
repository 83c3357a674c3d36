/*
 * Tip for placing a newly added building. Execute starts WaitFinish on a throwaway GameObject,
 * which polls each frame until the added building has its placement menu or is gone. It then
 * points at the OK button and completes on OK or Cancel. If no building remains, it completes at
 * once.
 */
using System.Collections;
using UnityEngine;
using melritec.unity.pirates.island.tutorial;
using melritec.unity.pirates.island;

namespace melritec.unity.pirates.quests.tips
{
	class QuestTip_Structure_New: QuestTipWaitable
	{
		public QuestTip_Structure_New (System.Action onFinished, GameObject target = null)
			:base(onFinished, target)
		{
		}

		public override void Execute ()
		{
			m_EnumeratorObj = new GameObject();
			// UIButtonClick only serves as a MonoBehaviour host so the coroutine can run.
			m_EnumeratorObj.AddComponent<UIButtonClick>().StartCoroutine(WaitFinish());
		}

		public override void ExecuteHandler(System.Object sender)
		{
			// Added may have become null, so callbacks are removed only while it still exists.
			if(IslandManager.Instance.Added != null)
			{
				IslandManager.Instance.Added.BuildingPlaceMenu.OK.RemoveCallback(ExecuteHandler);
				IslandManager.Instance.Added.BuildingPlaceMenu.Cancel.RemoveCallback(ExecuteHandler);
			}
			TutorialUtils.Instance.HideTutorialMovingObject();
			CallEvent();
		}

		public override IEnumerator WaitFinish()
		{
			// The wait also ends when Added becomes null, which covers a building dropped while
			// waiting.
			while(IslandManager.Instance.Added != null && IslandManager.Instance.Added.BuildingPlaceMenu == null)
			{
				yield return null;
			}
			Object.Destroy(m_EnumeratorObj);
			if(IslandManager.Instance.Added != null)
			{
				TutorialUtils.Instance.ShowIngameTutorialArrow (IslandManager.Instance.Added.gameObject, IslandManager.Instance.Added.BuildingPlaceMenu.OK.gameObject);
				IslandManager.Instance.Added.BuildingPlaceMenu.OK.AddCallback(ExecuteHandler);
				IslandManager.Instance.Added.BuildingPlaceMenu.Cancel.AddCallback(ExecuteHandler);
			}else
			{
				ExecuteHandler(null);
			}

		}
	}
}
