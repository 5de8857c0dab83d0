#if !SILVERLIGHT
using System.ComponentModel.DataAnnotations;
#endif
using Torlatec.DataModel;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Calendars")]
    public class TMEmpCalendarClient : TMEmpCalendar, INotifyPropertyChanged
    {
#if !SILVERLIGHT
        [Display(Name = "Calendar", ResourceType = typeof(EmployeeText)), Key, Required]
#endif
        public string Calendar { get { return _Calendar; } set { _Calendar = value; NotifyPropertyChanged("Calendar"); } }

#if !SILVERLIGHT
        [Display(Name = "Name", ResourceType = typeof(EmployeeText))]
#endif
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }

#if !SILVERLIGHT
        [Display(Name = "IsDefault", ResourceType = typeof(DCGroupText))]
#endif
        public bool IsDefault { get { return _Default; } set { _Default = value; NotifyPropertyChanged("IsDefault"); } }

#if !SILVERLIGHT
        [Display(Name = "Blocked", ResourceType = typeof(GLDailyJournalText))]
#endif
        public bool Blocked { get { return _Blocked; } set { _Blocked = value; NotifyPropertyChanged("Blocked"); } }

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

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
