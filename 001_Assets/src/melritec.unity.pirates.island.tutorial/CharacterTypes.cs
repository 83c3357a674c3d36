/*
 * Two tutorial character kinds: PirateMan is 0 and PirateWoman is 1.
 */
namespace melritec.unity.pirates.island.tutorial
{
    public enum CharacterTypes
    {
        PirateMan,
        PirateWoman
    }
}
