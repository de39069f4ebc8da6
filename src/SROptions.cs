/*
 * Exposes read-only build and version values and a set of debug actions through one shared
 * instance, with members grouped by Category. Numeric and string values come from
 * Framework.s_version and fall back to 0 or an empty string until it exists. Actions forward named
 * commands to Framework.s_hot, change stored flags, clear caches or quit the application, and most
 * of them close the debug panel through SRDebug. The nested attributes carry range, step, sort and
 * display-name data for properties and methods.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using Shell;

public class SROptions
{
    /// <summary>
    /// Created once when the class is first used; Current always returns this instance.
    /// </summary>
    private static readonly SROptions _current = new SROptions();
    public static SROptions Current
    {
        get { return SROptions._current; }
    }

    [Category("Info")]
    public int clientType
    {
        get { return this.GetVersionInt("clientType"); }
    }

    [Category("Info")]
    public int clientIdx
    {
        get { return this.GetVersionInt("clientIdx"); }
    }

    [Category("Info")]
    public int packId
    {
        get { return this.GetVersionInt("packId"); }
    }

    [Category("Info")]
    public int skipMaintain
    {
        get { return this.GetVersionInt("skipMaintain"); }
    }


    [Category("Info")]
    public string bundleId
    {
        get { return this.GetVersionStr("bundleId"); }
    }
    [Category("Info")]
    public string rootCvm
    {
        get { return this.GetVersionStr("rootCvm"); }
    }
    [Category("Info")]
    public string cvm
    {
        get { return this.GetVersionStr("cvm"); }
    }
    [Category("Info")]
    public string cdn
    {
        get { return this.GetVersionStr("cdn"); }
    }

    /// <summary>
    /// Read from Unity's SystemInfo rather than from the version data.
    /// </summary>
    [Category("Info")]
    public string uniqueId
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }
    /// <summary>
    /// Returns 0 while Framework.s_version is null and also 0 for a missing key, so callers cannot
    /// tell an unset value from zero.
    /// </summary>
    int GetVersionInt(string name)
    {
        if (Framework.s_version == null)
        {
            return 0;
        }
        return Framework.s_version.GetInt(name, 0);
    }
    /// <summary>
    /// Same fallback as GetVersionInt, but with an empty string.
    /// </summary>
    string GetVersionStr(string name)
    {
        if (Framework.s_version == null)
        {
            return String.Empty;
        }
        return Framework.s_version.GetStr(name, String.Empty);
    }

    [Category("Func")]
    public void TestServer()
    {
        Framework.s_hot.Cmd("TestServer");
        SRDebug.Instance.DestroyDebugPanel();
    }

    [Category("Func")]
    public void Restart()
    {
        SRDebug.Instance.DestroyDebugPanel();
        Framework.s_hot.Cmd("Restart");
    }

    /// <summary>
    /// Toggles between 0 and 1: 0 gives 1, 1 gives 0, and any other value, such as 5, gives 0. The
    /// value is read from the version data but stored through ShellData, and then the application
    /// quits.
    /// </summary>
    [Category("Func")]
    public void SwitchClientIdx()
    {
        int idx = this.clientIdx;
        idx = (idx + 1) % 2;
        ShellData.SetInt("clientIdx", idx);
        SRDebug.Instance.DestroyDebugPanel();
        
		UnityEngine.Application.Quit();
    }
    /// <summary>
    /// Flips skipMaintain the same way, but writes straight back into Framework.s_version and keeps
    /// the application running.
    /// </summary>
    [Category("Func")]
    public void SwitchSkipMaintain()
    {
        int skip = this.skipMaintain;
        skip = (skip + 1) % 2;
        Framework.s_version.SetInt("skipMaintain", skip);
        SRDebug.Instance.DestroyDebugPanel();
    }
    /// <summary>
    /// Toggles an FpsMB component on the root object named Global: it adds one if absent, destroys
    /// it if present, and does nothing if that object is missing.
    /// </summary>
    [Category("Func")]
    public void ShowFps()
    {
        GameObject go = GameObject.Find("/Global");
        if (go == null)
        {
            return;
        }
        FpsMB fps = go.GetComponent<FpsMB>();
        if (fps == null)
        {
            go.AddComponent<FpsMB>();
        }
        else
        {
            GameObject.Destroy(fps);
        }
    }
    /// <summary>
    /// Quits after clearing, unlike the ClearCache command in GoGo, which leaves the application
    /// running.
    /// </summary>
    [Category("Func")]
    public void ClearCache()
    {
        Framework.ClearAllCache();
        SRDebug.Instance.DestroyDebugPanel();
        UnityEngine.Application.Quit();
    }
    [Category("Func")]
    public void Settings()
    {
        SRDebug.Instance.DestroyDebugPanel();
        Framework.s_hot.Cmd("Settings");
    }

    [Category("Func")]
    public void DumpAsset()
    {
        Framework.s_hot.Cmd("DumpAsset");
    }

    [Category("Cmd")]
    public string cmd
    {
        get;
        set;
    }
    /// <summary>
    /// Runs the text in cmd, split on commas. "Debug,0" or "Debug,1" stores the debug flag. A
    /// non-number parses to 0, so "Debug,x" stores 0, while "Debug,2" or a bare "Debug" does
    /// nothing. Any other first word sends the whole original string, commas included, to
    /// Framework.s_hot.Cmd.
    /// </summary>
    [Category("Cmd")]
    public void GoGo()
    {
        if (String.IsNullOrEmpty(cmd))
        {
            return;
        }
        String[] arr = cmd.Split(',');
        switch( arr[0] )
        {
            case "Debug":
                if( arr.Length >= 2)
                {
                    int idx;
                    int.TryParse(arr[1], out idx);
                    if (idx == 0 || idx == 1)
                    {
                        ShellData.SetInt("debug", idx);
                        SRDebug.Instance.DestroyDebugPanel();
                    }
                }
                break;
            case "ClearCache":
                Framework.ClearAllCache();
                SRDebug.Instance.DestroyDebugPanel();
                break;
            default:
                Framework.s_hot.Cmd(cmd);
                break;
        }
    }

    #region PropertyChanged

    /// <summary>
    /// Event representing a change in any property value.
    /// </summary>
    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Called when a property has changed.
    /// </summary>
    /// <param name="propertyName"> name of the property that has changed. </param>
    public void OnPropertyChanged(String propertyName)
    {
        // Raises the event only when there are subscribers, avoiding a null invocation.
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, propertyName);
        }
    }

    #endregion

    #region Attributes

    /// <summary>
    /// An attribute that specifies the minimum and maximum values for a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        /// <summary>
        /// Maximal value.
        /// </summary>
        public readonly double Max;

        /// <summary>
        /// Minimal value.
        /// </summary>
        public readonly double Min;

        /// <summary>
        /// Constructs a NumberRange.
        /// </summary>
        /// <param name="min"> Minimal value. </param>
        /// <param name="max"> Maximum value. </param>
        public NumberRangeAttribute(double min, double max)
        {
            this.Min = min;
            this.Max = max;
        }
    }

    /// <summary>
    /// An attribute that marks a property as being incremental
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        /// <summary>
        /// Step size between allowed values.
        /// </summary>
        public readonly double Increment;

        /// <summary>
        /// Construct an Incremental Attribute
        /// </summary>
        /// <param name="increment"> Size of increments. </param>
        public IncrementAttribute(double increment)
        {
            this.Increment = increment;
        }
    }

    /// <summary>
    /// Specifies the display priority of a property or method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class SortAttribute : Attribute
    {
        /// <summary>
        /// Display priority passed to the constructor.
        /// </summary>
        public readonly int SortPriority;

        /// <summary>
        /// Constructs a SortAttribute
        /// </summary>
        /// <param name="priority"> Priority value. </param>
        public SortAttribute(int priority)
        {
            this.SortPriority = priority;
        }
    }

    /// <summary>
    /// Defines a different name for a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class DisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Name shown instead of the member's own name.
        /// </summary>
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            this.Name = name;
        }
    }

    #endregion
}
