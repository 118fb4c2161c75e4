// Stand-in for Unity's Assert (UnityEngine.Assertions): a failed assertion is logged as an Assert message.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                Debug.LogError("Assertion failed. " + (message ?? "Value was False"));
            }
        }
    }
}
