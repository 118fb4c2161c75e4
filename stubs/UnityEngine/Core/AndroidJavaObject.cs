// Stand-in for Unity's AndroidJavaObject (UnityEngine): a Java object; off Android there is no Java, and, as in Unity, calls give default values; the game's device id plugin gives the device setting UNITY_ANDROID_ID.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return default(FieldType);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            // The game's device id plugin answers the device's Android ID, the device setting UNITY_ANDROID_ID.
            AndroidJavaClass javaClass = this as AndroidJavaClass;
            if (javaClass != null && javaClass.className == "com.SoltaVex.PlayerIDPlugin.PlayerID" && methodName == "AndroidID" && typeof(ReturnType) == typeof(string))
            {
                return (ReturnType)(object)Environment.GetEnvironmentVariable("UNITY_ANDROID_ID");
            }
            return default(ReturnType);
        }

        public void Dispose()
        {
        }
    }
}
