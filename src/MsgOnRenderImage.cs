/*
 * Takes Unity's OnRenderImage message on a camera and passes the source and destination render
 * textures to the one handler set through SetHandler. When no handler is set, it copies src into
 * dest with Graphics.Blit so the image passes through unchanged. The static helpers find or attach
 * the component.
 */
using System;
using UnityEngine;

namespace Shell
{
    public  class MsgOnRenderImage :MonoBehaviour
    {
        public string msgName { get; set; }
        public Func<object> getObj;
        protected Action<RenderTexture, RenderTexture> _handler;

        public void SetHandler(Action<RenderTexture, RenderTexture> t)
        {
            _handler = t;
        }

        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            if (_handler != null)
            {
                _handler(src, dest);
            }
            else
            {
                // With no handler, the image goes straight through; a handler that is set takes
                // over the job of writing dest.
                Graphics.Blit(src, dest);
            }
        }

        public static MsgOnRenderImage GetComponent(GameObject go)
        {
            return go.GetComponent<MsgOnRenderImage>();
        }

        public static MsgOnRenderImage AddComponent(GameObject go)
        {
            return go.AddComponent<MsgOnRenderImage>();
        }

        public static MsgOnRenderImage GetOrAddComponent(GameObject go)
        {
            var v = go.GetComponent<MsgOnRenderImage>();
            if (v != null) return v;
            return go.AddComponent<MsgOnRenderImage>();
        }

    }
}
