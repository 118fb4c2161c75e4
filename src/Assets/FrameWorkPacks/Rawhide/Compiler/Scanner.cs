/*
 * Turns a source string into tokens one at a time. Each NextToken call skips whitespace, reads the
 * longest token at the current position, moves past it and sets tokenText to the characters it
 * consumed. The Parser pulls tokens in order and reads tokenText for numbers and identifiers, so
 * SetSource must come first and the text must be read before the next call. An unknown character
 * produces an Invalid token and scanning goes on; once the end is reached, every call returns
 * EndOfSource.
 */
namespace SoltaVex.Frameworks.Rawhide.Compiler
{
    /// <summary>
    /// Splits a Rawhide equation source into the tokens the Parser reads.
    /// Numbers: 12, 0.5, 1e6. Identifiers: letters, digits and '_' (not starting with a digit).
    /// Operators: + - * / ^ ( ) , . &lt; &lt;= &gt; &gt;= == (or =) != &amp;&amp; || ! and the words and, or, not.
    /// </summary>
    public class Scanner
    {
        public enum Token
        {
            EndOfSource,
            Invalid,
            Number,
            Identifier,
            Plus,
            Minus,
            Multiply,
            Divide,
            Power,
            OpenParenthesis,
            CloseParenthesis,
            Comma,
            Dot,
            LessThan,
            LessThanOrEqual,
            GreaterThan,
            GreaterThanOrEqual,
            Equal,
            NotEqual,
            And,
            Or,
            Not
        }

        /// <summary>
        /// Defaults to empty, so NextToken returns EndOfSource before any SetSource call.
        /// </summary>
        string _source = string.Empty;
        int _position;

        public Scanner()
        {
        }

        /// <summary>
        /// The text of the token NextToken returned last (the number or identifier itself).
        /// </summary>
        public string tokenText { get; private set; }

        /// <summary>
        /// Scanning starts at offset within source, so the text before it is never read; a null
        /// source is treated as empty.
        /// </summary>
        public void SetSource(string source, int offset)
        {
            _source = source ?? string.Empty;
            _position = offset;
            tokenText = string.Empty;
        }

        public Token NextToken()
        {
            while (_position < _source.Length && char.IsWhiteSpace(_source[_position]))
            {
                _position++;
            }

            int start = _position;
            if (_position >= _source.Length)
            {
                tokenText = string.Empty;
                return Token.EndOfSource;
            }

            char c = _source[_position];

            // A number must start with a digit, so ".5" scans as Dot and then Number 5.
            if (char.IsDigit(c))
            {
                ScanNumber();
                tokenText = _source.Substring(start, _position - start);
                return Token.Number;
            }

            if (char.IsLetter(c) || c == '_')
            {
                while (_position < _source.Length && (char.IsLetterOrDigit(_source[_position]) || _source[_position] == '_'))
                {
                    _position++;
                }
                tokenText = _source.Substring(start, _position - start);

                // Keywords match case-sensitively: "and" is And, but "AND" stays an Identifier
                // that the parser takes as a variable name.
                switch (tokenText)
                {
                    case "and":
                        return Token.And;
                    case "or":
                        return Token.Or;
                    case "not":
                        return Token.Not;
                    default:
                        return Token.Identifier;
                }
            }

            // The position moves past c before peeking, so next is the character after the
            // operator, or '\0' at the end of the source.
            _position++;
            char next = _position < _source.Length ? _source[_position] : '\0';
            Token token;

            switch (c)
            {
                case '+': token = Token.Plus; break;
                case '-': token = Token.Minus; break;
                case '*': token = Token.Multiply; break;
                case '/': token = Token.Divide; break;
                case '^': token = Token.Power; break;
                case '(': token = Token.OpenParenthesis; break;
                case ')': token = Token.CloseParenthesis; break;
                case ',': token = Token.Comma; break;
                case '.': token = Token.Dot; break;
                case '<':
                    token = Token.LessThan;
                    if (next == '=') { token = Token.LessThanOrEqual; _position++; }
                    break;
                case '>':
                    token = Token.GreaterThan;
                    if (next == '=') { token = Token.GreaterThanOrEqual; _position++; }
                    break;
                case '=':
                    token = Token.Equal;
                    // A single '=' is also Equal, so "a = b" compares like "a == b".
                    if (next == '=') { _position++; }
                    break;
                case '!':
                    token = Token.Not;
                    if (next == '=') { token = Token.NotEqual; _position++; }
                    break;
                case '&':
                    // A lone '&' or '|' is Invalid; only the doubled forms give And or Or.
                    token = Token.Invalid;
                    if (next == '&') { token = Token.And; _position++; }
                    break;
                case '|':
                    token = Token.Invalid;
                    if (next == '|') { token = Token.Or; _position++; }
                    break;
                default:
                    // Any other character becomes a one-character Invalid token, which the parser
                    // cannot place, so the parse fails.
                    token = Token.Invalid;
                    break;
            }

            // For two-character operators the position has moved twice, so tokenText holds both
            // characters, for example "<=".
            tokenText = _source.Substring(start, _position - start);
            return token;
        }

        void ScanNumber()
        {
            SkipDigits();

            // A fraction needs a digit after the dot. "1.x" ends the number at 1 and leaves the
            // Dot as a token of its own.
            if (_position + 1 < _source.Length && _source[_position] == '.' && char.IsDigit(_source[_position + 1]))
            {
                _position++;
                SkipDigits();
            }

            if (_position < _source.Length && (_source[_position] == 'e' || _source[_position] == 'E'))
            {
                // The exponent is only looked ahead at, and the position moves only if a digit
                // follows. So "2e" scans as Number 2 and then Identifier e, and "3e+" as 3, e, +.
                int exponent = _position + 1;
                if (exponent < _source.Length && (_source[exponent] == '+' || _source[exponent] == '-'))
                {
                    exponent++;
                }
                if (exponent < _source.Length && char.IsDigit(_source[exponent]))
                {
                    _position = exponent;
                    SkipDigits();
                }
            }
        }

        void SkipDigits()
        {
            while (_position < _source.Length && char.IsDigit(_source[_position]))
            {
                _position++;
            }
        }
    }
}
