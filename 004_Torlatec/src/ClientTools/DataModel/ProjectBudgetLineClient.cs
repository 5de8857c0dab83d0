/*
 * Wraps the inherited budget-line fields (the underscore-prefixed ones) in bindable properties,
 * derives amounts and margins from quantity and prices, and resolves display names and referenced
 * records for each foreign key by CompanyId. Setters write the shared base field and then raise
 * PropertyChanged for that property and for every computed property that reads the same field,
 * because computed getters have no setters of their own to announce changes. Margin and
 * MarginRatio have no storage: their setters turn the wanted value into a sales price and assign
 * it through SalesPrice, which raises the dependent notifications. A separate comparer orders
 * ProjectCategory records by project, then by category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Client-side budget line for binding and reporting. Stored values live in the fields
    /// inherited from ProjectBudgetLine; properties marked NoSQL are computed on each read from
    /// those fields plus lookups through ClientHelper, so they are never cached and always reflect
    /// the current keys.
    /// </summary>
    [ClientTable(LabelKey = "BudgetLines")]
    public class ProjectBudgetLineClient : ProjectBudgetLine, IVariant, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Exposes _BudgetId as the first key part; the setter has no equality check, so assigning
        /// the same value still raises a notification.
        /// </summary>
        [Display(Name = "Budget", ResourceType = typeof(ProjectBudgetClientText))]
        [Key]
        public int PrimaryKey1Id
        {
            get { return _BudgetId; }
            set
            {
                _BudgetId = value;
                NotifyPropertyChanged("PrimaryKey1Id"); ;
            }
        }

        /// <summary>
        /// Second key part, backed by _RowId, with the same always-notify setter.
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKey2Id
        {
            get { return _RowId; }
            set
            {
                _RowId = value;
                NotifyPropertyChanged("PrimaryKey2Id"); ;
            }
        }

        [Display(Name = "LineNumber", ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public float LineNumber
        {
            get { return _LineNumber; }
            set
            {
                _LineNumber = value;
                NotifyPropertyChanged("LineNumber"); ;
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(ProjectTransClientText))]
        [Key, Required]
        public string Project
        {
            get { return _Project; }
            set
            {
                _Project = value;
                NotifyPropertyChanged("Project");
            }
        }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Project), _Project); } }

        /// <summary>
        /// Besides PrCategory, the setter raises CategoryName and CatType, because both getters
        /// resolve the category from _PrCategory and would otherwise show the old category's name
        /// and type.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(PrCategory))]
        [Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        [Key, Required]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                _PrCategory = value;
                NotifyPropertyChanged("PrCategory");
                NotifyPropertyChanged("CategoryName");
                NotifyPropertyChanged("CatType");
            }
        }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQL]
        public string CategoryName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(PrCategory), _PrCategory); }
        }

        [AppEnum(EnumName = "CategoryType")]
        [NoSQL]
        [Display(Name = "CatType", ResourceType = typeof(PrCategoryText))]
        public string CatType
        {
            get
            {
                // Looks up the category record for the current company; when the key does not
                // resolve the property is null, otherwise the stored _CatType enum is turned into
                // its text label through AppEnums.CategoryType.
                var cat = (PrCategory)ClientHelper.GetRef(CompanyId, typeof(PrCategory), _PrCategory); 
                return cat != null ? AppEnums.CategoryType.ToString((int)cat._CatType) : null;
            }
        }

        /// <summary>
        /// Quantity times sales price, rounded to two decimals on every read, e.g. Qty 3 and
        /// SalesPrice 0.333 give 0.999, shown as 1.00. Nothing is stored, so Qty and SalesPrice
        /// setters must raise Sales.
        /// </summary>
        [Display(Name = "SalesAmount", ResourceType = typeof(ProjectTransClientText))]
        public double Sales
        {
            get { return Math.Round(_Qty * _SalesPrice, 2); }
        }

        [Display(Name = "CostAmount", ResourceType = typeof(ProjectTransClientText))]
        public double Cost
        {
            // Same rule as Sales, using _CostPrice: Qty 4 at cost 12.5 gives 50.
            get { return Math.Round(_Qty * _CostPrice, 2); }
        }

        [Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty
        {
            get { return _Qty; }
            set
            {
                // Returns before notifying when the value is unchanged, so rebinding the same
                // quantity causes no refresh cascade.
                if (_Qty == value)
                    return;
                _Qty = value;
                // Raises Qty and then each amount computed from it, so a grid showing Cost, Sales,
                // Margin and MarginRatio redraws them together.
                NotifyPropertyChanged("Qty");
                NotifyPropertyChanged("Cost");
                NotifyPropertyChanged("Sales");
                NotifyPropertyChanged("Margin");
                NotifyPropertyChanged("MarginRatio");
            }
        }

        [Display(Name = "CostPrice", ResourceType = typeof(ProjectTransClientText))]
        public double CostPrice
        {
            get { return _CostPrice; }
            set
            {
                // Cost price feeds Cost, Margin and MarginRatio but not Sales, so only those three
                // are raised after the unchanged-value check.
                if (_CostPrice == value)
                    return;
                _CostPrice = value;
                NotifyPropertyChanged("CostPrice");
                NotifyPropertyChanged("Cost");
                NotifyPropertyChanged("Margin");
                NotifyPropertyChanged("MarginRatio");
            }
        }

        [Display(Name = "SalesPrice", ResourceType = typeof(ProjectTransClientText))]
        public double SalesPrice
        {
            get { return _SalesPrice; }
            set
            {
                // Every write to the sales price passes through here, including the Margin and
                // MarginRatio setters and setPriceOnRatio, which is why those properties need no
                // notifications of their own.
                if (_SalesPrice == value)
                    return;
                _SalesPrice = value;
                NotifyPropertyChanged("SalesPrice");
                NotifyPropertyChanged("Sales");
                NotifyPropertyChanged("Margin");
                NotifyPropertyChanged("MarginRatio");
            }
        }

        [Display(Name = "Completed", ResourceType = typeof(ProjectTransClientText))]
        public double Completed
        {
            get { return _Completed; }
            set
            {
                _Completed = value;
                NotifyPropertyChanged("Completed");
            }
        }

        [Display(Name = "Date", ResourceType = typeof(ProjectTransClientText))]
        public DateTime Date
        {
            // _Date is also the day part of TimeFrom and TimeTo, both of which read it; this
            // setter raises only Date.
            get { return _Date; }
            set
            {
                _Date = value;
                NotifyPropertyChanged("Date");
            }
        }

        [AppEnum(EnumName = "ItemUnit")]
        [Display(Name = "Unit", ResourceType = typeof(InventoryText))]
        public string Unit
        {
            // The unit is stored as the ItemUnit enum; the getter turns its index into the label
            // from AppEnums.ItemUnit.
            get { return AppEnums.ItemUnit.ToString((int)_Unit); }
            set
            {
                // Null or empty input stores enum value 0; any other label is mapped back to its
                // index with AppEnums.ItemUnit.IndexOf.
                _Unit = (ItemUnit)(string.IsNullOrEmpty(value) ? 0 : AppEnums.ItemUnit.IndexOf(value));
                NotifyPropertyChanged("Unit");
            }
        }

        [System.ComponentModel.DataAnnotations.StringLength(40)]
        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        public string Text
        {
            get 
            {
                // Own text wins; when none is set the line shows the item name, then the payroll
                // category name, then null. Setting Text to null therefore brings the fallback
                // back rather than clearing the column.
                if (_Text != null)
                    return _Text;
                if ( Item != null )
                    return ItemName;
                if ( PayrollCategory != null)
                    return PayrollCategoryName;
                return null;
            }
            set
            {
                _Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Creditor))]
        [Display(Name = "CreditorAccount", ResourceType = typeof(ProjectTransClientText))]
        public string CreditorAccount
        {
            get { return _CreditorAccount; }
            set
            {
                // Unchanged accounts are ignored; otherwise CreditorName is raised too because it
                // is looked up from _CreditorAccount.
                if (_CreditorAccount == value)
                    return;
                _CreditorAccount = value;
                NotifyPropertyChanged("CreditorAccount");
                NotifyPropertyChanged("CreditorName");
            }
        }

        [Display(Name = "CreditorName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string CreditorName { get { return ClientHelper.GetName(CompanyId, typeof(Creditor), _CreditorAccount); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                // Equality is decided by ClientHelper.KeyEqual rather than ==, and a change also
                // raises EmployeeName, which is looked up from _Employee.
                if (ClientHelper.KeyEqual(_Employee, value))
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                NotifyPropertyChanged("EmployeeName");
            }
        }
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(CompanyId, typeof(Employee), _Employee); } }

        [Display(Name = "TimeFrom", ResourceType = typeof(ProjectTransClientText))]
        public DateTime TimeFrom
        {
            // Combines the stored day with a minute offset: _Date at midnight plus _FromTime 510
            // reads as 08:30.
            get { return _Date.AddMinutes(_FromTime); }
            set
            {
                // A value whose date part is DateTime.MinValue counts as empty and resets both the
                // day and the offset to zero.
                if (value.Date != DateTime.MinValue)
                {
                    // Splits the value into its midnight and whole minutes since midnight; the int
                    // cast drops seconds, so 08:30:45 stores 510 and reads back as 08:30. This
                    // also overwrites _Date, which Date and TimeTo share, though only TimeFrom is
                    // raised.
                    _Date = value.Date;
                    _FromTime = (int)(value.TimeOfDay.TotalMinutes);
                }
                else
                {
                    _Date = DateTime.MinValue;
                    _FromTime = 0;
                }
                NotifyPropertyChanged("TimeFrom");
            }
        }

        [Display(Name = "TimeTo", ResourceType = typeof(ProjectTransClientText))]
        public DateTime TimeTo
        {
            // Same scheme as TimeFrom but with _ToTime; both offsets are measured from the one
            // shared _Date, so a line's from and to times always fall on the same day.
            get { return _Date.AddMinutes(_ToTime); }
            set
            {
                // An empty date resets _Date and _ToTime; otherwise the day replaces _Date and
                // whole minutes go to _ToTime.
                if (value.Date != DateTime.MinValue)
                {
                    _Date = value.Date;
                    _ToTime = (int)(value.TimeOfDay.TotalMinutes);
                }
                else
                {
                    _Date = DateTime.MinValue;
                    _ToTime = 0;
                }
                NotifyPropertyChanged("TimeTo");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(InvItem))]
        [Display(Name = "Item", ResourceType = typeof(InventoryText))]
        public string Item
        {
            get { return _Item; }
            set
            {
                // Skips unchanged items; a change raises Item and ItemName, which is looked up
                // from _Item.
                if (_Item == value)
                    return;
                _Item = value;
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("ItemName");
                // Text is raised only when no own text is set, since only then does its getter
                // fall back to ItemName and change with the item.
                if (_Text == null)
                    NotifyPropertyChanged("Text");
            }
        }

        [Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string ItemName { get { return ClientHelper.GetName(CompanyId, typeof(InvItem), _Item); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(ProjectTask))]
        [Display(Name = "Task", ResourceType = typeof(ProjectTransClientText))]
        public string Task
        {
            get { return _Task; }
            set
            {
                _Task = value;
                NotifyPropertyChanged("Task");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(EmpPayrollCategory))]
        [Display(Name = "PayrollCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PayrollCategory
        {
            get { return _PayrollCategory; }
            set
            {
                // Changes are detected with ClientHelper.KeyEqual, and PayrollCategoryName is
                // raised because it is looked up from _PayrollCategory.
                if (ClientHelper.KeyEqual(_PayrollCategory, value))
                    return;
                _PayrollCategory = value;
                NotifyPropertyChanged("PayrollCategory");
                NotifyPropertyChanged("PayrollCategoryName");
            }
        }
        [Display(Name = "PayrollCategoryName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string PayrollCategoryName { get { return ClientHelper.GetName(CompanyId, typeof(EmpPayrollCategory), _PayrollCategory); } }

        [StringLength(20)]
        [Display(Name = "ReferenceNumber", ResourceType = typeof(ProjectTransClientText))]
        public string ReferenceNumber
        {
            get { return _ReferenceNumber; }
            set
            {
                _ReferenceNumber = value;
                NotifyPropertyChanged("ReferenceNumber");
            }
        }

        [Display(Name = "AnchorBudget", ResourceType = typeof(ProjectBudgetLineClientText))]
        public bool AnchorBudget
        {
            get { return _AnchorBudget; }
            set
            {
                _AnchorBudget = value;
                NotifyPropertyChanged("AnchorBudget");
            }
        }
        /// <summary>
        /// Sets the sales price so that the margin is the given percentage of that price:
        /// SalesPrice = CostPrice * 100 / (100 - ratio). With cost 60 and ratio 40, DB is 60 * 40 /
        /// 60 = 40 and the price becomes 100, which MarginRatio reads back as 40.
        /// </summary>
        protected internal void setPriceOnRatio(double marginratio)
        {
            // Ratios below 0 or at or above 100 leave the price untouched; at 100 the divisor
            // would be zero.
            if (marginratio >= 0 && marginratio < 100)
            {
                var DB = (_CostPrice * marginratio) / (100 - marginratio);
                // The price is rounded to two decimals and assigned through SalesPrice so Sales,
                // Margin and MarginRatio are all raised.
                SalesPrice = Math.Round((DB + _CostPrice) * (100) / 100d, 2);
            }
        }

        [Display(Name = "Margin", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double Margin
        {
            // Total margin for the line: quantity times the difference between sales and cost
            // price, rounded, e.g. Qty 4, SalesPrice 15, CostPrice 10 gives 20.
            get { return Math.Round(_Qty * (_SalesPrice - _CostPrice), 2); }
            // Spreads the wanted total margin over the quantity and adds it to the cost price:
            // with Qty 4, cost 10 and margin 20 the price becomes 5 + 10 = 15. When Qty is 0 the
            // value is taken as a per-unit margin.
            set { SalesPrice = Math.Round((_Qty != 0 ? value / _Qty : value) + _CostPrice, 2); }
        }

        [Display(Name = "MarginRatio", ResourceType = typeof(DCInvoiceText))]
        [NoSQL]
        public double MarginRatio
        {
            get
            {
                // Margin as a percentage of the sales price, e.g. price 100 and cost 60 give 40. A
                // zero sales price yields 0 instead of dividing by zero.
                double r = _SalesPrice;
                return (r != 0) ? Math.Round((r - _CostPrice) * 100 / r, 2) : 0;
            }
            // Writes go through setPriceOnRatio, so out-of-range ratios are silently ignored.
            set { setPriceOnRatio(value); }
        }

        /// <summary>
        /// Number of decimals for the quantity: the item's _Decimals when _Item resolves to an
        /// InvItem for this company, otherwise 2, also when no item is set.
        /// </summary>
        public int Decimals
        {
            get
            {
                if (_Item != null)
                {
                    var item = (InvItem)ClientHelper.GetRef(CompanyId, typeof(InvItem), _Item);
                    if (item != null)
                        return item._Decimals;
                }
                return 2;
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(InvVariant1))]
        [Display(Name = "Variant1", ResourceType = typeof(InvVariantClientsText))]
        public string Variant1
        {
            get { return _Variant1; }
            set
            {
                // Skips unchanged keys; a change raises Variant1Name and the combined Variant
                // string, both of which read _Variant1.
                if (ClientHelper.KeyEqual(_Variant1, value))
                    return;
                _Variant1 = value;
                NotifyPropertyChanged("Variant1");
                NotifyPropertyChanged("Variant1Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(InvVariant2))]
        [Display(Name = "Variant2", ResourceType = typeof(InvVariantClientsText))]
        public string Variant2
        {
            get { return _Variant2; }
            set
            {
                // Same pattern as Variant1 for the second variant key.
                if (ClientHelper.KeyEqual(_Variant2, value))
                    return;
                _Variant2 = value;
                NotifyPropertyChanged("Variant2");
                NotifyPropertyChanged("Variant2Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(InvVariant3))]
        [Display(Name = "Variant3", ResourceType = typeof(InvVariantClientsText))]
        public string Variant3
        {
            get { return _Variant3; }
            set
            {
                // Same pattern as Variant1 for the third variant key.
                if (ClientHelper.KeyEqual(_Variant3, value))
                    return;
                _Variant3 = value;
                NotifyPropertyChanged("Variant3");
                NotifyPropertyChanged("Variant3Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(InvVariant4))]
        [Display(Name = "Variant4", ResourceType = typeof(InvVariantClientsText))]
        public string Variant4
        {
            get { return _Variant4; }
            set
            {
                // Same pattern as Variant1 for the fourth variant key.
                if (ClientHelper.KeyEqual(_Variant4, value))
                    return;
                _Variant4 = value;
                NotifyPropertyChanged("Variant4");
                NotifyPropertyChanged("Variant4Name");
                NotifyPropertyChanged("Variant");
            }
        }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(InvVariant5))]
        [Display(Name = "Variant5", ResourceType = typeof(InvVariantClientsText))]
        public string Variant5
        {
            get { return _Variant5; }
            set
            {
                // Same pattern as Variant1 for the fifth variant key.
                if (ClientHelper.KeyEqual(_Variant5, value))
                    return;
                _Variant5 = value;
                NotifyPropertyChanged("Variant5");
                NotifyPropertyChanged("Variant5Name");
                NotifyPropertyChanged("Variant");
            }
        }

        /// <summary>
        /// Combined view of the five variant keys; the getter builds it with InvVariant.VariantStr
        /// and the setter hands this line and the string to InvVariant.SetMultiVariant.
        /// </summary>
        [Display(Name = "Variant", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant { get { return InvVariant.VariantStr(this); } set { InvVariant.SetMultiVariant(this, value); } }
        /// <summary>
        /// Read-only combined variant names, built by InvVariant.VariantNameStr from this line.
        /// </summary>
        [Display(Name = "VariantNames", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string VariantName { get { return InvVariant.VariantNameStr(this); }  }

        [Display(Name = "Variant1Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant1Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant1), _Variant1); } }
        [Display(Name = "Variant2Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant2Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant2), _Variant2); } }
        [Display(Name = "Variant3Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant3Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant3), _Variant3); } }
        [Display(Name = "Variant4Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant4Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant4), _Variant4); } }
        [Display(Name = "Variant5Name", ResourceType = typeof(InvVariantClientsText))]
        [NoSQL]
        public string Variant5Name { get { return ClientHelper.GetName(CompanyId, typeof(InvVariant5), _Variant5); } }

        /// <summary>
        /// Unlike the variant and employee keys, dimensions compare with plain string ==; a change
        /// also raises the matching name property. The same pattern repeats for the five
        /// dimensions.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            get { return _Dim1; }
            set
            {
                if (_Dim1 == value)
                    return;
                _Dim1 = value;
                NotifyPropertyChanged("Dimension1");
                NotifyPropertyChanged("Dimension1Name");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set
            {
                if (_Dim2 == value)
                    return;
                _Dim2 = value;
                NotifyPropertyChanged("Dimension2");
                NotifyPropertyChanged("Dimension2Name");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set
            {
                if (_Dim3 == value)
                    return;
                _Dim3 = value;
                NotifyPropertyChanged("Dimension3");
                NotifyPropertyChanged("Dimension3Name");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set
            {
                if (_Dim4 == value)
                    return;
                _Dim4 = value;
                NotifyPropertyChanged("Dimension4");
                NotifyPropertyChanged("Dimension4Name");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set
            {
                if (_Dim5 == value)
                    return;
                _Dim5 = value;
                NotifyPropertyChanged("Dimension5");
                NotifyPropertyChanged("Dimension5Name");
            }
        }

        [Display(Name = "Dimension1Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension1Name { get { return ClientHelper.GetName(CompanyId, typeof(GLDimType1), _Dim1); } }
        [Display(Name = "Dimension2Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension2Name { get { return ClientHelper.GetName(CompanyId, typeof(GLDimType2), _Dim2); } }
        [Display(Name = "Dimension3Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension3Name { get { return ClientHelper.GetName(CompanyId, typeof(GLDimType3), _Dim3); } }
        [Display(Name = "Dimension4Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension4Name { get { return ClientHelper.GetName(CompanyId, typeof(GLDimType4), _Dim4); } }
        [Display(Name = "Dimension5Name", ResourceType = typeof(InvTransText))]
        [NoSQL]
        public string Dimension5Name { get { return ClientHelper.GetName(CompanyId, typeof(GLDimType5), _Dim5); } } 

        [ForeignKeyAttribute(ForeignKeyTable = typeof(PrWorkSpace))]
        [Display(Name = "WorkSpace", ResourceType = typeof(ProjectTransClientText))]
        public string WorkSpace
        {
            get { return _WorkSpace; }
            set
            {
                // Changes are detected with ClientHelper.KeyEqual; no other property reads
                // _WorkSpace, so only WorkSpace is raised.
                if (ClientHelper.KeyEqual(_WorkSpace, value))
                    return;
                _WorkSpace = value;
                NotifyPropertyChanged("WorkSpace");
            }
        }

        [StringLength(2000)]
        [Display(Name = "Comment", ResourceType = typeof(GLBudgetClientText))]
        public string Comment
        {
            get { return _Comment; }
            set
            {
                _Comment = value;
                NotifyPropertyChanged("Comment");
            }
        }
        /// <summary>
        /// Returns the line itself as object; the JsonIgnore attribute keeps Json.NET from
        /// serializing this property.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public object CalculatedFields
        {
            get { return this as Object; }
        }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId);  } }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public so other code can raise notifications for this line; nothing is raised while no
        /// handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project);  } }
        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // Tasks are resolved through their project, so a missing or unknown project yields
                // null whatever _Task holds.
                var prj = ClientHelper.GetRef(CompanyId, typeof(Project), _Project);
                if (prj != null)
                {
                    // When the project resolves to a Project the task is found with its FindTask;
                    // any other resolved object is passed to ClientHelper.GetServerRef to fetch
                    // the ProjectTaskClient.
                    if (prj is Project pp)
                        return pp.FindTask(_Task);
                    else
                        return ClientHelper.GetServerRef<ProjectTaskClient>(prj, typeof(ProjectTask), _Task);
                }
                return null;
            }
        }
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(PrCategory), _PrCategory);  } }
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Employee);  } }
        [Reporting]
        public CreditorClient CreditorRef { get { return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Creditor), _CreditorAccount);  } }
        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(InvItem), _Item);  } }
        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(CompanyId, typeof(GLDimType1), _Dim1);  } }
        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(CompanyId, typeof(GLDimType2), _Dim2);  } }
        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(CompanyId, typeof(GLDimType3), _Dim3);  } }
        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(CompanyId, typeof(GLDimType4), _Dim4);  } }
        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(CompanyId, typeof(GLDimType5), _Dim5);  } }
    }

    /// <summary>
    /// Orders ProjectCategory records by project key and, for equal projects, by category key,
    /// using string.Compare, under which null sorts before any string.
    /// </summary>
    public class ProjectCategorySort : IComparer, IComparer<Torlatec.DataModel.ProjectCategory>
    {
        public int Compare(Object x, Object y)
        {
            // The non-generic overload casts both arguments, so it only accepts ProjectCategory
            // instances or nulls.
            return Compare((ProjectCategory)x, (ProjectCategory)y);
        }

        public int Compare(ProjectCategory x, ProjectCategory y)
        {
            // A nonzero project comparison decides the order; the category is compared only for
            // the same project.
            int res = string.Compare(x._Project, y._Project);
            if (res != 0)
                return res;
            return string.Compare(x._PrCategory, y._PrCategory);
        }
    }
}
