// Stand-in for Unity's UnityWebRequestAsyncOperation (UnityEngine.Networking): a sent web request, done when its answer is in.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }
}
