using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// This class is used to work with Debtor offer lines.
    /// Use <code>Torlatec.API.System.CrudAPI</code> to insert, update, delete multiple orders. 
    /// <example><code>
    /// var debtorOrderClient = new DebtorOrderClient();
    /// "debtorOrderClient.DataSource.Add(debtorOrder)" => adds a debtorOrder (not saved, only added in client cache) 
    /// "debtorOrderClient.DataSource.Remove(debtorOrder)" => removes a debtorOrder (not saved, only added in client cache) 
    /// "crudAPI.Save(debtorOrderClient.DataSource).ConfigureWait(false)" => saves & updates added, removed, updates orders.
    /// </code></example>
    /// </summary>
    public class DebtorOfferLine : DCOrderLine, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Class id for debtor offer lines, distinct from the order line id so the two kinds are
        /// never confused although they share a base.
        /// </summary>
        public const int CLASS_ID = 76;

        /// <summary>
        /// Marks the line as an offer line; the rest of this class mirrors debtor order lines, so
        /// this value is what separates them.
        /// </summary>
        public override byte __DCType() { return (byte)DCType.Offer; }

        /// <summary>
        /// Returns the concrete offer line type rather than the shared order-line base.
        /// </summary>
        public Type BaseEntityType() { return typeof(DebtorOfferLine); }

        /// <summary>
        /// Offer lines hang under DebtorOffer, not DebtorOrder, despite the order wording in the
        /// summary.
        /// </summary>
        public Type GetMaster() { return typeof(DebtorOffer); }
    }
}
