/*
 * Defines the offset-account template header and its lines as bindable client rows. Each line
 * keeps one signed amount that is shown as separate Debit and Credit columns. A line links to its
 * template either through a cached template record or through a bare numeric id. Its Account is
 * tied to the chosen AccountType, so changing the type clears the account. Setters raise
 * PropertyChanged through NotifyPropertyChanged, sometimes for several dependent names at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.Common.User;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "OffsetAccountTemplates")]
    public class GLOffsetAccountTemplateClient : GLOffsetAccountTemplate, INotifyPropertyChanged
    {
        [StringLength(40)]
        [Display(Name = "Name", ResourceType = typeof(GLReportTemplateText))]
        [Key]
        [Required]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }
        /// <summary>
        /// A plain auto-property; nothing in this class fills it or raises a notification for it.
        /// </summary>
        public IEnumerable<GLOffsetAccountLineClient> Lines { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [ClientTable(LabelKey = "OffsetAccountTemplate")]
    public class GLOffsetAccountLineClient : GLOffsetAccountLine, INotifyPropertyChanged
    {
        [Key]
        public int PrimaryKey1Id { get { return _GLOffsetAccountId; } set { _GLOffsetAccountId = (Int16)value; } }

        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKey2Id { get { return _RowId; } set { _RowId = value; NotifyPropertyChanged("PrimaryKey2Id"); } }

        [Display(Name = "OffsetAccountTemplate", ResourceType = typeof(GLReportTemplateText))]
        public string OffsetAccountTemplate
        {
            get
            {
                // An id of 0 means no template. Otherwise the cached template key is shown, with
                // the id as text as the fallback, so id 5 with no cached template reads "5".
                if (_GLOffsetAccountId != 0)
                    return (string)ClientHelper.GetKey(CompanyId, typeof(GLOffsetAccountTemplate), GLOffsetAccountId) ?? NumberConvert.ToString(_GLOffsetAccountId);
                return null;
            }
            set
            {
                // Lookups need a company, so an unset CompanyId is replaced by the global company
                // before the cache is searched.
                if (CompanyId == 0)
                    CompanyId = Company.GetGlobalCompanyId();

                // Tries the ref cache first and forces a cache load only when that lookup misses.
                var master = ClientHelper.GetRef(CompanyId, typeof(GLOffsetAccountTemplate), value) ??
                             ClientHelper.ForceLoadCache(CompanyId, typeof(GLOffsetAccountTemplate))?.Get(value);

                if (master != null)
                {
                    // SetMaster takes over the template's id. The old id is kept so that the
                    // notification fires only on a real change.
                    var prevValue = _GLOffsetAccountId;
                    SetMaster((TorlatecBaseEntity)master);
                    if (prevValue != _GLOffsetAccountId)
                        NotifyPropertyChanged("OffsetAccountTemplate");
                }
                else if (value != null)
                {
                    // When no template matches, a numeric string such as "7" is taken as the id
                    // directly. A value that converts to 0 leaves the id unchanged, and no
                    // notification is raised on this path.
                    var rowid = (int)NumberConvert.ToInt(value);
                    if (rowid != 0)
                        _GLOffsetAccountId = (Int16)rowid;
                }
            }
        }

        [AppEnum(EnumName = "GLAccountType")]
        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        public string AccountType
        {
            get { return AppEnums.GLAccountType.ToString((int)(byte)_AccountType); }
            set
            {
                if (value == null) return;
                // The enum value is the position of the label in the GLAccountType list, cast
                // through byte.
                var val = (GLJournalAccountType)(Byte)(AppEnums.GLAccountType.IndexOf(value));
                if (val != _AccountType)
                {
                    // The type is stored before Account is cleared, so the AccountName
                    // notification raised by Account already sees the new type.
                    _AccountType = val;
                    NotifyPropertyChanged("AccountType");
                    Account = null;
                }
            }
        }

        [ForeignKey(ForeignKeyTable = null, IsValidate = false)]
        [Display(Name = "OffsetAccount", ResourceType = typeof(GLDailyJournalText))]
        public string Account
        {
            get { return _Account; }
            // Blank or whitespace text is stored as null. Notifications fire only when the stored
            // value actually changes, and include AccountName, which is derived from it.
            set { if (string.IsNullOrWhiteSpace(value)) value = null; if (_Account != value) { _Account = value; NotifyPropertyChanged("Account"); NotifyPropertyChanged("AccountName"); } }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public string AccountName { get { return GLDailyJournalLineClient.getName(_Account, (byte)_AccountType, CompanyId); } }

        [StringLength(50)]
        [Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
        public string Text { get { return _Text; } set { _Text = value; NotifyPropertyChanged("Text"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLVat))]
        [Display(Name = "Vat", ResourceType = typeof(GLDailyJournalLineText))]
        public string Vat
        {
            get { return _Vat; }
            set
            {
                if (_Vat != value)
                {
                    _Vat = value;
                    NotifyPropertyChanged("Vat");
                }
            }
        }

        [Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
        public double Amount { get { return _Amount; } set { _Amount = value; NotifyPropertyChanged("Amount"); } }

        [Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double? Debit
        {
            // Positive amounts show as Debit, and negative ones show as Credit with the sign
            // removed; zero shows in neither column.
            get { return _Amount > 0 ? _Amount : (double?)null; }
            set { _Amount = Torlatec.Common.Utility.Util.Value(value); NotifyPropertyChanged("Amount"); NotifyPropertyChanged("Debit"); NotifyPropertyChanged("Credit"); }
        }


        [Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public double? Credit
        {
            get { return _Amount < 0 ? -_Amount : (double?)null; }
            // Writing either column replaces the whole amount and raises all three names, because
            // Amount, Debit and Credit are views of one field. For example, setting Credit to 25
            // stores -25, so Debit reads null and Credit reads 25.
            set { _Amount = -Torlatec.Common.Utility.Util.Value(value); NotifyPropertyChanged("Amount"); NotifyPropertyChanged("Debit"); NotifyPropertyChanged("Credit"); }
        }

        [Display(Name = "%")]
        public double Pct { get { return _Pct; } set { _Pct = value; NotifyPropertyChanged("Pct"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string Dimension1 { get { return _Dim1; } set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string Dimension2 { get { return _Dim2; } set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string Dimension3 { get { return _Dim3; } set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string Dimension4 { get { return _Dim4; } set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); } }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string Dimension5 { get { return _Dim5; } set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
