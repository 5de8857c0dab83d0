using Torlatec.Common.Utility;

namespace Torlatec.Common
{
    /// <summary>
    /// Prepares the shared pools of the common library. Runs once; later calls return at once.
    /// </summary>
    public static class Startup
    {
        static bool loaded;
        static readonly object lockObj = new object();

        public static void OnLoad()
        {
            lock (lockObj)
            {
                if (loaded)
                    return;
                ReuseBuffer.Init();
                StringBuilderReuse.Init();
                loaded = true;
            }
        }
    }
}
