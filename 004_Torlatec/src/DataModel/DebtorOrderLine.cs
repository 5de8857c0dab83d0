using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// This class is used to work with Debtor order lines.
    /// Use <code>Torlatec.API.System.CrudAPI</code> to insert, update, delete multiple orders. 
    /// <example><code>
    /// var debtorOrderClient = new DebtorOrderClient();
    /// "debtorOrderClient.DataSource.Add(debtorOrder)" => adds a debtorOrder (not saved, only added in client cache) 
    /// "debtorOrderClient.DataSource.Remove(debtorOrder)" => removes a debtorOrder (not saved, only added in client cache) 
    /// "crudAPI.Save(debtorOrderClient.DataSource).ConfigureWait(false)" => saves & updates added, removed, updates orders.
    /// </code></example>
    /// </summary>
    public class DebtorOrderLine : DCOrderLine, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Class id for this line type; each line type shown has its own value, so changing it
        /// would make this type collide with or lose its identity among the others.
        /// </summary>
        public const int CLASS_ID = 74;

        /// <summary>
        /// Reports the document kind as a byte so shared order-line code can tell order lines apart
        /// from offer, creditor and production lines.
        /// </summary>
        public override byte __DCType() { return (byte) DCType.Order; }

        /// <summary>
        /// Returns this exact type, not the shared base, so callers work with debtor order lines
        /// specifically.
        /// </summary>
        public Type BaseEntityType() { return typeof(DebtorOrderLine); }

        /// <summary>
        /// Header type these lines belong to; must stay paired with DebtorOrder.
        /// </summary>
        public Type GetMaster() { return typeof(DebtorOrder); }
    }
}
