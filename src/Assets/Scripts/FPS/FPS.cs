/*
 * Samples frame times in windows of thirty frames and turns each full window into an average
 * frames-per-second value. It also logs a warning for any single frame of 0.3 seconds or more
 * while a testable screen is shown.
 */
using SoltaVex.Services.Debugging;
using System.Collections.Generic;
using UnityEngine;
using Debug = SoltaVex.Services.Debugging.Debug;

public class FPS : MonoBehaviour
{
    #region Fields

    private List<double> times;
    private double _avgFPS;
    private int _numOfFrames = 30;
    private int _counter = 30;

    #endregion

    #region Public Methods

    public void Start()
    {
        times = new List<double>();
    }

    public void Update()
    {
        // The check runs before this frame's time is added, so each window holds exactly the
        // previous 30 frames; for example, 30 frames of 0.02s average to 0.02s, which gives 50
        // FPS.
        if(_counter <= 0)
        {
            CalcAverageFPS();

            times = new List<double>();
            _counter = _numOfFrames;
        }

        CheckPerceivableDelays(Time.deltaTime);
        times.Add(Time.deltaTime);
        _counter--;
    }

    public void CalcAverageFPS()
    {
        double tempDouble = 0;
        foreach(double t in times)
        {
            tempDouble += t;
        }

        double avgDeltaTime = tempDouble / times.Count;
        _avgFPS = 1.0 / avgDeltaTime;
    }

    /// <summary>
    /// Returns 0 until the first 30-frame window has completed, and after that the average of the
    /// most recent completed window.
    /// </summary>
    public double getAverageFPS()
    {
        return _avgFPS;
    }

    private void CheckPerceivableDelays(float deltaTime)
    {
        if(deltaTime >= 0.3f && DataManager.instance.isInitialized && ScreenManager.instance.IsCurrentScreenTestable())
        {
            Debug.LogWarning(ScreenManager.instance.currentScreenID + " Screen has perceivable delays (0.3s)");
        }
    }

    #endregion
}
