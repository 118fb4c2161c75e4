namespace QUT.Gppg
{
    /// <summary>
    /// AbstractScanner
    ///
    /// The base class for lexical scanners used by QUT parser generator.
    /// This provides the <see cref="yylval"/> data member and a <see cref="yylloc"/> property
    /// used by parser and a method <see cref="yyerror"/> used by parser. A lexical scanner
    /// must include its own version of these definitions rather than depending on this
    /// class.
    ///
    /// </summary>
    abstract class AbstractScanner<TValue, TSpan>
        where TSpan : IMerge<TSpan>
    {
        /// <summary>
        /// yylval - the returned token value
        ///
        /// This allows tokens to return a value to the parser.
        /// </summary>
        public TValue yylval;

        /// <summary>
        /// yylloc property - the current token's text span
        ///
        /// This allows the lexical scanner to update the property with the
        /// text span of the token it has just returned to the parser.
        /// </summary>
        public virtual TSpan yylloc
        {
            get { return default(TSpan); }
            set { }
        }

        /// <summary>
        /// yylex()
        ///
        /// Required function that reads the input stream and returns the
        /// the next token value (represented as an integer) to the parser.
        /// </summary>
        public abstract int yylex();

        /// <summary>
        /// yyerror
        ///
        /// Function with provides the signature for the error reporting function
        /// that the parser expects to find in order to report syntax errors.
        /// </summary>
        /// <param name="format">format for the error messages</param>
        /// <param name="args">arguments to the format</param>
        public virtual void yyerror(string format, params object[] args)
        {
        }
    }
}
