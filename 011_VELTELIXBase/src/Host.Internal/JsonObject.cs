/*
 * Builds JSON text by hand. An object keeps its keys and values in insertion order, and each value
 * holds an array, a nested object, an integer or a string. When the object's ToString walks its
 * pairs, each value renders itself recursively.
 */
using System.Collections.Generic;
using System.Text;

namespace Host.Internal
{
    /// <summary>
    /// Json 对象。
    /// </summary>
    internal class JsonObject
    {
        /// <summary>
        /// Duplicate keys are not checked, so both pairs are written.
        /// </summary>
        public void Add(string key, JsonValue json)
        {
            names.Add(key);
            values.Add(json);
        }

        public void Add(string key, JsonValue[] jsons)
        {
            names.Add(key);
            values.Add(new JsonValue(jsons));
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("{");
            // Each pair is written as "key":value on its own line, with a comma after every pair
            // but the last. For example, keys a and b with values 1 and [1, 2] give the lines {,
            // "a":1,, "b":[1, 2] and }.
            for (int i = 0; i < names.Count; i++)
            {
                builder.Append(string.Format("\"{0}\":{1}",
                    names[i], values[i]));
                if (i < names.Count - 1)
                    builder.Append(",");

                builder.AppendLine();
            }
            builder.AppendLine("}");
            return builder.ToString();
        }

        /// <summary>
        /// These two lists are parallel: index i of names pairs with index i of values.
        /// </summary>
        List<string> names = new List<string>();
        List<JsonValue> values = new List<JsonValue>();

        /// <summary>
        /// 进行极简序列化
        /// </summary>
        public class JsonValue
        {
            /// <summary>
            /// Each constructor sets only one of these fields.
            /// </summary>
            private JsonValue[] values;
            private JsonObject json;
            private int? integer;
            private string text;

            public JsonValue(JsonValue[] jsons)
            {
                this.values = jsons;
            }

            public JsonValue(int integer)
            {
                this.integer = integer;
            }

            public JsonValue(JsonObject json)
            {
                this.json = json;
            }

            public JsonValue(string str)
            {
                this.text = str;
            }

            public override string ToString()
            {
                // The fields are checked in the order array, object, integer; anything else,
                // including a null constructor argument, falls through to the string branch.
                if (values != null)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append('[');
                    for (int i = 0; i < values.Length; i++)
                    {
                        builder.Append(values[i].ToString());
                        if (i < values.Length - 1)
                            builder.Append(", ");
                    }
                    builder.Append(']');
                    return builder.ToString();
                }
                if (json != null)
                    return json.ToString();
                if (integer != null)
                    return integer.Value.ToString();
                return JsonString.Quote(text);
            }
        }
    }
}
