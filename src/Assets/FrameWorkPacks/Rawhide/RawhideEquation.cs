/*
 * Compiles an equation string into an expression tree and evaluates it, resolving identifiers
 * through registered contexts and named functions through registered delegates. Evaluate
 * recompiles if the source text has changed since the last compile. It then makes its contexts
 * visible through the shared identifier lookup, resolves the tree against this instance, and
 * restores the previous set of contexts afterwards. Contexts added with AddGlobalVariableContext
 * remain visible for every evaluation. Contexts passed to Evaluate are visible only during that
 * call.
 */
using SoltaVex.Frameworks.Rawhide.Compiler;
using SoltaVex.Frameworks.Rawhide.SyntaxTree;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Frameworks.Rawhide
{
    public class RawhideEquation : ScriptableObject, SoltaVex.Core.ISubAssetManager
    {
        /// <summary>
        /// Maps each variable or object identifier to the context that resolves it. Variables and
        /// objects share this one table, so a variable and an object with the same name collide.
        /// </summary>
        Dictionary<string, IRawhideEquationContext> _variableContextLookup = new Dictionary<string, IRawhideEquationContext>();
        /// <summary>
        /// Contexts in the order they were added. Removal uses this order to hand an identifier
        /// back to the most recently added remaining context that declares it.
        /// </summary>
        List<IRawhideEquationContext> _variableContexts = new List<IRawhideEquationContext>();
        Dictionary<string, Delegate> _functions = new Dictionary<string, Delegate>();

        /// <summary>
        /// One frame per active Evaluate call. Only the top frame's contexts are registered at any
        /// moment.
        /// </summary>
        Stack<IRawhideEquationContext[]> _evaluationContextStack = new Stack<IRawhideEquationContext[]>();

        public RawhideEquation()
        {

        }

        /// <summary>
        /// ScriptableObjects must be built through CreateInstance. The source is stored but not
        /// compiled until Evaluate or Recompile runs.
        /// </summary>
        public static RawhideEquation Create(string equation = null )
        {
            var result = ScriptableObject.CreateInstance<RawhideEquation>();
            result._currentEquationSource = equation;
			result.hideFlags = HideFlags.NotEditable;

            return result;
        }

        public bool isCompiled
        {
            get
            {
                // Setting currentEquationSource to new text makes this false until the next
                // compile, even though a tree is still stored.
                return _compiledEquation != null && _compiledEquationSource == _currentEquationSource;
            }
        }

        public IEnumerable<string> variableReferences
        {
            get
            {
                // Walks the root and all its descendants and yields each VariableReference
                // identifier. Duplicates are not removed. It reads the stored tree directly, so it
                // needs a successful compile first.
                return _compiledEquation .descendants .Concat ( new [] { _compiledEquation } ) .Select ( expression => new { expression = expression, variable = expression as VariableReference } ) .Where ( a => a.variable != null ) .Select ( a => a.variable .identifier );
            }
        }

        public IEnumerable<string> objectReferences
        {
            get
            {
                return _compiledEquation .descendants .Concat ( new [] { _compiledEquation } ) .Select ( expression => new { expression = expression, objectReference = expression as ObjectReference } ) .Where ( a => a.objectReference != null ) .Select ( a => a.objectReference .objectIdentifier );
            }
        }

        /// <summary>
        /// The tree and the source it came from are serialized together, so a loaded asset whose
        /// source is unchanged can evaluate without reparsing.
        /// </summary>
        [SerializeField]
        Expression _compiledEquation;
        [SerializeField]
        string _compiledEquationSource;

        [SerializeField]
        string _currentEquationSource;

        public string currentEquationSource
        {
            get { return _currentEquationSource; }
            set { _currentEquationSource = value; }
        }
        /// <summary>
        /// Exposes floor, ceil, min, max and log to equations. Like any other registration, these
        /// replace earlier delegates with the same name.
        /// </summary>
        public void RegisterCommonFunctions()
        {
            RegisterFunction("floor", new Func<double, double>(Math.Floor));
            RegisterFunction("ceil", new Func<double, double>(Math.Ceiling));
            RegisterFunction("min", new Func<double, double, double>(Math.Min));
            RegisterFunction("max", new Func<double, double, double>(Math.Max));
            RegisterFunction("log", new Func<double, double>(Math.Log));
        }
        public void RegisterFunction(string name, Delegate callback)
        {
            _functions[name] = callback;
        }

        static Compiler.Parser _rawhideParser;
        static Compiler.Scanner _rawhideScanner;

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an unregistered name.
        /// </summary>
        public Delegate GetFunction(string functionIdentifier)
        {
            return _functions[functionIdentifier];
        }

        /// <summary>
        /// When an identifier is already mapped, the newly added context takes it over and both
        /// owners are logged, so the last context added wins.
        /// </summary>
        public void AddGlobalVariableContext(IRawhideEquationContext context)
        {
            _variableContexts.Add(context);

            context.onAddVariable += handleContextOnAddVariable;
            context.onRemoveVariable += handleContextOnRemoveVariable;
            context.onAddObject += handleContextOnAddVariable;
            context.onRemoveObject += handleContextOnRemoveVariable;

            foreach (var variableIdentifier in context.variableIdentifiers)
            {
                if (_variableContextLookup.ContainsKey(variableIdentifier))
                {
                    Services.Debugging.Debug.LogError("Variable " + variableIdentifier + " is defined in two places - click for object A.", _variableContextLookup[variableIdentifier] as UnityEngine.Object);
                    Services.Debugging.Debug.LogError("Variable " + variableIdentifier + " is defined in two places - click for object B.", context as UnityEngine.Object);
                }
                _variableContextLookup[variableIdentifier] = context;
            }

            foreach (var objectIdentifier in context.objectIdentifiers)
            {
                if (_variableContextLookup.ContainsKey(objectIdentifier))
                {
                    Services.Debugging.Debug.LogError("Object " + objectIdentifier + " is defined in two places - click for object A.", _variableContextLookup[objectIdentifier] as UnityEngine.Object);
                    Services.Debugging.Debug.LogError("Object " + objectIdentifier + " is defined in two places - click for object B.", context as UnityEngine.Object);
                }
                _variableContextLookup[objectIdentifier] = context;
            }
        }
        /// <summary>
        /// Only entries this context currently owns are dropped. Each dropped identifier falls back
        /// to the last remaining context in _variableContexts that declares it. For example, if
        /// globals G and then evaluation context E both define x, removing E remaps x to G.
        /// </summary>
        public void RemoveGlobalVariableContext(IRawhideEquationContext context)
        {
            context.onAddVariable -= handleContextOnAddVariable;
            context.onRemoveVariable -= handleContextOnRemoveVariable;
            context.onAddObject -= handleContextOnAddVariable;
            context.onRemoveObject -= handleContextOnRemoveVariable;

            _variableContexts.Remove(context);

            foreach (var variableIdentifier in context.variableIdentifiers)
            {
                if (_variableContextLookup.ContainsKey(variableIdentifier) && _variableContextLookup[variableIdentifier] == context)
                {
                    _variableContextLookup.Remove(variableIdentifier);
                    var owner = _variableContexts.LastOrDefault(c => c.variableIdentifiers.Contains(variableIdentifier));
                    if (owner != null) _variableContextLookup[variableIdentifier] = owner;
                }
            }
            foreach (var objectIdentifier in context.objectIdentifiers)
            {
                if (_variableContextLookup.ContainsKey(objectIdentifier) && _variableContextLookup[objectIdentifier] == context)
                {
                    _variableContextLookup.Remove(objectIdentifier);
                    var owner = _variableContexts.LastOrDefault(c => c.objectIdentifiers.Contains(objectIdentifier));
                    if (owner != null) _variableContextLookup[objectIdentifier] = owner;
                }
            }
        }
        /// <summary>
        /// Dictionary.Add throws if the identifier is already mapped, unlike
        /// AddGlobalVariableContext, which overwrites.
        /// </summary>
        void handleContextOnAddVariable(IRawhideEquationContext context, string identifier)
        {
            _variableContextLookup.Add(identifier, context);
        }
        void handleContextOnRemoveVariable(IRawhideEquationContext context, string identifier)
        {
            // Removes the identifier whichever context it currently maps to, with no fallback to
            // another owner.
            _variableContextLookup.Remove(identifier);
        }

        public double GetValue(string variableIdentifier)
        {
            try
            {
                // The catch also turns a KeyNotFoundException thrown inside the context's Resolve
                // into UndefinedVariableException.
                return _variableContextLookup[variableIdentifier].Resolve(variableIdentifier);
            }
            catch (KeyNotFoundException)
            {
                throw new UndefinedVariableException(this, variableIdentifier);
            }
        }
        public double GetValue(string objectIdentifier, string variableIdentifier)
        {
            try
            {
                return _variableContextLookup[objectIdentifier].Resolve(objectIdentifier, variableIdentifier);
            }
            catch (KeyNotFoundException)
            {
                throw new UndefinedObjectException(this, objectIdentifier, variableIdentifier);
            }
        }

        /// <summary>
        /// Any nonzero result counts as true. For example, 0.0 gives false and -2 gives true. NaN
        /// also gives true, because NaN != 0.
        /// </summary>
        public bool EvaluateAsCondition()
        {
            double result = Evaluate();
            return result != 0;
        }

        public double Evaluate(params IRawhideEquationContext[] evaluationContexts)
        {
            // Recompiling here means callers may change currentEquationSource at any time, and the
            // next evaluation picks up the change.
            if (_compiledEquation == null || _compiledEquationSource != _currentEquationSource)
            {
                Recompile();
            }

            double result = double.NaN;

            if (_compiledEquation == null)
            {
                throw new InvalidOperationException("Equation failed to compile: " + _currentEquationSource);
            }

            // If Evaluate is entered again while an outer call is still resolving, the outer
            // call's contexts are unregistered first. This stops the two calls' identifiers from
            // mixing.
            if ( _evaluationContextStack .Count > 0 )
            {
                foreach ( var canonicalContext in _evaluationContextStack .Peek() )
                {
                    RemoveGlobalVariableContext( canonicalContext );
                }
            }

            _evaluationContextStack .Push ( evaluationContexts );
            foreach ( var canonicalContext in _evaluationContextStack .Peek() )
            {
                AddGlobalVariableContext( canonicalContext );
            }

            try
            {
                result = _compiledEquation.Resolve (this);
            }
            finally
            {
                foreach ( var canonicalContext in _evaluationContextStack .Peek() )
                {
                    RemoveGlobalVariableContext( canonicalContext );
                }

                _evaluationContextStack .Pop();

                if ( _evaluationContextStack .Count > 0 )
                {
                    foreach ( var canonicalContext in _evaluationContextStack .Peek() )
                    {
                        AddGlobalVariableContext( canonicalContext );
                    }
                }
            }

            return result;
        }

        public void Recompile()
        {
            // The scanner and parser are static and shared by every equation, so they are created
            // once and then re-pointed at this source on each compile.
            _rawhideScanner = _rawhideScanner ?? new Compiler.Scanner();
            _rawhideParser = _rawhideParser ?? new Compiler.Parser(_rawhideScanner);
            _rawhideScanner.SetSource(_currentEquationSource, 0);
            if (_rawhideParser.Parse())
            {
                var newEquation = _rawhideParser.equation;
                _compiledEquation = newEquation;
                _compiledEquationSource = _currentEquationSource;
            }
            else
            {
                // The previous compiled source is left as it is, so isCompiled stays false and
                // every Evaluate retries the compile before throwing.
                _compiledEquation = null;
            }
        }
    }

    public class UndefinedObjectException : Exception
    {
        public RawhideEquation evaluatingEquation { get; private set; }
        public string objectIdentifier { get; private set; }
        public string variableIdentifier { get; private set; }

        public UndefinedObjectException(RawhideEquation evaluatingEquation, string objectIdentifier, string variableIdentifier)
        {
            this.objectIdentifier = objectIdentifier;
            this.variableIdentifier = variableIdentifier;
            this.evaluatingEquation = evaluatingEquation;
        }
        public override string ToString()
        {
            // Shows the equation source followed by the object and variable identifiers that
            // failed to resolve.
            return string.Format("[UndefinedObjectException: {0} ({1}, {2})]", evaluatingEquation.currentEquationSource, objectIdentifier, variableIdentifier);
        }
    }

    public class UndefinedVariableException : Exception
    {
        public RawhideEquation evaluatingEquation { get; private set; }
        public string variableName { get; private set; }

        public UndefinedVariableException(RawhideEquation evaluatingEquation, string variableName)
        {
            this.variableName = variableName;
            this.evaluatingEquation = evaluatingEquation;
        }
        public override string ToString()
        {
            // Every occurrence of the name, including occurrences inside longer identifiers, is
            // wrapped in pipes. For example, source a+ab with name a prints a|a|+|a|b followed by
            // the source in parentheses.
            return string.Format("[UndefinedVariableException: {1} ({0})]", evaluatingEquation.currentEquationSource.Replace(variableName,"|"+variableName+"|"), variableName);
        }
    }
}
