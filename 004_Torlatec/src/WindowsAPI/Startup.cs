/*
 * Runs one-time process startup. OnLoad initializes the common layer and then the client helpers,
 * on its first call only; OnRun only records that it ran.
 */
using System.Windows;

namespace Torlatec.WindowsAPI
{
    public static class Startup
    {
        static bool OnLoadCalled, OnRunCalled;
        public static void OnLoad()
        {
            if (OnLoadCalled)
                return;
            OnLoadCalled = true;

            Common.Startup.OnLoad();

            Torlatec.ClientTools.DataModel.ClientHelper.Init();
        }
        public static void OnRun()
        {
            if (OnRunCalled)
                return;
            OnRunCalled = true;
        }
    }
}
