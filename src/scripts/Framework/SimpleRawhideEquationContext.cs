namespace SoltaVex.Frameworks.Rawhide
{
	using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

	/// <summary>
	/// Serves variable values from a dictionary that is copied at construction, so later changes to
	/// the caller's dictionary don't show up here. Only plain variables are supported: lookups by
	/// object throw NotSupportedException, and the list of object identifiers is empty.
	/// </summary>
	public class SimpleRawhideEquationContext : IRawhideEquationContext
	{
        private Dictionary<string, double> _dictionary;

        public SimpleRawhideEquationContext(IDictionary<string, double> dictionary)
        {
            _dictionary = new Dictionary<string, double>(dictionary);
        }

        public event Action<IRawhideEquationContext, string> onAddVariable;

        public event Action<IRawhideEquationContext, string> onRemoveVariable;

        public event Action<IRawhideEquationContext, string> onAddObject;

        public event Action<IRawhideEquationContext, string> onRemoveObject;

        public double Resolve(string variableIdentifier)
        {
            // An unknown name throws KeyNotFoundException from the dictionary indexer.
            return _dictionary[variableIdentifier];
        }

        public double Resolve(string objectIdentifier, string variableIdentifier)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<string> variableIdentifiers
        {
            get
            {
                return _dictionary.Keys.AsEnumerable();
            }
        }

        public IEnumerable<string> objectIdentifiers
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
	}
}
