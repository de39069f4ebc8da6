/*
 * Appends its text unchanged; RichNode uses it for plain runs and for braced content that fits
 * neither the picture nor the style pattern.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Shell
{
    public class RichNodeRaw : RichNode
    {
        private string _str;

        public RichNodeRaw(string str)
        {
            _str = str;
        }

        public override void Build(StringBuilder sb, List<RichPic> lstPic)
        {
            sb.Append(_str);
        }
    }
}
