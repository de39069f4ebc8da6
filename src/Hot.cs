/*
 * Bridges the shell to game logic compiled into a separately loaded assembly. Hot defines the
 * calls the shell makes, all no-ops by default, and Create always returns a HotDLL. HotDLL.Load
 * reads and loads the assembly, then caches static methods of its Game.Logic type. Start runs
 * Game.Logic.Start and sets logicStarted. Only after that do Tick, OnTouchBegin, Native2Logic and
 * Cmd forward anything.
 */
using System;
using System.Reflection;
using LitJson;
using UnityEngine;
using Ionic.Zlib;

namespace Shell
{
    public class Hot
    {
        public bool logicStarted = false;
        public static Hot Create()
        {
            return new HotDLL();
        }

        public virtual void Load(Action cbk)
        {

        }

        public virtual void Start()
        {
        }

        public virtual void Tick()
        {
        }

        public virtual void OnTouchBegin()
        {
        }

        public virtual bool Native2Logic(Json json)
        {
            return false;
        }

        public virtual void Cmd(string str)
        {
        }
    }


    public class HotDLL : Hot
    {
        Assembly _assembly;
        Type _tGameLogic;
        MethodInfo _mTick;
        MethodInfo _mTouchBegin;
        MethodInfo _mNative2Logic;

        public override void Load(Action cbk)
        {
            WWWLoader loader = new WWWLoader();
            loader.Add("Cfg/cfg0.bin");
            loader.onAllFinish = () => {
                Debug.Log("load dll");
                var www = loader.GetNodeByIdx(0);
                byte[] bytes = www.bytes;
                byte[] dllBytes;
                try
	            {	        
                    // The file may be zlib-compressed or raw. If decompression throws, the bytes
                    // are loaded as they are.
                    dllBytes = Zlib.Decompress(bytes, 0, -1);
	            }
	            catch (Exception)
	            {
		            dllBytes = bytes;
	            }

                _assembly = Assembly.Load(dllBytes);
                _tGameLogic = _assembly.GetType("Game.Logic");
                // Methods are looked up once here and then invoked by reflection on each call.
                // Game.Logic must expose public static Tick and OnTouchBegin with no parameters,
                // and a Native2Logic that takes a Json and returns bool.
                _mTick = _tGameLogic.GetMethod("Tick", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static);
                _mTouchBegin = _tGameLogic.GetMethod("OnTouchBegin", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static);
                _mNative2Logic = _tGameLogic.GetMethod("Native2Logic", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static);
                // The callback fires only after the assembly and methods are ready, so Start can
                // only be called from it or later.
                cbk();
            };
            loader.Begin();
        }

        public override void Start()
        {
            Debug.Log("is dll");
            _tGameLogic.InvokeMember("Start", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, null);
            // Set after Game.Logic.Start returns, so an exception thrown there leaves forwarding
            // disabled.
            logicStarted = true;
        }

        public override void Tick()
        {
            if (!logicStarted)
                return;
            _mTick.Invoke(null, null);
        }

        public override void OnTouchBegin()
        {
            if (!logicStarted)
                return;
            _mTouchBegin.Invoke(null, null);
        }

        public override bool Native2Logic(Json json)
        {
            if (!logicStarted)
                return false;
            // The result is unboxed to bool; true means the hot logic consumed the message.
            return (bool)_mNative2Logic.Invoke(null, new object[] { json });
        }

        public override void Cmd(string str)
        {
            if (!logicStarted)
                return;
            _tGameLogic.InvokeMember("Cmd", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, new object[] { str });
        }
    }
}
