/*
 * Wraps a debtor offer record for client-side display and editing. Most stored fields become
 * properties with display and foreign-key attributes, and each setter raises a change notification
 * after writing. The [NoSQL] properties are recomputed on every read by resolving the debtor
 * account through ClientHelper with CompanyId and _DCAccount; Name falls back to a CRM prospect
 * when no account is set. Value and margin figures derive from _SalesValue, _OrderTotal and
 * _CostValue. The [Reporting] properties resolve related keys into client objects.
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
    [ClientTable(LabelKey = "Offers")]
    public class DebtorOfferClient : DebtorOffer
    {
        #region 1. Class key implementation
        /// <summary>
        /// The display key is the looked-up debtor or prospect name, while PropertyOfKeyStr names
        /// OfferNumber as the key property.
        /// </summary>
        public override string KeyName { get { return Name; } }
        public override string PropertyOfKeyStr { get { return "OfferNumber"; } }
        #endregion
        #region 2. Properties
        [Key]
        [NoSQL]
        public int PrimaryKeyId { get { return RowId; } }

        [Display(Name = "OfferNumber", ResourceType = typeof(DCOrderText))]
        [Key]
        public new int OfferNumber
        {
            get { return _OrderNumber; }
            set
            {
                _OrderNumber = value;
                NotifyPropertyChanged("OfferNumber");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        public string Account
        {
            get
            {
                return _DCAccount;
            }
            set
            {
                // After the account code is written and Account and Name are notified,
                // RefreshBalance is called, so anything it reads sees the new account.
                _DCAccount = value;
                NotifyPropertyChanged("Account");
                NotifyPropertyChanged("Name");
                RefreshBalance();
            }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string Name
        {
            get
            {
                // An account code takes precedence over a prospect. _Prospect is used only when
                // _DCAccount is null, a prospect value of 0 means none, and with neither set the
                // name is null.
                if (_DCAccount != null)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount);
                if (_Prospect != 0)
                    return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.CrmProspect), _Prospect);
                return null;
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

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOrderGroup))]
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
            }
        }

        [Display(Name = "GroupName", ResourceType = typeof(DCOrderGroupText))]
        [NoSQL]
        public string GroupName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.DebtorOrderGroup), _Group); }
        }

        [Display(Name = "CurBalance", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double CurBalance
        {
            get
            {
                var account = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount);
                if (account != null)
                {
                    var acc = account as DCAccount;
                    // A DCAccount supplies _CurBalance directly. Other record types are read by
                    // name and divided by 100, so 12345 becomes 123.45. Unlike the creditor order,
                    // no sign change is applied for debtors.
                    return acc != null ? acc._CurBalance : Convert.ToInt64(ClientHelper.GetProperty(account, "CurBalance")) / 100d;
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
                var account = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount);
                if (account != null)
                {
                    var acc = account as DCAccount;
                    // Same source choice and scaling as CurBalance.
                    return acc != null ? acc._Overdue : Convert.ToInt64(ClientHelper.GetProperty(account, "Overdue")) / 100d;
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
                var account = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount);
                if (account != null)
                {
                    var acc = account as DCAccount;
                    return acc != null ? acc._CreditMax : Convert.ToInt64(ClientHelper.GetProperty(account, "CreditMax")) / 100d;
                }
                return 0;
            }
        }

        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]
        public double SalesValue
        {
            get
            {
                // An exact 0.0 sales value falls back to the order total, and Margin and
                // MarginRatio both build on this result.
                if (_SalesValue == 0.0)
                    return _OrderTotal;
                return _SalesValue;
            }
        }

        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return SalesValue - _CostValue; } }

        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio
        {
            get
            {
                var s = SalesValue;
                // Margin as a percentage of SalesValue, rounded to two decimals. For example,
                // sales 200 and cost 150 give 50 * 100 / 200 = 25.00. When sales are zero, 0 is
                // returned instead of dividing by zero.
                return s != 0 ? Math.Round((s - _CostValue) * 100 / s, 2) : 0.0;
            }
        }

        [Display(Name = "InvoiceEmail", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public string InvoiceEmail
        {
            get
            {
                // Only a DCAccount result is used here, with no by-name fallback. The contact
                // email is used only when the invoice email is null.
                var dc = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount) as DCAccount;
                if (dc != null)
                    return dc._InvoiceEmail ?? dc._ContactEmail;
                return null;
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorLayoutGroup))]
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

        [Display(Name = "Country", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public CountryCode Country
        {
            get
            {
                // Same lookup as the creditor version but against the Debtor table: a DCAccount
                // field, else a by-name read, else Unknown.
                IdKey dc = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount);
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
            get { return UtilFunctions.CountryName(Country); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorPriceList))]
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
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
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

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.DebtorOrder))]
        [Display(Name = "SalesOrder", ResourceType = typeof(DCOrderText))]
        public string RelatedOrder
        {
            // As in the creditor order, 0 stands for no related order and shows as null; the
            // setter parses text into the int field.
            get { return (_RelatedOrder != 0) ? NumberConvert.ToString(_RelatedOrder) : null; }
            set { _RelatedOrder = (int)NumberConvert.ToInt(value); NotifyPropertyChanged("RelatedOrder"); }
        }

        public IEnumerable<DebtorOfferLineClient> OfferLines
        {
            // OfferLines and Invoices use getRef/setRef indexes 4 and 5, and each getter casts the
            // stored value, so index and element type must match between getter and setter.
            get { return (IEnumerable<DebtorOfferLineClient>)getRef(4); }
            set { setRef(value, 4); }
        }
        public IEnumerable<DebtorInvoiceClient> Invoices
        {
            get { return (IEnumerable<DebtorInvoiceClient>)getRef(5); }
            set { setRef(value, 5); }
        }

        [Reporting]
        public DebtorClient Debtor
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount);
            }
        }

        [Reporting]
        public DebtorClient InvoiceAccountRef
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Torlatec.DataModel.Debtor), _InvoiceAccount);
            }
        }

        [Reporting]
        public DebtorLayoutGroupClient Layout
        {
            get
            {
                // Resolves the layout group client object from the stored _LayoutGroup code in the
                // same company.
                return ClientHelper.GetRefClient<DebtorLayoutGroupClient>(CompanyId, typeof(Torlatec.DataModel.DebtorLayoutGroup), _LayoutGroup);
            }
        }

        [Reporting]
        public DebtorOrderGroupClient OrderGroupRef
        {
            get
            {
                return ClientHelper.GetRefClient<DebtorOrderGroupClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOrderGroup), _Group);
            }
        }

        [Reporting]
        public DebtorOrderClient RelatedOrderRef
        {
            get
            {
                // The related order number is widened to long and converted to a string key before
                // the DebtorOrder lookup.
                return ClientHelper.GetRefClient<DebtorOrderClient>(CompanyId, typeof(Torlatec.DataModel.DebtorOrder), NumberConvert.ToStringNull((long)_RelatedOrder));
            }
        }

        #endregion
    }
}
