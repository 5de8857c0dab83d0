/*
 * Wraps a stored debtor order row for client display and editing. Setters write the inherited
 * backing fields and raise change notifications. Getters for name, balance, overdue amount, credit
 * limit, country and e-mail look the customer up on each read through ClientHelper, using
 * CompanyId and the account key. Because those values are computed rather than stored, changing
 * Account must also announce Name and call RefreshBalance so bound views re-read them. Sales
 * value, margin and margin ratio are derived from the order's totals and cost, and DCOrderLineSort
 * orders order lines by line number, then by row id.
 */
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools;
using System;
using Torlatec.ClientTools.Util;
using Torlatec.Common.Utility;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "DebtorOrders")]
    public class DebtorOrderClient : DebtorOrder
    {
        /// <summary>
        /// KeyName shows the resolved customer name, so it changes whenever Account changes.
        /// </summary>
        public override string KeyName { get { return Name; } }

        [NoSQL]
        [Key]
        public int PrimaryKeyId { get { return RowId; } }

        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        [Required]
        public string Account
        {
            get { return _DCAccount; }
            // Name is computed from _DCAccount and has no setter of its own, so it must be
            // announced here; RefreshBalance runs last, after the new key is stored.
            set
            {
                _DCAccount = value;
                NotifyPropertyChanged("Account");
                NotifyPropertyChanged("Name");
                RefreshBalance();
            }
        }

        [NoSQL]
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string Name
        {
            get
            {
                // Resolved on every read from the Debtor table of this order's company; nothing is
                // cached on the order.
                return ClientHelper.GetName(CompanyId, typeof(Debtor), _DCAccount);
            }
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

        [ForeignKey(ForeignKeyTable = typeof(DebtorOrderGroup))]
        [Display(Name = "Group", ResourceType = typeof(DCOrderText))]
        public string Group
        {
            get
            {
                return _Group;
            }
            set
            {
                _Group = value;
                NotifyPropertyChanged("Group"); NotifyPropertyChanged("GroupName");
            }
        }

        [Display(Name = "GroupName", ResourceType = typeof(DCOrderGroupText))]
        [NoSQL]
        public string GroupName
        {
            get
            {
                return ClientHelper.GetName(CompanyId, typeof(DebtorOrderGroup), _Group);
            }
        }

        [Display(Name = "ConfirmPrinted", ResourceType = typeof(DCOrderText))]
        public DateTime ConfirmPrinted
        {
            get
            {
                // DateTime.MinValue marks a value that was never set and is returned untouched so
                // callers can still compare against it; any other stored value is converted to
                // local time.
                return (_ConfirmPrinted == DateTime.MinValue) ? DateTime.MinValue : _ConfirmPrinted.ToLocalTime();
            }
        }

        [Display(Name = "CurBalance", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double CurBalance
        {
            get
            {
                // When the record is a DCAccount its field is read directly; otherwise the
                // property is read by name and treated as a whole number of hundredths, so 12345
                // becomes 123.45. A null lookup yields 0.
                var k = ClientHelper.GetRef(CompanyId, typeof(Debtor), _DCAccount);
                if (k != null)
                {
                    if (k is DCAccount dc)
                        return dc._CurBalance;
                    else
                        return Convert.ToInt64(ClientHelper.GetProperty(k, "CurBalance")) / 100d;
                }
                else
                    return 0;
            }
        }

        [Display(Name = "Overdue", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double Overdue
        {
            get
            {
                // Uses the same lookup and hundredths conversion as CurBalance.
                var k = ClientHelper.GetRef(CompanyId, typeof(Debtor), _DCAccount);
                if (k != null)
                {
                    if (k is DCAccount dc)
                        return dc._Overdue;
                    else
                        return Convert.ToInt64(ClientHelper.GetProperty(k, "Overdue")) / 100d;
                }
                else
                    return 0;
            }
        }

        [Display(Name = "CreditMax", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double CreditMax
        {
            get
            {
                // Uses the same scheme, so a missing customer reads as a credit limit of 0.
                var k = ClientHelper.GetRef(CompanyId, typeof(Debtor), _DCAccount);
                if (k != null)
                {
                    if (k is DCAccount dc)
                        return dc._CreditMax;
                    else
                        return Convert.ToInt64(ClientHelper.GetProperty(k, "CreditMax")) / 100d;
                }
                else
                    return 0;
            }
        }

        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]
        public double SalesValue { get { return (_SalesValue == 0d) ? _OrderTotal : _SalesValue; } }

        /// <summary>
        /// Built on SalesValue, so the order-total fallback also applies to the margin.
        /// </summary>
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return SalesValue - _CostValue; } }

        /// <summary>
        /// Gives the percentage of sales value kept after cost, rounded to two decimals: sales 200
        /// and cost 150 give 50 * 100 / 200 = 25. Zero sales returns 0 instead of dividing by zero.
        /// </summary>
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio { get { var v = SalesValue; return v == 0d ? 0d : Math.Round((v - _CostValue) * 100d / v, 2); } }

        [Display(Name = "InvoiceEmail", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public string InvoiceEmail
        {
            get
            {
                // Only a DCAccount record is used; any other record type, or no record, gives
                // null. The contact e-mail is used only when the invoice e-mail is null, not when
                // it is empty.
                var k = ClientHelper.GetRef(CompanyId, typeof(Debtor), _DCAccount) as DCAccount;
                return k != null ? (k._InvoiceEmail ?? k._ContactEmail) : null;
            }
        }

        [AppEnum(EnumName = "RecurringMethod")]
        [Display(Name = "Recurring", ResourceType = typeof(GLBudgetClientText))]
        public string InvoiceInterval
        {
            get
            {
                // The stored enum is shown as its text in the RecurringMethod list, looked up by
                // its integer value.
                return AppEnums.RecurringMethod.ToString((int)_InvoiceInterval);
            }
            set
            {
                // Null is ignored and the current interval is kept; otherwise the text's position
                // in the same list becomes the enum value, so the text must match an entry of that
                // list.
                if (value == null) return;
                _InvoiceInterval = (RecurringMethod)AppEnums.RecurringMethod.IndexOf(value);
                NotifyPropertyChanged("InvoiceInterval");
            }
        }

        [Display(Name = "NextInvoice", ResourceType = typeof(DCOrderText))]
        public DateTime NextInvoice
        {
            get
            {
                return _NextInvoice;
            }
            set
            {
                _NextInvoice = value;
                NotifyPropertyChanged("NextInvoice");
            }
        }

        [Display(Name = "SubscriptionEnded", ResourceType = typeof(DCOrderText))]
        public DateTime SubscriptionEnded
        {
            get
            {
                return _SubscriptionEnded;
            }
            set
            {
                _SubscriptionEnded = value;
                NotifyPropertyChanged("SubscriptionEnded");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(DebtorLayoutGroup))]
        [Display(Name = "LayoutGroup", ResourceType = typeof(DCAccountText))]
        public string LayoutGroup
        {
            get
            {
                return _LayoutGroup;
            }
            set
            {
                _LayoutGroup = value;
                NotifyPropertyChanged("LayoutGroup");
            }
        }

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public Torlatec.Common.CountryCode Country
        {
            get
            {
                // Unlike the numeric lookups, the property read by name is cast straight to
                // CountryCode without scaling; no customer gives code 0.
                var k = ClientHelper.GetRef(CompanyId, typeof(Debtor), _DCAccount);
                if (k != null)
                {
                    if (k is DCAccount dc)
                        return dc._Country;
                    else
                        return (CountryCode)ClientHelper.GetProperty(k, "Country");
                }
                else
                    return 0;
            }
        }

        [Display(Name = "CountryName", ResourceType = typeof(DCAccountText))]
        public string CountryName
        {
            get
            {
                // Derived from Country, so it triggers the same customer lookup on each read.
                return UtilFunctions.CountryName(Country);
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(DebtorPriceList))]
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

        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "InvoiceAccount", ResourceType = typeof(DCAccountText))]
        public string InvoiceAccount
        {
            get
            {
                return _InvoiceAccount;
            }
            set
            {
                _InvoiceAccount = value;
                NotifyPropertyChanged("InvoiceAccount");
            }
        }

        [Display(Name = "OrderNumber", ResourceType = typeof(DCOrderText))]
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

        [ForeignKey(ForeignKeyTable = typeof(CreditorOrder))]
        [Display(Name = "PurchaseOrder", ResourceType = typeof(DCOrderText))]
        public string RelatedOrder
        {
            // 0 means no related purchase order and is shown as null; otherwise the number is
            // shown as text.
            get { return (_RelatedOrder != 0) ? NumberConvert.ToString(_RelatedOrder) : null; }
            set
            {
                // Text is turned back into a number and narrowed to int.
                _RelatedOrder = (int)NumberConvert.ToInt(value);
                NotifyPropertyChanged("RelatedOrder");
            }
        }

        [Display(Name = "LastPackNote", ResourceType = typeof(DCOrderText))]
        public int LastPackNote
        {
            get { return _LastPackNote; }
            set
            {
                _LastPackNote = value;
                NotifyPropertyChanged("LastPackNote");
            }
        }

        [Display(Name = "PicklistPrinted", ResourceType = typeof(DCOrderText))]
        public DateTime PicklistPrinted
        {
            get { return _PicklistPrinted; }
        }

        [Display(Name = "QtyDelivered", ResourceType = typeof(DCOrderText))]
        public double ProducedQty
        {
            get { return _ProducedQty; }
        }

        [Display(Name = "ProjectTotal", ResourceType = typeof(DCOrderText))]
        public double ProjectTotal
        {
            get { return _ProjectTotal; }
        }

        [Display(Name = "ProjectCost", ResourceType = typeof(DCOrderText))]
        public double ProjectCost
        {
            get { return _ProjectCost; }
        }

        [Display(Name = "Offer", ResourceType = typeof(DCOrderText))]
        public int Offer
        {
            get { return _Offer; }
            set
            {
                _Offer = value;
                NotifyPropertyChanged("Offer");
            }
        }

        [JsonIgnore]
        [Display(Name = "UpdatingItems", ResourceType = typeof(DCOrderText))]
        public bool UpdatingItems
        {
            // Exposes the inverse of _NoItemUpdate, so true means item updates are on; JsonIgnore
            // leaves it out of JSON written by Newtonsoft.Json.
            get { return !_NoItemUpdate; }
            set
            {
                _NoItemUpdate = !value;
                NotifyPropertyChanged("UpdatingItems");
            }
        }

        public IEnumerable<DebtorOrderLineClient> Lines
        {
            get
            {
                // Lines are held in the base class's reference slot 4 and Invoices in slot 5;
                // getter and setter must use the same index, and ProjectInvoiceProposalClient uses
                // the same slots.
                return (IEnumerable<DebtorOrderLineClient>)base.getRef(4);
            }
            set
            {
                base.setRef(value, 4);
            }
        }
        public IEnumerable<DebtorInvoiceClient> Invoices
        {
            get
            {
                return (IEnumerable<DebtorInvoiceClient>)base.getRef(5);
            }
            set
            {
                base.setRef(value, 5);
            }
        }

        [Reporting]
        public DebtorClient Debtor
        {
            get
            {
                // Each Reporting navigation property builds the related client object on each read
                // from the key currently stored on the order.
                return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _DCAccount);
            }
        }

        [Reporting]
        public DebtorClient InvoiceAccountRef
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Debtor), _InvoiceAccount);
            }
        }
        [Reporting]
        public DebtorLayoutGroupClient Layout
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorLayoutGroupClient>(CompanyId, typeof(DebtorLayoutGroup), _LayoutGroup);
            }
        }
        /// <summary>
        /// Group navigation resolves through the same _Group key that GroupName uses.
        /// </summary>
        [Reporting]

        public DebtorOrderGroupClient OrderGroupRef
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorOrderGroupClient>(CompanyId, typeof(DebtorOrderGroup), _Group);
            }
        }
        [Reporting]
        public CreditorOrderClient RelatedOrderRef
        {
            get
            {
                // The integer order number is turned into a key string with ToStringNull before
                // lookup; OfferRef below does the same with _Offer.
                return ClientHelper.GetRefClient<CreditorOrderClient>(CompanyId, typeof(CreditorOrder), NumberConvert.ToStringNull(_RelatedOrder));
            }
        }
        [Reporting]
        public DebtorOfferClient OfferRef
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorOfferClient>(CompanyId, typeof(DebtorOffer), NumberConvert.ToStringNull(_Offer));
            }
        }
    }

    /// <summary>
    /// Non-generic comparer for sorting DCOrderLine objects, ascending by _LineNumber, with ties
    /// broken by ascending RowId.
    /// </summary>
    public class DCOrderLineSort : System.Collections.IComparer
    {
        public int Compare(Object _x, Object _y)
        {
            // Both arguments must be DCOrderLine instances; anything else makes the cast throw
            // InvalidCastException.
            var x = (Torlatec.DataModel.DCOrderLine)_x;
            var y = (Torlatec.DataModel.DCOrderLine)_y;
            if (x._LineNumber > y._LineNumber)
                return 1;
            if (x._LineNumber < y._LineNumber)
                return -1;
            return x.RowId - y.RowId;
        }
    }
}
