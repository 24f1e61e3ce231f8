// Stand-in for MvvmCross.Forms (not served here): the parser of the Bi.nd binding language (STUBS.md §2.11).
//   spec    := clause (';' clause)*
//   clause  := TargetName expr (',' option)*
//   option  := 'Converter=' Name | 'ConverterParameter=' literal | 'CommandParameter=' literal
//   expr    := unary [('==' | '!=' | '+') expr]          right-associative, no precedence
//   unary   := '!' unary | literal | path | Func '(' expr (',' expr)* ')' | '(' expr (',' option)* ')'
//   literal := 'text' | "text" | integer (long) | n.n (double) | true | false | null
//   path    := '.' | ['.'] Ident ('.' Ident)*
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MvvmCross.Forms.Bindings
{
    internal abstract class MvxNode
    {
    }

    internal sealed class MvxLiteralNode : MvxNode
    {
        public object Value;
    }

    // No steps: the whole context.
    internal sealed class MvxPathNode : MvxNode
    {
        public string[] Steps;
    }

    internal sealed class MvxNotNode : MvxNode
    {
        public MvxNode Operand;
    }

    internal sealed class MvxOperatorNode : MvxNode
    {
        public string Operator;
        public MvxNode Left;
        public MvxNode Right;
    }

    internal sealed class MvxFunctionNode : MvxNode
    {
        public string Name;
        public List<MvxNode> Arguments;
    }

    // An expression with options: a converter and/or a command parameter.
    internal sealed class MvxOptionsNode : MvxNode
    {
        public MvxNode Inner;
        public string Converter;
        public object ConverterParameter;
        public bool HasCommandParameter;
        public object CommandParameter;
    }

    internal sealed class MvxBindingClause
    {
        public string TargetName;
        public MvxNode Source;
    }

    internal sealed class MvxBindingParser
    {
        private enum Kind
        {
            Identifier,
            Text,
            Number,
            Symbol,
            End
        }

        private struct Token
        {
            public Kind Kind;
            public string Text;
            public object Value;
        }

        private readonly List<Token> tokens;
        private int position;

        private MvxBindingParser(List<Token> tokens)
        {
            this.tokens = tokens;
        }

        // One clause per ';'-separated part; a clause that does not parse is reported through onError and skipped.
        public static List<MvxBindingClause> Parse(string spec, Action<string> onError)
        {
            var clauses = new List<MvxBindingClause>();
            if (string.IsNullOrWhiteSpace(spec))
            {
                return clauses;
            }

            List<Token> all;
            try
            {
                all = Tokenize(spec);
            }
            catch (FormatException e)
            {
                onError("'" + spec + "': " + e.Message);
                return clauses;
            }

            var part = new List<Token>();
            foreach (var token in all)
            {
                if (token.Kind == Kind.Symbol && token.Text == ";" || token.Kind == Kind.End)
                {
                    if (part.Count > 0)
                    {
                        part.Add(new Token { Kind = Kind.End, Text = "" });
                        try
                        {
                            clauses.Add(new MvxBindingParser(part).ParseClause());
                        }
                        catch (FormatException e)
                        {
                            onError("'" + spec + "': " + e.Message);
                        }
                    }
                    part = new List<Token>();
                }
                else
                {
                    part.Add(token);
                }
            }
            return clauses;
        }

        // A single expression (no target name), as the fluent bindings' source paths use.
        public static MvxNode ParsePath(string path)
        {
            return new MvxPathNode { Steps = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.') };
        }

        private static List<Token> Tokenize(string text)
        {
            var list = new List<Token>();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '\'' || c == '"')
                {
                    var builder = new StringBuilder();
                    i++;
                    while (i < text.Length && text[i] != c)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            i++;
                        }
                        builder.Append(text[i]);
                        i++;
                    }
                    if (i >= text.Length)
                    {
                        throw new FormatException("unterminated string");
                    }
                    i++;
                    list.Add(new Token { Kind = Kind.Text, Text = builder.ToString(), Value = builder.ToString() });
                }
                else if (char.IsDigit(c) || c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
                {
                    var start = i;
                    i++;
                    while (i < text.Length && char.IsDigit(text[i]))
                    {
                        i++;
                    }
                    var isReal = i + 1 < text.Length && text[i] == '.' && char.IsDigit(text[i + 1]);
                    if (isReal)
                    {
                        i++;
                        while (i < text.Length && char.IsDigit(text[i]))
                        {
                            i++;
                        }
                    }
                    var number = text.Substring(start, i - start);
                    object value = isReal
                        ? double.Parse(number, CultureInfo.InvariantCulture)
                        : (object)long.Parse(number, CultureInfo.InvariantCulture);
                    list.Add(new Token { Kind = Kind.Number, Text = number, Value = value });
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    var start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    {
                        i++;
                    }
                    list.Add(new Token { Kind = Kind.Identifier, Text = text.Substring(start, i - start) });
                }
                else if ((c == '=' || c == '!') && i + 1 < text.Length && text[i + 1] == '=')
                {
                    list.Add(new Token { Kind = Kind.Symbol, Text = c + "=" });
                    i += 2;
                }
                else if ("()!,=+.;".IndexOf(c) >= 0)
                {
                    list.Add(new Token { Kind = Kind.Symbol, Text = c.ToString() });
                    i++;
                }
                else
                {
                    throw new FormatException("unexpected character '" + c + "' at " + i);
                }
            }
            list.Add(new Token { Kind = Kind.End, Text = "" });
            return list;
        }

        private Token Peek(int ahead = 0)
        {
            var index = Math.Min(position + ahead, tokens.Count - 1);
            return tokens[index];
        }

        private Token Next()
        {
            var token = Peek();
            if (position < tokens.Count - 1)
            {
                position++;
            }
            return token;
        }

        private bool IsSymbol(string symbol, int ahead = 0)
        {
            var token = Peek(ahead);
            return token.Kind == Kind.Symbol && token.Text == symbol;
        }

        private void Expect(string symbol)
        {
            if (!IsSymbol(symbol))
            {
                throw new FormatException("expected '" + symbol + "' but found '" + Peek().Text + "'");
            }
            Next();
        }

        private MvxBindingClause ParseClause()
        {
            var target = Next();
            if (target.Kind != Kind.Identifier)
            {
                throw new FormatException("expected a target name but found '" + target.Text + "'");
            }
            var source = ParseOptions(ParseExpression());
            if (Peek().Kind != Kind.End)
            {
                throw new FormatException("unexpected '" + Peek().Text + "'");
            }
            return new MvxBindingClause { TargetName = target.Text, Source = source };
        }

        // (',' option)* after an expression; none -> the expression itself.
        private MvxNode ParseOptions(MvxNode inner)
        {
            if (!IsSymbol(","))
            {
                return inner;
            }
            var node = new MvxOptionsNode { Inner = inner };
            while (IsSymbol(","))
            {
                Next();
                var name = Next();
                Expect("=");
                switch (name.Text)
                {
                    case "Converter":
                        var converter = Next();
                        if (converter.Kind != Kind.Identifier)
                        {
                            throw new FormatException("expected a converter name");
                        }
                        node.Converter = converter.Text;
                        break;
                    case "ConverterParameter":
                        node.ConverterParameter = ParseLiteral();
                        break;
                    case "CommandParameter":
                        node.HasCommandParameter = true;
                        node.CommandParameter = ParseLiteral();
                        break;
                    // Only Converter, ConverterParameter and CommandParameter are known here, so
                    // an option such as Mode or FallbackValue makes the whole clause fail and be
                    // skipped. MvvmCross accepts both options.
                    default:
                        throw new FormatException("unknown option '" + name.Text + "'");
                }
            }
            return node;
        }

        private object ParseLiteral()
        {
            var token = Next();
            switch (token.Kind)
            {
                case Kind.Text:
                case Kind.Number:
                    return token.Value;
                case Kind.Identifier:
                    return KeywordValue(token.Text, out var value) ? value : token.Text;
                default:
                    throw new FormatException("expected a literal but found '" + token.Text + "'");
            }
        }

        private static bool KeywordValue(string text, out object value)
        {
            switch (text)
            {
                case "true":
                    value = true;
                    return true;
                case "false":
                    value = false;
                    return true;
                case "null":
                    value = null;
                    return true;
                default:
                    value = null;
                    return false;
            }
        }

        private MvxNode ParseExpression()
        {
            var left = ParseUnary();
            var token = Peek();
            // Only ==, != and + are operators here, and they are right-associative: "a + b == c"
            // parses as a + (b == c). MvvmCross also parses further operators, such as -, *, > and
            // &&.
            if (token.Kind == Kind.Symbol && (token.Text == "==" || token.Text == "!=" || token.Text == "+"))
            {
                Next();
                return new MvxOperatorNode { Operator = token.Text, Left = left, Right = ParseExpression() };
            }
            return left;
        }

        private MvxNode ParseUnary()
        {
            var token = Peek();
            switch (token.Kind)
            {
                case Kind.Text:
                case Kind.Number:
                    Next();
                    return new MvxLiteralNode { Value = token.Value };
                case Kind.Identifier:
                    if (KeywordValue(token.Text, out var keyword))
                    {
                        Next();
                        return new MvxLiteralNode { Value = keyword };
                    }
                    if (IsSymbol("(", 1))
                    {
                        Next();
                        Next();
                        var arguments = new List<MvxNode> { ParseExpression() };
                        while (IsSymbol(","))
                        {
                            Next();
                            arguments.Add(ParseExpression());
                        }
                        Expect(")");
                        return new MvxFunctionNode { Name = token.Text, Arguments = arguments };
                    }
                    return ParsePathSteps();
                case Kind.Symbol:
                    switch (token.Text)
                    {
                        case "!":
                            Next();
                            return new MvxNotNode { Operand = ParseUnary() };
                        case "(":
                            Next();
                            var inner = ParseOptions(ParseExpression());
                            Expect(")");
                            return inner;
                        case ".":
                            Next();
                            if (Peek().Kind == Kind.Identifier)
                            {
                                return ParsePathSteps();
                            }
                            return new MvxPathNode { Steps = new string[0] };
                    }
                    break;
            }
            throw new FormatException("unexpected '" + token.Text + "'");
        }

        private MvxNode ParsePathSteps()
        {
            var steps = new List<string> { Next().Text };
            while (IsSymbol(".") && Peek(1).Kind == Kind.Identifier)
            {
                Next();
                steps.Add(Next().Text);
            }
            return new MvxPathNode { Steps = steps.ToArray() };
        }
    }
}
