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
    [ClientTable(LabelKey = "EmployeeJournalLine")]
    public class EmployeeJournalLineClient : EmployeeJournalLine, INotifyPropertyChanged
    {
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText)), Key]
        public int PrimaryKeyId
        {
            get { return RowId; }
            set
            {
                _RowId = value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Employee)), Display(Name = "Employee", ResourceType = typeof(EmployeeJournalLineClientText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                _Employee = value;
                NotifyPropertyChanged("Employee");
            }
        }

        [StringLength(40), Display(Name = "Text", ResourceType = typeof(EmployeeJournalLineClientText))]
        public string Text
        {
            get { return _Text; }
            set
            {
                _Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.PrCategory)), Display(Name = "CostCategory", ResourceType = typeof(EmployeeJournalLineClientText))]
        public string CostCategory
        {
            get { return _CostCategory; }
            set
            {
                _CostCategory = value;
                NotifyPropertyChanged("CostCategory");
            }
        }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.Project)), Display(Name = "Project", ResourceType = typeof(EmployeeJournalLineClientText))]
        public string Project
        {
            get { return _Project; }
            set
            {
                _Project = value;
                NotifyPropertyChanged("Project");
            }
        }

        [Display(Name = "FromTime", ResourceType = typeof(EmployeeJournalLineClientText))]
        public DateTime FromTime
        {
            get { return _FromTime; }
            set
            {
                _FromTime = value;
                NotifyPropertyChanged("FromTime");
            }
        }

        [Display(Name = "ToTime", ResourceType = typeof(EmployeeJournalLineClientText))]
        public DateTime ToTime
        {
            get { return _ToTime; }
            set
            {
                _ToTime = value;
                NotifyPropertyChanged("ToTime");
            }
        }

        [Display(Name = "Qty", ResourceType = typeof(EmployeeJournalLineClientText))]
        public double Qty
        {
            get { return _Qty; }
            set
            {
                _Qty = value;
                NotifyPropertyChanged("Qty");
            }
        }

        [Display(Name = "CostPrice", ResourceType = typeof(EmployeeJournalLineClientText))]
        public double CostPrice
        {
            get { return _CostPrice; }
            set
            {
                _CostPrice = value;
                NotifyPropertyChanged("CostPrice");
            }
        }

        [Display(Name = "SalesPrice", ResourceType = typeof(EmployeeJournalLineClientText))]
        public double SalesPrice
        {
            get { return _SalesPrice; }
            set
            {
                _SalesPrice = value;
                NotifyPropertyChanged("SalesPrice");
            }
        }

        [Display(Name = "DiscountPct", ResourceType = typeof(EmployeeJournalLineClientText))]
        public double DiscountPct
        {
            get { return _DiscountPct; }
            set
            {
                _DiscountPct = value;
                NotifyPropertyChanged("DiscountPct");
            }
        }

        public int CostCategoryId { get; set; }

        public int ProjectId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
