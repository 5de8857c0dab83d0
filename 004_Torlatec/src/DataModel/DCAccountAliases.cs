/*
 * Adds two read-only shortcuts that JSON ignores: Balance returns the current balance and Address
 * returns only the first address line.
 */
using Newtonsoft.Json;
namespace Torlatec.DataModel
{
    using Torlatec.Common;
    using Torlatec.Script;
    using Torlatec.API.GeneralLedger;
    using Torlatec.API.Service;
    using Torlatec.Common.Attributes;





    public abstract partial class DCAccount : TorlatecStreamableEntity, ITableFieldData
    {
		[JsonIgnore]
        public double Balance { get { return _CurBalance; } }
        [JsonIgnore]
        public string Address { get { return _Address1; } }
    }
}
