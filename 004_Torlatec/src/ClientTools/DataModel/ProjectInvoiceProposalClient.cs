/*
 * Wraps a stored project invoice proposal for client display and editing. It exposes the same
 * customer-derived values and margin calculations as DebtorOrderClient, without that class's
 * recurring-invoice, delivery, offer and related-order fields. Setters write inherited backing
 * fields and raise change notifications. Getters for customer name, balance, overdue amount,
 * credit limit and country re-resolve the customer through ClientHelper on each read, using
 * CompanyId and the account key. Assigning Account must therefore also announce Name and call
 * RefreshBalance, since nothing else tells bound views that those computed values moved.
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
    [ClientTable(LabelKey = "InvoiceProposal")]
    public class ProjectInvoiceProposalClient : Torlatec.DataModel.ProjectInvoiceProposal
    {
        /// <summary>
        /// The key's display text is the customer name resolved from Account, not the order number.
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
            set
            {
                _DCAccount = value;
                NotifyPropertyChanged("Account");
                NotifyPropertyChanged("Name");
                // RefreshBalance is called only after _DCAccount holds the new key and both
                // notifications have gone out.
                RefreshBalance();
            }
        }
        
        [NoSQL]
        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string Name
        {
            get
            {
                // Computed on every read from the Debtor table of this company, with no field of
                // its own.
                return ClientHelper.GetName(CompanyId, typeof(Debtor), _DCAccount);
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
                // GroupName depends on _Group, so both names are announced from this one setter.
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

        [Display(Name = "CurBalance", ResourceType = typeof(DCAccountText))]
        [NoSQL]
        public double CurBalance
        {
            get
            {
                // A DCAccount record is read field by field; any other record has its property
                // read by name and divided by 100, so 250075 gives 2500.75. No record reads as 0.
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
                // Uses the same lookup and hundredths scaling as CurBalance.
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
                // Uses the same scheme, so a missing customer reports a credit limit of 0.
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

        /// <summary>
        /// Zero is treated as unset: _SalesValue 0 with _OrderTotal 1200 gives 1200, while any
        /// nonzero sales value wins.
        /// </summary>
        [Display(Name = "SalesValue", ResourceType = typeof(DCOrderText))]
        public double SalesValue { get { return (_SalesValue == 0d) ? _OrderTotal : _SalesValue; } }

        /// <summary>
        /// Built on SalesValue, so the order-total fallback applies here too: sales 1200 and cost
        /// 900 give 300.
        /// </summary>
        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin { get { return SalesValue - _CostValue; } }

        /// <summary>
        /// Gives the margin as a percentage of SalesValue to two decimals, e.g. (1200 - 900) * 100
        /// / 1200 = 25. Zero sales returns 0 rather than dividing by zero.
        /// </summary>
        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio { get { var v = SalesValue; return v == 0d ? 0d : Math.Round((v - _CostValue) * 100d / v, 2); } }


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
                // The country code comes from the customer record without scaling; with no record
                // the result is code 0.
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
                // Derived from Country, so each read repeats the customer lookup.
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

        public IEnumerable<DebtorOrderLineClient> Lines
        {
            get
            {
                // Lines and Invoices use the base class's reference slots 4 and 5, the same slots
                // DebtorOrderClient uses; getter and setter must use the same index.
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
                // Each Reporting property resolves a fresh client object from the key currently
                // stored, so changes to Account, InvoiceAccount, LayoutGroup or Group show up on
                // the next read.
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
    }
}
