using System.Resources;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Properties
{
    /// <summary>
    /// Access to the texts in Properties/Resources.resx (written by hand). The keys carry a
    /// language prefix, see CommunicatorClass.GetText.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("Cyvevia.Utils.Foretagsplatsen.Communication.Properties.Resources",
                        typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }
    }
}
