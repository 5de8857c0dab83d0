#if !SILVERLIGHT
using System.ComponentModel.DataAnnotations;
using Torlatec.API.System;
#endif
using System;
using Torlatec.DataModel;
using System.ComponentModel;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "CalendarSetup")]
    public class TMEmpCalendarSetupClient : TMEmpCalendarSetup, INotifyPropertyChanged
    {
#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(TMEmpCalendar))]
        [Key]
        [Display(Name = "Calendar", ResourceType = typeof(EmployeeText)), Required]
#endif
        public string Calendar { get { return _Calendar; } set { _Calendar = value; NotifyPropertyChanged("Calendar"); } }
#if !SILVERLIGHT
        [Key]
        [Display(Name = "ValidFrom", ResourceType = typeof(InvPriceListClientText)), Required]
#endif
        public DateTime ValidFrom { get { return _ValidFrom; } set { _ValidFrom = value; NotifyPropertyChanged("ValidFrom"); } }
#if !SILVERLIGHT
        [Display(Name = "ValidTo", ResourceType = typeof(InvPriceListClientText))]
#endif
        public DateTime ValidTo { get { return _ValidTo; } set { _ValidTo = value; NotifyPropertyChanged("ValidTo"); } }

#if !SILVERLIGHT
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Key]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText)), Required]
#endif
        public string Employee { get { return _Employee; } set { if (!ClientHelper.KeyEqual(_Employee, value)) { _Employee = value; NotifyPropertyChanged("Employee"); NotifyPropertyChanged("EmployeeName"); } } }
#if !SILVERLIGHT
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
#endif
        public string EmployeeName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        [Reporting]
        public TMEmpCalendarClient CalendarRef { get { return ClientHelper.GetRefClient<TMEmpCalendarClient>(CompanyId, typeof(TMEmpCalendar), _Calendar); } }
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }


#if !SILVERLIGHT
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
#else
        
        public void NotifyPropertyChanged(string property)
        {
        }
#endif
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields
        {
            get { return this; }
        }
    }
}
