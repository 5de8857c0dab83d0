/*
 * Wraps a creditor order record for client-side display and editing. Each stored field of the base
 * record is exposed as a property with display, foreign-key and validation attributes, and each
 * setter raises a change notification after writing the backing field. The properties marked
 * [NoSQL] are recomputed on every read by resolving the creditor account through ClientHelper,
 * using CompanyId, the Creditor type and the account code in _DCAccount. Name, country and balance
 * values therefore follow whatever Account currently holds. The [Reporting] properties resolve
 * related keys into full client objects in the same way.
 */
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using System;
using System.Collections.Generic;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.Util;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "CreditorOrders")]
    public class CreditorOrderClient : CreditorOrder
    {
        #region 1. Class key implementation
        /// <summary>
        /// The display key is the looked-up creditor name rather than the account code, so it
        /// changes whenever Account changes and depends on the lookup done in Name.
        /// </summary>
        public override string KeyName { get { return Name; } }
        #endregion
        #region 2. Properties
        /// <summary>
        /// Read-only alias of RowId used as a key. It has no setter, so the row id can only come
        /// from the base record.
        /// </summary>
        [Key]
        [NoSQL]
        public int PrimaryKeyId { get { return RowId; } }

        /// <summary>
        /// Hides the base Account member and writes straight to _DCAccount.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        [Display(Name = "CAccount", ResourceType = typeof(DCOrderText))]
        [Required]
        public new string Account
        {
            get
            {
                return _DCAccount;
            }
            set
            {
                _DCAccount = value;
                NotifyPropertyChanged("Account");
                // Name is computed from _DCAccount, so it gets its own notification here; without
                // it a bound name field would keep showing the previous creditor.
                NotifyPropertyChanged("Name");
            }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name
        {
            // Looked up on each read from the company, the Creditor table and the current account
            // code; nothing is cached in this class.
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount); }
        }

        [Display(Name = "PricesInclVat", ResourceType = typeof(DCAccountText))]
        public bool PricesInclVat
        {
            get { return _PricesInclVat; }
            set
            {
                _PricesInclVat = value;
                NotifyPropertyChanged("PricesInclVat");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CreditorOrderGroup))]
        [Display(Name = "Group", ResourceType = typeof(DCOrderText))]
        public new string Group
        {
            get
            {
                return _Group;
            }
            set
            {
                _Group = value;
                NotifyPropertyChanged("Group");
                // GroupName is derived from _Group, so it is notified together with Group to keep
                // bound group names in step.
                NotifyPropertyChanged("GroupName");
            }
        }

        [Display(Name = "GroupName", ResourceType = typeof(DCOrderGroupText))]
        [NoSQL]
        public string GroupName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.CreditorOrderGroup), _Group); }
        }

        public IEnumerable<CreditorOrderLineClient> Lines
        {
            // Lines and Invoices are kept through getRef/setRef under indexes 4 and 5. Each getter
            // casts whatever is stored at its index, so the getter and setter of a property must
            // use the same index and store the same element type.
            get { return (IEnumerable<CreditorOrderLineClient>)getRef(4); }
            set { setRef(value, 4); }
        }
        public IEnumerable<CreditorInvoiceClient> Invoices
        {
            get { return (IEnumerable<CreditorInvoiceClient>)getRef(5); }
            set { setRef(value, 5); }
        }

        [AppEnum(EnumName = "PaymentMethod")]
        [Display(Name = "PayType", ResourceType = typeof(DCAccountText))]
        public new string PaymentMethod
        {
            get
            {
                // The enum is shown as text. The getter turns the numeric value of _PaymentMethod
                // into the name at that index of the AppEnums list, and the setter maps a name
                // back with IndexOf, so the list order must match the PaymentTypes numbering.
                return (AppEnums.PaymentMethod.ToString((int)_PaymentMethod));
            }
            set
            {
                // A null assignment is ignored and raises no notification, so clearing the field
                // in a bound editor leaves the previous payment method in place.
                if (value == null)
                    return;
                _PaymentMethod = (PaymentTypes)AppEnums.PaymentMethod.IndexOf(value);
                NotifyPropertyChanged("PaymentMethod");
            }
        }

        [Display(Name = "CashDiscountDate", ResourceType = typeof(DCTransText))]
        public DateTime CashDiscountDate
        {
            get { return _CashDiscountDate; }
            set
            {
                _CashDiscountDate = value;
                NotifyPropertyChanged("CashDiscountDate");
            }
        }

        [Display(Name = "CashDiscount", ResourceType = typeof(DCOrderText))]
        public double CashDiscount
        {
            get { return _CachDiscount; }
            set
            {
                _CachDiscount = value;
                NotifyPropertyChanged("CashDiscount");
            }
        }

        [StringLength(50)]
        [Display(Name = "PaymentId", ResourceType = typeof(DCAccountText))]
        public string PaymentId
        {
            get { return _PaymentId; }
            set
            {
                _PaymentId = value;
                NotifyPropertyChanged("PaymentId");
            }
        }

        [Display(Name = "InvoiceAmount", ResourceType = typeof(DCOrderText))]
        public double InvoiceAmount
        {
            get
            {
                return _InvoiceAmount;
            }
            set
            {
                _InvoiceAmount = value;
                NotifyPropertyChanged("InvoiceAmount");
            }
        }


        [Display(Name = "InvoiceNumber", ResourceType = typeof(DCOrderText))]
        public string InvoiceNumber
        {
            get
            {
                return _InvoiceNumber;
            }
            set
            {
                _InvoiceNumber = value;
                NotifyPropertyChanged("InvoiceNumber");
            }
        }

        [Display(Name = "RequisitionPrinted", ResourceType = typeof(DCOrderText))]
        public DateTime RequisitionPrinted
        {
            // Shows _ConfirmPrinted converted to local time. MinValue is returned unchanged so an
            // unset date stays exactly MinValue and is not shifted by the local time-zone offset.
            get { return _ConfirmPrinted == DateTime.MinValue ? DateTime.MinValue : _ConfirmPrinted.ToLocalTime(); }
        }
        [Display(Name = "PicklistPrinted", ResourceType = typeof(DCOrderText))]
        public DateTime PicklistPrinted
        {
            // Returned as stored, with no local-time conversion as done in RequisitionPrinted;
            // both properties are read-only.
            get { return _PicklistPrinted; }
        }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public CountryCode Country
        {
            get
            {
                // If the lookup returns a DCAccount its _Country field is used directly. Any other
                // record type is read by property name through ClientHelper.GetProperty and cast,
                // and a missing account gives CountryCode.Unknown.
                IdKey dc = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount);
                if (dc != null)
                {
                    var cc = dc as DCAccount;
                    return (cc != null) ? cc._Country : (CountryCode)ClientHelper.GetProperty(dc, "Country");
                }
                return CountryCode.Unknown;
            }
        }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            // Each read runs the Country lookup again before mapping the code to a name.
            get { return UtilFunctions.CountryName(Country); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CreditorPriceList))]
        [Display(Name = "PriceList", ResourceType = typeof(InvPriceListClientText))]
        public string PriceList
        {
            get { return _PriceList; }
            set
            {
                _PriceList = value;
                NotifyPropertyChanged("PriceList");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor))]
        [Display(Name = "InvoiceAccount", ResourceType = typeof(DCAccountText))]
        public string InvoiceAccount
        {
            get { return _InvoiceAccount; }
            set
            {
                _InvoiceAccount = value;
                NotifyPropertyChanged("InvoiceAccount");
            }
        }

        [Display(Name = "PurchaseNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        public int OrderNumber
        {
            get { return _OrderNumber; }
            set
            {
                _OrderNumber = value;
                NotifyPropertyChanged("OrderNumber");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOrder))]
        [Display(Name = "SalesOrder", ResourceType = typeof(DCOrderText))]
        public string RelatedOrder
        {
            // A stored 0 means no linked sales order and is shown as null. The setter parses the
            // text with NumberConvert.ToInt and narrows the result to int.
            get { return (_RelatedOrder != 0) ? NumberConvert.ToString(_RelatedOrder) : null; }
            set { _RelatedOrder = (int)NumberConvert.ToInt(value); NotifyPropertyChanged("RelatedOrder"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.CreditorLayoutGroup))]
        [Display(Name = "LayoutGroup", ResourceType = typeof(DCAccountText))]
        public string LayoutGroup
        {
            get { return _LayoutGroup; }
            set
            {
                _LayoutGroup = value;
                NotifyPropertyChanged("LayoutGroup");
            }
        }

        [Display(Name = "QtyReceived", ResourceType = typeof(DCOrderText))]
        public double ProducedQty
        {
            // Read-only here and labelled as quantity received.
            get { return _ProducedQty; }
        }

        [Display(Name = "EnteredVatAmount", ResourceType = typeof(GLDailyJournalText))]
        public double EnteredVatAmount
        {
            get { return _EnteredVatAmount; }
            set
            {
                _EnteredVatAmount = value;
                NotifyPropertyChanged("EnteredVatAmount");
            }
        }

        [Display(Name = "CurBalance", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double CurBalance
        {
            get
            {
                var account = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount);
                if (account != null)
                {
                    var acc = account as DCAccount;
                    // A DCAccount supplies _CurBalance already as a double, which is only negated.
                    // For other record types the property is read by name as a whole number and
                    // divided by -100, so a stored 12345 becomes -123.45.
                    return acc != null ? -acc._CurBalance : Convert.ToInt64(ClientHelper.GetProperty(account, "CurBalance")) / -100d;
                }
                return 0;
            }
        }

        [Display(Name = "Overdue", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double Overdue
        {
            get
            {
                var account = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount);
                if (account != null)
                {
                    var acc = account as DCAccount;
                    // Same source choice, sign change and scaling as CurBalance.
                    return acc != null ? -acc._Overdue : Convert.ToInt64(ClientHelper.GetProperty(account, "Overdue")) / -100d;
                }
                return 0;
            }
        }

        [Display(Name = "CreditMax", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double CreditMax
        {
            get
            {
                var account = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount);
                if (account != null)
                {
                    var acc = account as DCAccount;
                    // Unlike the balance and overdue amounts this one is not negated: a stored
                    // 500000 read by name becomes 5000.00.
                    return acc != null ? acc._CreditMax : Convert.ToInt64(ClientHelper.GetProperty(account, "CreditMax")) / 100d;
                }
                return 0;
            }
        }

        [Display(Name = "PurchaseValue", ResourceType = typeof(DCOrderText))]
        public double PurchaseValue
        {
            get
            {
                // An exact 0.0 in _SalesValue falls back to _OrderTotal. For example, a sales
                // value of 0 with an order total of 250 shows 250, while any non-zero sales value
                // is shown as it is.
                if (_SalesValue == 0.0)
                    return _OrderTotal;
                return _SalesValue;
            }
        }

        [Reporting]
        public CreditorClient Creditor
        {
            get
            {
                // Resolves the full creditor client object from the same company and account code
                // as the name and balance lookups.
                return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount);
            }
        }

        [Reporting]
        public CreditorClient InvoiceAccountRef
        {
            get
            {
                return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), _InvoiceAccount);
            }
        }

        [Reporting]
        public CreditorOrderGroupClient OrderGroupRef
        {
            get
            {
                return ClientHelper.GetRefClient<CreditorOrderGroupClient>(CompanyId, typeof(Torlatec.DataModel.CreditorOrderGroup), _Group);
            }
        }

        [Reporting]
        public DebtorOrderClient RelatedOrderRef
        {
            get
            {
                // The integer order number is widened to long and turned into a string key for the
                // DebtorOrder lookup.
                return ClientHelper.GetRefClient<DebtorOrderClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOrder), NumberConvert.ToStringNull((long)_RelatedOrder));
            }
        }

        #endregion
    }
}
