namespace SoltaVex.Services.VideoAds
{
    /// <summary>
    /// How the playback of a video ad ended.
    /// </summary>
    public enum CompletionStatus
    {
        FULL_PLAYBACK_COMPLETION
    }
}
