/*
 * Wraps a parsed LitJson value, either given directly or parsed from a JSON string, and reads
 * fields from it by key. Each scalar getter first checks the key with Contains and returns the
 * caller's default when the key is absent, the value is null, or the value has an unsupported
 * type. String values are also accepted and parsed as numbers. The array getters build on Str and
 * split one delimited string into typed pieces. GetList and GetNode wrap child values in new
 * readers so that nested objects can be read the same way.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine;

namespace Shell
{
    public class JsonNodeRead
    {
        private JsonData _po;

        public JsonNodeRead(JsonData po)
        {
            _po = po;
        }

        public JsonNodeRead(string str)
        {
            _po = JsonMapper.ToObject(str);
        }

        /// <summary>
        /// Returns an empty array when the key is missing. A single non-array value comes back as a
        /// one-element array, so callers can treat one item and a list alike. Each element of an
        /// array is wrapped in its own reader.
        /// </summary>
        public JsonNodeRead[] GetList(string name = "")
        {
            List<JsonNodeRead> lst = new List<JsonNodeRead>();
            if (Contains(name))
            {
                JsonData data = _po[name];
                if (!data.IsArray)
                {
                    JsonNodeRead node = new JsonNodeRead(data);
                    lst.Add(node);
                }
                else
                {
                    for (int i = 0, imax = data.Count; i < imax; ++i)
                    {
                        JsonNodeRead node = new JsonNodeRead(data[i]);
                        lst.Add(node);
                    }
                }
            }
            return lst.ToArray();
        }

        /// <summary>
        /// Indexes directly without a Contains check, unlike the other getters.
        /// </summary>
        public JsonNodeRead GetNode(string name)
        {
            return new JsonNodeRead(_po[name]);
        }

        /// <summary>
        /// Casts the wrapped value to IDictionary, so it assumes the value is a JSON object.
        /// </summary>
        public bool Contains(string key)
        {
            return ((IDictionary)_po).Contains(key);
        }

        /// <summary>
        /// Accepts int, long, or numeric-string values. A long is narrowed to int, and a string
        /// that fails Int32.TryParse falls back to def. For example, "42" gives 42 and "4.2" gives
        /// def.
        /// </summary>
        public int Int(string name, int def)
        {
            if (!Contains(name))
            {
                return def;
            }
            JsonData val = this._po[name];
            if (val == null)
            {
                return def;
            }
            if (val.IsInt)
            {
                return (int)val;
            }
            if (val.IsLong)
            {
                return (int)(long)val;
            }
            if (val.IsString)
            {
                int re = 0;
                if (Int32.TryParse((string)val, out re))
                {
                    return re;
                }
                else
                {
                    return def;
                }
            }
            return def;
        }

        public long Long(string name, long def)
        {
            if (!Contains(name))
            {
                return def;
            }
            JsonData val = this._po[name];
            if (val == null)
            {
                return def;
            }
            if (val.IsInt)
            {
                return (long)val;
            }
            if (val.IsLong)
            {
                return (long)val;
            }
            if (val.IsString)
            {
                long re = 0;
                if (Int64.TryParse((string)val, out re))
                {
                    return re;
                }
                else
                {
                    return def;
                }
            }
            return def;
        }

        /// <summary>
        /// Double is tested first, then long, then int. A string is parsed with float.TryParse,
        /// which follows the current culture's decimal separator.
        /// </summary>
        public float Float(string name, float def)
        {
            if (!Contains(name))
            {
                return def;
            }
            JsonData val = this._po[name];
            if (val == null)
            {
                return def;
            }
            if (val.IsDouble)
            {
                return (float)((double)val);
            }
            if (val.IsLong)
            {
                return (float)((long)val);
            }
            if (val.IsInt)
            {
                return (float)((int)val);
            }
            if (val.IsString)
            {
                float re = 0f;
                if (float.TryParse((string)val, out re))
                {
                    return re;
                }
                else
                {
                    return def;
                }
            }
            return def;
        }

        /// <summary>
        /// A non-string value is returned as its ToString text rather than def, so numbers and
        /// booleans still yield a string.
        /// </summary>
        public string Str(string name, string def)
        {
            if (!Contains(name))
            {
                return def;
            }
            JsonData val = this._po[name];
            if (val == null)
            {
                return def;
            }
            if (val.IsString)
            {
                return (string)val;
            }
            return val.ToString();
        }

        /// <summary>
        /// A missing key and an empty string both give an empty array. Only the first character of
        /// separator is used, so it must be non-empty. For example, "3|5|7" with "|" gives [3,5,7].
        /// int.Parse throws on any piece that is not an integer, including the empty piece in
        /// "3||5".
        /// </summary>
        public int[] IntArray(string name, string separator)
        {
            string str = Str(name, string.Empty);
            if (str == string.Empty)
            {
                return new int[0];
            }
            string[] arr = str.Split(separator[0]);
            List<int> lst = new List<int>();
            for (int i = 0; i < arr.Length; i++)
            {
                lst.Add(int.Parse(arr[i]));
            }
            return lst.ToArray();
        }

        /// <summary>
        /// Same splitting as IntArray, but float.Parse throws on a bad piece instead of returning a
        /// default.
        /// </summary>
        public float[] FloatArray(string name, string separator)
        {
            string str = Str(name, string.Empty);
            if (str == string.Empty)
            {
                return new float[0];
            }
            string[] arr = str.Split(separator[0]);
            List<float> lst = new List<float>();
            for (int i = 0; i < arr.Length; i++)
            {
                lst.Add(float.Parse(arr[i]));
            }
            return lst.ToArray();
        }

        /// <summary>
        /// Pieces are returned exactly as split, with no trimming, and empty pieces are kept.
        /// </summary>
        public string[] StrArray(string name, string separator)
        {
            string str = Str(name, string.Empty);
            if (str == string.Empty)
            {
                return new string[0];
            }
            string[] arr = str.Split(separator[0]);
            List<string> lst = new List<string>();
            for (int i = 0; i < arr.Length; i++)
            {
                lst.Add(arr[i]);
            }
            return lst.ToArray();
        }

    }
}
