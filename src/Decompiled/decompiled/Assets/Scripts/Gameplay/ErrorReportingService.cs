/*
 * Forwards Unity errors and crash reports to the Mentor service as ErrorEvent instances.
 * Initialize hooks Unity's log callback, which keeps only Error and Exception messages, while
 * Update polls CrashReport.reports every frame and removes each report after sending so it is not
 * sent again. Events arising before a Mentor session starts are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.Mentor;

public class ErrorReportingService : ServiceBase
{
	private static ErrorReportingService _instance;
	private CrashReport[] _availableReports;

	public static ErrorReportingService instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ErrorReportingService>();
			}
			return _instance;
		}
	}
	public override void Initialize()
	{
		Application.logMessageReceived += HandleLogMessageReceived;
	}
	private void Update()
	{
		_availableReports = CrashReport.reports;
		if (_availableReports == null)
		{
			return;
		}
		for (int count = _availableReports.Length, i = 0; i < count; i++)
		{
			CrashReport report = _availableReports[i];
			// The crash text fills the stack-trace field and the reason is left empty.
			ReportErrorEvent(report.text, "Exception", string.Empty, "CrashReport");
			report.Remove();
		}
	}
	private void HandleLogMessageReceived(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error)
		{
			ReportErrorEvent(stackTrace, type.ToString(), condition, "UnityLog");
		}
	}
	private void ReportErrorEvent(string stackTrace, string type, string reason, string source)
	{
		if (SoltaVex.Services.Mentor.Mentor.Instance.isSessionStarted)
		{
			SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new ErrorEvent(stackTrace, type, reason, string.Empty, source, string.Empty));
		}
	}
	protected override void OnDestroy()
	{
	}
}
