using System;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.DataModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.Util;
#if !SILVERLIGHT
using Torlatec.API.Service;
#endif

namespace Torlatec.ClientTools.DataModel
{
    public class EmpPayrollCategoryText
    {
        public static string Number { get { return Localization.lookup("PayrollCategory"); } }
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string ExternCode { get { return Localization.lookup("ExternalPayType"); } }
        public static string Rate { get { return Localization.lookup("Rate"); } }
        public static string PayrollType { get { return Localization.lookup("SalaryType"); } }
        public static string CostPrice { get { return Localization.lookup("CostPrice"); } }
        public static string SalesPrice { get { return Localization.lookup("SalesPrice"); } }
        public static string InvoiceText { get { return Localization.lookup("InvoiceText"); } }
        public static string ATP { get { return "ATP"; } }
        public static string InternalProject { get { return Localization.lookup("InternalProject"); } }
        public static string InternalProjectName { get { return Localization.lookup("Name"); } }
        public static string InternalType { get { return Localization.lookup("InternalType"); } }
        public static string Factor { get { return Localization.lookup("Factor"); } }
    }

    [ClientTable(LabelKey = "PayrollCategories")]
    public class EmpPayrollCategoryClient : EmpPayrollCategory, INotifyPropertyChanged
    {
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText)), Key]
        public int PrimaryKeyId
        {
            get { return _RowNo; }
            set
            {
                _RowNo = (short)value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }

        [Display(Name = "Number", ResourceType = typeof(EmpPayrollCategoryText)), Key]
        [StringLength(10), Required]
        public string Number
        {
            get { return _Number; }
            set
            {
                _Number = value;
                NotifyPropertyChanged("Number");
            }
        }

        [Display(Name = "Name", ResourceType = typeof(EmpPayrollCategoryText))]
        [StringLength(40)]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Display(Name = "ExternCode", ResourceType = typeof(EmpPayrollCategoryText)), StringLength(10)]
        public string ExternCode
        {
            get { return _ExternCode; }
            set
            {
                _ExternCode = value;
                NotifyPropertyChanged("ExternCode");
            }
        }

        [Display(Name = "InvoiceText", ResourceType = typeof(EmpPayrollCategoryText)), StringLength(60)]
        public string InvoiceText
        {
            get { return _InvoiceText; }
            set
            {
                _InvoiceText = value;
                NotifyPropertyChanged("InvoiceText");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem))]
        [Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
        public string Item
        {
            get { return _Item; }
            set
            {
                _Item = value;
                NotifyPropertyChanged("Item");
                NotifyPropertyChanged("ItemName");
            }
        }

        [NoSQLAttribute, Display(Name = "ItemName", ResourceType = typeof(InvTransText))]
        public string ItemName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }

        [Display(Name = "Unit", ResourceType = typeof(InventoryText)), AppEnum(EnumName = "ItemUnit")]
        public string Unit
        {
            get { return AppEnums.ItemUnit.ToString((int)_Unit); }
            set
            {
                _Unit = (ItemUnit)(string.IsNullOrEmpty(value) ? 0 : AppEnums.ItemUnit.IndexOf(value));
                NotifyPropertyChanged("Unit");
            }
        }

        [Display(Name = "SalesPrice", ResourceType = typeof(EmpPayrollCategoryText))]
        public double SalesPrice
        {
            get { return _SalesPrice; }
            set
            {
                _SalesPrice = value;
                NotifyPropertyChanged("SalesPrice");
            }
        }

        [Display(Name = "Rate", ResourceType = typeof(EmpPayrollCategoryText))]
        public double Rate
        {
            get { return _Rate; }
            set
            {
                _Rate = value;
                NotifyPropertyChanged("Rate");
            }
        }

        [Display(Name = "ATP", ResourceType = typeof(EmpPayrollCategoryText))]
        public bool ATP
        {
            get { return _ATP; }
            set
            {
                _ATP = value;
                NotifyPropertyChanged("ATP");
            }
        }

        [Display(Name = "PayrollType", ResourceType = typeof(EmpPayrollCategoryText)), AppEnum(EnumName = "PayrollType")]
        public string PayrollType
        {
            get { return AppEnums.PayrollType.ToString((int)_PayrollType); }
            set
            {
                if (value == null)
                    return;
                _PayrollType = (Torlatec.DataModel.PayrollType)AppEnums.PayrollType.IndexOf(value);
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory)), Display(Name = "PrCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PrCategory
        {
            get { return _PrCategory; }
            set
            {
                _PrCategory = value;
                NotifyPropertyChanged("PrCategory");
                NotifyPropertyChanged("CategoryName");
            }
        }

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText))]
        [NoSQLAttribute]
        public string CategoryName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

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
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        [Display(Name = "InternalProject", ResourceType = typeof(EmpPayrollCategoryText))]
        public string InternalProject
        {
            get { return _InternalProject; }
            set
            {
                _InternalProject = value;
                NotifyPropertyChanged("InternalProject");
                NotifyPropertyChanged("InternalProjectName");
            }
        }

        [Display(Name = "InternalProjectName", ResourceType = typeof(EmpPayrollCategoryText))]
        [NoSQLAttribute]
        public string InternalProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Project), _InternalProject); } }

        [AppEnum(EnumName = "InternalType"), Display(Name = "InternalType", ResourceType = typeof(EmpPayrollCategoryText))]
        public string InternalType
        {
            get { return AppEnums.InternalType.ToString((int)_InternalType); }
            set
            {
                if (value == null) return;
                var v = (Torlatec.DataModel.InternalType)AppEnums.InternalType.IndexOf(value);
                if (v != _InternalType)
                {
                    _InternalType = v;
                    NotifyPropertyChanged("InternalType");
                }
            }
        }

        [Display(Name = "Factor", ResourceType = typeof(EmpPayrollCategoryText))]
        public double Factor
        {
            get { return _Factor; }
            set
            {
                _Factor = value;
                NotifyPropertyChanged("Factor");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType1))]
        public string Dimension1
        {
            get { return _Dim1; }
            set
            {
                _Dim1 = value;
                NotifyPropertyChanged("Dimension1");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set
            {
                _Dim2 = value;
                NotifyPropertyChanged("Dimension2");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set
            {
                _Dim3 = value;
                NotifyPropertyChanged("Dimension3");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set
            {
                _Dim4 = value;
                NotifyPropertyChanged("Dimension4");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set
            {
                _Dim5 = value;
                NotifyPropertyChanged("Dimension5");
            }
        }

        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Torlatec.DataModel.Project), _InternalProject); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
