/*
 * Adds two read-only members to each of three client record classes. CalculatedFields returns the
 * instance itself and is excluded from Json.NET serialization. CompanyRef resolves the owning
 * company from CompanyId through Global on every read.
 */
using Newtonsoft.Json;
using Torlatec.Common;
namespace Torlatec.ClientTools.DataModel
{
    public partial class DebtorEmailSetupClient
    {
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }

    }
    public partial class DebtorMessagesClient
    {
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
    }
    public partial class PaymentTermClient
    {
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
    }
}
