using System;
using System.Collections.Generic;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// This class is used to work with Project invoice proposal lines.
    /// Use <code>Torlatec.API.System.CrudAPI</code> to insert, update, delete multiple orders. 
    /// <example><code>
    /// var debtorOrderClient = new DebtorOrderClient();
    /// "debtorOrderClient.DataSource.Add(debtorOrder)" => adds a debtorOrder (not saved, only added in client cache) 
    /// "debtorOrderClient.DataSource.Remove(debtorOrder)" => removes a debtorOrder (not saved, only added in client cache) 
    /// "crudAPI.Save(debtorOrderClient.DataSource).ConfigureWait(false)" => saves & updates added, removed, updates orders.
    /// </code></example>
    /// </summary>
    public class ProjectInvoiceProposalLine : DCOrderLine, TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Class id for project invoice proposal lines; kept unique so this type is never mistaken
        /// for another line type.
        /// </summary>
        public const int CLASS_ID = 209;

        /// <summary>
        /// Marks the line as a project invoice proposal line; this value is the only thing besides
        /// the types that separates it from debtor order lines.
        /// </summary>
        public override byte __DCType() { return (byte)DCType.ProjectInvoiceProposal; }

        /// <summary>
        /// Returns the concrete proposal line type rather than the shared base.
        /// </summary>
        public Type BaseEntityType() { return typeof(ProjectInvoiceProposalLine); }

        /// <summary>
        /// Header type is ProjectInvoiceProposal; keep paired with the document kind above.
        /// </summary>
        public Type GetMaster() { return typeof(ProjectInvoiceProposal); }
    }
}
