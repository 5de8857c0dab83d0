/*
 * Presents a posted project transaction as an editable client row that implements IVariant and
 * raises PropertyChanged when its fields change. Setters write the base-class fields and also
 * announce dependent display properties, such as ProjectName after Project or SalesAmount after
 * SalesPrice. The amounts themselves are read back from stored fields. Display-only members,
 * marked NoSQL, resolve names and references through ClientHelper using the company id. The item
 * record is cached in _itemRec until Item changes. The Text getter builds a description from
 * stored text, transaction type, item, payroll category, creditor, category or project, preferring
 * them in that order.
 */
using System;
using System.Runtime.CompilerServices;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Controls;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;
using System.Reflection.Emit;
using Torlatec.Common.Utility;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;
using System.Windows.Input;
using System.Windows.Controls;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;
using System.Web;


namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Rows may be updated but not inserted or deleted from this table.
    /// </summary>
    [ClientTable(LabelKey = "Transactions", CanUpdate = true, CanInsert = false, CanDelete = false)]
    public class ProjectTransClient : Torlatec.DataModel.ProjectTrans, IVariant, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing flag for IsTimeJournal. It lives only on this client object, and changing it
        /// raises no event.
        /// </summary>
        bool _isTimeJournal;
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Project)), Display(Name = "Project", ResourceType = typeof(ProjectTransClientText)), Key]
        public string Project
        {
            get { return _Project; }
            set
            {
                // Skips equal values, so ProjectName listeners are only disturbed by a real
                // change.
                if (_Project == value) return;
                _Project = value;
                NotifyPropertyChanged("Project");
                NotifyPropertyChanged("ProjectName");
            }
        }

        [NoSQL]
        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        public string ProjectName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

        [Display(Name = "Date", ResourceType = typeof(ProjectTransClientText)), Key]
        public DateTime Date
        {
            get { return _Date; }
            set
            {
                // Date and LineNumber notify on every assignment, with no equality check.
                _Date = value;
                NotifyPropertyChanged("Date");
            }
        }

        [Display(Name = "LineNumber", ResourceType = typeof(ProjectTransClientText)), Key]
        public int LineNumber
        {
            get { return _LineNumber; }
            set
            {
                _LineNumber = (int)value;
                NotifyPropertyChanged("LineNumber");
            }
        }

        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty
        {
            get { return _Qty; }
            set
            {
                // Listeners are told to re-read SalesAmount and CostAmount, whose getters return
                // the stored _SalesAmount and _CostAmount fields.
                _Qty = value;
                NotifyPropertyChanged("Qty");
                NotifyPropertyChanged("SalesAmount");
                NotifyPropertyChanged("CostAmount");
            }
        }

        [Display(Name = "PurchasePrice", ResourceType = typeof(ProjectTransClientText))]
        public double PurchasePrice
        {
            get { return _PurchasePrice; }
            set
            {
                // Only PurchasePrice itself is announced. Neither SalesAmount nor CostAmount is
                // announced with it.
                if (_PurchasePrice == value) return;
                _PurchasePrice = value;
                NotifyPropertyChanged("PurchasePrice");
            }
        }

        [Display(Name = "CostPrice", ResourceType = typeof(ProjectTransClientText))]
        public double CostPrice
        {
            get { return _CostPrice; }
            set
            {
                // A changed cost price also announces CostAmount, and an unchanged one raises
                // nothing.
                if (_CostPrice == value) return;
                _CostPrice = value;
                NotifyPropertyChanged("CostPrice");
                NotifyPropertyChanged("CostAmount");
            }
        }

        [Display(Name = "SalesPrice", ResourceType = typeof(ProjectTransClientText))]
        public double SalesPrice
        {
            get { return _SalesPrice; }
            set
            {
                // A changed sales price also announces SalesAmount, and an unchanged one raises
                // nothing.
                if (_SalesPrice == value) return;
                _SalesPrice = value;
                NotifyPropertyChanged("SalesPrice");
                NotifyPropertyChanged("SalesAmount");
            }
        }

        [Display(Name = "DiscountPct", ResourceType = typeof(ProjectTransClientText))]
        public double DiscountPct
        {
            get { return _DiscountPct; }
            set
            {
                // Always notifies and announces both amounts, like Qty.
                _DiscountPct = value;
                NotifyPropertyChanged("DiscountPct");
                NotifyPropertyChanged("SalesAmount");
                NotifyPropertyChanged("CostAmount");
            }
        }

        [Display(Name = "SalesAmount", ResourceType = typeof(ProjectTransClientText))]
        public double SalesAmount { get { return _SalesAmount; } }

        [Display(Name = "CostAmount", ResourceType = typeof(ProjectTransClientText))]
        public double CostAmount { get { return _CostAmount; } }

        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        public int JournalPostedId { get { return _JournalPostedId; } }

        [Display(Name = "Voucher", ResourceType = typeof(GLDailyJournalText))]
        public int Voucher { get { return _Voucher; } }
        [Display(Name = "VoucherPrefix", ResourceType = typeof(GLDailyJournalText)), NoSQL]
        public string VoucherX
        {
            get
            {
                // The number series is looked up on every read. If the series has a prefix P, the
                // result is P followed by NumberConvert's text for the voucher number. If there is
                // no series or no prefix, only the number text is returned.
                var ns = ClientHelper.GetRef(_CompanyId, typeof(Torlatec.DataModel.NumberSerie), _NumberSerie) as Torlatec.DataModel.NumberSerie;
                if (ns != null && ns._Prefix != null)
                    return ns._Prefix + NumberConvert.ToString(_Voucher);
                return NumberConvert.ToString(_Voucher);
            }
        }

        [StringLength(1000)]
        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        public string Text
        {
            get
            {
                // str collects text that the creditor branch below may build on, and txt holds the
                // generated description.
                string str;
                // Plain stored text wins outright and is preceded by the transaction type when one
                // is set. For example, type Travel and text Taxi give "Travel Taxi".
                if (_Text != null)
                {
                    // Text that starts with '+' is not returned as stored. The remainder plus a
                    // trailing space goes into str, and the getter falls through to build a
                    // description from the linked records.
                    if (_Text.Length > 0 && _Text[0] == '+')
                        str = _Text.Substring(1, _Text.Length - 1) + " ";
                    else
                        return _TransType != null ? _TransType + " " + _Text : _Text;
                }
                else
                    str = null;

                // Linked records are tried in a fixed order (item, payroll category, creditor,
                // category), and the first one that is set supplies the description.
                string txt;
                if (_Item != null)
                    txt = ItemName;
                else if (_PayrollCategory != null)
                    txt = PayrollCategoryName;
                else if (_CreditorAccount != null)
                {
                    str = null;
                    var creditor = ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Creditor), _CreditorAccount);
                    if (creditor != null)
                    {
                        // For a known creditor with an invoice number, the description reads
                        // "name, Invoice: number" with the localized word for Invoice. For
                        // example, creditor Supplier A with invoice 512 gives "Supplier A,
                        // Invoice: 512".
                        if (_Invoice != 0)
                            txt = Torlatec.Common.Utility.StringBuilderReuse.Create(str).Append(creditor).Append(',').Append(' ')
                            .Append(Localization.lookup("Invoice")).Append(':').Append(' ').AppendNum(_Invoice).ToStringAndRelease();
                        else if (str != null)
                            txt = str + creditor;
                        else
                            txt = creditor;
                    }
                    else
                    {
                        // When the creditor account has no name, the account number is shown with
                        // the localized Creditor label. For example, account 3001 with invoice 512
                        // gives "Creditor: 3001, Invoice: 512".
                        if (_Invoice != 0)
                            txt = Torlatec.Common.Utility.StringBuilderReuse.Create(str).Append(Localization.lookup("Creditor")).Append(':').Append(' ').Append(_CreditorAccount).Append(',').Append(' ')
                            .Append(Localization.lookup("Invoice")).Append(':').Append(' ').AppendNum(_Invoice).ToStringAndRelease();
                        else
                            txt = str + Localization.lookup("Creditor") + ": " + _CreditorAccount;
                    }
                }
                else if (_PrCategory != null)
                    txt = CategoryName;
                else
                    txt = null;

                // The transaction type is put before the generated description. If nothing was
                // generated, the type alone is the text.
                if (_TransType != null)
                {
                    if (txt == null)
                        return _TransType;
                    return _TransType + " " + txt;
                }

                // With no type and no linked record, the project's name is the last fallback.
                return txt ?? ProjectName;
            }
            set
            {
                // Stores the value as given, including any leading '+', so the getter's prefix
                // handling applies to it.
                _Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        [Display(Name = "EmployeeHoursJournal", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public bool IsTimeJournal
        {
            get { return this._isTimeJournal; }
            // Plain assignment with no notification. Bound views see the new value only when they
            // re-read it.
            set { this._isTimeJournal = value; }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem)), Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        public string Item
        {
            get { return _Item; }
            set
            {
                if (_Item == value) return;
                _Item = value;
                // Clearing the cached item makes the next ItemName or Unit read fetch the record
                // for the new item number.
                _itemRec = null;
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("ItemName");
                NotifyPropertyChanged("Text");
            }
        }

        [NoSQL]
        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        public string ItemName
        {
            get
            {
                var item = itemRec;
                // Returns null when the item number has no matching record.
                return item?._Name;
            }
        }

        protected Torlatec.DataModel.InvItem _itemRec;
        /// <summary>
        /// Lazily loads the item record and keeps it. A null result is not remembered, so a missing
        /// item is looked up again on each read.
        /// </summary>
        Torlatec.DataModel.InvItem itemRec => _itemRec ?? (_itemRec = (ClientHelper.GetRef(_CompanyId, typeof(Torlatec.DataModel.InvItem), _Item)) as Torlatec.DataModel.InvItem);

        [Display(Name = "NumberSerie", ResourceType = typeof(ProjectTransClientText))]
        public string NumberSerie { get { return _NumberSerie; } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLTransType)), Display(Name = "TransType", ResourceType = typeof(ProjectTransClientText))]
        public string TransType
        {
            get { return _TransType; }
            set
            {
                if (_TransType == value) return;
                _TransType = value;
                NotifyPropertyChanged("TransType");
            }
        }

        [Display(Name = "HasVoucher", ResourceType = typeof(ProjectTransClientText)), NoSQL]
        public bool HasVoucher { get { return _DocumentRef != 0; } }

        [Display(Name = "DocumentRef", ResourceType = typeof(GLDailyJournalLineText))]
        public int DocumentRef { get { return _DocumentRef; } }

        [Display(Name = "Unit", ResourceType = typeof(InventoryText)), AppEnum(EnumName = "ItemUnit")]
        public string Unit
        {
            get
            {
                // A unit stored on the transaction takes precedence. Only a zero unit falls back
                // to the item's unit, and the result is null when the item is unknown.
                if (_Unit != 0)
                    return AppEnums.ItemUnit.ToString((int)_Unit);

                var item = itemRec;
                return item == null ? null : AppEnums.ItemUnit.ToString((int)item._Unit);
            }
        }


        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Creditor)), Display(Name = "CreditorAccount", ResourceType = typeof(ProjectTransClientText))]
        public string CreditorAccount
        {
            get { return _CreditorAccount; }
            set
            {
                if (_CreditorAccount == value) return;
                _CreditorAccount = value;
                NotifyPropertyChanged("CreditorAccount");
                NotifyPropertyChanged("CreditorName");
            }
        }

        [NoSQL]
        [Display(Name = "CreditorName", ResourceType = typeof(ProjectTransClientText))]
        public string CreditorName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Creditor), _CreditorAccount); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory)), Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                // ClientHelper.KeyEqual decides equality here. Keys it treats as equal cause no
                // change and no event.
                if (ClientHelper.KeyEqual(_PrCategory, value)) return;
                _PrCategory = value;
                NotifyPropertyChanged("PrCategory");
                NotifyPropertyChanged("CategoryName");
            }
        }

        [NoSQL]
        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        public string CategoryName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.EmpPayrollCategory)), Display(Name = "PayrollCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PayrollCategory
        {
            get { return _PayrollCategory; }
            set
            {
                if (ClientHelper.KeyEqual(_PayrollCategory, value)) return;
                _PayrollCategory = value;
                NotifyPropertyChanged("PayrollCategory");
                NotifyPropertyChanged("PayrollCategoryName");
            }
        }

        [NoSQL]
        [Display(Name = "PayrollCategoryName", ResourceType = typeof(ProjectTransClientText))]
        public string PayrollCategoryName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee)), Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                if (ClientHelper.KeyEqual(_Employee, value)) return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                NotifyPropertyChanged("EmployeeName");
            }
        }

        [NoSQL]
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        public string EmployeeName { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [Display(Name = "Invoiced", ResourceType = typeof(ProjectTransClientText))]
        public bool Invoiced
        {
            get { return _Invoiced; }
            set
            {
                _Invoiced = value;
                NotifyPropertyChanged("Invoiced");
            }
        }

        [Display(Name = "InvoicedOnInvoice", ResourceType = typeof(ProjectTransClientText))]
        public int InvoicedOn { get { return _InvoicedOn; } }

        [Display(Name = "Invoiceable", ResourceType = typeof(ProjectTransClientText))]
        public bool Invoiceable
        {
            get { return _Invoiceable; }
            set
            {
                _Invoiceable = value;
                NotifyPropertyChanged("Invoiceable");
            }
        }

        [Display(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
        public long Invoice { get { return _Invoice; } }

        [Display(Name = "WIP", ResourceType = typeof(ProjectTransClientText))]
        public bool WIPPosted { get { return _WIPPosted; } }

        [Display(Name = "TimeFrom", ResourceType = typeof(ProjectTransClientText))]
        public int TimeFrom
        {
            get { return _TimeFrom; }
            // The backing field is a short, so the int value is narrowed on assignment. Values
            // outside the short range wrap rather than fail.
            set { _TimeFrom = (short)value; NotifyPropertyChanged("TimeFrom"); }
        }

        [Display(Name = "TimeTo", ResourceType = typeof(ProjectTransClientText))]
        public int TimeTo
        {
            get { return _TimeTo; }
            // Narrowed to a short in the same way as TimeFrom.
            set { _TimeTo = (short)value; NotifyPropertyChanged("TimeTo"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.ProjectTask)), Display(Name = "Task", ResourceType = typeof(ProjectTransClientText))]
        public string Task
        {
            get { return _Task; }
            // Task is stored and announced on every assignment, without an equality check.
            set { _Task = value; NotifyPropertyChanged("Task"); }
        }

        [Display(Name = "SendToOrder", ResourceType = typeof(ProjectTransClientText))]
        public int SendToOrder
        {
            get { return _SendToOrder; }
            set { _SendToOrder = value; NotifyPropertyChanged("SendToOrder"); }
        }

        [StringLength(20)]
        [Display(Name = "ReferenceNumber", ResourceType = typeof(DCOrderText))]
        public string ReferenceNumber
        {
            get { return _ReferenceNumber; }
            set { _ReferenceNumber = value; NotifyPropertyChanged("ReferenceNumber"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvGroup)), Display(Name = "Group", ResourceType = typeof(InventoryText))]
        public string Group
        {
            get
            {
                // Looks up the item afresh on every read rather than using the cached _itemRec.
                // Rows without an item have no group.
                if (_Item != null)
                {
                    var itm = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item) as Torlatec.DataModel.InvItem;
                    if (itm != null)
                        return itm._Group;
                }
                return null;
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.ProjectGroup)), Display(Name = "ProjectGroup", ResourceType = typeof(ProjectTransClientText))]
        public string ProjectGroup => ProjectRef?.Group;

        // Dimensions
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType1))]
        public string Dimension1 { get { return _Dim1; } set { if (_Dim1 == value) return; _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType2))]
        public string Dimension2 { get { return _Dim2; } set { if (_Dim2 == value) return; _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType3))]
        public string Dimension3 { get { return _Dim3; } set { if (_Dim3 == value) return; _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType4))]
        public string Dimension4 { get { return _Dim4; } set { if (_Dim4 == value) return; _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType5))]
        public string Dimension5 { get { return _Dim5; } set { if (_Dim5 == value) return; _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }

        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText)), NoSQL]
        public double Margin { get { return _SalesAmount - _CostAmount; } }

        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText)), NoSQL]
        public double MarginRatio
        {
            get
            {
                // Percentage of sales kept as margin, rounded to two decimals. Sales 800 and cost
                // 600 give (200 * 100) / 800 = 25. Zero sales return 0 rather than dividing by
                // zero.
                var salesAmount = _SalesAmount;
                if (salesAmount != 0)
                    return Math.Round(((salesAmount - _CostAmount) * 100) / salesAmount, 2);
                return 0;
            }
        }

        [AppEnum(EnumName = "CategoryType"), Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        public string CatType {
            get {
                // The category type comes from the category record, not from this row. It is null
                // when the category is missing or unknown.
                var prcat = ClientHelper.GetRef(_CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory) as Torlatec.DataModel.PrCategory;
                return prcat == null ? null : AppEnums.CategoryType.ToString((int)prcat._CatType);
            }
        }

        public int Decimals
        {
            get
            {
                // Uses the item's decimal setting, read fresh on every access. Rows without an
                // item, or with an unknown item, default to 2.
                if (_Item != null)
                {
                    var item = (Torlatec.DataModel.InvItem)ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item);
                    if (item != null)
                        return item._Decimals;
                }
                return 2;
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant1)), Key]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        public string Variant1
        {
            get { return _Variant1; }
            // Variant1 and Variant2 notify on every assignment and also announce the combined
            // Variant text.
            set { _Variant1 = value; NotifyPropertyChanged("Variant1"); NotifyPropertyChanged("Variant"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant2)), Key]
        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        public string Variant2
        {
            get { return _Variant2; }
            set { _Variant2 = value; NotifyPropertyChanged("Variant2"); NotifyPropertyChanged("Variant"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant3)), Key]
        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        public string Variant3
        {
            get { return _Variant3; }
            set
            {
                // Variant3 to Variant5 skip keys that ClientHelper.KeyEqual considers equal, and
                // otherwise also announce Variant.
                if (ClientHelper.KeyEqual(_Variant3, value)) return;
                _Variant3 = value;
                NotifyPropertyChanged("Variant3"); NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant4)), Key]
        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        public string Variant4
        {
            get { return _Variant4; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant4, value)) return;
                _Variant4 = value;
                NotifyPropertyChanged("Variant4"); NotifyPropertyChanged("Variant");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.InvVariant5)), Key]
        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        public string Variant5
        {
            get { return _Variant5; }
            set
            {
                if (ClientHelper.KeyEqual(_Variant5, value)) return;
                _Variant5 = value;
                NotifyPropertyChanged("Variant5"); NotifyPropertyChanged("Variant");
            }
        }

        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant { get { return Torlatec.DataModel.InvVariant.VariantStr(this); } set { Torlatec.DataModel.InvVariant.SetMultiVariant(this, value); } }

        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string VariantName { get { return Torlatec.DataModel.InvVariant.VariantNameStr(this); } }


        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant1Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.InvVariant1), _Variant1); } }

        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant2Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.InvVariant2), _Variant2); } }

        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant3Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.InvVariant3), _Variant3); } }

        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant4Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.InvVariant4), _Variant4); } }

        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText)), NoSQL]
        public string Variant5Name { get { return ClientHelper.GetName(_CompanyId, typeof(Torlatec.DataModel.InvVariant5), _Variant5); } }

        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrWorkSpace)), Display(Name = "WorkSpace", ResourceType = typeof(ProjectTransClientText))]
        public string WorkSpace
        {
            get { return _WorkSpace; }
            set
            {
                if (ClientHelper.KeyEqual(_WorkSpace, value)) return;
                _WorkSpace = value;
                NotifyPropertyChanged("WorkSpace");
            }
        }

        /// <summary>
        /// The Ref properties below fetch client objects for reporting on each read, keyed by
        /// _CompanyId and the matching foreign key.
        /// </summary>
        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(_CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }
        [Reporting]
        public CreditorClient CreditorRef { get { return ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Torlatec.DataModel.Creditor), _CreditorAccount); } }
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(_CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(_CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }
        [Reporting]
        public EmpPayrollCategoryClient PayrollCategoryRef { get { return ClientHelper.GetRefClient<EmpPayrollCategoryClient>(_CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); } }
        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // The task is found through its project. A Project record answers through
                // FindTask, and any other record type falls back to ClientHelper.GetServerRef.
                // Without a project the result is null.
                var rec = ClientHelper.GetRef(_CompanyId, typeof(Torlatec.DataModel.Project), _Project);
                if (rec != null)
                {
                    var proj = rec as Torlatec.DataModel.Project;
                    if (proj != null)
                        return proj.FindTask(_Task);
                    return ClientHelper.GetServerRef<ProjectTaskClient>(rec, typeof(Torlatec.DataModel.ProjectTask), _Task);
                }

                return null;
            }
        }

        /// <summary>
        /// RefDimension1 to RefDimension5 resolve the five dimension keys using the CompanyId
        /// property.
        /// </summary>
        [Reporting] public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType1), _Dim1); } }
        [Reporting] public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType2), _Dim2); } }
        [Reporting] public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType3), _Dim3); } }
        [Reporting] public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType4), _Dim4); } }
        [Reporting] public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType5), _Dim5); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // The null-conditional invoke reads the handler once, and it does nothing when nobody
            // has subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef
        {
            get
            {
                // Resolved through Global on every read, using the row's company id.
                return Global.CompanyRef(_CompanyId);
            }
        }
    }
}
