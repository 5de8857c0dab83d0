using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// This class is used to work with Creditor order lines.
    /// Use <code>Torlatec.API.System.CrudAPI</code> to insert, update, delete multiple orders. 
    /// <example><code>
    /// var crOrderClient = new CreditorOrderClient();
    /// "crOrderClient.DataSource.Add(crOrder)" => adds a crOrder (not saved, only added in client cache) 
    /// "crOrderClient.DataSource.Remove(crOrder)" => removes a crOrder (not saved, only added in client cache) 
    /// "crudAPI.Save(crOrderClient.DataSource).ConfigureWait(false)" => saves & updates added, removed, updates orders.
    /// </code></example>
    /// </summary>
    public class CreditorOrderLine : DCOrderLine, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Class id for creditor order lines; sits between the debtor order and offer ids and must
        /// stay unique among line types.
        /// </summary>
        public const int CLASS_ID = 75;

        /// <summary>
        /// Marks the line as belonging to a creditor order, separating purchasing lines from the
        /// debtor kinds sharing this base.
        /// </summary>
        public override byte __DCType() { return (byte)DCType.CreditorOrder; }

        /// <summary>
        /// Returns the concrete creditor line type, not the shared order-line base.
        /// </summary>
        public Type BaseEntityType() { return typeof(CreditorOrderLine); }

        /// <summary>
        /// Header type is CreditorOrder; keep paired with the document kind above.
        /// </summary>
        public Type GetMaster() { return typeof(CreditorOrder); }
    }
}
