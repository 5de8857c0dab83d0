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
    [ClientTable(LabelKey="EmployeeRates")]
    public class EmpPayrollCategoryEmployeeClient : EmpPayrollCategoryEmployee, INotifyPropertyChanged
    {
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.EmpPayrollCategory)), Display(Name = "PayrollCategory", ResourceType = typeof(ProjectTransClientText)), Key, Required]
        public string PayrollCategory
        {
            get { return _PayrollCategory; }
            set
            {
                if (ClientHelper.KeyEqual(_PayrollCategory, value))
                    return;
                _PayrollCategory = value;
                NotifyPropertyChanged("PayrollCategory");
                NotifyPropertyChanged("PayrollCategoryName");
            }
        }

        [Display(Name = "PayrollCategoryName", ResourceType = typeof(ProjectTransClientText)), NoSQLAttribute]
        public string PayrollCategoryName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Employee)), Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText)), Key, Required]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                if (ClientHelper.KeyEqual(_Employee, value))
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                NotifyPropertyChanged("EmployeeName");
            }
        }

        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText)), NoSQLAttribute]
        public string EmployeeName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.InvItem)), Display(Name = "ItemNumber", ResourceType = typeof(DCOrderText))]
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

        [Display(Name = "ItemName", ResourceType = typeof(InvTransText)), NoSQLAttribute]
        public string ItemName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }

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

        [Display(Name = "CostPrice", ResourceType = typeof(EmpPayrollCategoryText))]
        public double CostPrice
        {
            get { return _CostPrice; }
            set
            {
                _CostPrice = value;
                NotifyPropertyChanged("CostPrice");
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

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Project)), Display(Name = "Project", ResourceType = typeof(EmployeeJournalLineClientText))]
        public string Project
        {
            get { return _Project; }
            set
            {
                _Project = value;
                if (_Project != null && _DCAccount != null)
                {
                    _DCAccount = null;
                    NotifyPropertyChanged("Account");
                    NotifyPropertyChanged("AccountName");
                }
                NotifyPropertyChanged("Project");
                NotifyPropertyChanged("ProjectName");
            }
        }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText)), NoSQLAttribute]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }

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

        [Display(Name = "CategoryName", ResourceType = typeof(PrCategoryText)), NoSQLAttribute]
        public string CategoryName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

        [Display(Name = "ValidFrom", ResourceType = typeof(InvPriceListClientText))]
        public DateTime ValidFrom
        {
            get { return _ValidFrom; }
            set
            {
                _ValidFrom = value;
                NotifyPropertyChanged("ValidFrom");
            }
        }

        [Display(Name = "ValidTo", ResourceType = typeof(InvPriceListClientText))]
        public DateTime ValidTo
        {
            get { return _ValidTo; }
            set
            {
                _ValidTo = value;
                NotifyPropertyChanged("ValidTo");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Debtor))]
        [Display(Name = "DAccount", ResourceType = typeof(DCOrderText))]
        public string Account
        {
            get { return _DCAccount; }
            set
            {
                _DCAccount = value;
                if (_DCAccount != null && _Project != null)
                {
                    _Project = null;
                    NotifyPropertyChanged("Project");
                    NotifyPropertyChanged("ProjectName");
                }
                NotifyPropertyChanged("Account");
                NotifyPropertyChanged("AccountName");
            }
        }

        [Display(Name = "AccountName", ResourceType = typeof(DCOrderText)), NoSQLAttribute]
        public string AccountName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount); }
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
        public EmpPayrollCategoryClient PayrollCategoryRef { get { return ClientHelper.GetRefClient<EmpPayrollCategoryClient>(CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); } }
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }
        [Reporting]
        public InvItemClient InvItem { get { return ClientHelper.GetRefClient<InvItemClient>(CompanyId, typeof(Torlatec.DataModel.InvItem), _Item); } }
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }
        [Reporting]
        public PrCategoryClient PrCategoryRef { get { return ClientHelper.GetRefClient<PrCategoryClient>(CompanyId, typeof(Torlatec.DataModel.PrCategory), _PrCategory); } }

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
