/*
 * Converts brace markup into Unity rich text for a UI Text. SetText first splits the string into
 * nodes: plain runs become RichNodeRaw, "{icon#N}" becomes RichNodePic, "{text|opt...}" becomes
 * RichNodeRich, and other braced content becomes raw text without its braces. Each node then
 * appends itself to one shared builder, and picture nodes also record RichPic entries. After the
 * text is assigned, the picture positions are read from the Text's layout generator and returned
 * as a comma-separated string.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Shell
{
    public class RichNode
    {
        /// <summary>
        /// These buffers are static and shared by every call, so SetText must not be entered again
        /// while a call is running, for example from inside a node's Build.
        /// </summary>
        private static List<RichNode> s_lstNode = new List<RichNode>();
        private static List<RichPic> s_lstPic = new List<RichPic>();
        private static StringBuilder s_sb = new StringBuilder(1024 * 20);

        /// <summary>
        /// Subclasses append their rich-text output to sb; only picture nodes add to lstPic.
        /// </summary>
        public virtual void Build(StringBuilder sb, List<RichPic> lstPic)
        {
        }

        /// <summary>
        /// Returns "file,x,y,size" for each picture, joined by commas, or an empty string when
        /// there are no pictures or the Text has no canvas.
        /// </summary>
        public static string SetText(Text t, string str)
        {
            // A null or empty string leaves t.text untouched.
            if (string.IsNullOrEmpty(str)) return string.Empty;

            s_lstNode.Clear();
            int ss = 0;
            bool ok = true;
            // sBack holds the index of the most recent '{'; ss is where the pending plain text
            // starts; ok is false while a brace is open.
            int sBack = -1, eBack = -1;
            int sharpCnt = 0;
            int barCnt = 0;
            for (int i = 0; i < str.Length; i++)
            {
                var c = str[i];
                switch (c)
                {
                    // A second '{' before a close restarts the tag, so in "{a{b|i}" the "{a" part
                    // stays in the plain text before it.
                    case '{':
                        sBack = i;
                        ok = false;
                        sharpCnt = 0;
                        barCnt = 0;
                        continue;

                    // A '}' with no open brace is treated as plain text.
                    case '}':
                        if (!ok)
                        {
                            eBack = i;
                            if (sBack > ss)
                            {
                                s_lstNode.Add(new RichNodeRaw(str.Substring(ss, sBack - ss)));
                            }
                            string meta = str.Substring(sBack + 1, eBack - sBack - 1);
                            // Exactly one '#' and no '|' makes a picture, e.g. "coin#20". A '|'
                            // with no '#' makes styled text, e.g. "hi|b". Anything else, such as
                            // "a#1|b" or "x##", is kept as raw text with the braces dropped, and
                            // "{}" vanishes.
                            if (sharpCnt == 1 && barCnt == 0)
                            {
                                s_lstNode.Add(new RichNodePic(meta));
                            }
                            else if (sharpCnt == 0 && barCnt > 0)
                            {
                                s_lstNode.Add(new RichNodeRich(meta));
                            }
                            else if (meta != string.Empty)
                            {
                                s_lstNode.Add(new RichNodeRaw(meta));
                            }
                            // Plain text resumes after the '}', so the braces never reach the
                            // output.
                            ss = i + 1;
                            ok = true;
                        }
                        break;

                    case '#':
                        if (!ok)
                        {
                            sharpCnt++;
                        }
                        continue;

                    case '|':
                        if (!ok)
                        {
                            barCnt++;
                        }
                        continue;
                }
            }
            // Trailing text, including an unclosed '{', is appended as raw text.
            if (ss < str.Length)
            {
                s_lstNode.Add(new RichNodeRaw(str.Substring(ss)));
            }

            s_lstPic.Clear();
            s_sb.Length = 0;
            for (int i = 0, imax = s_lstNode.Count; i < imax; ++i)
            {
                var e = s_lstNode[i];
                e.Build(s_sb, s_lstPic);
            }

            // Any picture switches the Text to wrap mode; nothing here switches it back.
            if (s_lstPic.Count > 0)
                t.horizontalOverflow = HorizontalWrapMode.Wrap;

            t.text = s_sb.ToString();

            // Positions can only be read once the text is assigned and a canvas supplies
            // scaleFactor; otherwise the pictures are built into the text but no positions are
            // returned.
            if (s_lstPic.Count > 0 && t.canvas != null)
            {
                // Reading preferredHeight forces cachedTextGeneratorForLayout to generate for the
                // new text before its verts are read.
                float h = t.preferredHeight; // force regen
                h = h + 1.0f;

                var cache = t.cachedTextGeneratorForLayout;
                float scaleFactor = t.canvas.scaleFactor;
                // The text has already been copied into t.text by ToString, so the builder can be
                // reused for the picture list.
                s_sb.Length = 0;
                for (int i = 0, imax = s_lstPic.Count; i < imax; ++i)
                {
                    RichPic e = s_lstPic[i];
                    int ci = e.charIdx;

                    // The lookup treats each character of the built string as four vertices. For
                    // "{coin#20}", "<size=22>" is 9 characters long, so ci is 9 and verts 36 and
                    // 38 are read as opposite corners of the placeholder glyph.
                    var v0 = cache.verts[ci * 4];
                    var v2 = cache.verts[ci * 4 + 2];
                    var va = v0.position / scaleFactor;
                    var vb = v2.position / scaleFactor;
                    e.x = va.x;
                    e.y = va.y;
                    e.w = vb.x - va.x;
                    // Height is va.y minus vb.y because the first vertex lies above the third.
                    e.h = va.y - vb.y;
                    e.Build(s_sb);
                }
                return s_sb.ToString();
            }
            return string.Empty;
        }

    }
}
