/*
 * Read-only client views of debtor ledger transactions. They mirror the creditor view but resolve
 * accounts against the Debtor table, and __DCType returns 1. DebtorTransClientTotal extends a
 * debtor row with total, open-amount and overdue columns plus two link columns. The class never
 * computes its total and overdue values: they sit in public fields that the code building the rows
 * must fill.
 */
using System;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools.Util;
using Torlatec.API.System;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "DebtorTransactions", CanDelete = false, CanUpdate = false, CanInsert = false)]
    public class DebtorTransClient : DCTransClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public Type BaseEntityType() { return typeof(DebtorTrans); }
        public override byte __DCType() { return 1; }

        [Display(Name = "DAccount", ResourceType = typeof(DCTransText))]
        [Key]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        public string Account { get { return _Account; } }

        [Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
        public string Name { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Debtor), _Account); } }

        [Display(Name = nameof(DeliveryAccount), ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        public string DeliveryAccount { get { return _DeliveryAccount; } }

        public Guid InvoiceGuid { get { return _InvoiceGuid; } }

        [Display(Name = nameof(FromCreditor), ResourceType = typeof(DCTransText))]
        [NoSQL]
        public bool FromCreditor { get { return _FromCreditor; } }

        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Torlatec.DataModel.Debtor), _Account); } }

        [Reporting]
        public DebtorClient DeliveryAccountRef { get { return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Torlatec.DataModel.Debtor), _DeliveryAccount); } }
    }

    public class DebtorTransClientTotal : DebtorTransClient
    {
        /// <summary>
        /// Public so the code that builds total rows can fill them; the matching properties are
        /// read-only.
        /// </summary>
        public double _SumAmount;
        public double _SumAmountCur;
        public double _OverDue;
        public double _OverDueCur;

        [Display(Name = "Total", ResourceType = typeof(GLDailyJournalText))]
        public double SumAmount { get { return _SumAmount; } }

        [Display(Name = "TotalCur", ResourceType = typeof(GLDailyJournalText))]
        public double SumAmountCur { get { return _SumAmountCur; } }

        [Display(Name = nameof(DueDate), ResourceType = typeof(DCTransText))]
        public DateTime DueDate { get { return _DueDate; } }

        [Display(Name = nameof(DCTransText.Remaining), ResourceType = typeof(DCTransText)), Torlatec.Common.NoSQL]
        public double AmountOpen { get { return _AmountOpen; } }

        [Display(Name = nameof(DCTransText.OverDue), ResourceType = typeof(DCTransText)), NoSQL]
        public double OverDue { get { return _OverDue; } }

        [Display(Name = nameof(DCTransText.RemainingCur), ResourceType = typeof(DCTransText)), Torlatec.Common.NoSQL]
        public double AmountOpenCur { get { return _AmountOpenCur; } }

        [Display(Name = nameof(DCTransText.OverDueCur), ResourceType = typeof(DCTransText)), NoSQL]
        public double OverDueCur { get { return _OverDueCur; } }

        [Display(Name = nameof(ViewInvoiceLink), ResourceType = typeof(DCTransText))]
        public string ViewInvoiceLink { get { return _ViewInvoiceLink(); } }

        [Display(Name = nameof(MobilePayLink), ResourceType = typeof(DCTransText))]
        public string MobilePayLink { get { return _MobilePayLink(); } }

    }
}
