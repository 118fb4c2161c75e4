/*
 * Checks Rawhide equations for operator precedence, functions, variable and object-member lookup,
 * malformed source and undefined variables. Evaluate compiles a source, registers the common
 * functions, and evaluates it against plain variables (level 3, base 10) and one object whose
 * member cost is 2.5.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Frameworks.Rawhide;
using SoltaVex.Frameworks.Rawhide.Compiler;
using Xunit;

/// <summary>
/// Tests in the "Engine" collection run one after another, not in parallel with each other.
/// </summary>
[Collection("Engine")]
public class RawhideEquationTests
{
	// A context with one object ("shop") and its members, as Business and Character provide them.
	class ObjectContext : IRawhideEquationContext
	{
		readonly Dictionary<string, double> _members;
		public ObjectContext(Dictionary<string, double> members) { _members = members; }
		/// <summary>
		/// The members never change, so these events accept handlers and never raise them.
		/// </summary>
		public event Action<IRawhideEquationContext, string> onAddVariable { add { } remove { } }
		public event Action<IRawhideEquationContext, string> onRemoveVariable { add { } remove { } }
		public event Action<IRawhideEquationContext, string> onAddObject { add { } remove { } }
		public event Action<IRawhideEquationContext, string> onRemoveObject { add { } remove { } }
		public IEnumerable<string> variableIdentifiers => Enumerable.Empty<string>();
		public IEnumerable<string> objectIdentifiers => new[] { "shop" };
		/// <summary>
		/// This context has no plain variables; level and base come from the other context.
		/// </summary>
		public double Resolve(string variableIdentifier) => throw new KeyNotFoundException(variableIdentifier);
		/// <summary>
		/// The object name is ignored, so any object's member is looked up here; a missing one
		/// makes the dictionary throw.
		/// </summary>
		public double Resolve(string objectIdentifier, string variableIdentifier) => _members[variableIdentifier];
	}

	static double Evaluate(string source)
	{
		RawhideEquation equation = RawhideEquation.Create(source);
		equation.RegisterCommonFunctions();
		var variables = new SimpleRawhideEquationContext(new Dictionary<string, double> { { "level", 3 }, { "base", 10 } });
		var shop = new ObjectContext(new Dictionary<string, double> { { "cost", 2.5 } });
		return equation.Evaluate(variables, shop);
	}

	/// <summary>
	/// For example, 10 * 1.5^(3-1) + 2.5 = 22.5 + 2.5 = 25; -2 ^ 2 = -4 shows minus applied after
	/// the power; 2 ^ 3 ^ 2 = 2^9 = 512 shows right association.
	/// </summary>
	[Theory]
	[InlineData("base * 1.5 ^ (level - 1) + shop.cost", 25)]
	[InlineData("2 + 3 * 4 ^ 2 / 8 - 1", 7)]
	[InlineData("-2 ^ 2", -4)]
	[InlineData("2 ^ 3 ^ 2", 512)]
	[InlineData("floor(max(level, 2) * 1.9) + ceil(min(0.2, shop.cost))", 6)]
	[InlineData("level >= 3 and not (base < 5) or 0", 1)]
	[InlineData("level == 2 or shop.cost != 2.5", 0)]
	public void EquationsEvaluateAgainstVariablesObjectsAndFunctions(string source, double expected)
	{
		Assert.Equal(expected, Evaluate(source), 9);
	}

	[Fact]
	public void MalformedSourceDoesNotParse()
	{
		// The closing parenthesis is missing.
		const string source = "(level * 2";
		var scanner = new Scanner();
		var parser = new Parser(scanner);
		scanner.SetSource(source, 0);

		Assert.False(parser.Parse());
		Assert.Null(parser.equation);

		// Create still returns an equation, but Recompile leaves it uncompiled instead of
		// throwing.
		RawhideEquation equation = RawhideEquation.Create(source);
		equation.Recompile();
		Assert.False(equation.isCompiled);
	}

	[Fact]
	public void AnUndefinedVariableIsReported()
	{
		// level resolves, but missing is not among the variables, so evaluation throws and names
		// it.
		var exception = Assert.Throws<UndefinedVariableException>(() => Evaluate("level + missing"));
		Assert.Equal("missing", exception.variableName);
	}
}
