using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// This class is used to work with Production order lines.
    /// Use <code>Torlatec.API.System.CrudAPI</code> to insert, update, delete multiple orders. 
    /// <example><code>
    /// var debtorOrderClient = new DebtorOrderClient();
    /// "debtorOrderClient.DataSource.Add(debtorOrder)" => adds a debtorOrder (not saved, only added in client cache) 
    /// "debtorOrderClient.DataSource.Remove(debtorOrder)" => removes a debtorOrder (not saved, only added in client cache) 
    /// "crudAPI.Save(debtorOrderClient.DataSource).ConfigureWait(false)" => saves & updates added, removed, updates orders.
    /// </code></example>
    /// </summary>
    public class ProductionOrderLine : DCOrderLine, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Class id for production order lines; must not reuse any id held by the other line types.
        /// </summary>
        public const int CLASS_ID = 206;

        /// <summary>
        /// Marks the line as a production line, the value shared code uses to tell it from sales
        /// and purchase lines on the same base.
        /// </summary>
        public override byte __DCType() { return (byte)DCType.Production; }

        /// <summary>
        /// Returns the concrete production line type rather than the base.
        /// </summary>
        public Type BaseEntityType() { return typeof(ProductionOrderLine); }

        /// <summary>
        /// Header type is ProductionOrder; must agree with the production document kind above.
        /// </summary>
        public Type GetMaster() { return typeof(ProductionOrder); }
    }
}
