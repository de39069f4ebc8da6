/*
 * Handles "text|opt|opt..." markup. The part before the first '|' is the text, and each later
 * option sets bold ("b"), italic ("i"), a color (any six-character option) or a size (a positive
 * integer). Build wraps the text in Unity rich-text tags in the order b, i, size, color, and
 * closes them in reverse so they nest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Shell
{
    public class RichNodeRich : RichNode
    {
        private string _str;
        private string _text;

        private bool _bold;
        private bool _italic;
        private string _color = string.Empty;
        private int _size;

        public RichNodeRich(string str)
        {
            _str = str;
            string[] ss = _str.Split('|');
            _text = ss[0];
            // Options are read left to right, so a later color or size overrides an earlier one.
            for (int i = 1; i < ss.Length; ++i)
            {
                var s = ss[i];
                switch (s)
                {
                    case "b":
                        _bold = true;
                        break;

                    case "i":
                        _italic = true;
                        break;

                    default:
                        int sz = 0;
                        // A failed parse is swallowed and leaves sz at 0, which falls through to
                        // the color or warning checks.
                        try
                        {
                            sz = int.Parse(s);
                        }
                        catch { }
                        // Length is checked before size, so "123456" becomes a color and not a
                        // size; "ff0000" is a color, "24" is size 24, and "0", "-3", "xyz" or an
                        // empty option only log a warning.
                        if (s.Length == 6)
                        {
                            _color = s;
                        }
                        else if (sz > 0)
                        {
                            _size = sz;
                        }
                        else
                        {
                            Debug.LogWarning(s + " unknown rich tag");
                        }
                        break;
                }
            }
        }

        public override void Build(StringBuilder sb, List<RichPic> lstPic)
        {
            if (_bold)
            {
                sb.Append("<b>");
            }

            if (_italic)
            {
                sb.Append("<i>");
            }

            if (_size > 0)
            {
                sb.AppendFormat("<size={0}>", _size);
            }

            if (_color != string.Empty)
            {
                // Adds "ff" as the alpha, so "ff0000" becomes "<color=#ff0000ff>".
                sb.AppendFormat("<color=#{0}ff>", _color);
            }

            sb.Append(_text);

            // Closing tags mirror the opening order exactly, so the output stays well nested for
            // every combination of options.
            if (_color != string.Empty)
            {
                sb.Append("</color>");
            }

            if (_size > 0)
            {
                sb.Append("</size>");
            }

            if (_italic)
            {
                sb.Append("</i>");
            }

            if (_bold)
            {
                sb.Append("</b>");
            }
        }
    }
}
