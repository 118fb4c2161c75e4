/*
 * Analytics event "bossFight" that records the fight result, the tap power and the reward. Result
 * and reward strings go through FormatString with their size constants.
 */
using System.Collections;
public class BossFightCompleteEvent : ELRIRAMentorEvent
{
	public enum Result
	{
		Win = 0,
		Lose
	}
	
	public const int RESULT_SIZE = 16;
	public const int REWARD_SIZE = 64;
	
	private string _result;
	private int _timeRemaining;
	private int _tapPower;
	private string _reward;
	
	public BossFightCompleteEvent(Result result, int secondsRemaining, int tapPower, string reward)
	: base("bossFight")
	{
		// Win becomes "win" and Lose becomes "lose".
		_result = FormatString(result.ToString().ToLower(), RESULT_SIZE);
		_timeRemaining = secondsRemaining;
		_tapPower = tapPower;
		_reward = FormatString(reward, REWARD_SIZE);
	}
	
	public override void AddEventData(Hashtable data)
	{
		base.AddEventData(data);
		
		data["result"] = _result;
		data["tap_power"] = _tapPower;
		data["reward"] = _reward;
	}
}
