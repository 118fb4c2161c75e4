// Stand-in for Unity's AndroidJavaObject (UnityEngine): a Java object; off Android there is no Java, and, as in Unity, calls give default values.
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
            return default(ReturnType);
        }

        public void Dispose()
        {
        }
    }
}
