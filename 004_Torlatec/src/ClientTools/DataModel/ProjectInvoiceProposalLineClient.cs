/*
 * Concrete order line for project invoice proposals. It fixes the row type, the base entity, the
 * master client type and RefMaster, and it converts the proposal number between its integer
 * backing field and the string key. OrderNumber and Order accept either the stored number or the
 * master row id. Setting OrderNumber also records the master's row id when a proposal with that
 * number is found.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Controls;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "ProjectInvoiceProposalLine")]
    public class ProjectInvoiceProposalLineClient : DebtorCommonOrderLineClient, TorlatecChildEntity
    {
        /// <summary>
        /// Gets the row type
        /// </summary> 
        public override byte __DCType() { return 6; }

        /// <summary>
        /// Gets base entity type
        /// </summary>
        public Type BaseEntityType() { return typeof(Torlatec.DataModel.ProjectInvoiceProposalLine); }

        /// <summary>
        /// Gets the master table
        /// </summary>
        public Type GetMaster() { return typeof(ProjectInvoiceProposalClient); }

        /// <summary>
        /// The inherited Name and Account properties use this type to look up the owning proposal.
        /// </summary>
        public override Type RefMaster() { return typeof(ProjectInvoiceProposal); }

        /// <summary>
        /// Gets or sets order number
        /// </summary>
        [Display(Name = "OrderNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        [ForeignKey(ForeignKeyTable=typeof(ProjectInvoiceProposal))]
        public string OrderNumber
        {
            get
            {
                int ordRowId = OrderRowId;
                // A stored number always wins; the number is also used when there is no row id at
                // all.
                if (ordRowId == 0 || _OrderNumber != 0)
                {
                    var num = _OrderNumber;
                    return NumberConvert.ToString(num);
                }
                // Reached only with a zero number and a known row id, so the key is read from the
                // proposal record.
                if (ordRowId != 0)
                    return ClientHelper.GetKey(CompanyId, typeof(ProjectInvoiceProposal), ordRowId);
                return null;
            }
            set
            {
                // The string key is parsed into the integer backing field, which the getters above
                // prefer.
                _OrderNumber = (int)NumberConvert.ToInt(value);
                NotifyPropertyChanged("OrderNumber");
                NotifyPropertyChanged("Name");
                // The row id is updated only when the lookup succeeds; an unknown number leaves
                // the previous _OrderRowId in place.
                IdKey rowId = ClientHelper.GetRef(CompanyId, typeof(ProjectInvoiceProposal), value);
                if (rowId != null)
                    _OrderRowId = rowId.RowId;
            }
        }

        /// <summary>
        /// Gets order number
        /// </summary>
        public int OrderNumberOrg
        {
            get
            {
                // With no stored number, this falls back to parsing the OrderNumber getter, which
                // then reads the key through the row id.
                if (_OrderNumber == 0)
                    return (int)NumberConvert.ToInt(OrderNumber);
                return _OrderNumber;
            }
        }

        /// <summary>
        /// Gets order
        /// </summary>
        [Reporting]
        public ProjectInvoiceProposalClient Order
        {
            get
            {
                int ordRowId = OrderRowId;
                // As in the inherited Name, the row id is tried before the number, and null is
                // returned when neither is set.
                if (ordRowId != 0)
                    return ClientHelper.GetRefClient<ProjectInvoiceProposalClient>(CompanyId, typeof(ProjectInvoiceProposal), ordRowId);
                else if (_OrderNumber != 0)
                    return ClientHelper.GetRefClient<ProjectInvoiceProposalClient>(CompanyId, typeof(ProjectInvoiceProposal), NumberConvert.ToString(_OrderNumber));
                return null;
            }
        }
    }
}
