// Stand-in for SimpleJSON's base node: a value held as text, read and written through the As* properties; Parse reads one value.
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace SimpleJSON {
    public abstract class JSONNode {
        public abstract string Value { get; set; }

        public abstract string ToString(string aPrefix);

        public abstract void Serialize(BinaryWriter aWriter);

        /// <summary>
        /// A text that is not a number reads as 0, and one that is not true or false as false.
        /// </summary>
        public virtual int AsInt {
            get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat {
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual double AsDouble {
            get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual bool AsBool {
            get { bool v; return bool.TryParse(Value, out v) && v; }
            set { Value = value ? "true" : "false"; }
        }

        public static string Escape(string aText) {
            StringBuilder result = new StringBuilder(aText.Length);
            foreach (char c in aText) {
                switch (c) {
                    case '\\': result.Append("\\\\"); break;
                    case '\"': result.Append("\\\""); break;
                    case '\n': result.Append("\\n"); break;
                    case '\r': result.Append("\\r"); break;
                    case '\t': result.Append("\\t"); break;
                    case '\b': result.Append("\\b"); break;
                    case '\f': result.Append("\\f"); break;
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Reads one value: a quoted string, whose escapes are undone, or a bare number, true,
        /// false or null. Only JSONData is there to hold it, so an object or array gives null.
        /// </summary>
        public static JSONNode Parse(string aJSON) {
            string text = aJSON.Trim();
            if (text.StartsWith("{") || text.StartsWith("[")) {
                Debug.LogError("JSON Parse: objects and arrays have no node type here");
                return null;
            }
            if (text.Length < 2 || text[0] != '\"' || text[text.Length - 1] != '\"') {
                return new JSONData(text);
            }
            StringBuilder result = new StringBuilder();
            for (int i = 1; i < text.Length - 1; i++) {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length - 1) {
                    c = text[++i];
                    switch (c) {
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'u':
                            if (i + 4 < text.Length - 1) {
                                c = (char)int.Parse(text.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier);
                                i += 4;
                            }
                            break;
                    }
                }
                result.Append(c);
            }
            return new JSONData(result.ToString());
        }
    }
}
