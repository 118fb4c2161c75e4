using System.Collections.Generic;

/// <summary>
/// An economy item that yields a value. EvaluateWorking reads the working values left by the modifiers
/// the EconomyEvaluator applied over its dependencies.
/// </summary>
public interface IEconomyEvaluable : IEconomyDependency
{
	double EvaluateWorking(Dictionary<string,double> contextVariables = null, Dictionary<string,double> contextObjects = null);
}
