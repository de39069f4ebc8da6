/*
 * Handles "{icon#N}" markup: it emits a full-width space (U+3000) inside a size tag of N+2 as a
 * placeholder glyph, and records a RichPic holding the placeholder's index in the output, so the
 * caller can later read its position and draw the icon there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Shell
{
    public class RichNodePic : RichNode
    {
        private string _str;
        private string _icon;
        private int _size;

        public RichNodePic(string str)
        {
            _str = str;
            string[] ss = _str.Split('#');
            _icon = ss[0];
            // For "coin#20" this gives icon "coin" and size 22; a non-numeric size makes int.Parse
            // throw from the constructor.
            _size = int.Parse(ss[1]) + 2;
        }

        public override void Build(StringBuilder sb, List<RichPic> lstPic)
        {
            sb.AppendFormat("<size={0}>", _size);
            // Taken after the opening tag, so charIdx points at the U+3000 character itself.
            int ci = sb.Length;
            sb.Append("\u3000</size>");

            RichPic pic = new RichPic();
            pic.charIdx = ci;
            pic.file = _icon;
            pic.size = _size;
            lstPic.Add(pic);
        }
    }
}
