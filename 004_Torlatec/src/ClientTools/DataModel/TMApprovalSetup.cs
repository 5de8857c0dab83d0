/*
 * Backs an editable approval setup row that links an approver to an employee, an employee group
 * and up to five dimensions, valid from one date to another. Each setter stores into the inherited
 * field and raises PropertyChanged. Where a name is derived from the key, the setter also raises
 * the name property so bound views refresh both. Names and reference records are looked up by
 * company id and key on every read. TMApprovalSetupText supplies the localized labels for the
 * approver columns.
 */
using Torlatec.DataModel;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Each label is fetched from Localization on every read, so it follows the language in effect
    /// at that moment.
    /// </summary>
    public class TMApprovalSetupText
    {
        public static string Approver { get { return Torlatec.ClientTools.Localization.lookup("Approver"); } }
        public static string ApproverName { get { return Torlatec.ClientTools.Localization.lookup("ApproverName"); } }
    }

    [ClientTable(LabelKey = "ApprovalSetup")]
    public class TMApprovalSetupClient : TMApprovalSetup, INotifyPropertyChanged
    {
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = nameof(Employee), ResourceType = typeof(ProjectTransClientText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                // KeyEqual decides whether the new key matches the stored one. If it does, nothing
                // is stored and no event fires, which avoids needless view refreshes.
                if (ClientHelper.KeyEqual(_Employee, value))
                    return ;
                _Employee = value;
                // EmployeeName has no field of its own and is derived from _Employee, so it is
                // notified together with Employee for a bound view to show the new name.
                NotifyPropertyChanged("Employee");
                NotifyPropertyChanged("EmployeeName");
            }
        }

        [Display(Name = nameof(EmployeeName), ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }

        /// <summary>
        /// Approver is required and points at the Employee table, so the approver is itself an
        /// employee record resolved the same way as Employee.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Employee))]
        [Display(Name = nameof(Approver), ResourceType = typeof(TMApprovalSetupText))]
        [Required]
        public string Approver
        {
            get { return _Approver; }
            set
            {
                if (ClientHelper.KeyEqual(_Approver, value))
                    return;
                _Approver = value;
                NotifyPropertyChanged("Approver");
                NotifyPropertyChanged("ApproverName");
            }
        }

        [Display(Name = nameof(ApproverName), ResourceType = typeof(TMApprovalSetupText))]
        [NoSQL]
        public string ApproverName { get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Approver); } }

        /// <summary>
        /// Group has no equality check, so every assignment raises both Group and GroupName, even
        /// when the value is unchanged.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(EmployeeGroup))]
        [Display(Name = nameof(Group), ResourceType = typeof(DCOrderText))]
        public string Group { get { return _EmployeeGroup; } set { _EmployeeGroup = value; NotifyPropertyChanged("Group"); NotifyPropertyChanged("GroupName"); } }
        [Display(Name = nameof(GroupName), ResourceType = typeof(DCOrderGroupText))]
        [NoSQL]
        public string GroupName { get { return ClientHelper.GetName(CompanyId, typeof(EmployeeGroup), _EmployeeGroup); } }

        /// <summary>
        /// The dimension setters compare with the string == operator, which is ordinal and
        /// case-sensitive, so a value that differs only in case counts as a change and raises the
        /// event.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            get { return _Dim1; }
            set { if (_Dim1 == value) return; _Dim1 = value; NotifyPropertyChanged("Dimension1"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set { if (_Dim2 == value) return; _Dim2 = value; NotifyPropertyChanged("Dimension2"); }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set { if (_Dim3 == value) return; _Dim3 = value; NotifyPropertyChanged("Dimension3"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set { if (_Dim4 == value) return; _Dim4 = value; NotifyPropertyChanged("Dimension4"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set { if (_Dim5 == value) return; _Dim5 = value; NotifyPropertyChanged("Dimension5"); }
        }

        /// <summary>
        /// ValidFrom is part of the key and required, while ValidTo is optional. Neither setter
        /// checks for an equal value before raising its event.
        /// </summary>
        [Key]
        [Display(Name = nameof(ValidFrom), ResourceType = typeof(InvPriceListClientText))]
        [Required]
        public System.DateTime ValidFrom { get { return _ValidFrom; } set { _ValidFrom = value; NotifyPropertyChanged("ValidFrom"); } }

        [Display(Name = nameof(ValidTo), ResourceType = typeof(InvPriceListClientText))]
        public System.DateTime ValidTo { get { return _ValidTo; } set { _ValidTo = value; NotifyPropertyChanged("ValidTo"); } }

        /// <summary>
        /// Each reference property resolves the full record through ClientHelper on every access,
        /// for use in reports.
        /// </summary>
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Employee); } }
        [Reporting]
        public EmployeeClient ApproverRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Employee), _Approver); } }
        [Reporting]
        public EmployeeGroupClient EmployeeGroupRef { get { return ClientHelper.GetRefClient<EmployeeGroupClient>(CompanyId, typeof(EmployeeGroup), _EmployeeGroup); } }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke lets setters run when nothing has subscribed; in that case
        /// no event is raised.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns the row itself, and JsonIgnore keeps this self-reference out of JSON
        /// serialization.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
