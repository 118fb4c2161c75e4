/*
 * Analytics event "dialogEvent" that records a plot point's name and number, which dialog screen
 * out of how many, and the viewing duration in whole units.
 */
using System.Collections;

public class PlotPointDialogViewedEvent : ELRIRAMentorEvent
{
	public const int PLOT_POINT_NAME_SIZE = 64;
	
	private string _plotPointName;
	private int _plotPointNumber;
	
	private int _dialogScreenNumber;
	private int _totalDialogScreens;
	
	private float _duration;
	
	public PlotPointDialogViewedEvent(string plotPointName, int plotPointNumber, int dialogScreenNumber, int totalDialogScreens, float duration)
	: base("dialogEvent")
	{
		_plotPointName = FormatString(plotPointName, PLOT_POINT_NAME_SIZE);
		_plotPointNumber = plotPointNumber;
		
		_dialogScreenNumber = dialogScreenNumber;
		_totalDialogScreens = totalDialogScreens;
		
		// The duration is floored before it is stored, so 3.7 is recorded as 3.
		_duration = UnityEngine.Mathf.FloorToInt(duration);
	}
	
	public override void AddEventData(Hashtable data)
	{
		base.AddEventData(data);
		
		data["name"] = _plotPointName;
		data["plot_point"] = _plotPointNumber;
		data["dialog_screen"] = _dialogScreenNumber;
		data["total_dialog"] = _totalDialogScreens;
		data["duration"] = _duration;
	}
}
