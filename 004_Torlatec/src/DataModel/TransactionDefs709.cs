/*
 * Declares the creditor and debtor delivery note line types. They differ only in the account type
 * byte each returns (2 for creditor, 1 for debtor) and the type each reports as its base entity.
 */
using System;
using System.Web.Script.Serialization;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.API.System;

namespace Torlatec.DataModel
{
    public class CreditorDeliveryNoteLine : DCDeliveryNoteLine, TorlatecStreamableEntity
    {
        public override byte __DCType() { return 2; }
        public Type BaseEntityType() { return typeof(CreditorDeliveryNoteLine); }
    }
    public class DebtorDeliveryNoteLine : DCDeliveryNoteLine, TorlatecStreamableEntity
    {
        public override byte __DCType() { return 1; }
        public Type BaseEntityType() { return typeof(DebtorDeliveryNoteLine); }
    }
}
