using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using DataDynamics.ActiveReports;

namespace l
{
	/// <summary>
	/// Parses and evaluates a data field expression, the text after its leading "=": number,
	/// string, true/false/null literals, names, + - * / % (+ joins text when either side is a
	/// string), comparisons, &amp;&amp; || !, ?:, parentheses, and member access, calls and
	/// indexers on values. A bare name is a named object (dup), else a named item the report
	/// knows (CheckNamedItem/GetNamedValue), else a member of the global object (duo).
	/// Null operands give null in arithmetic and "" in concatenation; DBNull reads as null.
	/// </summary>
	internal class ExpressionEvaluator
	{
		public delegate bool CheckNamedItemHandler(string name);
		public delegate object GetNamedValueHandler(string name);

		/// <summary>
		/// Asks whether a bare name is a named item (a field or parameter).
		/// </summary>
		public event CheckNamedItemHandler CheckNamedItem;

		/// <summary>
		/// Gives the current value of a named item.
		/// </summary>
		public event GetNamedValueHandler GetNamedValue;

		/// <summary>
		/// Set by callers that parse only to read the names met; kmy is filled in either case.
		/// </summary>
		public bool dtf;

		/// <summary>
		/// The bare names met by the last parse, spelled as in the text.
		/// </summary>
		public ArrayList kmy = new ArrayList();

		private delegate object Node();

		private static readonly string[][] Levels = new string[][]
		{
			new string[] { "||" }, new string[] { "&&" }, new string[] { "==", "!=" },
			new string[] { "<=", ">=", "<", ">" }, new string[] { "+", "-" }, new string[] { "*", "/", "%" }
		};

		private string text;
		private int pos;
		private object globalObject;
		private Hashtable namedObjects = new Hashtable();
		private Node root;

		public ExpressionEvaluator(string expr)
		{
			this.text = expr;
		}

		/// <summary>
		/// Sets the object whose public members unqualified names fall back to.
		/// </summary>
		public void duo(object global)
		{
			globalObject = global;
		}

		/// <summary>
		/// Adds an object that the expression reaches by name, such as "rpt".
		/// </summary>
		public void dup(string name, object value)
		{
			namedObjects[name] = value;
		}

		/// <summary>
		/// Parses the expression. A syntax error throws ReportScriptException naming the position.
		/// </summary>
		public bool dtk()
		{
			kmy.Clear();
			root = null;
			pos = 0;
			Node node = ParseConditional();
			if (Eat(string.Empty) && pos < text.Length)
				throw Error("unexpected '" + text[pos] + "'");
			root = node;
			return true;
		}

		/// <summary>
		/// Evaluates the parsed expression with the current values; parses first when needed.
		/// </summary>
		public object dun()
		{
			if (root == null)
				dtk();
			return root();
		}

		private ReportScriptException Error(string what)
		{
			return new ReportScriptException(string.Format("Syntax error in expression '{0}' at position {1}: {2}", text, pos, what));
		}

		// Skips white space, then takes op when the text goes on with it.
		private bool Eat(string op)
		{
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				pos++;
			if (string.CompareOrdinal(text, pos, op, 0, op.Length) != 0)
				return false;
			pos += op.Length;
			return true;
		}

		private Node ParseConditional()
		{
			Node cond = ParseBinary(0);
			if (!Eat("?"))
				return cond;
			Node yes = ParseConditional();
			if (!Eat(":"))
				throw Error("':' expected");
			Node no = ParseConditional();
			return () => ToBool(cond()) ? yes() : no();
		}

		private Node ParseBinary(int level)
		{
			if (level == Levels.Length)
				return ParseUnary();
			Node left = ParseBinary(level + 1);
			while (true)
			{
				string op = Array.Find(Levels[level], Eat);
				if (op == null)
					return left;
				Node a = left, b = ParseBinary(level + 1);
				switch (op)
				{
					case "||": left = () => ToBool(a()) || ToBool(b()); break;
					case "&&": left = () => ToBool(a()) && ToBool(b()); break;
					case "==": left = () => Equal(a(), b()); break;
					case "!=": left = () => !Equal(a(), b()); break;
					case "<": case ">": case "<=": case ">=": left = () => Relate(op, a(), b()); break;
					default: left = () => Arith(op[0], a(), b()); break;
				}
			}
		}

		private Node ParseUnary()
		{
			if (Eat("-"))
			{
				Node n = ParseUnary();
				return () => Arith('-', 0L, n());
			}
			if (Eat("!"))
			{
				Node n = ParseUnary();
				return () => !ToBool(n());
			}
			Node node = ParsePrimary();
			while (true)
			{
				Node target = node;
				if (Eat("."))
				{
					string name = ReadName();
					if (name == null)
						throw Error("member name expected");
					if (Eat("("))
					{
						Node[] args = ParseArgs(")");
						node = () => Member(target(), name, Eval(args));
					}
					else
						node = () => Member(target(), name, null);
				}
				else if (Eat("["))
				{
					Node[] args = ParseArgs("]");
					node = () => Index(target(), Eval(args));
				}
				else
					return node;
			}
		}

		private Node ParsePrimary()
		{
			if (Eat("("))
			{
				Node inner = ParseConditional();
				if (!Eat(")"))
					throw Error("')' expected");
				return inner;
			}
			if (pos >= text.Length)
				throw Error("operand expected");
			char c = text[pos];
			object value;
			if (char.IsDigit(c) || c == '.')
			{
				int start = pos;
				while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
					pos++;
				string s = text.Substring(start, pos - start);
				long l;
				double d;
				if (long.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out l))
					value = l;
				else if (double.TryParse(s, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d))
					value = d;
				else
					throw Error("bad number '" + s + "'");
				return () => value;
			}
			if (c == '"')
			{
				StringBuilder sb = new StringBuilder();
				pos++;
				while (true)
				{
					if (pos >= text.Length)
						throw Error("unterminated string");
					char ch = text[pos++];
					if (ch == '"')
						break;
					if (ch == '\\' && pos < text.Length)
					{
						ch = text[pos++];
						if (ch == 'n')
							ch = '\n';
						else if (ch == 't')
							ch = '\t';
					}
					sb.Append(ch);
				}
				value = sb.ToString();
				return () => value;
			}
			string name = ReadName();
			if (name == null)
				throw Error("unexpected '" + c + "'");
			switch (name)
			{
				case "true": return () => true;
				case "false": return () => false;
				case "null": return () => null;
			}
			if (Eat("("))
			{
				Node[] args = ParseArgs(")");
				return () => Member(globalObject, name, Eval(args));
			}
			kmy.Add(name);
			return () => Lookup(name);
		}

		private string ReadName()
		{
			Eat(string.Empty);
			int start = pos;
			if (pos < text.Length && (char.IsLetter(text[pos]) || text[pos] == '_'))
				while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
					pos++;
			string name = pos > start ? text.Substring(start, pos - start) : null;
			// A parameter reads "param:Name"; the section takes the prefix out before it evaluates.
			if (name == "param" && pos + 1 < text.Length && text[pos] == ':' && (char.IsLetter(text[pos + 1]) || text[pos + 1] == '_'))
			{
				pos++;
				return "param:" + ReadName();
			}
			return name;
		}

		private Node[] ParseArgs(string close)
		{
			ArrayList list = new ArrayList();
			if (!Eat(close))
			{
				do
					list.Add(ParseConditional());
				while (Eat(","));
				if (!Eat(close))
					throw Error("'" + close + "' expected");
			}
			return (Node[])list.ToArray(typeof(Node));
		}

		private static object[] Eval(Node[] args)
		{
			return Array.ConvertAll(args, n => n());
		}

		private object Lookup(string name)
		{
			if (namedObjects.ContainsKey(name))
				return namedObjects[name];
			if (CheckNamedItem != null && CheckNamedItem(name))
				return GetNamedValue == null ? null : Clean(GetNamedValue(name));
			if (globalObject == null)
				throw new ReportScriptException("Unknown name '" + name + "' in expression '" + text + "'");
			return Member(globalObject, name, null);
		}

		private static object Clean(object value)
		{
			return value is DBNull ? null : value;
		}

		// 0 not a number, 1 integral, 2 floating point, 3 decimal.
		private static int Kind(Type type)
		{
			TypeCode code = type.IsEnum ? TypeCode.Empty : Type.GetTypeCode(type);
			if (code >= TypeCode.SByte && code <= TypeCode.UInt64)
				return 1;
			return code == TypeCode.Single || code == TypeCode.Double ? 2 : code == TypeCode.Decimal ? 3 : 0;
		}

		private static int Kind(object value)
		{
			return value == null ? 0 : Kind(value.GetType());
		}

		private static bool ToBool(object value)
		{
			return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}

		private static object Arith(char op, object a, object b)
		{
			if (op == '+' && (a is string || b is string))
				return string.Concat(a, b);
			if (a == null || b == null)
				return null;
			int kind = Math.Max(Kind(a), Kind(b));
			if (Kind(a) == 0 || Kind(b) == 0)
				throw new ReportScriptException(string.Format("Operator '{0}' cannot be applied to {1} and {2}", op, a.GetType().Name, b.GetType().Name));
			if (kind == 1 && op != '/')
			{
				long x = Convert.ToInt64(a), y = Convert.ToInt64(b);
				switch (op)
				{
					case '+': return x + y;
					case '-': return x - y;
					case '*': return x * y;
					default: return x % y;
				}
			}
			if (kind == 3)
			{
				decimal x = Convert.ToDecimal(a), y = Convert.ToDecimal(b);
				switch (op)
				{
					case '+': return x + y;
					case '-': return x - y;
					case '*': return x * y;
					case '/': return x / y;
					default: return x % y;
				}
			}
			double p = Convert.ToDouble(a), q = Convert.ToDouble(b);
			switch (op)
			{
				case '+': return p + q;
				case '-': return p - q;
				case '*': return p * q;
				case '/': return p / q;
				default: return p % q;
			}
		}

		private static int Compare(object a, object b)
		{
			int ka = Kind(a), kb = Kind(b);
			if (ka != 0 && kb != 0)
				return ka == 3 || kb == 3 ? Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b)) : Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			if (a is string || b is string)
				return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
			return ((IComparable)a).CompareTo(b);
		}

		private static bool Equal(object a, object b)
		{
			if (a == null || b == null)
				return a == b;
			if (Kind(a) != 0 && Kind(b) != 0 || a is string || b is string)
				return Compare(a, b) == 0;
			return a.Equals(b);
		}

		// Comparisons with null are false.
		private static bool Relate(string op, object a, object b)
		{
			if (a == null || b == null)
				return false;
			int c = Compare(a, b);
			switch (op)
			{
				case "<": return c < 0;
				case ">": return c > 0;
				case "<=": return c <= 0;
				default: return c >= 0;
			}
		}

		// Converts args for the parameters: same type, null for reference types, or number to number.
		private static bool Fit(ParameterInfo[] ps, object[] args, out object[] values)
		{
			values = new object[args.Length];
			if (ps.Length != args.Length)
				return false;
			for (int i = 0; i < args.Length; i++)
			{
				Type t = ps[i].ParameterType;
				object a = args[i];
				if (a == null ? t.IsValueType : !t.IsInstanceOfType(a) && (Kind(a) == 0 || Kind(t) == 0))
					return false;
				values[i] = a == null || t.IsInstanceOfType(a) ? a : Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
			}
			return true;
		}

		// A property or field (args null) or a method call on the value; null gives null.
		private static object Member(object target, string name, object[] args)
		{
			if (target == null)
				return null;
			Type type = target.GetType();
			object[] values;
			if (args == null)
			{
				foreach (PropertyInfo p in type.GetProperties())
					if (p.Name == name && p.GetIndexParameters().Length == 0)
						return Clean(p.GetValue(target, null));
				FieldInfo f = type.GetField(name);
				if (f != null)
					return Clean(f.GetValue(target));
			}
			else
			{
				foreach (MethodInfo m in type.GetMethods())
					if (m.Name == name && Fit(m.GetParameters(), args, out values))
						return Clean(m.Invoke(target, values));
			}
			throw new ReportScriptException(string.Format("'{0}' has no member '{1}'", type.Name, name));
		}

		private static object Index(object target, object[] args)
		{
			if (target == null)
				return null;
			Array array = target as Array;
			if (array != null)
				return Clean(array.GetValue(Array.ConvertAll(args, a => Convert.ToInt32(a))));
			object[] values;
			foreach (PropertyInfo p in target.GetType().GetProperties())
				if (args.Length > 0 && Fit(p.GetIndexParameters(), args, out values))
					return Clean(p.GetValue(target, values));
			throw new ReportScriptException(string.Format("'{0}' has no indexer for these arguments", target.GetType().Name));
		}
	}
}
