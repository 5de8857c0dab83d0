#if !SILVERLIGHT
using System.ComponentModel.DataAnnotations;
#endif
using System;
using Torlatec.DataModel;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Lines")]
    public class TMEmpCalendarLineClient : TMEmpCalendarLine, INotifyPropertyChanged
    {
#if !SILVERLIGHT
        [Display(Name = "Calendar", ResourceType = typeof(EmployeeText)), Key, Required]
#endif
        public string Calendar { get { return _Calendar; } set { _Calendar = value; NotifyPropertyChanged("Calendar"); } }
#if !SILVERLIGHT
        [Display(Name = "Description", ResourceType = typeof(EmployeeText))]
#endif
        public string Description { get { return _Description; } set { _Description = value; NotifyPropertyChanged("Description"); } }

#if !SILVERLIGHT
        [Display(Name = "Date", ResourceType = typeof(EmployeeText)), Key]
#endif
        public DateTime Date { get { return _Date; } set { _Date = value; NotifyPropertyChanged("Date"); NotifyPropertyChanged("WeekMonday"); NotifyPropertyChanged("FirstDayOfMonth"); } }
#if !SILVERLIGHT
        [Display(Name = "Hours", ResourceType = typeof(EmployeeText))]
#endif
        public double Hours { get { return _Hours; } set { _Hours = value; NotifyPropertyChanged("Hours"); } }

        public DateTime WeekMonday
        {
            get
            {
                int num = (7 + ((int)_Date.DayOfWeek - 1)) % 7;
                return _Date.AddDays(-1 * num);
            }
        }
        public DateTime FirstDayOfMonth { get { return new DateTime(_Date.Year, _Date.Month, 1); } }

        [Reporting]
        public TMEmpCalendarClient CalendarRef { get { return ClientHelper.GetRefClient<TMEmpCalendarClient>(CompanyId, typeof(TMEmpCalendar), _Calendar); } }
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
