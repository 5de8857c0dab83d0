/*
 * Wraps a creditor invoice row for the client and adds read-only views and lookups over the fields
 * it inherits from DCInvoiceClient. Display and foreign key attributes tie each property to a
 * label resource and a referenced table. The few setters write their backing field and then raise
 * a change notification, so bound views refresh. Name, Creditor and OrderGroupRef are resolved on
 * every read through ClientHelper, using the company id with the stored account or order group
 * code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Attributes;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "CreditorInvoice", CanDelete = false, CanUpdate = true, CanInsert = false)]
    public class CreditorInvoiceClient : DCInvoiceClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public override byte __DCType() { return 2; }
        public override Type BaseEntityType() { return typeof(Torlatec.DataModel.CreditorInvoice); }

        /// <summary>
        /// The row id serves as the key here, and Account is also marked as a key.
        /// </summary>
        [Key]
        [NoSQL]
        public int PrimaryKeyId { get { return RowId; } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        [Display(Name = "CAccount", ResourceType = typeof(GLTableText))]
        [Key]
        public string Account { get { return _DCAccount; } }
        [Display (Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount); } }
        [Display(Name = "OrderGroup", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CreditorOrderGroup))]
        public string OrderGroup
        {
            get { return _OrderGroup; }
            set { _OrderGroup = value; NotifyPropertyChanged("OrderGroup"); }
        }
        [Display(Name = "DeliveryAccount", ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        public string DeliveryAccount { get { return _DeliveryAccount; } }
        /// <summary>
        /// The getter prefers the alphanumeric invoice text and falls back to the numeric invoice
        /// number only when that text is null. The setter passes the text to SetInvoice and then
        /// notifies both InvoiceNumber and InvoiceAN, since either may have changed.
        /// </summary>
        [Display(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
        public string InvoiceAN { get { return _InvoiceAN ?? NumberConvert.ToStringNull(_InvoiceNumber); } set { SetInvoice(value); NotifyPropertyChanged("InvoiceNumber"); NotifyPropertyChanged("InvoiceAN"); } }

        [Reporting]
        public CreditorClient Creditor { get { return ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount); } }
        [Reporting]
        public CreditorOrderGroupClient OrderGroupRef { get { return ClientHelper.GetRefClient<CreditorOrderGroupClient>(CompanyId, typeof(Torlatec.DataModel.CreditorOrderGroup), _OrderGroup); } }
        public IEnumerable<CreditorInvoiceLines> InvoiceLines { get; set; }
    }
}
