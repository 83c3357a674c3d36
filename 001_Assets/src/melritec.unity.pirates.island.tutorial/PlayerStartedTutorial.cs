/*
 * Plain data holder pairing a tutorial type with whether a tutorial battle should start; the
 * battle flag defaults to false.
 */
using melritec.unity.pirates.tutorial;

namespace melritec.unity.pirates.island.tutorial
{
    public class PlayerStartedTutorial
    {
        public TutorialManager.TutorialTypes TutorialType;
        public bool StartTutorialBattle;

        public PlayerStartedTutorial(TutorialManager.TutorialTypes tutorialType, bool startTutorialBattle = false)
        {

            this.TutorialType = tutorialType;
            this.StartTutorialBattle = startTutorialBattle;
        }
    }
}
