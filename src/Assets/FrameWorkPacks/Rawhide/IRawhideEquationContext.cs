using System;
using System.Collections.Generic;

namespace SoltaVex.Frameworks.Rawhide
{
    /// <summary>
    /// Supplies the values of the variables (name) and object members (object.name) that a RawhideEquation refers to.
    /// The events tell an equation when identifiers come or go while it holds the context.
    /// </summary>
    public interface IRawhideEquationContext
    {
        event Action<IRawhideEquationContext, string> onAddVariable;
        event Action<IRawhideEquationContext, string> onRemoveVariable;
        event Action<IRawhideEquationContext, string> onAddObject;
        event Action<IRawhideEquationContext, string> onRemoveObject;

        IEnumerable<string> variableIdentifiers { get; }
        IEnumerable<string> objectIdentifiers { get; }

        double Resolve(string variableIdentifier);
        double Resolve(string objectIdentifier, string variableIdentifier);
    }
}
