/*
 * Holds small UI and timing helpers. TimeRuler measures milliseconds with a stopwatch started on
 * construction. Click turns a UI object into a button that shrinks while pressed and calls a
 * handler on click, adding a see-through Image when the object has no Graphic so pointer events
 * can hit it. MsgBox shows at most one confirm box and one error box at a time, both from the same
 * prefab under /Global/Canvas and each closed by its button through Click; error boxes also send
 * their text to Framework.SendLog.
 */
using UnityEngine;
using System;
using System.Diagnostics;

namespace Shell
{
    public class TimeRuler
    {
        private Stopwatch _sw = new Stopwatch();

        public TimeRuler()
        {
            _sw.Start();
        }

        public Int64 GetElapsedMS()
        {
            return _sw.ElapsedMilliseconds;
        }

        /// <summary>
        /// Logs the time since the last Print or since construction, then restarts, so successive
        /// calls give lap times; GetElapsedMS does not reset.
        /// </summary>
        public void Print(string pre)
        {
            UnityEngine.Debug.Log(pre + _sw.ElapsedMilliseconds.ToString());
            _sw.Reset();
            _sw.Start();
        }
    }

    public class Click
    {
        private GameObject _root;
        private Action _handler;
        private UnityEngine.UI.Graphic _clickObj;
        private UnityEngine.UI.Text _txt;
        private RectTransform _rt;
        private MsgOnPointerClick _msgClick;
        private MsgOnPointerDown _msgDown;
        private MsgOnPointerUp _msgUp;
        /// <summary>
        /// Scale at rest, taken from the x scale when root is assigned; pressing scales the object
        /// to _amp times this value.
        /// </summary>
        private float _oldScale;

        private float _amp = 0.9f;
        public Click(GameObject go)
        {
            root = go;
        }

        /// <summary>
        /// Setting a non-null root records its current scale and finds a direct child named Text
        /// for the text property; if there is no such child, text does nothing.
        /// </summary>
        public GameObject root
        {
            get { return _root; }
            set
            {
                _root = value;

                if (_root != null)
                {
                    _oldScale = scale;

                    Transform t = rt.FindChild("Text");
                    if (t != null)
                    {
                        _txt = t.GetComponent<UnityEngine.UI.Text>();
                    }
                }
            }
        }

        public string text
        {
            set
            {
                if (_txt != null)
                {
                    _txt.text = value;
                }
            }
        }

        public float amp
        {
            set
            {
                _amp = value;
            }
        }

        public RectTransform rt
        {
            get
            {
                if (_rt == null)
                {
                    _rt = this.root.GetComponent<RectTransform>();
                }
                return _rt;
            }
        }

        /// <summary>
        /// Reads x only, and sets x and y together while keeping z.
        /// </summary>
        public float scale
        {
            get
            {
                return rt.localScale.x;
            }
            set
            {
                RectTransform rt = this.rt;
                Vector3 scale = rt.localScale;
                scale.x = value;
                scale.y = value;
                rt.localScale = scale;
            }
        }

        /// <summary>
        /// Reuses existing pointer components or adds them. Press sets scale to _amp * _oldScale
        /// and release restores it: with a rest scale of 1 and the default 0.9, the button is 0.9
        /// while held. The lambdas read the fields when the event fires, so later amp or handler
        /// changes take effect.
        /// </summary>
        private void AddEventTrigger()
        {
            if (_msgClick == null)
            {
                _msgClick = root.GetComponent<MsgOnPointerClick>();
                if (_msgClick == null)
                {
                    _msgClick = root.AddComponent<MsgOnPointerClick>();
                }
            }
            if (_msgDown == null)
            {
                _msgDown = root.GetComponent<MsgOnPointerDown>();
                if (_msgDown == null)
                {
                    _msgDown = root.AddComponent<MsgOnPointerDown>();
                }
            }
            if (_msgUp == null)
            {
                _msgUp = root.GetComponent<MsgOnPointerUp>();
                if (_msgUp == null)
                {
                    _msgUp = root.AddComponent<MsgOnPointerUp>();
                }
            }
            _msgClick.SetHandler((e) =>{if( _handler != null){_handler();}});
            _msgDown.SetHandler((e) =>{scale = _amp * _oldScale;});
            _msgUp.SetHandler((e) =>{scale = _oldScale;});
        }

        /// <summary>
        /// Can be called again to swap the handler; the components are added only once.
        /// </summary>
        public virtual void SetClickHandler(Action handler)
        {
            GetImg();
            AddEventTrigger();
            _handler = handler;
        }
        /// <summary>
        /// An added Image has alpha 0 and no sprite, so it is invisible but can still receive
        /// raycasts.
        /// </summary>
        private void GetImg()
        {
            if (_clickObj == null)
            {
                _clickObj = root.GetComponent<UnityEngine.UI.Graphic>();
                if (_clickObj == null)
                {
                    UnityEngine.UI.Image img = root.AddComponent<UnityEngine.UI.Image>();
                    img.sprite = null;
                    Color c = img.color; c.a = 0; img.color = c;
                    _clickObj = img;
                }
            }
        }

        /// <summary>
        /// Turning raycastTarget off stops pointer events from reaching this object's graphic.
        /// </summary>
        public bool interactable
        {
            get
            {
                GetImg();
                return _clickObj.raycastTarget;
            }
            set
            {
                GetImg();
                _clickObj.raycastTarget = value;
            }
        }
    }

    public class MsgBox
    {
        private static GameObject _confirm;
        private static GameObject _error;
        private static Action cn;

        public MsgBox()
        {
        }
        /// <summary>
        /// Ignored while a confirm box is open, and cbk is then never called. The button closes the
        /// box and clears the static slot before running cbk, so cbk may open a new box.
        /// </summary>
        public static void Create(string msg, string ok, Action cbk = null)
        {
            if (_confirm != null)
            {
                return;
            }
            GameObject go = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("Shell/MsgBox") as GameObject);
            go.name = "Confirm";
            _confirm = go;
            Transform t = go.transform.FindChild("Text");
            UnityEngine.UI.Text t1 = t.GetComponent<UnityEngine.UI.Text>();
            t1.text = msg;
            var globalCanvas = GameObject.Find("/Global/Canvas");
            go.transform.SetParent(globalCanvas.transform, false);
            Click cl = new Click(_confirm.transform.FindChild("Button").gameObject);
            cl.text = ok;
            cl.SetClickHandler(() => { if (_confirm != null) { GameObject.Destroy(_confirm); _confirm = null; } if (cbk != null) { cbk(); } });
        }
        /// <summary>
        /// Shows the condition plus a hex hash of condition and stack trace, such as "Null
        /// ref(1a2b3c)", while the full text goes to Framework.SendLog. sortingOrder is raised by
        /// one over the prefab's value, so the box draws above a confirm box made from the same
        /// prefab.
        /// </summary>
        public static void ShowError(string condition, string stackTrace)
        {
            if (_error != null)
            {
                return;
            }
            string sendText = condition + "\n" + stackTrace;
            string tip = string.Format("{0}({1})", condition, sendText.GetHashCode().ToString("x2"));
            GameObject go = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("Shell/MsgBox") as GameObject);
            go.name = "Error";
            _error = go;
            Transform t = go.transform.FindChild("Text");
            UnityEngine.UI.Text t1 = t.GetComponent<UnityEngine.UI.Text>();
            t1.text = tip;
            var globalCanvas = GameObject.Find("/Global/Canvas");
            go.transform.SetParent(globalCanvas.transform, false);
            var canvas = go.GetComponent<Canvas>();
            canvas.sortingOrder += 1;
            Click cl = new Click(_error.transform.FindChild("Button").gameObject);
            cl.text = "ok";
            cl.SetClickHandler(() => { if (_error != null) { GameObject.Destroy(_error); _error = null; } });
            ThreadMB.RunOnMainThread( () => { Framework.SendLog(sendText); });
        }
    }
}
