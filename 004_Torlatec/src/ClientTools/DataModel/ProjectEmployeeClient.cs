/*
 * Binds an employee-to-project assignment for editing. The Project and Employee setters skip
 * unchanged values. When they store a new key, they raise notices for both the key and its name,
 * because ProjectName and EmployeeName are looked up from the key on each read. Comment is a plain
 * settable text limited to 200 characters by its StringLength attribute.
 */
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "EmployeeProject")]
    public class ProjectEmployeeClient : ProjectEmployee, System.ComponentModel.INotifyPropertyChanged
    {
        [ForeignKeyAttribute(ForeignKeyTable = typeof(Project))]
        [Display(Name = "Project", ResourceType = typeof(ProjectTransClientText))]
        public string Project 
        { 
            get { return _Project; } 
            set
            {
                // A null value or an unchanged value, tested with ordinal string equality, returns
                // without a notice, so this setter cannot clear the project.
                if (_Project == value || value == null) return;
                _Project = value;
                NotifyPropertyChanged("Project");
                // The name notice follows the key notice because ProjectName is derived from
                // _Project and would otherwise show the old project's name.
                NotifyPropertyChanged("ProjectName");
            }
        }

        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName { get { return ClientHelper.GetName(CompanyId, typeof(Project), _Project); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee { get { return _Employee; } 
            set
            {
                // The no-change test here goes through ClientHelper.KeyEqual, and unlike Project
                // there is no separate null check, so whether null clears the employee depends on
                // KeyEqual.
                if (ClientHelper.KeyEqual(_Employee, value)) return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                // EmployeeName is recomputed from _Employee, so it is announced right after the
                // key changes.
                NotifyPropertyChanged("EmployeeName");
            }
        }

        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(CompanyId, typeof(Employee), _Employee); } }

        [StringLength(200)]
        [Display(Name = "Comment", ResourceType = typeof(UserReportDevExpressClientText))]
        public string Comment { get { return _Comment; } set { _Comment = value; NotifyPropertyChanged("Comment"); } }

        #region Reference
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Employee); } }
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Project), _Project); } }
        #endregion

        #region property 
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        { PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }
        #endregion

        #region Virtual
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
        #endregion

    }
}
