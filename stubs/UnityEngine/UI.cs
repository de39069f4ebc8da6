// Stand-in for the engine's UI: canvas, graphics, image and text (laid out on a fixed grid of
// fontSize, 4 vertices a character), and the event system's handler interfaces and event data.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public float scaleFactor = 1;
    }
}

namespace UnityEngine.UI
{
    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow,
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }

    public class VertexHelper
    {
        internal List<UIVertex> verts = new List<UIVertex>();

        public int currentVertCount
        {
            get { return verts.Count; }
        }

        public void Clear()
        {
            verts.Clear();
        }

        public void AddVert(UIVertex v)
        {
            verts.Add(v);
        }

        /// <summary>Four vertices, clockwise from the corner (x, y) to the one across (x + w, y + h).</summary>
        internal static void AddQuad(List<UIVertex> verts, float x, float y, float w, float h, Color color)
        {
            float[] xs = { x, x + w, x + w, x };
            float[] ys = { y, y, y + h, y + h };
            for (int i = 0; i < 4; i++)
            {
                UIVertex v = new UIVertex();
                v.position = new Vector3(xs[i], ys[i]);
                v.color = color;
                verts.Add(v);
            }
        }
    }

    public class TextGenerator
    {
        public IList<UIVertex> verts { get; internal set; }
    }

    public class Graphic : MonoBehaviour
    {
        internal bool drawn;
        protected bool useLegacyMeshGeneration = true;
        public Color color = Color.white;
        public bool raycastTarget = true;

        /// <summary>The Canvas above it.</summary>
        public Canvas canvas
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null)
                        return c;
                }
                return null;
            }
        }

        /// <summary>Called when the graphic is first drawn.</summary>
        internal void Draw()
        {
            OnPopulateMesh(new VertexHelper());
        }

        /// <summary>A quad over the rect.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = ((RectTransform)transform).rect;
            VertexHelper.AddQuad(vh.verts, r.x, r.y, r.width, r.height, color);
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
        /// <summary>
        /// Starts as Overflow here, while a Text added in Unity starts with Wrap.
        /// </summary>
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Overflow;

        public float preferredHeight
        {
            // Counts lines times fontSize, so "a\nb" at size 14 gives 28, where Unity measures
            // this with the font, line spacing and wrapping.
            get { return text.Split('\n').Length * fontSize; }
        }

        /// <summary>4 vertices a character of the text (markup included), on a grid of fontSize.</summary>
        public TextGenerator cachedTextGeneratorForLayout
        {
            // Builds new vertices on every read instead of handing back the generator Unity caches
            // for layout. The newline also gets a quad, so with fontSize 10 the text "ab\nc" puts
            // three quads on the first row and c at (0, -10).
            get
            {
                List<UIVertex> verts = new List<UIVertex>();
                int line = 0, col = 0;
                foreach (char c in text)
                {
                    VertexHelper.AddQuad(verts, col * fontSize, -line * fontSize, fontSize, -fontSize, color);
                    col++;
                    if (c == '\n')
                    {
                        line++;
                        col = 0;
                    }
                }
                TextGenerator gen = new TextGenerator();
                gen.verts = verts;
                return gen;
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }

    public class AxisEventData : BaseEventData
    {
        public Vector2 moveVector;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
}
