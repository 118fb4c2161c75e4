// Stand-in for Unity's CrashReport (UnityEngine): reports of earlier crashes of the player; this player keeps none.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class CrashReport
    {
        private static readonly List<CrashReport> _reports = new List<CrashReport>();

        private CrashReport(string text)
        {
            this.text = text;
        }

        public static CrashReport[] reports
        {
            get
            {
                lock (_reports)
                {
                    return _reports.ToArray();
                }
            }
        }

        public string text { get; private set; }

        public void Remove()
        {
            lock (_reports)
            {
                _reports.Remove(this);
            }
        }
    }
}
