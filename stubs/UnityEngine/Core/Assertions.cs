// Stand-in for UnityEngine.Assertions (Unity engine, absent here): the namespace is imported by the game; a failed assertion is logged.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed. " + message);
            }
        }
    }
}
