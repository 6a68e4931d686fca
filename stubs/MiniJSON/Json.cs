// Stand-in for MiniJSON's Json: real JSON reading and writing. Objects read as Dictionary<string, object>,
// arrays as List<object>, whole numbers as long, other numbers as double, and true/false/null as such.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses the text; returns null for null text or text that is not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            return Deserialize(new StringReader(json));
        }

        /// <summary>Parses what the reader holds; returns null if it is not valid JSON.</summary>
        public static object Deserialize(TextReader reader)
        {
            try
            {
                var parser = new Parser(reader);
                var value = parser.ParseValue();
                parser.SkipWhite();
                // Text left over after the first value makes this stub return null. MiniJSON
                // ignores such trailing text and returns the first value.
                return parser.AtEnd ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>Writes dictionaries as objects, lists as arrays, numbers, bools, strings and null;
        /// any other value (an enum too) as its ToString() text.</summary>
        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        private sealed class Parser
        {
            private readonly TextReader reader;

            public Parser(TextReader reader)
            {
                this.reader = reader;
            }

            public bool AtEnd { get { return reader.Peek() < 0; } }

            private char Next()
            {
                int c = reader.Read();
                if (c < 0)
                    throw new FormatException("unexpected end of JSON");
                return (char)c;
            }

            public void SkipWhite()
            {
                while (reader.Peek() >= 0 && char.IsWhiteSpace((char)reader.Peek()))
                    reader.Read();
            }

            public object ParseValue()
            {
                SkipWhite();
                int p = reader.Peek();
                if (p < 0)
                    throw new FormatException("unexpected end of JSON");
                char c = (char)p;
                switch (c)
                {
                    case '{': return ParseObject();
                    case '[': return ParseArray();
                    case '"': return ParseString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default:
                        if (c == '-' || char.IsDigit(c))
                            return ParseNumber();
                        throw new FormatException("unexpected character " + c);
                }
            }

            private void Expect(string word)
            {
                foreach (char w in word)
                    if (Next() != w)
                        throw new FormatException("expected " + word);
            }

            private Dictionary<string, object> ParseObject()
            {
                var result = new Dictionary<string, object>();
                Next();
                SkipWhite();
                if (reader.Peek() == '}')
                {
                    Next();
                    return result;
                }
                while (true)
                {
                    SkipWhite();
                    if (reader.Peek() != '"')
                        throw new FormatException("expected a name");
                    string name = ParseString();
                    SkipWhite();
                    if (Next() != ':')
                        throw new FormatException("expected :");
                    result[name] = ParseValue();
                    SkipWhite();
                    char c = Next();
                    if (c == '}')
                        return result;
                    if (c != ',')
                        throw new FormatException("expected , or }");
                }
            }

            private List<object> ParseArray()
            {
                var result = new List<object>();
                Next();
                SkipWhite();
                if (reader.Peek() == ']')
                {
                    Next();
                    return result;
                }
                while (true)
                {
                    result.Add(ParseValue());
                    SkipWhite();
                    char c = Next();
                    if (c == ']')
                        return result;
                    if (c != ',')
                        throw new FormatException("expected , or ]");
                }
            }

            private string ParseString()
            {
                var sb = new StringBuilder();
                Next();
                while (true)
                {
                    char c = Next();
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    c = Next();
                    switch (c)
                    {
                        case '"': case '\\': case '/': sb.Append(c); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            var hex = new char[4];
                            for (int i = 0; i < 4; i++)
                                hex[i] = Next();
                            sb.Append((char)int.Parse(new string(hex), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            break;
                        default: throw new FormatException("bad escape \\" + c);
                    }
                }
            }

            private object ParseNumber()
            {
                var sb = new StringBuilder();
                while (reader.Peek() >= 0 && "+-0123456789.eE".IndexOf((char)reader.Peek()) >= 0)
                    sb.Append(Next());
                string text = sb.ToString();
                long whole;
                if (text.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                    return whole;
                double number;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return number;
                throw new FormatException("bad number " + text);
            }
        }

        private static void Write(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(sb, value.ToString());
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                var dict = (IDictionary)value;
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in dict)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    WriteString(sb, e.Key.ToString());
                    sb.Append(':');
                    Write(sb, e.Value);
                }
                sb.Append('}');
            }
            else if (value is IList)
            {
                sb.Append('[');
                bool first = true;
                foreach (var item in (IList)value)
                {
                    if (!first)
                        sb.Append(',');
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (value is float)
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is double || value is decimal)
            {
                sb.Append(Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int
                     || value is uint || value is long || value is ulong)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(sb, value.ToString());
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}
