/*
 * Turns script text into a tree of Node objects with a recursive-descent parser. Next is the
 * tokenizer and keeps one lookahead token in kind and text. Each grammar method from Expression
 * down to Primary handles one precedence level and calls the next tighter one. parse loops over
 * ';'-separated statements and wraps the nodes, with the extern dictionary, into an
 * expressionStart whose accessors evaluate the tree on demand. That dictionary is one object
 * shared by the parser, every expressionStart it returns and each NameNode, so a SetExtern on any
 * of them is seen by all. Syntax errors travel as ScriptException and end as LastError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Torlatec.Script
{
    /// <summary>
    /// Parses the script language of calculated fields, triggers and calculation accounts into an
    /// expressionStart. A script is one or more statements separated by ';'; the value of the last
    /// one is the result. Expressions know numbers, 'text' or "text", true, false, null,
    /// a ? b : c, || or, &amp;&amp; and, = == != &lt;&gt; &lt; &lt;= &gt; &gt;=, + - * / %, unary - ! not,
    /// parentheses, names and member access (rec.Name). A name is an extern set with SetExtern or,
    /// failing that, a member of the extern "rec". Name(..) and Name[..] call a user method of the
    /// context. With AllowAssign a statement "target = expression" assigns.
    /// parse returns null when the script is empty or does not parse; LastError then says why.
    /// </summary>
    public class parser
    {
        /// <summary>
        /// Definition of one user-defined field (TableField).
        /// </summary>
        public interface UserDefinedField
        {
            string PropName { get; }
            int Index { get; }
        }

        /// <summary>
        /// A record with user-defined fields; the script reads and writes them by name.
        /// </summary>
        public interface ObjectWithUserDefinedFields
        {
            int GetUserFieldIndex(string Name);
            object GetUserFieldIdx(int index);
            void SetUserFieldIdx(int index, object value);
        }

        /// <summary>
        /// Both one- and two-character operators arrive as Op, while the words and, or, not, true,
        /// false and null arrive as Name and are told apart later by their text.
        /// </summary>
        enum Tok { End, Number, String, Name, Op }

        /// <summary>
        /// May be null; then every Name( or Name[ call fails with 'unknown function'.
        /// </summary>
        readonly ExpessionContext context;
        /// <summary>
        /// Names are matched without regard to case, so SetExtern("Rec", r) sets the same entry
        /// that Name later checks as "rec".
        /// </summary>
        readonly Dictionary<string, object> externs;
        /// <summary>
        /// Tokenizer state of the current parse: src is the script, kind and text hold the
        /// lookahead token, and pos is the index just past it. All grammar methods read and advance
        /// these fields, so one parser runs one parse at a time.
        /// </summary>
        string src;
        int pos;
        Tok kind;
        string text;
        /// <summary>
        /// Set on each call of parse and read only by Statement.
        /// </summary>
        bool allowAssign;

        /// <summary>
        /// Null after a successful parse and also after an empty script, so null from parse with a
        /// null LastError means there was nothing to parse.
        /// </summary>
        public string LastError;

        public parser(ExpessionContext context)
        {
            this.context = context;
            externs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public void SetExtern(string name, object value)
        {
            externs[name] = value;
        }

        /// <summary>
        /// Parses without assignment, so a statement such as x = 1 is the comparison x = 1.
        /// </summary>
        public expressionStart parse(string script, ValueType returnType)
        {
            return parse(script, returnType, false);
        }

        public expressionStart parse(string script, ValueType returnType, bool AllowAssign)
        {
            // Cleared first so that an error from a previous call does not linger.
            LastError = null;
            if (string.IsNullOrWhiteSpace(script))
                return null;
            src = script;
            pos = 0;
            allowAssign = AllowAssign;
            try
            {
                // Loads the first token; a tokenizer error here, such as an unclosed quote, is
                // caught below like any other.
                Next();
                var list = new List<Node>();
                while (kind != Tok.End)
                {
                    // Empty statements are skipped: ';;1;' gives one statement, and ';' alone
                    // gives an empty list and so null.
                    if (IsOp(";"))
                    {
                        Next();
                        continue;
                    }
                    list.Add(Statement());
                    // After a statement only ';' or the end may follow, so '1 2' fails here
                    // instead of dropping the 2.
                    if (kind != Tok.End && !IsOp(";"))
                        throw Error("';' or end of script expected");
                }
                if (list.Count == 0)
                    return null;
                // A single statement is the root itself; two or more go into one SequenceNode in
                // source order.
                var root = list.Count == 1 ? list[0] : new SequenceNode(list.ToArray());
                // Hands over the parser's own extern dictionary, not a copy, so later SetExtern
                // calls on either side reach this script.
                return new expressionStart(root, returnType, externs);
            }
            catch (ScriptException ex)
            {
                // Only ScriptException becomes LastError; any other exception, for example from a
                // user method's FindToken or from MemberNode.Check, reaches the caller.
                LastError = ex.Message;
                return null;
            }
        }

        ScriptException Error(string msg)
        {
            // pos usually already stands past the lookahead token, so the 1-based position points
            // just after the token at fault. In '1 + )' the ')' ends at index 5, and the message
            // says position 6. For an unexpected character or an unclosed quote, pos has not
            // moved, so the position names that character.
            return new ScriptException(string.Format("{0} at position {1}", msg, pos + 1));
        }

        bool IsOp(string op) { return kind == Tok.Op && text == op; }

        /// <summary>
        /// Keywords match without regard to case, so AND, And and and all work.
        /// </summary>
        bool IsWord(string word) { return kind == Tok.Name && string.Equals(text, word, StringComparison.OrdinalIgnoreCase); }

        void Expect(string op)
        {
            if (!IsOp(op))
                throw Error("'" + op + "' expected");
            Next();
        }

        void Next()
        {
            while (pos < src.Length && char.IsWhiteSpace(src[pos]))
                pos++;
            if (pos >= src.Length)
            {
                kind = Tok.End;
                text = null;
                return;
            }
            int start = pos;
            char c = src[pos];
            // A number starts with a digit or with '.' followed by a digit, so '.5' is a number
            // while a lone '.' is the member-access operator.
            if (char.IsDigit(c) || (c == '.' && pos + 1 < src.Length && char.IsDigit(src[pos + 1])))
            {
                // Digits and dots are taken together, so '1.2.3' becomes one token that Primary
                // then rejects as an invalid number.
                while (pos < src.Length && (char.IsDigit(src[pos]) || src[pos] == '.'))
                    pos++;
                kind = Tok.Number;
            }
            else if (char.IsLetter(c) || c == '_')
            {
                // char.IsLetter accepts any Unicode letter, so a name such as Konto_å is a single
                // token.
                while (pos < src.Length && (char.IsLetterOrDigit(src[pos]) || src[pos] == '_'))
                    pos++;
                kind = Tok.Name;
            }
            else if (c == '"' || c == '\'')
            {
                // Text runs to the next quote of the same kind and has no escapes: 'it''s' is two
                // strings in a row, while "it's" keeps the apostrophe.
                int end = src.IndexOf(c, pos + 1);
                if (end < 0)
                    throw Error("text is not closed");
                kind = Tok.String;
                // text holds the content without quotes, and the early return keeps the final
                // substring step from replacing it with the quoted source.
                text = src.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                return;
            }
            else
            {
                kind = Tok.Op;
                // Two-character operators are tried first, so '<=' is one token rather than '<'
                // then '='; a lone '&' or '|' matches neither list and ends in the error below.
                if (pos + 1 < src.Length && Array.IndexOf(TwoCharOps, src.Substring(pos, 2)) >= 0)
                    pos += 2;
                else if ("+-*/%()[],.!?:;<>=".IndexOf(c) >= 0)
                    pos++;
                else
                    throw Error("unexpected character '" + c + "'");
            }
            text = src.Substring(start, pos - start);
        }

        static readonly string[] TwoCharOps = { "&&", "||", "==", "!=", "<>", "<=", ">=" };

        Node Statement()
        {
            // With assignment allowed, a statement that starts with a name is first tried as a
            // target. Postfix reads a name or member chain, and if '=' follows and the node is
            // IAssignable, the rest becomes the assigned value. Otherwise the tokenizer state
            // saved here is restored and the statement is parsed again as an expression. So 'x =
            // 1' assigns, while 'x == 1' and 'x + 1' compare and add.
            if (allowAssign && kind == Tok.Name)
            {
                int savePos = pos;
                var saveKind = kind;
                var saveText = text;
                Node target;
                try
                {
                    target = Postfix();
                }
                catch (ScriptException)
                {
                    // A target that does not parse, such as an unknown name, is no error yet; the
                    // expression pass reads the same tokens again and reports it there.
                    target = null;
                }
                if (IsOp("=") && target is IAssignable assign)
                {
                    Next();
                    // The value is a full Expression, so 'x = a ? 1 : 2' assigns the result of the
                    // condition.
                    return new AssignNode(assign, Expression());
                }
                pos = savePos;
                kind = saveKind;
                text = saveText;
            }
            return Expression();
        }

        Node Expression()
        {
            // The condition is read at the || level and each branch by Expression again. So 'a ? b
            // : c ? d : e' groups as a ? b : (c ? d : e), and a condition in front that is itself
            // a ?: needs parentheses.
            var cond = Or();
            if (!IsOp("?"))
                return cond;
            Next();
            var a = Expression();
            Expect(":");
            var b = Expression();
            return new ConditionalNode(cond, a, b);
        }

        Node Or()
        {
            var left = And();
            while (IsOp("||") || IsWord("or"))
            {
                Next();
                // The loop builds left-leaning trees, so 'a or b or c' is (a or b) or c. The first
                // argument of LogicalNode is false for or and true for and.
                left = new LogicalNode(false, left, And());
            }
            return left;
        }

        Node And()
        {
            var left = Comparison();
            while (IsOp("&&") || IsWord("and"))
            {
                Next();
                left = new LogicalNode(true, left, Comparison());
            }
            return left;
        }

        Node Comparison()
        {
            var left = Additive();
            // Comparisons chain to the left, so 'a < b < c' is (a < b) < c; a single '=' is a
            // comparison here, the same token as in an assignment.
            while (kind == Tok.Op && (text == "=" || text == "==" || text == "!=" || text == "<>" || text == "<" || text == "<=" || text == ">" || text == ">="))
            {
                var op = text;
                Next();
                left = new BinaryNode(op, left, Additive());
            }
            return left;
        }

        Node Additive()
        {
            var left = Term();
            while (IsOp("+") || IsOp("-"))
            {
                var op = text;
                Next();
                // Left-leaning like the other levels: '10 - 3 - 2' is (10 - 3) - 2 = 5.
                left = new BinaryNode(op, left, Term());
            }
            return left;
        }

        Node Term()
        {
            var left = Unary();
            while (IsOp("*") || IsOp("/") || IsOp("%"))
            {
                var op = text;
                Next();
                left = new BinaryNode(op, left, Unary());
            }
            return left;
        }

        Node Unary()
        {
            if (IsOp("-"))
            {
                Next();
                // Negation is built as 0 - x and binds tighter than * and /, so '-2 * 3' is (0 -
                // 2) * 3 = -6. A unary '+' leaves no node at all.
                return new BinaryNode("-", new ConstNode(0d), Unary());
            }
            if (IsOp("+"))
            {
                Next();
                return Unary();
            }
            if (IsOp("!") || IsWord("not"))
            {
                Next();
                // ! and the word not take one unary operand, so 'not a and b' is (not a) and b.
                return new NotNode(Unary());
            }
            return Postfix();
        }

        Node Postfix()
        {
            var node = Primary();
            // Member access loops left to right, so rec.Owner.Name is a MemberNode on a
            // MemberNode; Check runs on each one as soon as it is built, during the parse.
            while (IsOp("."))
            {
                Next();
                if (kind != Tok.Name)
                    throw Error("member name expected");
                var member = new MemberNode(node, text);
                member.Check();
                node = member;
                Next();
            }
            return node;
        }

        Node Primary()
        {
            switch (kind)
            {
                case Tok.Number:
                    double d;
                    // AllowDecimalPoint with the invariant culture reads '12.5' as 12.5 in any
                    // locale; a sign is never part of the token, since '-' is handled by Unary.
                    if (!double.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
                        throw Error("invalid number '" + text + "'");
                    Next();
                    return new ConstNode(d);
                case Tok.String:
                    var s = text;
                    Next();
                    return new ConstNode(s);
                case Tok.Name:
                    return Name();
                case Tok.Op:
                    // Parentheses leave no node; they only restart at the full Expression level.
                    if (IsOp("("))
                    {
                        Next();
                        var e = Expression();
                        Expect(")");
                        return e;
                    }
                    break;
            }
            // Reached at the end of the script and for any operator other than '(', so '1 +' fails
            // as 'unexpected end of script'.
            throw Error(kind == Tok.End ? "unexpected end of script" : "unexpected '" + text + "'");
        }

        Node Name()
        {
            var name = text;
            Next();
            if (IsOp("(") || IsOp("["))
            {
                // A name followed by '(' or '[' is a call and must be found in the context at
                // parse time.
                var method = context?.FindMethod(name);
                if (method == null)
                    throw Error("unknown function '" + name + "'");
                bool brackets = IsOp("[");
                Next();
                // With parentheses, a first token that is a number, text or name is tried as the
                // lone literal argument. If ')' follows at once, FindToken gets its text:
                // Account(1000) calls FindToken("1000") and Account('x') calls FindToken("x"). A
                // name here is not looked up as an extern. Otherwise the saved state is restored
                // and the argument is read as an expression, as in Account(1000 + 5); brackets
                // always take that path.
                if (!brackets && kind != Tok.Op && kind != Tok.End)
                {
                    // A single literal argument is a token, resolved once here.
                    int savePos = pos;
                    var saveKind = kind;
                    var saveText = text;
                    Next();
                    if (IsOp(")"))
                    {
                        Next();
                        return new MethodTokenNode(method, method.FindToken(saveText));
                    }
                    pos = savePos;
                    kind = saveKind;
                    text = saveText;
                }
                var arg = Expression();
                Expect(brackets ? "]" : ")");
                // Only one argument is read, so a comma before the closing bracket fails in
                // Expect.
                return new MethodIndexNode(method, arg);
            }
            // true, false and null are tested after the call test and without regard to case, so
            // TRUE is the constant, and no extern named true can be reached.
            if (string.Equals(name, "true", StringComparison.OrdinalIgnoreCase))
                return new ConstNode(true);
            if (string.Equals(name, "false", StringComparison.OrdinalIgnoreCase))
                return new ConstNode(false);
            if (string.Equals(name, "null", StringComparison.OrdinalIgnoreCase))
                return new ConstNode(null);

            // A name that is no extern must be a member of "rec" when the record is known now.
            if (!externs.ContainsKey(name) && externs.TryGetValue("rec", out var rec) && rec != null
                && !ScriptValue.HasMember(rec.GetType(), name))
                throw Error("unknown name '" + name + "'");
            // When rec is not set or is null at parse time, and for any name that is an extern,
            // the check is skipped and NameNode resolves the name only when evaluated.
            return new NameNode(name, externs);
        }
    }

    /// <summary>
    /// A parsed script. Externs are shared with the parser that made it; SetExtern rebinds one
    /// (typically "rec") before the next evaluation. Each accessor evaluates the script once.
    /// </summary>
    public class expressionStart
    {
        /// <summary>
        /// Every accessor evaluates the root anew, so calling Value() and then sValue() runs the
        /// script twice.
        /// </summary>
        readonly Node root;
        readonly Dictionary<string, object> externs;
        public readonly ValueType ReturnType;

        internal expressionStart(Node root, ValueType ReturnType, Dictionary<string, object> externs)
        {
            this.root = root;
            this.ReturnType = ReturnType;
            this.externs = externs;
        }

        /// <summary>
        /// Writes into the dictionary shared with the parser, so the value is seen by the parser's
        /// next check of "rec" and by every other expressionStart from that parser.
        /// </summary>
        public void SetExtern(string name, object value)
        {
            externs[name] = value;
        }

        /// <summary>
        /// The result as a number; text is parsed, true is 1.
        /// </summary>
        public double Value() { return ScriptValue.ToDouble(root.Eval()); }

        /// <summary>
        /// The result rounded half away from zero.
        /// </summary>
        public long IntValue() { return Torlatec.Common.Utility.NumberConvert.ToLong(Value()); }

        public string sValue() { return ScriptValue.ToStr(root.Eval()); }

        /// <summary>
        /// The result as a date; DateTime.MinValue when it is none.
        /// </summary>
        public DateTime dValue() { return ScriptValue.ToDate(root.Eval()); }

        /// <summary>
        /// Runs the script and returns its result as a condition.
        /// </summary>
        public bool Evaluate() { return ScriptValue.ToBool(root.Eval()); }
    }

    /// <summary>
    /// The only exception type parse catches; its message carries the 1-based position added by
    /// parser.Error.
    /// </summary>
    public class ScriptException : Exception
    {
        public ScriptException(string message) : base(message) { }
    }
}
