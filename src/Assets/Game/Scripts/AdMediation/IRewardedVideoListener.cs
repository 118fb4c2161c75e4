namespace SoltaVex
{
	/// <summary>
	/// Told by <see cref="AdMediation"/> how a rewarded video it shows goes: opened, rewarded (or failed), closed.
	/// </summary>
	public interface IRewardedVideoListener
	{
		void OnVideoOpened();

		void OnVideoClosed();

		void OnVideoRewardComplete(string rewardName, int rewardAmount);

		void OnVideoRewardFailed(IronSourceError error);
	}
}
