/*
 * Describes one inline picture: charIdx locates its placeholder in the built text, file and size
 * come from the markup, and RichNode.SetText fills x, y, w and h from the glyph vertices.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Shell
{
    public class RichPic
    {
        public int charIdx;
        public string file;
        public int size;

        public float x;
        public float y;
        public float w;
        public float h;

        public void Build(StringBuilder sb)
        {
            // A comma goes before every entry but the first, so the result is one flat list of
            // four fields per picture: file, x, y, size.
            if (sb.Length != 0)
                sb.Append(",");
            sb.AppendFormat("{0},{1},{2},{3}", file, x, y, size);
        }
    }
}
