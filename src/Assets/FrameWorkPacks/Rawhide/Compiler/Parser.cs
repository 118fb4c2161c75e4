/*
 * Turns the token stream of a Scanner into an expression tree by recursive descent, with one
 * method per grammar level; each method calls the next tighter level for its operands. A failure
 * at any level is reported as null, and every caller passes it upward unchanged, so one bad token
 * anywhere makes Parse return false. Parse accepts the source only when the whole of it was
 * consumed. The scanner must have its source set before Parse is called.
 */
using System.Collections.Generic;
using System.Globalization;
using SoltaVex.Frameworks.Rawhide.SyntaxTree;

namespace SoltaVex.Frameworks.Rawhide.Compiler
{
    /// <summary>
    /// Builds the syntax tree of a Rawhide equation from the tokens of a Scanner.
    /// Grammar, from the loosest binding to the tightest:
    ///   equation   := or
    ///   or         := and { ("or" | "||") and }
    ///   and        := comparison { ("and" | "&amp;&amp;") comparison }
    ///   comparison := sum { ("&lt;" | "&lt;=" | "&gt;" | "&gt;=" | "==" | "!=") sum }
    ///   sum        := product { ("+" | "-") product }
    ///   product    := unary { ("*" | "/") unary }
    ///   unary      := ("-" | "+" | "not" | "!") unary | power
    ///   power      := primary [ "^" unary ]                  (right associative, above unary minus: -2^2 = -4)
    ///   primary    := number | name | object "." name | function "(" [ or { "," or } ] ")" | "(" or ")"
    /// Conditions yield 1 for true and 0 for false.
    /// </summary>
    public class Parser
    {
        readonly Scanner _scanner;
        /// <summary>
        /// The current token, shared by every parse method. Each method starts on its own first
        /// token and returns with this set to the first token it did not use.
        /// </summary>
        Scanner.Token _token;

        public Parser(Scanner scanner)
        {
            _scanner = scanner;
        }

        /// <summary>
        /// The root of the tree built by the last successful Parse(); null when it failed.
        /// </summary>
        public Expression equation { get; private set; }

        /// <summary>
        /// Parses the scanner's whole source. Returns false when the source is not a well formed equation.
        /// </summary>
        public bool Parse()
        {
            // Cleared first, so a failed parse never leaves the previous tree visible.
            equation = null;
            // Loads the first token. With an empty source this is EndOfSource at once,
            // ParsePrimary finds nothing, and the parse fails.
            Advance();

            Expression result = ParseOr();
            // Leftover tokens mean only a prefix was parsed: "1 2" parses 1, stops on the second
            // Number, and is rejected.
            if (result == null || _token != Scanner.Token.EndOfSource)
            {
                return false;
            }

            equation = result;
            return true;
        }

        void Advance()
        {
            _token = _scanner.NextToken();
        }

        Expression ParseOr()
        {
            Expression left = ParseAnd();
            while (left != null && _token == Scanner.Token.Or)
            {
                Advance();
                Expression right = ParseAnd();
                // Left associative: "a or b or c" builds (a or b) or c. A missing right operand
                // makes the whole result null, which also ends the loop.
                left = right == null ? null : BooleanExpression.Create(left, BooleanOperator.Or, right);
            }
            return left;
        }

        Expression ParseAnd()
        {
            Expression left = ParseComparison();
            while (left != null && _token == Scanner.Token.And)
            {
                Advance();
                Expression right = ParseComparison();
                left = right == null ? null : BooleanExpression.Create(left, BooleanOperator.And, right);
            }
            return left;
        }

        Expression ParseComparison()
        {
            Expression left = ParseSum();
            ComparisonOperator op;
            // Comparisons chain left to right, so "1 < 2 < 3" is (1 < 2) < 3, comparing the 0/1
            // result of the first comparison with 3.
            while (left != null && TryGetComparison(_token, out op))
            {
                Advance();
                Expression right = ParseSum();
                left = right == null ? null : ComparisonExpression.Create(left, op, right);
            }
            return left;
        }

        Expression ParseSum()
        {
            Expression left = ParseProduct();
            while (left != null && (_token == Scanner.Token.Plus || _token == Scanner.Token.Minus))
            {
                // The operator is read before Advance replaces the current token.
                ArithmeticOperator op = _token == Scanner.Token.Plus ? ArithmeticOperator.Add : ArithmeticOperator.Subtract;
                Advance();
                Expression right = ParseProduct();
                left = right == null ? null : ArithmeticExpression.Create(left, op, right);
            }
            return left;
        }

        Expression ParseProduct()
        {
            Expression left = ParseUnary();
            while (left != null && (_token == Scanner.Token.Multiply || _token == Scanner.Token.Divide))
            {
                ArithmeticOperator op = _token == Scanner.Token.Multiply ? ArithmeticOperator.Multiply : ArithmeticOperator.Divide;
                Advance();
                Expression right = ParseUnary();
                left = right == null ? null : ArithmeticExpression.Create(left, op, right);
            }
            return left;
        }

        Expression ParseUnary()
        {
            Expression operand;
            switch (_token)
            {
                case Scanner.Token.Minus:
                    Advance();
                    // Recursing into ParseUnary allows stacked prefixes, so "--2" becomes
                    // Negative(Negative(2)).
                    operand = ParseUnary();
                    return operand == null ? null : Negative.Create(operand);
                case Scanner.Token.Not:
                    Advance();
                    operand = ParseUnary();
                    return operand == null ? null : Negate.Create(operand);
                // A unary plus adds no node; "+x" parses exactly as "x".
                case Scanner.Token.Plus:
                    Advance();
                    return ParseUnary();
                default:
                    return ParsePower();
            }
        }

        Expression ParsePower()
        {
            Expression power = ParsePrimary();
            if (power != null && _token == Scanner.Token.Power)
            {
                Advance();
                // The exponent goes through ParseUnary, which reaches ParsePower again. So "2^3^2"
                // is 2^(3^2) = 512, and "2^-1" is accepted.
                Expression exponent = ParseUnary();
                power = exponent == null ? null : ArithmeticExpression.Create(power, ArithmeticOperator.Power, exponent);
            }
            return power;
        }

        Expression ParsePrimary()
        {
            switch (_token)
            {
                case Scanner.Token.Number:
                    double value;
                    // Parsed with the invariant culture, so "0.5" reads the same under any device
                    // locale; if the text does not parse, the result is null.
                    if (!double.TryParse(_scanner.tokenText, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        return null;
                    }
                    Advance();
                    return Constant.Create(value);

                case Scanner.Token.Identifier:
                    string identifier = _scanner.tokenText;
                    Advance();
                    // After an identifier, the next token decides the node: "(" makes a function
                    // call, "." an object member, and anything else a plain variable.
                    if (_token == Scanner.Token.OpenParenthesis)
                    {
                        return ParseFunctionCall(identifier);
                    }
                    if (_token == Scanner.Token.Dot)
                    {
                        Advance();
                        // Only one member level is read. In "a.b.c", a.b is parsed and the second
                        // Dot is left over, which then fails the parse.
                        if (_token != Scanner.Token.Identifier)
                        {
                            return null;
                        }
                        string member = _scanner.tokenText;
                        Advance();
                        return ObjectReference.Create(identifier, member);
                    }
                    return VariableReference.Create(identifier);

                case Scanner.Token.OpenParenthesis:
                    Advance();
                    Expression inner = ParseOr();
                    // Parentheses add no node of their own. The inner part is parsed from the
                    // loosest level, so "(a or b) * c" groups as written.
                    if (inner == null || _token != Scanner.Token.CloseParenthesis)
                    {
                        return null;
                    }
                    Advance();
                    return inner;

                default:
                    return null;
            }
        }

        Expression ParseFunctionCall(string identifier)
        {
            // current token is the opening parenthesis
            Advance();
            List<Expression> parameters = new List<Expression>();

            // An empty call such as "f()" skips the loop and gets an empty parameter list.
            if (_token != Scanner.Token.CloseParenthesis)
            {
                while (true)
                {
                    // Each argument is a full equation. A comma with nothing after it, as in
                    // "f(1,)", makes ParseOr return null and fails the call.
                    Expression parameter = ParseOr();
                    if (parameter == null)
                    {
                        return null;
                    }
                    parameters.Add(parameter);

                    if (_token != Scanner.Token.Comma)
                    {
                        break;
                    }
                    Advance();
                }
            }

            // Reached after the last argument; any other token here, as in "f(1 2)", fails the
            // call.
            if (_token != Scanner.Token.CloseParenthesis)
            {
                return null;
            }
            Advance();

            return FunctionCall.Create(identifier, parameters);
        }

        static bool TryGetComparison(Scanner.Token token, out ComparisonOperator op)
        {
            switch (token)
            {
                case Scanner.Token.LessThan: op = ComparisonOperator.LessThan; return true;
                case Scanner.Token.LessThanOrEqual: op = ComparisonOperator.LessThanOrEqual; return true;
                case Scanner.Token.GreaterThan: op = ComparisonOperator.GreaterThan; return true;
                case Scanner.Token.GreaterThanOrEqual: op = ComparisonOperator.GreaterThanOrEqual; return true;
                case Scanner.Token.Equal: op = ComparisonOperator.Equal; return true;
                case Scanner.Token.NotEqual: op = ComparisonOperator.NotEqual; return true;
                // The out value must be assigned on every path; it is ignored when false is
                // returned.
                default: op = ComparisonOperator.Equal; return false;
            }
        }
    }
}
