/*
 * Holds a character range with its href, its color, and its begin and end positions.
 */
using UnityEngine;

namespace Shell
{
    public class RichLine
    {
        public int beginCharIdx;
        public int endCharIdx;
        public string href;
        public string color;
        public Vector2 beginPos;
        public Vector2 endPos;
    }
}
