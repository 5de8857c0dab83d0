/*
 * Read-only client view of a creditor ledger transaction: ClientTable forbids insert, update and
 * delete, and every value comes from inherited DCTrans fields. Name and both CreditorClient
 * references resolve account codes through ClientHelper against the company's Creditor table.
 * __DCType returns 2, where the debtor view returns 1.
 */
using System;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools.Util;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "CreditorTransactions", CanDelete = false, CanUpdate = false, CanInsert = false)]
    public class CreditorTransClient : DCTransClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public Type BaseEntityType() { return typeof(CreditorTrans); }
        public override byte __DCType() { return 2; }

        [Display(Name = nameof(FromDebtor), ResourceType = typeof(DCTransText))]
        [NoSQL]
        public bool FromDebtor { get { return Creditor._D2CAccount != null && !_FromCreditor; } }

        [Display(Name = "CAccount", ResourceType = typeof(DCTransText))]
        [Key]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        public string Account { get { return _Account; } }

        [Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
        public string Name { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Creditor), _Account); } }

        [Display(Name = nameof(DeliveryAccount), ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        public string DeliveryAccount { get { return _DeliveryAccount; } }

        [Reporting]
        public CreditorClient Creditor { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), _Account); } }

        [Reporting]
        public CreditorClient DeliveryAccountRef { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), _DeliveryAccount); } }
    }
}
