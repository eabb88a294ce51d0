// Stand-in for FullSerializer (replacement written from its callers): JSON text to fsData (fsJsonParser)
// and back (fsJsonPrinter), with no whitespace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FullSerializer {
	public static class fsJsonParser {
		/// <summary>Parses one JSON value; throws FormatException on malformed text.</summary>
		public static fsData Parse(string input) {
			int i = 0;
			var data = Value(input, ref i);
			Skip(input, ref i);
			if (i != input.Length) throw Error(input, i, "text after the value");
			return data;
		}

		static Exception Error(string s, int i, string what) { return new FormatException("JSON: " + what + " at " + i + " in " + s); }

		static void Skip(string s, ref int i) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

		static char Peek(string s, int i) { return i < s.Length ? s[i] : '\0'; }

		/// <summary>Skips a comma and the space after it; false when there is none.</summary>
		static bool Comma(string s, ref int i) {
			Skip(s, ref i);
			if (Peek(s, i) != ',') return false;
			i++; Skip(s, ref i);
			return true;
		}

		static void Expect(string s, ref int i, char c) {
			Skip(s, ref i);
			if (i >= s.Length || s[i] != c) throw Error(s, i, "expected '" + c + "'");
			i++;
		}

		static fsData Value(string s, ref int i) {
			Skip(s, ref i);
			if (i >= s.Length) throw Error(s, i, "unexpected end");
			char c = s[i];
			if (c == '{') {
				var dict = new Dictionary<string, fsData>();
				i++; Skip(s, ref i);
				while (Peek(s, i) != '}') {
					var key = String(s, ref i);
					Expect(s, ref i, ':');
					dict[key] = Value(s, ref i);
					if (!Comma(s, ref i)) break;
				}
				Expect(s, ref i, '}');
				return new fsData(dict);
			}
			if (c == '[') {
				var list = new List<fsData>();
				i++; Skip(s, ref i);
				while (Peek(s, i) != ']') {
					list.Add(Value(s, ref i));
					if (!Comma(s, ref i)) break;
				}
				Expect(s, ref i, ']');
				return new fsData(list);
			}
			if (c == '"') return new fsData(String(s, ref i));
			int start = i;
			while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '-' || s[i] == '+' || s[i] == '.')) i++;
			var word = s.Substring(start, i - start);
			if (word == "true" || word == "false") return new fsData(word == "true");
			if (word == "null") return new fsData();
			long l;
			if (word.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return new fsData(l);
			double d;
			if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return new fsData(d);
			throw Error(s, start, "bad value '" + word + "'");
		}

		static string String(string s, ref int i) {
			if (i >= s.Length || s[i] != '"') throw Error(s, i, "expected a string");
			var sb = new StringBuilder();
			for (i++; i < s.Length && s[i] != '"'; i++) {
				if (s[i] != '\\') { sb.Append(s[i]); continue; }
				char e = s[++i];
				if (e == 'u') { sb.Append((char)Convert.ToInt32(s.Substring(i + 1, 4), 16)); i += 4; }
				else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e);
			}
			if (i >= s.Length) throw Error(s, i, "unterminated string");
			i++;
			return sb.ToString();
		}
	}

	public static class fsJsonPrinter {
		/// <summary>
		/// Only the compressed form is printed here; FullSerializer's printer also has PrettyJson
		/// for indented output.
		/// </summary>
		public static string CompressedJson(fsData data) {
			var sb = new StringBuilder();
			Print(sb, data);
			return sb.ToString();
		}

		static void Print(StringBuilder sb, fsData data) {
			switch (data.Type) {
				case fsDataType.Null: sb.Append("null"); break;
				case fsDataType.Boolean: sb.Append((bool)data.value ? "true" : "false"); break;
				case fsDataType.Int64: sb.Append(((long)data.value).ToString(CultureInfo.InvariantCulture)); break;
				case fsDataType.Double: sb.Append(((double)data.value).ToString("R", CultureInfo.InvariantCulture)); break;
				case fsDataType.String: Quote(sb, (string)data.value); break;
				case fsDataType.Array:
					sb.Append('[');
					var list = data.AsList;
					for (int i = 0; i < list.Count; i++) {
						if (i > 0) sb.Append(',');
						Print(sb, list[i]);
					}
					sb.Append(']');
					break;
				default:
					sb.Append('{');
					bool first = true;
					foreach (var pair in data.AsDictionary) {
						if (!first) sb.Append(',');
						first = false;
						Quote(sb, pair.Key);
						sb.Append(':');
						Print(sb, pair.Value);
					}
					sb.Append('}');
					break;
			}
		}

		static void Quote(StringBuilder sb, string s) {
			sb.Append('"');
			foreach (char c in s) {
				if (c == '"' || c == '\\') sb.Append('\\').Append(c);
				else if (c == '\n') sb.Append("\\n");
				else if (c == '\r') sb.Append("\\r");
				else if (c == '\t') sb.Append("\\t");
				else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			sb.Append('"');
		}
	}
}
