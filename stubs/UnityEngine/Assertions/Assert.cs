// Stand-in for UnityEngine.Assertions.Assert (Unity engine): the namespace is imported by game files; a failed assertion is logged as Unity does.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Debug.LogError("Assertion failed. " + message);
        }
    }
}
