/*
 * Wraps a LitJson JsonData object with typed getters and setters, used for messages to and from
 * native code and for version data. Getters return the caller's default for a missing key or an
 * unconvertible value, and they convert between strings and numbers where they can. Init replaces
 * the whole content from a string, and Dump serializes it back.
 */
using System;
using UnityEngine;
using LitJson;

namespace Shell
{
    public class Json
    {
        JsonData _d;

        public Json()
        {
            _d = new JsonData();
        }

        public bool Init(string str)
        {
            // Null or empty input yields an empty object and counts as success.
            if (string.IsNullOrEmpty(str))
            {
                _d = new JsonData();
                return true;
            }

            try
            {
                // Anything before the first "{" is dropped, so "ok{"a":1}" parses as {"a":1}. Text
                // without any "{" is parsed unchanged. On a parse failure _d keeps its previous
                // content and false is returned.
                int i = str.IndexOf("{");
                if (i > 0)
                {
                    str = str.Substring(i);
                }
                _d = JsonMapper.ToObject(str);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning(str + "-----" + e.ToString());
                return false;
            }
        }
        public void SetStr(string key, string value)
        {
            _d[key] = value;
        }

        public void SetInt(string key, int value)
        {
            _d[key] = value;
        }

        /// <summary>
        /// Stored as a double, so it reads back through the IsDouble branches of the getters.
        /// </summary>
        public void SetFloat(string key, float value)
        {
            _d[key] = (double)value;
        }

        /// <summary>
        /// String values are parsed as ints, so "12" gives 12 while "1.5" gives the default.
        /// Doubles are truncated toward zero, so 2.9 gives 2. Booleans and other kinds return the
        /// default.
        /// </summary>
        public int GetInt(string key, int def = 0)
        {
            if (!Contains(key))
            {
                return def;
            }
            JsonData o = _d[key];
            if (o == null)
            {
                return def;
            }
            else if (o.IsString)
            {
                string v = (string)o;
                int t;
                if (int.TryParse(v, out t))
                {
                    return t;
                }
                else
                {
                    return def;
                }
            }
            else if (o.IsInt)
            {
                return (int)o;
            }
            else if (o.IsLong)
            {
                return (int)(long)o;
            }
            else if (o.IsDouble)
            {
                return (int)(double)o;
            }
            return def;
        }

        /// <summary>
        /// Numbers are returned as their string form, so 7 becomes "7". Booleans, arrays and
        /// objects return the default.
        /// </summary>
        public string GetStr(string key, string def = "")
        {
            if (!Contains(key))
            {
                return def;
            }
            JsonData o = _d[key];

            if (o == null)
            {
                return def;
            }
            if (o.IsString)
            {
                return (string)o;
            }
            else if (o.IsInt)
            {
                return string.Empty + (int)o;
            }
            else if (o.IsLong)
            {
                return string.Empty + (long)o;
            }
            else if (o.IsDouble)
            {
                return string.Empty + (double)o;
            }
            return def;
        }
        /// <summary>
        /// Int and long values convert to float, so large longs keep only float precision. Booleans
        /// and other kinds return the default.
        /// </summary>
        public float GetFloat(string key, float def = 0)
        {
            if (!Contains(key))
            {
                return def;
            }
            JsonData o = _d[key];
            if (o == null)
            {
                return def;
            }
            else if (o.IsString)
            {
                string v = (string)o;
                float t;
                if (float.TryParse(v, out t))
                {
                    return t;
                }
                else
                {
                    return def;
                }
            }
            else if (o.IsDouble)
            {
                return (float)(double)o;
            }
            else if (o.IsInt)
            {
                return (int)o;
            }
            else if (o.IsLong)
            {
                return (long)o;
            }
            return def;
        }

        public bool Contains(string key)
        {
            return _d.Contains(key);
        }

        public string Dump()
        {
            return _d.ToJson();
        }
    }
}
