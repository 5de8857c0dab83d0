/*
 * Client row for an open creditor item built on DCTransOpenClient. Account and delivery account
 * are read through the linked Trans record, while payment method, payment id, SWIFT, VAT, payment
 * format and used cash discount are editable and raise PropertyChanged. The constructor points
 * Trans at one shared empty CreditorTrans, so those reads have a record to use before a real
 * transaction is attached. The reference properties look up creditor and payment-format rows by
 * code through ClientHelper.
 */
using System;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.ClientTools.Util;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "OpenTrans", CanDelete = false, CanUpdate = false, CanInsert = false)]
    public class CreditorTransOpenClient : DCTransOpenClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public Type BaseEntityType() { return typeof(CreditorTransOpen); }
        public override byte __DCType() { return 2; }

        /// <summary>
        /// Every instance starts with Trans set to the same lazily created CreditorTrans, so
        /// Account, DeliveryAccount and FromDebtor do not dereference a null Trans.
        /// </summary>
        public CreditorTransOpenClient()
        {
            if (empty == null)
                empty = new CreditorTrans();
            Trans = empty;
        }

        /// <summary>
        /// Static, so the first instance constructed creates the placeholder and every later
        /// instance shares it.
        /// </summary>
        static CreditorTrans empty;

        [Display(Name = "CAccount", ResourceType = typeof(DCTransText))]
        [Key]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        public string Account { get { return Trans._Account; } }

        [Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
        public string Name { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Creditor), Account); } }

        [AppEnum(EnumName = "PaymentMethod"), Display(Name = "PayType", ResourceType = typeof(DCAccountText))]
        public string PaymentMethod
        {
            // Casts the stored PaymentTypes value to its index and returns the matching name from
            // AppEnums.PaymentMethod.
            get { return AppEnums.PaymentMethod.ToString((int)_PaymentMethod); }
            set
            {
                // A null name is ignored: the current method stays and no change notification is
                // raised.
                if (value == null)
                    return;
                // Maps the name back to its index in AppEnums.PaymentMethod and stores that index
                // as a byte-sized PaymentTypes value.
                _PaymentMethod = (PaymentTypes)(byte)AppEnums.PaymentMethod.IndexOf(value);
                NotifyPropertyChanged("PaymentMethod");
            }
        }

        [Display(Name = "PaymentId", ResourceType = typeof(DCAccountText))]
        [StringLength(50)]
        public string PaymentId { get { return _PaymentId; } set { _PaymentId = value; NotifyPropertyChanged("PaymentId"); } }

        [Display(Name = "SWIFT")]
        [StringLength(11)]
        public string SWIFT { get { return _SWIFT; } set { _SWIFT = value; NotifyPropertyChanged("SWIFT"); } }

        [Display(Name = nameof(DeliveryAccount), ResourceType = typeof(DCOrderText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        public string DeliveryAccount { get { return Trans._DeliveryAccount; } }

        [Display(Name = "Vat", ResourceType = typeof(GLTableText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLVat), CacheFilter = typeof(VatBuySQLCacheFilter))]
        public string Vat { get { return _Vat; } set { _Vat = value; NotifyPropertyChanged("Vat"); } }

        [Display(Name = nameof(PaymentFormat), ResourceType = typeof(PaymentFormatText))]
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CreditorPaymentFormat))]
        public string PaymentFormat { get { return _PaymentFormat; } set { _PaymentFormat = value; NotifyPropertyChanged("PaymentFormat"); } }

        [Display(Name = "UsedCachDiscount", ResourceType = typeof(GLDailyJournalLineText))]
        public double UsedCashDiscount { get { return _UsedCashDiscount; } set { _UsedCashDiscount = value; NotifyPropertyChanged("UsedCashDiscount"); } }

        [Display(Name = nameof(FromDebtor), ResourceType = typeof(DCTransText))]
        public bool FromDebtor { get { return Creditor._D2CAccount != null && !Trans._FromCreditor; } }

        [Reporting]
        public CreditorClient Creditor { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), Account); } }

        [Reporting]
        public CreditorClient DeliveryAccountRef { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), DeliveryAccount); } }

        [Reporting]
        public CreditorPaymentFormatClient PaymentFormatRef { get { return ClientHelper.GetRefClient<CreditorPaymentFormatClient>(CompanyId, typeof(Torlatec.DataModel.CreditorPaymentFormat), _PaymentFormat); } }
    }
}
