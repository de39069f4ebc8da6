/*
 * Bridges commands between the game logic and the native platform; each command is a JSON object
 * whose cmd field names it. On construction, each instance uses reflection to collect its public
 * methods that take one Json and return a String, and these act as local commands. Create always
 * builds the Android variant, which runs a matching local command and otherwise calls into Java;
 * the other variant answers only local commands and reports fixed version data. GetVersionInfo
 * must run before HasCmd, since it fills the list HasCmd checks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Shell
{
    public class Sdk
    {
        /// <summary>
        /// Local commands keyed by method name, filled once by reflection; this includes inherited
        /// ones such as SC_Test1 and SC_Test2.
        /// </summary>
        protected Dictionary<string, MethodInfo> _dic = new Dictionary<string, MethodInfo>();
        /// <summary>
        /// Command names collected by GetVersionInfo; empty until it runs.
        /// </summary>
        protected List<string> _lstCmds = new List<string>();
        public Sdk()
        {
            InitAllFunc();
        }

        public static Sdk Create()
        {
            return new SdkAndroid();
        }

        /// <summary>
        /// Uses the runtime type, so subclass methods are included. Two qualifying methods with the
        /// same name would make Dictionary.Add throw.
        /// </summary>
        protected void InitAllFunc()
        {
            Type type = this.GetType();
            MethodInfo[] array = type.GetMethods();
            foreach (var mi in array)
            {
                var p = mi.GetParameters();
                if (p.Length != 1)
                {
                    continue;
                }
                var arg = p[0];
                if (arg.ParameterType != typeof(Json) || mi.ReturnType != typeof(String))
                {
                    continue;
                }
                _dic.Add(mi.Name, mi);
            }
        }
        
        public bool HasCmd(String cmd)
        {
            return _lstCmds.Contains(cmd);
        }

        public virtual String Logic2Native(string str)
        {
            return string.Empty;
        }

        /// <summary>
        /// Handles nativeOK and LogError sent from native code and returns false for any other cmd.
        /// </summary>
        public virtual bool Native2Logic(Json json)
        {
            string cmd = json.GetStr("cmd", String.Empty);
            if (cmd == "nativeOK")
            {
                Framework.s_framework.NativeOk();
                return true;
            }
            else
            if (cmd == "LogError")
            {
                string msg = json.GetStr("msg", String.Empty);
                Debug.LogError(msg);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks native code for its version JSON, then appends every local command name to its cmds
        /// list. Example: native cmds "pay,login" plus two local methods gives four names. The
        /// combined list also replaces _lstCmds.
        /// </summary>
        public virtual Json GetVersionInfo()
        {
            Json ret = new Json();
            ret.SetStr("cmd", "getVersionInfo");
            var str = this.Logic2Native(ret.Dump());
                
            Json json = new Json();
            json.Init(str);
            String cmds = json.GetStr("cmds", String.Empty);
            if (_dic.Count > 0)
            {
                foreach (var it in _dic)
                {
                    if (cmds != String.Empty)
                    {
                        cmds += ",";
                    }
                    cmds += it.Key;
                }
                json.SetStr("cmds", cmds);
            }
            _lstCmds = StrArray(cmds, ",");

            return json;
        }
        /// <summary>
        /// Splits on the first character of separator only; an empty string gives an empty list
        /// rather than one empty entry.
        /// </summary>
        protected List<string> StrArray(string str, string separator)
        {
            List<string> ret = new List<string>();
            if (str == String.Empty)
            {
                return ret;
            }
            var arr = str.Split(separator[0]);
            for (int i = 0, imax = arr.Length; i < imax; ++i )
            {
                ret.Add(arr[i]);
            }
            return ret;
        }

        public String SC_Test1(Json json)
        {
            Debug.Log("SC_Test1");
            return "SC_Test1";
        }
        public String SC_Test2(Json json)
        {
            Debug.Log("SC_Test2");
            return string.Empty;
        }
}


    public class SdkAndroid : Sdk
    {
        public SdkAndroid() : base ()
        {
            
        }

        /// <summary>
        /// A matching local method wins. Anything else, including getVersionInfo, goes to the
        /// static logic2Native method of a Java class, and that reply is logged and returned.
        /// </summary>
        public override String Logic2Native(string str)
        {
            Json json = new Json();
            json.Init(str);
            String cmd = json.GetStr("cmd", String.Empty);

            MethodInfo mi;
            _dic.TryGetValue(cmd, out mi);
            if (mi == null)
            {
                AndroidJavaObject ajo = new AndroidJavaObject("com.ld.imp.SDKImp");
                var ret = ajo.CallStatic<string>("logic2Native", str);
                Debug.Log("ret " + ret);
                return ret;
            }
            else
            {
                return (string)mi.Invoke(this, new object[] { json });
            }
        }
    }

    /*
     * 在 SdkOrgin 里面定义的方法，会被自动附加到lua调用native的方法序列中
     */
    public class SdkOrgin : Sdk
    {
        public SdkOrgin() : base ()
        {
        }

       

        /// <summary>
        /// Unknown commands return an empty string here instead of reaching native code.
        /// </summary>
        public override String Logic2Native(string str)
        {
            Json json = new Json();
            json.Init(str);
            String cmd = json.GetStr("cmd", String.Empty);

            MethodInfo mi;
            _dic.TryGetValue(cmd, out mi);
            if( mi == null)
            {
                return string.Empty;
            }
            return (string)mi.Invoke(this, new object[]{json});
        }

        /// <summary>
        /// Builds fixed values instead of asking native code. Because cmds starts empty, it ends up
        /// holding only local command names such as SC_Test1, SC_Test2 and SC_Test3.
        /// </summary>
        public override Json GetVersionInfo()
        {
            Json json = new Json();

            json.SetInt("clientType", 100);
            json.SetInt("clientIdx", 1);
            json.SetInt("packId", 0);
            json.SetStr("bundleId", "game.pc");
            json.SetStr("gameName", "GamePC");
			json.SetStr("rootCvm", "https://config.example/p5/cvm/route");
            json.SetStr("logo", String.Empty);
            json.SetStr("cmds", String.Empty);



            if (_dic.Count > 0)
            {
                String cmds = json.GetStr("cmds", String.Empty);
                foreach(var it in _dic)
                {
                    if (cmds != String.Empty)
                    {
                        cmds += ","; 
                    }
                    cmds += it.Key;
                }
                json.SetStr("cmds", cmds);
            }
            _lstCmds = StrArray(json.GetStr("cmds", String.Empty), ",");

            return json;
        }

        public String SC_Test3(Json json)
        {
            return  string.Empty;
        }
    }
}
