/*
 * Client row for a weekly time and mileage journal: one line holds hours for seven days of a week
 * plus the employee, project, task and payroll category, and for mileage the addresses and vehicle
 * number. Setters store into the inherited underscore fields and raise PropertyChanged for the
 * edited property and for every property derived from it, such as Total after a day changes or a
 * name column after its key changes. Date is always moved back to the Monday of its week, and
 * Period and Total are computed on read. Reference properties look related records up through
 * ClientHelper by CompanyId, and the day helpers let callers walk days 1 to 7 by number.
 */
using System;
using Torlatec.DataModel;
using System.ComponentModel;
using Torlatec.Common;
using Torlatec.API.System;
using Localization = Torlatec.ClientTools.Localization;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "Journallines")]
    public class TMJournalLineClient : Torlatec.DataModel.TMJournalLine, INotifyPropertyChanged
    {
        /// <summary>
        /// Exposes the inherited row id as the grid key, and setting it raises PrimaryKeyId.
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKeyId
        {
            get { return _RowId; }
            set { _RowId = value; NotifyPropertyChanged("PrimaryKeyId"); }
        }
        [Display(Name = "StartDate", ResourceType = typeof(ProjectText))]
        public DateTime Date
        {
            get { return _Date; }
            set
            {
                // Moves any date back to the Monday of its week and keeps the time of day. For
                // example, a Wednesday gives (3 - 1 + 7) % 7 = 2 and goes back two days, and a
                // Sunday gives (0 - 1 + 7) % 7 = 6 and goes back six days, so Sunday ends a week
                // rather than starting one.
                var dt = value;
                if (dt.DayOfWeek == DayOfWeek.Monday)
                    _Date = dt;
                else
                {
                    var days = ((int)dt.DayOfWeek - (int)DayOfWeek.Monday + 7) % 7;
                    _Date = dt.AddDays(-days);
                }
                NotifyPropertyChanged("Date"); 
            }
        }
        [Display(Name = "LineNumber", ResourceType = typeof(GLDailyJournalText))]
        public float LineNumber
        {
            get { return _LineNumber;}
            set { _LineNumber = value; NotifyPropertyChanged("LineNumber"); }
        }
        [Display(Name = "Day1", ResourceType = typeof(TMJournalLineText))]
        public double Day1
        {
            get { return _Day1; }
            // Every day setter also raises Total, because Total is summed from the day fields and
            // bound totals must refresh.
            set { _Day1 = value; NotifyPropertyChanged("Day1"); NotifyPropertyChanged("Total"); }
        }
        [Display(Name = "Day2", ResourceType = typeof(TMJournalLineText))]
        public double Day2
        {
            get { return _Day2; }
            set { _Day2 = value; NotifyPropertyChanged("Day2"); NotifyPropertyChanged("Total"); }
        }
        [Display(Name = "Day3", ResourceType = typeof(TMJournalLineText))]
        public double Day3
        {
            get { return _Day3; }
            set { _Day3 = value; NotifyPropertyChanged("Day3"); NotifyPropertyChanged("Total"); }
        }
        [Display(Name = "Day4", ResourceType = typeof(TMJournalLineText))]
        public double Day4
        {
            get { return _Day4; }
            set { _Day4 = value; NotifyPropertyChanged("Day4"); NotifyPropertyChanged("Total"); }
        }
        [Display(Name = "Day5", ResourceType = typeof(TMJournalLineText))]
        public double Day5
        {
            get { return _Day5; }
            set { _Day5 = value; NotifyPropertyChanged("Day5"); NotifyPropertyChanged("Total"); }
        }
        [Display(Name = "Day6", ResourceType = typeof(TMJournalLineText))]
        public double Day6
        {
            get { return _Day6; }
            set { _Day6 = value; NotifyPropertyChanged("Day6"); NotifyPropertyChanged("Total"); }
        }
        [Display(Name = "Day7", ResourceType = typeof(TMJournalLineText))]
        public double Day7
        {
            get { return _Day7; }
            set { _Day7 = value; NotifyPropertyChanged("Day7"); NotifyPropertyChanged("Total"); }
        }
        [AppEnum(EnumName = "RegistrationType")]
        [Display(Name = "RegistrationType", ResourceType = typeof(TMJournalLineText))]
        public string RegistrationType
        {
            // Shows the enum as its AppEnums text by using the enum value as an index.
            get { return AppEnums.RegistrationType.ToString((int)_RegistrationType); }
            set
            {
                // A null value is ignored, and PropertyChanged is raised only when the mapped enum
                // value actually changes.
                if (value == null)
                    return;
                // The text becomes the enum through its position in the AppEnums list, so that
                // list's order must match the enum.
                var newInt = (Torlatec.DataModel.RegistrationType)AppEnums.RegistrationType.IndexOf(value);
                if (newInt != _RegistrationType)
                {
                    this._RegistrationType = newInt;
                    NotifyPropertyChanged("RegistrationType");
                }
            }
        }
        string _period;
        [Display(Name = "Period", ResourceType = typeof(TMJournalLineText))]
        [NoSQL]
        public string Period
        {
            get
            {
                // Builds the label from the Thursday of the line's week. For the usual Monday
                // date, days is 4 - 1 = 3, so three days are added, while a Thursday, Friday or
                // Saturday (days 0 or less) is used as is. Week numbers use first-four-day weeks
                // starting on Monday, and taking the year from the Thursday labels a week that
                // spans New Year with the year that holds its Thursday.
                var dt = _Date;
                var days = (4 - (int)dt.DayOfWeek);
                if (days > 0)
                    dt = Date.AddDays(days);
                var weeknumber = NumberConvert.ToString(CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dt, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday));
                // Week numbers below 10 are padded, so week 5 ends the label as "_05".
                return NumberConvert.ToString(dt.Year) + '_' + weeknumber.PadLeft(2, '0');
            }
            set { _period = value; }
        }

        double _Total;
        [Display(Name = "Total", ResourceType = typeof(TMJournalLineText))]
        [NoSQL]
        public double Total
        {
            get
            {
                // Always recomputed from the seven day fields, so a value assigned through the
                // setter lasts only until the next read.
                _Total = _Day1 + _Day2 + _Day3 + _Day4 + _Day5 + _Day6 + _Day7;
                return _Total;
            }
            set
            {
                _Total = value;
                NotifyPropertyChanged("Total");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Project))]
        [Display(Name = "Project", ResourceType = typeof(ProjectTransClientText))]
        public string Project
        {
            get { return _Project; }
            set
            {
                // Null and unchanged values are ignored, so a project cannot be cleared through
                // this setter.
                if (_Project != value && value != null)
                {
                    _Project = value;
                    NotifyPropertyChanged("Project");
                    NotifyPropertyChanged("ProjectName");
                }
            }
        }
        [Display(Name = "ProjectName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string ProjectName
        {
            // Name columns are looked up through ClientHelper on every read from CompanyId and the
            // stored key, and they refresh through the events raised by the key setters.
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Project), _Project); }
        }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.EmpPayrollCategory))]
        [Display(Name = "PayrollCategory", ResourceType = typeof(ProjectTransClientText))]
        public string PayrollCategory
        {
            get { return _PayrollCategory; }
            set
            {
                // Keys are compared with KeyEqual, so assigning an equal key raises no events.
                if (ClientHelper.KeyEqual(_PayrollCategory, value))
                    return;
                _PayrollCategory = value;
                NotifyPropertyChanged("PayrollCategory");
                NotifyPropertyChanged("PayrollCategoryName");
                // InternalType is raised too, because it is read from the payroll category record.
                NotifyPropertyChanged("InternalType");
            }
        }
        [Display(Name = "PayrollCategoryName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string PayrollCategoryName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); }
        }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.Employee))]
        [Display(Name = "Employee", ResourceType = typeof(ProjectTransClientText))]
        public string Employee
        {
            get { return _Employee; }
            set
            {
                // Uses the same KeyEqual check, and a change also raises EmployeeName.
                if (ClientHelper.KeyEqual(_Employee, value) == true)
                    return;
                _Employee = value;
                NotifyPropertyChanged("Employee");
                NotifyPropertyChanged("EmployeeName");
            }
        }
        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText))]
        [NoSQL]
        public string EmployeeName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); }
        }
        [StringLength(1000)]
        [Display(Name = "Text", ResourceType = typeof(ProjectTransClientText))]
        public string Text
        {
            get { return _Text; }
            set { _Text = value; NotifyPropertyChanged("Text"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLTransType))]
        [Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        public string TransType
        {
            get { return _TransType; }
            set { _TransType = value; NotifyPropertyChanged("TransType"); }
        }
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
        [StringLength(200)]
        [Display(Name = "AddressFrom", ResourceType = typeof(TMJournalLineText))]
        public string AddressFrom
        {
            get { return _AddressFrom; }
            set
            {
                // While the type is TimePosting, the value is replaced by null. This check runs
                // only at assignment, so RegistrationType must be set first, and switching the
                // type later leaves earlier values in place.
                if (_RegistrationType == Torlatec.DataModel.RegistrationType.TimePosting)
                    _AddressFrom = null;
                else
                    _AddressFrom = value;
                NotifyPropertyChanged("AddressFrom");
            }
        }
        [StringLength(200)]
        [Display(Name = "AddressTo", ResourceType = typeof(TMJournalLineText))]
        public string AddressTo
        {
            get { return _AddressTo; }
            set
            {
                if (_RegistrationType == Torlatec.DataModel.RegistrationType.TimePosting)
                    _AddressTo = null;
                else
                    _AddressTo = value;
                NotifyPropertyChanged("AddressTo");
            }
        }
        [StringLength(20)]
        [Display(Name = "VechicleRegNo", ResourceType = typeof(TMJournalLineText))]
        public string VechicleRegNo
        {
            get { return _VechicleRegNo; }
            set
            {
                if (_RegistrationType == Torlatec.DataModel.RegistrationType.TimePosting)
                    _VechicleRegNo = null;
                else
                    _VechicleRegNo = value;
                NotifyPropertyChanged("VechicleRegNo");
            }
        }

        /// <summary>
        /// The per-day prices are plain auto-properties that raise no change events, and nothing
        /// here announces TotalCostPrice or TotalSalesPrice.
        /// </summary>
        public double SalesPriceDay1 { get; set; }
        public double SalesPriceDay2 { get; set; }
        public double SalesPriceDay3 { get; set; }
        public double SalesPriceDay4 { get; set; }
        public double SalesPriceDay5 { get; set; }
        public double SalesPriceDay6 { get; set; }
        public double SalesPriceDay7 { get; set; }

        public double CostPriceDay1 { get; set; }
        public double CostPriceDay2 { get; set; }
        public double CostPriceDay3 { get; set; }
        public double CostPriceDay4 { get; set; }
        public double CostPriceDay5 { get; set; }
        public double CostPriceDay6 { get; set; }
        public double CostPriceDay7 { get; set; }
        /// <summary>
        /// Weights each day's hours by that day's price. For example, 8 hours on day 1 at cost 50,
        /// with nothing else, gives 400.
        /// </summary>
        public double TotalCostPrice { get { return Day1 * CostPriceDay1 + Day2 * CostPriceDay2 + Day3 * CostPriceDay3 + Day4 * CostPriceDay4 + Day5 * CostPriceDay5 + Day6 * CostPriceDay6 + Day7 * CostPriceDay7; } }
        public double TotalSalesPrice { get { return Day1 * SalesPriceDay1 + Day2 * SalesPriceDay2 + Day3 * SalesPriceDay3 + Day4 * SalesPriceDay4 + Day5 * SalesPriceDay5 + Day6 * SalesPriceDay6 + Day7 * SalesPriceDay7; } }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.ProjectTask))]
        [Display(Name = "Task", ResourceType = typeof(ProjectTransClientText))]
        public string Task
        {
            get { return _Task; }
            set
            {
                // Task is always stored and also raises WorkSpace, and WorkSpace raises Task in
                // turn, so views showing the pair refresh whichever one is edited.
                _Task = value;
                NotifyPropertyChanged("Task");
                NotifyPropertyChanged("WorkSpace");
            }
        }
        [ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.PrWorkSpace))]
        [Display(Name = "WorkSpace", ResourceType = typeof(ProjectTransClientText))]
        public string WorkSpace
        {
            get { return _WorkSpace; }
            set
            {
                // Only a key that differs, as judged by KeyEqual, is stored and announced.
                if (ClientHelper.KeyEqual(_WorkSpace,  value) == false)
                {
                    _WorkSpace = value;
                    NotifyPropertyChanged("WorkSpace");
                    NotifyPropertyChanged("Task");
                }
            }
        }

        [NoSQL]
        public Torlatec.DataModel.InternalType _InternalType
        {
            // Falls back to None when the payroll category lookup returns null.
            get { return PayrollCategoryRef == null ? Torlatec.DataModel.InternalType.None : PayrollCategoryRef._InternalType; }
        }
        [AppEnum(EnumName = "InternalType")]
        [Display(Name = "InternalType", ResourceType = typeof(EmpPayrollCategoryText))]
        [NoSQL]
        public string InternalType
        {
            // Uses the same fallback as _InternalType and shows the AppEnums text for the value.
            get { return AppEnums.InternalType.ToString((int)(PayrollCategoryRef == null ? Torlatec.DataModel.InternalType.None : PayrollCategoryRef._InternalType)); }
        }

        [Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        public int JournalPostedId
        {
            // Read-only here, and the value comes from the inherited field.
            get { return _JournalPostedId; }
        }
        [Display(Name = "CopyLine", ResourceType = typeof(TMJournalLineText))]
        public bool CopyLine
        {
            get { return _CopyLine; }
            set { _CopyLine = value; NotifyPropertyChanged("CopyLine"); }
        }
        
        [Display(Name = "SystemInfo", ResourceType = typeof(DCTransText))]
        [NoSQL]
        public string ErrorInfo
        {
            // Backed by the field of this class declared below rather than an inherited one.
            get { return _ErrorInfo; }
            set { _ErrorInfo = value; NotifyPropertyChanged("ErrorInfo"); }
        }

        string _ErrorInfo;
        /// <summary>
        /// Maps day numbers 1 to 7 to the raw day fields. Any other number, including 0, returns 0
        /// hours, so callers can walk the days by index.
        /// </summary>
        public double GetHoursDayN(int day)
        {
            switch (day)
            {
                case 1: return _Day1;
                case 2: return _Day2;
                case 3: return _Day3;
                case 4: return _Day4;
                case 5: return _Day5;
                case 6: return _Day6;
                case 7: return _Day7;
                default: return 0;
            }
        }

        /// <summary>
        /// Returns the pair (sales price, cost price) for the day, and numbers outside 1 to 7 give
        /// (0, 0). GetCostPricesDayN takes Item2 and GetSalesPricesDayN takes Item1 of this pair.
        /// </summary>
        public System.Tuple<double, double> GetPricesDayN(int day)
        {
            switch (day)
            {
                case 1: return new System.Tuple<double, double>(SalesPriceDay1, CostPriceDay1);
                case 2: return new System.Tuple<double, double>(SalesPriceDay2, CostPriceDay2);
                case 3: return new System.Tuple<double, double>(SalesPriceDay3, CostPriceDay3);
                case 4: return new System.Tuple<double, double>(SalesPriceDay4, CostPriceDay4);
                case 5: return new System.Tuple<double, double>(SalesPriceDay5, CostPriceDay5);
                case 6: return new System.Tuple<double, double>(SalesPriceDay6, CostPriceDay6);
                case 7: return new System.Tuple<double, double>(SalesPriceDay7, CostPriceDay7);
                default: return new System.Tuple<double, double>(0d, 0d);
            }
        }

        public double GetCostPricesDayN(int day) { return GetPricesDayN(day).Item2; }
        public double GetSalesPricesDayN(int day) { return GetPricesDayN(day).Item1; }

        /// <summary>
        /// Each reference property resolves its record on every read from CompanyId and the stored
        /// key, and none of them caches the result.
        /// </summary>
        [Reporting]
        public ProjectClient ProjectRef { get { return ClientHelper.GetRefClient<ProjectClient>(CompanyId, typeof(Torlatec.DataModel.Project), _Project); } }
        [Reporting]
        public ProjectTaskClient ProjectTaskRef
        {
            get
            {
                // Resolves the task through its project. A missing project record gives null, a
                // Project record searches its own tasks with FindTask, and any other record type
                // is asked for the task through GetServerRef.
                var rec = ClientHelper.GetRecord(CompanyId, typeof(Torlatec.DataModel.Project), _Project);
                if (rec == null)
                    return null;
                var prdref = rec as Torlatec.DataModel.Project;
                if (prdref != null)
                    return prdref.FindTask(_Task);
                return ClientHelper.GetServerRef<ProjectTaskClient>(rec as IdKey, typeof(Torlatec.DataModel.ProjectTask), _Task);
            }
        }
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(CompanyId, typeof(Torlatec.DataModel.Employee), _Employee); } }
        [Reporting]
        public EmpPayrollCategoryClient PayrollCategoryRef { get { return ClientHelper.GetRefClient<EmpPayrollCategoryClient>(CompanyId, typeof(Torlatec.DataModel.EmpPayrollCategory), _PayrollCategory); } }
        
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Excluded from JSON because it returns the object itself, which the serializer would
        /// otherwise meet as a reference loop.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        /// <summary>
        /// Joins the non-null parts into one "prompt: value" line each, separated by new lines,
        /// with the prompts localized. For example, purpose "Visit", a from-address of "A", a line
        /// break and "B", a null to-address and plate "X1" give three lines, the From line reads
        /// "From: A, B", and the To line is skipped.
        /// </summary>
        public static string GetMileageFormattedText(string purpose, string fromAddress, string toAddress, string vechicleRegNo)
        {
            StringBuilderReuse sb = StringBuilderReuse.Create();
            AppendText(sb, purpose, Localization.lookup("Purpose"));
            AppendText(sb, fromAddress, Localization.lookup("From"));
            AppendText(sb, toAddress, Localization.lookup("To"));
            AppendText(sb, vechicleRegNo, Localization.lookup("VechicleRegNo"));
            return sb.ToStringAndRelease();
        }

        static void AppendText(StringBuilderReuse sb, string value, string prompt)
        {
            // Only null skips a part, so an empty string still adds its prompt with nothing after
            // it.
            if (value != null)
            {
                if (sb.Length != 0)
                    sb.Append(Environment.NewLine);
                sb.Append(prompt).Append(':').Append(' ');
                // Every CRLF, lone CR or LF inside a value becomes ", ", so each part stays on a
                // single line.
                sb.Append(System.Text.RegularExpressions.Regex.Replace(value, @"\r\n?|\n", ", "));
            }
        }
    }
}
