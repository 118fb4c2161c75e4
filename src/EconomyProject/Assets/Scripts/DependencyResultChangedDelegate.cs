/// <summary>
/// Raised by an economy dependency (variable, object, modifier, equation) when the value it yields has changed.
/// </summary>
public delegate void DependencyResultChangedDelegate(IEconomyDependency dependency);
