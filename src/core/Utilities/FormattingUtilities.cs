using System;

using UnityEngine;

public static class FormattingUtilities
{
	public static string GetFormattedNumber(double amount, bool isUserValue, bool includeSymbol = true, int decimalPlaces = 2, bool useShortForm = true)
	{
		string    formattedValue  = string.Empty;
		string    unitSymbol = string.Empty;

        if (double.IsInfinity(amount))
        {
            formattedValue = "INF";
        }
        else if (amount < 10000.0)
        {
            amount = isUserValue ? Math.Floor(amount) : Math.Ceiling(amount);
            formattedValue = amount.ToString("F0");
            includeSymbol = false;
        }
       else
       {
			int denominationLevel              = 0;

            while (amount > 999)
            {
				amount /= 1000;
				++denominationLevel;
            }

			formattedValue = amount.ToString("F" + decimalPlaces);
			unitSymbol = DataManager.instance.coreConfigurationData.GetDenomination(denominationLevel, useShortForm);
        }

        return includeSymbol ? useShortForm ? string.Format("{0}{1}", formattedValue,unitSymbol) : string.Format("{0} {1}", formattedValue, unitSymbol) : formattedValue;
    }

    public static string GetFormattedDigitalTime(TimeSpan timeSpan)
    {
        bool showDays = (int)timeSpan.TotalDays != 0;

        #if SOLTAVEX_HEADLESS || SOLTAVEX_SIM || SOLTAVEX_INTERNAL
        showDays = true;
        #endif

        return showDays ? string.Format("{0:00}.{1:00}:{2:00}:{3:00}.{4:000}",
                                        (int)timeSpan.TotalDays,
                                        timeSpan.Hours,
                                        timeSpan.Minutes,
                                        timeSpan.Seconds,
                                        timeSpan.Milliseconds)
                        : string.Format("{0:00}:{1:00}:{2:00}.{3:000}",
                                        (int)timeSpan.TotalHours,
                                        timeSpan.Minutes,
                                        timeSpan.Seconds,
                                        timeSpan.Milliseconds);
    }

    public static string GetFormattedFriendlyTime(TimeSpan timeSpan)
    {
        bool showHours = (int)timeSpan.TotalHours != 0;
        bool showMinutes = timeSpan.Minutes != 0;

        int seconds = Mathf.CeilToInt(timeSpan.Seconds + timeSpan.Milliseconds * 0.001f);

        return showHours ? string.Format("{0:#0}h{1:#0}m{2:#0}s",
                                        (int)timeSpan.TotalHours,
                                        timeSpan.Minutes,
                                        seconds)
                         : showMinutes ? string.Format("{0:#0}m{1:#0}s",
                                         timeSpan.Minutes,
                                         seconds)
                         : string.Format("{0:#0}s", seconds);
    }


    public static string GetFormattedAwayTime(TimeSpan timeSpan)
    {
        bool showDays = (int)timeSpan.TotalDays != 0;
        bool showHours = (int)timeSpan.TotalHours != 0;
        bool showMinutes = timeSpan.Minutes != 0;

        int seconds = Mathf.CeilToInt(timeSpan.Seconds + timeSpan.Milliseconds * 0.001f);

        return showDays ? string.Format("{0:#0}D : {1:#0}H : {2:#0}M",
                                        (int)timeSpan.TotalDays,
                                        timeSpan.Hours,
                                        timeSpan.Minutes)
                        : showHours ? string.Format("{0:#0}H : {1:#0}M",
                                        (int)timeSpan.TotalHours,
                                        timeSpan.Minutes)
                        : showMinutes ? string.Format("{0:#0}M",
                                        timeSpan.Minutes)
                        : string.Format("{0:#0}S", seconds);
    }

    public static string GetSymbol(double amount, bool shortForm)
    {
        int i = 0;

        if (amount < 10000) { return string.Empty; }

        while (amount > 999)
        {
            amount /= 1000;
            ++i;
        }

        return DataManager.instance.coreConfigurationData.GetDenomination(i, shortForm);
    }
}
