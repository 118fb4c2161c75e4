// Stand-in for Unity's DownloadHandler (UnityEngine.Networking): the body a web request received.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] _data = new byte[0];

        public byte[] data
        {
            get { return _data; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_data); }
        }
    }
}
