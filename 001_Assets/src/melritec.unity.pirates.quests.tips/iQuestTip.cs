/*
 * Declares a quest tip contract (execute, handle a sender, raise an event, break, test a target)
 * and an internal wait that returns an IEnumerator.
 */
using System.Collections;

using UnityEngine;

namespace melritec.unity.pirates.quests.tips
{
	public interface iQuestTip
	{
		void Execute();

		void ExecuteHandler(object sender);

		void CallEvent();

		void Break();

		bool IsTarget(GameObject ob);
	}

	internal interface iWaitable
	{
		IEnumerator WaitFinish();
	}
}
