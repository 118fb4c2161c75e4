// Stand-in for Unity's AndroidJavaClass (UnityEngine): a Java class by name; off Android its static members give default values.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        internal string className { get; private set; }
    }
}
