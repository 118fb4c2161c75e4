using System.Collections.Generic;

/// <summary>
/// Something whose value other economy items depend on. It tells them when its value changes, and names
/// what it depends on itself so an evaluation can gather the whole chain (see EconomyEvaluator).
/// </summary>
public interface IEconomyDependency
{
	event DependencyResultChangedDelegate onDependencyValueChanged;

	IEnumerable<IEconomyDependency> dependencies { get; }
}
