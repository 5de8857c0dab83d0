/*
 * Client-side budget rows: a model header, links from a model to sub-models, and budget lines,
 * plus a comparer that orders lines and a class of localized labels. Each client class wraps a
 * data-model row, writes straight to its backing fields and raises PropertyChanged, also for the
 * computed properties that depend on the field just set. Names, account types and referenced rows
 * are not stored; they are looked up through ClientHelper by CompanyId on every read. A budget
 * line keeps one signed _Amount, and the Debit and Credit views split it by sign.
 */
using System;
using Torlatec.DataModel;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.Common.Utility;
using System.Collections;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Sorts budget lines by account, then dimensions 1 to 5, then date, then RowId as the last
    /// tie-break.
    /// </summary>
    public class GLBudgetLineSort : System.Collections.IComparer
    {
        /// <summary>
        /// Both arguments are cast to GLBudgetLine, so passing any other type throws
        /// InvalidCastException.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            Torlatec.DataModel.GLBudgetLine y = (Torlatec.DataModel.GLBudgetLine)_y;
            Torlatec.DataModel.GLBudgetLine x = (Torlatec.DataModel.GLBudgetLine)_x;
            // string.Compare uses the current culture and orders null before any non-null string,
            // so lines with no account sort first.
            var result = string.Compare(x._Account, y._Account);
            if (result != 0)
                return result;
            result = string.Compare(x._Dim1, y._Dim1);
            if (result != 0)
                return result;
            result = string.Compare(x._Dim2, y._Dim2);
            if (result != 0)
                return result;
            result = string.Compare(x._Dim3, y._Dim3);
            if (result != 0)
                return result;
            result = string.Compare(x._Dim4, y._Dim4);
            if (result != 0)
                return result;
            result = string.Compare(x._Dim5, y._Dim5);
            if (result != 0)
                return result;
            // Dates are compared directly because DateTime has no string order to fall back on.
            if (x._Date > y._Date)
                return 1;
            if (x._Date < y._Date)
                return -1;

            // Only the sign matters, e.g. RowIds 7 and 3 give 4, so the first line sorts after the
            // second.
            return x.RowId - y.RowId;
        }
    }

    public class GLBudgetClientText
    {
        /// <summary>
        /// Each read calls Localization.lookup again, so the labels follow the current language
        /// without caching.
        /// </summary>
        public static string Name { get { return Torlatec.ClientTools.Localization.lookup("Name"); } }
        public static string FromDate { get { return Torlatec.ClientTools.Localization.lookup("FromDate"); } }
        public static string ToDate { get { return Torlatec.ClientTools.Localization.lookup("ToDate"); } }
        public static string Comment { get { return Torlatec.ClientTools.Localization.lookup("Comment"); } }
        public static string AnchorBudget { get { return Torlatec.ClientTools.Localization.lookup("AnchorBudget"); } }
        public static string Recurring { get { return Torlatec.ClientTools.Localization.lookup("Recurring"); } }
        public static string BudgetModel { get { return Torlatec.ClientTools.Localization.lookup("BudgetModel"); } }
        /// <summary>
        /// The label gets " %" appended, because the Regulate property it labels is a percentage.
        /// </summary>
        public static string Adjustment { get { return $"{Torlatec.ClientTools.Localization.lookup("Adjustment")} %"; } }
        public static string Disable { get { return Torlatec.ClientTools.Localization.lookup("Disable"); } }
        public static string Account { get { return Torlatec.ClientTools.Localization.lookup("Account"); } }
        public static string Amount { get { return Torlatec.ClientTools.Localization.lookup("Amount"); } }
        public static string Date { get { return Torlatec.ClientTools.Localization.lookup("Date"); } }
        public static string FromAccount { get { return Torlatec.ClientTools.Localization.lookup("FromAccount"); } }
        public static string ToAccount { get { return Torlatec.ClientTools.Localization.lookup("ToAccount"); } }
        /// <summary>
        /// The SubBudget label is looked up under the "SubModel" key, not under its own property
        /// name.
        /// </summary>
        public static string SubBudget { get { return Torlatec.ClientTools.Localization.lookup("SubModel"); } }
    }

    /// <summary>
    /// Budget model header: name, period, comment and an optional base budget, with the model's
    /// lines and sub-models attached as plain collections.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "Budget")]
    public class GLBudgetClient : Torlatec.DataModel.GLBudget, System.ComponentModel.INotifyPropertyChanged
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "FromDate", ResourceType = typeof(GLBudgetClientText))]
        public DateTime FromDate
        {
            get { return _FromDate; }
            set
            {
                // Setters in this class do not compare with the old value, so every set raises
                // PropertyChanged.
                _FromDate = value;
                NotifyPropertyChanged("FromDate");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "ToDate", ResourceType = typeof(GLBudgetClientText))]
        public DateTime ToDate
        {
            get { return _ToDate; }
            set
            {
                _ToDate = value;
                NotifyPropertyChanged("ToDate");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Name", ResourceType = typeof(GLBudgetClientText))]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(40)]
        [System.ComponentModel.DataAnnotations.Key]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Comment", ResourceType = typeof(GLBudgetClientText))]
        [System.ComponentModel.DataAnnotations.StringLength(60)]
        public string Comment
        {
            get { return _Comment; }
            set
            {
                _Comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Labeled as a sub-budget and keyed to another GLBudget row, so it names a second budget
        /// model.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "SubBudget", ResourceType = typeof(GLBudgetClientText))]
        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLBudget))]
        public string BaseBudget
        {
            get { return _BaseBudget; }
            set
            {
                _BaseBudget = value;
                NotifyPropertyChanged("BaseBudget");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These collections are plain auto-properties and raise no notification when replaced.
        /// </summary>
        public System.Collections.Generic.IEnumerable<GLBudgetLineClient> BudgetLines { get; set; }
        public System.Collections.Generic.IEnumerable<GLBudgetBudgetClient> SubBudgets { get; set; }

        public void NotifyPropertyChanged(string propertyName)
        {
            // Handlers only run when someone subscribed; with no subscriber the call does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Link row from a budget model to a sub-model. Both BudgetId and SubBudget carry Key, so the
    /// pair identifies the row, and each points at a GLBudget.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "SubBudget")]
    public class GLBudgetBudgetClient : Torlatec.DataModel.GLBudgetBudget, System.ComponentModel.INotifyPropertyChanged
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "BudgetModel", ResourceType = typeof(GLBudgetClientText))]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Key]
        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLBudget))]
        public string BudgetId
        {
            get { return _BudgetId; }
            set
            {
                _BudgetId = value;
                NotifyPropertyChanged("BudgetId");
            }
        }

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Display(Name = "SubBudget", ResourceType = typeof(GLBudgetClientText))]
        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLBudget))]
        public string SubBudget
        {
            get { return _SubBudget; }
            set
            {
                _SubBudget = value;
                NotifyPropertyChanged("SubBudget");
            }
        }

        /// <summary>
        /// Resolved through ClientHelper on each read from CompanyId and _BudgetId, so it reflects
        /// whatever the cache holds at that moment.
        /// </summary>
        [Reporting]
        public GLBudgetClient BudgetRef { get { return ClientHelper.GetRefClient<GLBudgetClient>(CompanyId, typeof(Torlatec.DataModel.GLBudget), _BudgetId); } }

        [Reporting]
        public GLBudgetClient SubBudgetRef { get { return ClientHelper.GetRefClient<GLBudgetClient>(CompanyId, typeof(Torlatec.DataModel.GLBudget), _SubBudget); } }

        /// <summary>
        /// Client-only flag that starts true and has no backing field in the data-model row.
        /// </summary>
        private bool _IsEditable = true;
        public bool IsEditable
        {
            get { return _IsEditable; }
            set
            {
                _IsEditable = value;
                NotifyPropertyChanged(nameof(IsEditable));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One budget line: an account with up to five dimensions, a date range, a signed amount,
    /// quantity, adjustment and recurrence, plus derived names and referenced rows.
    /// </summary>
    [Torlatec.ClientTools.ClientTable(LabelKey = "BudgetLines")]
    public class GLBudgetLineClient : Torlatec.DataModel.GLBudgetLine, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Exposes _RowId as the key column and uses the voucher label text for it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "RowId", ResourceType = typeof(VouchersClientText)),
        System.ComponentModel.DataAnnotations.Key]
        public int PrimaryKeyId
        {
            get { return _RowId; }
            set
            {
                _RowId = value;
                NotifyPropertyChanged("PrimaryKeyId");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Date", ResourceType = typeof(GLBudgetClientText))]
        public DateTime? Date
        {
            get
            {
                // DateTime.MinValue stands for no date: it reads as null, and setting null stores
                // MinValue, so the two round-trip.
                return _Date == DateTime.MinValue ? (DateTime?)null : _Date;
            }
            set
            {
                _Date = value == null ? DateTime.MinValue : value.Value;
                NotifyPropertyChanged("Date");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "ToDate", ResourceType = typeof(GLBudgetClientText))]
        public DateTime? ToDate
        {
            get
            {
                // Same MinValue-for-null rule as Date.
                return _ToDate == DateTime.MinValue ? (DateTime?)null : _ToDate;
            }
            set
            {
                _ToDate = value == null ? DateTime.MinValue : value.Value;
                NotifyPropertyChanged("ToDate");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Comment", ResourceType = typeof(GLBudgetClientText))]
        [System.ComponentModel.DataAnnotations.StringLength(40)]
        public string Comment
        {
            get { return _Comment; }
            set
            {
                _Comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "BudgetModel", ResourceType = typeof(GLBudgetClientText))]
        [System.ComponentModel.DataAnnotations.Key]
        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLBudget))]
        [System.ComponentModel.DataAnnotations.Required]
        public string BudgetId
        {
            get { return _BudgetId; }
            set
            {
                _BudgetId = value;
                NotifyPropertyChanged("BudgetId");
            }
        }

        [AppEnum(EnumName = "RecurringMethod")]
        [System.ComponentModel.DataAnnotations.Display(Name = "Recurring", ResourceType = typeof(GLBudgetClientText))]
        public string Recurring
        {
            // The stored recurrence is an enum cast to int and shown as its RecurringMethod app
            // enum text.
            get { return AppEnums.RecurringMethod.ToString((int)_Recurring); }
            set
            {
                // A null value is ignored, so the old recurrence and no notification remain.
                if (value == null)
                    return;
                // The text is turned back into the enum through its index in the RecurringMethod
                // list, so the list order must match the enum values.
                _Recurring = (Torlatec.DataModel.RecurringMethod)AppEnums.RecurringMethod.IndexOf(value);
                NotifyPropertyChanged("Recurring");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Account", ResourceType = typeof(GLBudgetClientText))]
        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount))]
        public string Account
        {
            get { return _Account; }
            set
            {
                // AccountName and AccountType are derived from _Account, so their notifications
                // are raised here too.
                _Account = value;
                NotifyPropertyChanged("Account");
                NotifyPropertyChanged("AccountName");
                NotifyPropertyChanged("AccountType");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Amount", ResourceType = typeof(GLBudgetClientText))]
        public double Amount
        {
            get { return _Amount; }
            set
            {
                // Debit and Credit are views of _Amount, so all three are notified together.
                _Amount = value;
                NotifyPropertyChanged("Amount");
                NotifyPropertyChanged("Debit");
                NotifyPropertyChanged("Credit");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        [Torlatec.Common.NoSQL]
        public double? Debit
        {
            // Positive amounts show as Debit and negative ones as Credit with the sign dropped:
            // _Amount -50 gives Debit null and Credit 50. Zero shows in neither column.
            get { return _Amount > 0 ? _Amount : (double?)null; }
            set
            {
                // Setting either column replaces the whole signed amount: Debit 30 stores 30.
                _Amount = Torlatec.Common.Utility.Util.Value(value);
                NotifyPropertyChanged("Amount");
                NotifyPropertyChanged("Debit");
                NotifyPropertyChanged("Credit");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        [Torlatec.Common.NoSQL]
        public double? Credit
        {
            get { return _Amount < 0 ? -_Amount : (double?)null; }
            set
            {
                // Negated, so Credit 30 stores -30 and then reads back as Credit 30 with Debit
                // null.
                _Amount = -Torlatec.Common.Utility.Util.Value(value);
                NotifyPropertyChanged("Amount");
                NotifyPropertyChanged("Debit");
                NotifyPropertyChanged("Credit");
            }
        }

        /// <summary>
        /// Stored as _Regulate and labeled as an adjustment percentage.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Adjustment", ResourceType = typeof(GLBudgetClientText))]
        public double Regulate
        {
            get { return _Regulate; }
            set
            {
                _Regulate = value;
                NotifyPropertyChanged("Regulate");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Disable", ResourceType = typeof(GLBudgetClientText))]
        public bool Disable
        {
            get { return _Disable; }
            set
            {
                _Disable = value;
                NotifyPropertyChanged("Disable");
            }
        }

        [Torlatec.Common.NoSQL]
        [System.ComponentModel.DataAnnotations.Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string AccountName
        {
            // Looked up on each read from _Account, which is why the Account setter notifies this
            // property.
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLAccount), this._Account); }
        }

        [Torlatec.Common.NoSQL]
        [System.ComponentModel.DataAnnotations.Display(Name = "AccountType", ResourceType = typeof(GLTableText))]
        public string AccountType
        {
            get
            {
                // Returns null when the account cannot be resolved.
                var glAccount = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.GLAccount), this._Account);
                if (glAccount != null)
                {
                    var gl = glAccount as Torlatec.DataModel.GLAccount;
                    // A resolved GLAccount gives its type byte directly. Any other object has its
                    // AccountType property read through ClientHelper and converted to a byte
                    // before the enum text is taken.
                    return AppEnums.GLAccountTypes.ToString(gl != null ? gl._AccountType : Convert.ToByte(ClientHelper.GetProperty(glAccount, "AccountType")));
                }
                return null;
            }
        }

        /// <summary>
        /// Label taken from the project transaction text class.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Qty", ResourceType = typeof(ProjectTransClientText))]
        public double Qty
        {
            get { return _Qty; }
            set
            {
                _Qty = value;
                NotifyPropertyChanged("Qty");
            }
        }

        /// <summary>
        /// Resolved on each read; like the other [Reporting] members, it is not stored on the line.
        /// </summary>
        [Reporting]
        public GLAccountClient GLAccount { get { return ClientHelper.GetRefClient<GLAccountClient>(CompanyId, typeof(Torlatec.DataModel.GLAccount), _Account); } }


        [Reporting]
        public GLBudgetClient BudgetRef { get { return ClientHelper.GetRefClient<GLBudgetClient>(CompanyId, typeof(Torlatec.DataModel.GLBudget), _BudgetId); } }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1
        {
            get { return _Dim1; }
            set
            {
                // Dimension setters return early on an unchanged value, unlike the other setters
                // of this class, so no notification is raised then.
                if (_Dim1 == value)
                    return;
                _Dim1 = value;
                NotifyPropertyChanged("Dimension1");
                // The matching name is derived from _Dim1, so it is notified with it.
                NotifyPropertyChanged("Dimension1Name");
            }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2
        {
            get { return _Dim2; }
            set
            {
                if (_Dim2 == value)
                    return;
                _Dim2 = value;
                NotifyPropertyChanged("Dimension2");
                NotifyPropertyChanged("Dimension2Name");
            }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3
        {
            get { return _Dim3; }
            set
            {
                if (_Dim3 == value)
                    return;
                _Dim3 = value;
                NotifyPropertyChanged("Dimension3");
                NotifyPropertyChanged("Dimension3Name");
            }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4
        {
            get { return _Dim4; }
            set
            {
                if (_Dim4 == value)
                    return;
                _Dim4 = value;
                NotifyPropertyChanged("Dimension4");
                NotifyPropertyChanged("Dimension4Name");
            }
        }

        [Torlatec.Common.ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5
        {
            get { return _Dim5; }
            set
            {
                if (_Dim5 == value)
                    return;
                _Dim5 = value;
                NotifyPropertyChanged("Dimension5");
                NotifyPropertyChanged("Dimension5Name");
            }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Dimension1Name", ResourceType = typeof(InvTransText))]
        [Torlatec.Common.NoSQL]
        public string Dimension1Name
        {
            // Each dimension name is resolved on every read from the matching GLDimType table,
            // keyed by the stored dimension code.
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLDimType1), this._Dim1); }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Dimension2Name", ResourceType = typeof(InvTransText))]
        [Torlatec.Common.NoSQL]
        public string Dimension2Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLDimType2), this._Dim2); }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Dimension3Name", ResourceType = typeof(InvTransText))]
        [Torlatec.Common.NoSQL]
        public string Dimension3Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLDimType3), this._Dim3); }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Dimension4Name", ResourceType = typeof(InvTransText))]
        [Torlatec.Common.NoSQL]
        public string Dimension4Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLDimType4), this._Dim4); }
        }

        [System.ComponentModel.DataAnnotations.Display(Name = "Dimension5Name", ResourceType = typeof(InvTransText))]
        [Torlatec.Common.NoSQL]
        public string Dimension5Name
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Torlatec.DataModel.GLDimType5), this._Dim5); }
        }

        /// <summary>
        /// Full dimension rows for reporting, resolved on each read like the names.
        /// </summary>
        [Reporting]
        public GLDimType1Client RefDimension1 { get { return ClientHelper.GetRefClient<GLDimType1Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType1), _Dim1); } }

        [Reporting]
        public GLDimType2Client RefDimension2 { get { return ClientHelper.GetRefClient<GLDimType2Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType2), _Dim2); } }

        [Reporting]
        public GLDimType3Client RefDimension3 { get { return ClientHelper.GetRefClient<GLDimType3Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType3), _Dim3); } }

        [Reporting]
        public GLDimType4Client RefDimension4 { get { return ClientHelper.GetRefClient<GLDimType4Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType4), _Dim4); } }

        [Reporting]
        public GLDimType5Client RefDimension5 { get { return ClientHelper.GetRefClient<GLDimType5Client>(CompanyId, typeof(Torlatec.DataModel.GLDimType5), _Dim5); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the line itself and is marked JsonIgnore, so Json.NET leaves it out when the
        /// line is serialized.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef
        {
            get
            {
                // Fetched from Global on each read using this line's CompanyId.
                return Global.CompanyRef(CompanyId);
            }
        }
    }
}
