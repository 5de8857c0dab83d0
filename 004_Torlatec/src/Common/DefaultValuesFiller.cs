using Torlatec.API.Service;

namespace Torlatec.Common
{
    /// <summary>
    /// Context handed to records that fill in their own default values when they are created or
    /// imported.
    /// </summary>
    public class DefaultValuesFiller
    {
        public readonly BaseAPI api;

        public DefaultValuesFiller(BaseAPI api)
        {
            this.api = api;
        }
    }

    /// <summary>
    /// A record that sets default values: OnInit when it is created, PostImport after its fields
    /// were imported.
    /// </summary>
    public interface IDefaultValues
    {
        void OnInit(DefaultValuesFiller parm);
        void PostImport(DefaultValuesFiller parm);
    }
}
