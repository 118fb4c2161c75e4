/*
 * Turns an amount of missing resources into a cost by evaluating a configured equation with the
 * missing amount, a base cost and an increment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MissingResourceEquation
{
    /// <summary>
    /// The parameter names listed here match the dictionary keys built in Evaluate, so the two must
    /// change together.
    /// </summary>
    [EconomyDisplay("equation", "b", "n", "i")]
    [SerializeField]
    private EconomyEquation _equation;
    [SerializeField]
    private double _baseCost = 1;
    [SerializeField]
    private double _increment = 1;

    public double Evaluate(double missingResources)
    {
        var parameters = new Dictionary<string, double>() { { "n", missingResources }, { "b", _baseCost }, { "i", _increment } };

        // A null equation, or a missing amount of zero or less (for example n = 0), gives 0
        // without evaluating anything.
        return _equation != null && missingResources > 0 ? _equation.Evaluate(parameters) : 0;
    }
}
