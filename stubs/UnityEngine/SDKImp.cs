// Stand-in for the native SDK (com.ld.imp.SDKImp, reached through AndroidJavaObject):
// getVersionInfo answers from environment settings, unityOK answers nativeOK to /Global.
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace com.ld.imp
{
    /// <summary>
    /// Answers JSON commands by cmd: getVersionInfo builds settings from environment variables or
    /// defaults, unityOK messages /Global with nativeOK, others return empty.
    /// </summary>
    public static class SDKImp
    {
        public static string logic2Native(string json)
        {
            Console.WriteLine("SDKImp.logic2Native " + json);
            string cmd = (string)JsonNode.Parse(json)["cmd"];
            if (cmd == "getVersionInfo")
            {
                JsonObject info = new JsonObject();
                info["clientType"] = int.Parse(Env("CLIENT_TYPE", "1"));
                info["clientIdx"] = int.Parse(Env("CLIENT_IDX", "0"));
                info["packId"] = int.Parse(Env("PACK_ID", "0"));
                info["bundleId"] = Env("BUNDLE_ID", "com.example.game");
                info["rootCvm"] = Env("ROOT_CVM", string.Empty);
                info["cmds"] = "getVersionInfo,unityOK";
                return info.ToJsonString();
            }
            if (cmd == "unityOK")
            {
                GameObject.Find("/Global").SendMessage("Native2Logic", "{\"cmd\":\"nativeOK\"}");
                return string.Empty;
            }
            return string.Empty;
        }

        static string Env(string name, string def)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? def : v;
        }
    }
}
