/*
 * Declares a type with no state and an empty public constructor.
 */
namespace melritec.unity.pirates.replay {
    public class ReplayKitIOS {
        public ReplayKitIOS() {
            
        }
    }
}
