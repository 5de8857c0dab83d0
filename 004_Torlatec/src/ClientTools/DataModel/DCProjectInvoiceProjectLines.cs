/*
 * Holds a comparer for project order lines and a client view of project invoice lines that find
 * their parent invoice proposal through OrderRowId.
 */
using System.Collections.Generic;
using static Torlatec.ClientTools.Localization;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    public class DCProjectOrderLineSort : System.Collections.IComparer
    {
        /// <summary>
        /// Sorts by _LineNumber ascending and breaks ties by the difference of RowId. For example,
        /// two lines both numbered 10 with RowIds 7 and 3 give 4, so RowId 3 comes first.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            DCOrderProjectLine x = (DCOrderProjectLine)_x, y = (DCOrderProjectLine)_y;

            if (x._LineNumber > y._LineNumber)
                return 1;
            if (x._LineNumber < y._LineNumber)
                return -1;
            return x.RowId - y.RowId;
        }
    }

    public class ProjectInvoiceProjectLineClient : ProjectInvoiceProjectLine, INotifyPropertyChanged
    {
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name
        {
            get
            {
                // An OrderRowId of 0 means there is no parent proposal, so the method returns null
                // without a lookup.
                return OrderRowId != 0 ? ClientHelper.GetName(CompanyId, typeof(ProjectInvoiceProposal), OrderRowId) : null;
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [NoSQL]
        public string Account
        {
            get
            {
               if (OrderRowId != 0)
                {
                    // If the fetched record is not a DCOrder, the as cast yields null and the
                    // account comes back null.
                    var order = ClientHelper.GetRef(CompanyId, typeof(ProjectInvoiceProposal), OrderRowId) as DCOrder;
                    return order?._DCAccount;
                }
                return null;
            }
        }
        [Reporting]
        public ProjectInvoiceProposalClient Order
        {
            get
            {
                // The same zero guard as Name, so reports get null instead of a lookup with key 0.
                if (OrderRowId != 0)
                {
                    var order = ClientHelper.GetRefClient<ProjectInvoiceProposalClient>(CompanyId, typeof(ProjectInvoiceProposal), OrderRowId);
                    return order;
                }
                return null;
            }
        }
    }
}
