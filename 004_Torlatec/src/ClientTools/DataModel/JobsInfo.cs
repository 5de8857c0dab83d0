using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Torlatec.ClientTools.Util;
using Newtonsoft.Json;

#if !SILVERLIGHT
using System.ComponentModel.DataAnnotations;
#endif
namespace Torlatec.ClientTools.DataModel
{
    public class JobInfoClientText
    {
        public static string JobId { get { return Localization.lookup("JobId"); } }
        public static string ErrorCount { get { return Localization.lookup("NumberOfErrors"); } }
        public static string State { get { return Localization.lookup("Status"); } }        
        public static string OnHold { get { return Localization.lookup("OnHold"); } }
        public static string UserId { get { return Localization.lookup("UserId"); } }
        public static string Running { get { return Localization.lookup("Running"); } }
    }

    public class JobsInfoClient : Melleza.API.Admin.JobInfo, INotifyPropertyChanged
    {
        #region Properties

        [Display(Name="JobId", ResourceType = typeof(JobInfoClientText))]
        public int JobId
        {
            get { return _JobId; }
        }

        [Display(Name="ErrorCount", ResourceType = typeof(JobInfoClientText))]
        public int NumberOfErrors
        {
            get { return this.numberOfErrors; }
        }

        [Display(Name="State", ResourceType = typeof(JobInfoClientText))]
        public Melleza.API.Admin.JobInfo.JobState State
        {
            get { return this._State; }
            set
            {
                this._State = value;
                this.NotifyPropertyChanged("State");
            }
        }

        [Display(Name="OnHold", ResourceType = typeof(JobInfoClientText))]
        public bool OnHold { get { return onHold; } }

        [Display(Name = "Running", ResourceType = typeof(JobInfoClientText))]
        public bool Running { get { return running; } }

        [Display(Name = "Can run")]
        public bool CanRun { get { return canrun; } }

        [Display(Name = "UserId", ResourceType = typeof(JobInfoClientText))]
        public int Uid { get { return this._Uid; } }

        [Display(Name = "CompanyId", ResourceType = typeof(CompanyClientText))]
        public int CompanyId { get { return this._CompanyId; } }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        #endregion

        #region Get Ref
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    public class JobsQueueClientText
    {
        public static string JobName { get { return String.Format(Localization.lookup("JobsObj"), Localization.lookup("Name")); } }
        public static string JobsCompleted { get { return String.Format(Localization.lookup("JobsObj"), Localization.lookup("Completed")); } }
        public static string JobsAborted { get { return String.Format(Localization.lookup("JobsObj"), Localization.lookup("Aborted")); } }
        public static string JobsWaiting { get { return String.Format(Localization.lookup("JobsObj"), Localization.lookup("Waiting")); } }
        public static string CompanyRunning { get { return Localization.lookup("CompanyRunning"); } }
        public static string JobId { get { return Localization.lookup("JobId"); } }
        public static string LastRun { get { return Localization.lookup("LastRun"); } }
        public static string TimeSpend { get { return Localization.lookup("TimeSpend"); } }
        public static string TotalCount { get { return Localization.lookup("Count"); } }
        public static string Average { get { return Localization.lookup("Average"); } }
        public static string nRunning { get { return Localization.lookup("Running"); } }
    }

    public class JobsQueueClient : Melleza.API.Admin.JobQueueInfo
    {
        #region Properties

        [Display(Name="JobName", ResourceType = typeof(JobsQueueClientText))]
        public string Name
        {
            get { return this._Name; }
        }


        [Display(Name="JobsCompleted", ResourceType = typeof(JobsQueueClientText))]
        public int JobsCompleted
        {
            get { return this._JobsCompleted; }
        }


        [Display(Name="JobsAborted", ResourceType = typeof(JobsQueueClientText))]
        public int JobsAborted
        {
            get { return this._JobsAborted; }
        }

        [Display(Name="JobsWaiting", ResourceType = typeof(JobsQueueClientText))]
        public int JobsWaiting
        {
            get { return this._JobsWaiting; }
        }

        [Display(Name="TimeSpend", ResourceType = typeof(JobsQueueClientText))]
        public int TimeSpend { get { return this._MsSpend; } }

        [Display(Name="TotalCount", ResourceType = typeof(JobsQueueClientText))]
        public int TotalCount { get { return this._TotalCount; } }

        [Display(Name = "Average", ResourceType = typeof(JobsQueueClientText))]
        public double Average { get { return _TotalCount == 0 ? 0 : (((double)_MsSpend) / (double)_TotalCount); } }

        [Display(Name="CompanyRunning", ResourceType = typeof(JobsQueueClientText))]
        public int CompanyRunning { get { return this._CompanyRunning; } }

        [Display(Name="JobId", ResourceType = typeof(JobsQueueClientText))]
        public int JobId { get { return this._JobId; } }

        [Display(Name = "nRunning", ResourceType = typeof(JobsQueueClientText))]
        public int nRunning { get { return this._nRunning; } }

        [Display(Name="LastRun", ResourceType = typeof(JobsQueueClientText))]
        public DateTime? LastRun { get { return this._LastRun != DateTime.MinValue ? (DateTime?)_LastRun.ToLocalTime() : null; } }

        #endregion
    }
}
