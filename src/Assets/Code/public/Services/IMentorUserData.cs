using System.Collections;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// The user that Mentor events are about (see <see cref="Mentor.Setup"/>).
    /// </summary>
    public interface IMentorUserData
    {
        /// <summary>
        /// The user's stats at this moment, added to each event.
        /// </summary>
        Hashtable GetUserStats();
    }
}
