/*
 * Logs wall-clock durations in debug builds through two independent mechanisms. One is a stack of
 * nested timings opened by BeginProfile and closed by EndProfile in last-in, first-out order. The
 * other is a table of named timings started by RecordProfile and reported by PrintProfile. Times
 * come from Time.realtimeSinceStartup, so they are in seconds and ignore Time.timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Debugging;
using UnityEngine;
using Debug = SoltaVex.Services.Debugging.Debug;

public static class TimeProfiler
{
    #region Fields

    private struct Profile
    {
        public string name;
        public float time;

        public Profile(string name, float time)
        {
            this.name = name;
            this.time = time;
        }
    }

    private static Stack<Profile> _profiles = new Stack<Profile>();
    private static Dictionary<string, float> _records = new Dictionary<string, float>();

    #endregion

    #region Public Methods

    /// <summary>
    /// Because of the Conditional attribute, calls to these methods, including the evaluation of
    /// their arguments, are dropped from code compiled without the DEBUG symbol.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    public static void BeginProfile(string name)
    {
        float time = Time.realtimeSinceStartup;

        Debug.LogFormat("********** BEGIN {0} ({1}s) **********", name, time);

        _profiles.Push(new Profile(name, time));
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void EndProfile(string message = "")
    {
        // An EndProfile with no open BeginProfile only logs an error.
        if(_profiles.Count <= 0)
        {
            Debug.LogError("No records available");
            return;
        }

        // Pops the most recent BeginProfile whatever its name, so nested blocks must end in
        // reverse order; for example, a profile begun at 10.0s and ended at 12.5s logs 2.5s.
        Profile profile = _profiles.Pop();
        float time = Time.realtimeSinceStartup;

        Debug.LogFormat("********** END {0} / {1}s ({2}s) - {3} **********", profile.name, time - profile.time, time, message);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void RecordProfile(string name)
    {
        float time = Time.realtimeSinceStartup;

        Debug.LogFormat("********** BEGIN {0} ({1}s) **********", name, time);
        // Dictionary.Add throws if name is already recorded, so a name must be ended with
        // PrintProfile(name, true) before it is recorded again.
        _records.Add(name, time);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    public static void PrintProfile(string name, bool end = true, string message = "")
    {
        if(!_records.ContainsKey(name))
        {
            Debug.LogErrorFormat("Profile {0} does not exist", name);
            return;
        }

        float time = Time.realtimeSinceStartup;

        string endOrPrintStr = end ? "END" : "PRINT";
        Debug.LogFormat("********** {0} {1} / {2}s ({3}s) - {4} **********", endOrPrintStr, name, time - _records[name], time, message);

        if(end)
        {
            _records.Remove(name);
        }
        else
        {
            // A non-ending print restarts the timing from now, which gives lap times: recorded at
            // 5s and printed at 7s reports 2s, and a later print at 10s reports 3s.
            _records[name] = time;
        }
    }

    #endregion
}
