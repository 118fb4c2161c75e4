/// <summary>
/// What asked for a rewarded video (the HUD's multiplier button, the liquor camera crew): the confirm dialog tells
/// it whether the player chose to watch now, later, or not at all.
/// </summary>
public interface IVideoAdHandler
{
	void OnVideoWatchStarted();

	void OnVideoWatchDelayed();

	void OnVideoWatchCanceled();
}
