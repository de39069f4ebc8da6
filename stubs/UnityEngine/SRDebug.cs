// Stand-in for the SRDebugger debug panel: Init creates the (hidden) panel service; the panel
// itself is not drawn here.
using System;

public delegate void SROptionsPropertyChanged(object sender, string propertyName);

public static class SRDebug
{
    public static DebugService Instance { get; private set; }

    public static void Init()
    {
        Instance = new DebugService();
    }

    public class DebugService
    {
        public void DestroyDebugPanel()
        {
            Console.WriteLine("SRDebug: panel closed");
        }
    }
}
