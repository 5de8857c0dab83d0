/*
 * Holds an allocation setup for the general ledger: a source Account, a target AllocAccount, a
 * percentage and a fixed amount, a transaction type, accrual settings, an offset account, and five
 * source and five target dimensions. Every setter writes the base record's underscore field and
 * raises PropertyChanged, so the object can be edited through data binding. Accrual and Model are
 * two views of the same _Accrual flag, and Model and EneryNthMonth translate between app-enum
 * display text and stored numbers. Labels come from GLSplitAccountText, which looks each text up
 * on every read.
 */
using Torlatec.DataModel;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Some label keys differ from the property names: Pct reads "AllocPercentage" and Amount reads
    /// "FixedAmount".
    /// </summary>
    public class GLSplitAccountText
    {
        public static string AllocAccount { get { return Torlatec.ClientTools.Localization.lookup("AllocAccount"); } }
        public static string Pct { get { return Torlatec.ClientTools.Localization.lookup("AllocPercentage"); } }
        public static string Amount { get { return Torlatec.ClientTools.Localization.lookup("FixedAmount"); } }
        public static string Accrual { get { return Torlatec.ClientTools.Localization.lookup("Accrual"); } }
        public static string NumberOfAccruals { get { return Torlatec.ClientTools.Localization.lookup("NumberOfAccruals"); } }
        public static string EveryNthMonth { get { return Torlatec.ClientTools.Localization.lookup("EveryNthMonth"); } }
        public static string FirstDayInMonth { get { return Torlatec.ClientTools.Localization.lookup("FirstDayInMonth"); } }
        public static string Model { get { return Torlatec.ClientTools.Localization.lookup("Model"); } }
        public static string OffsetAccount { get { return Torlatec.ClientTools.Localization.lookup("OffsetAccount"); } }
        public static string VatEntered { get { return Torlatec.ClientTools.Localization.lookup("VatEntered"); } }
        public static string Allocation { get { return Torlatec.ClientTools.Localization.lookup("Allocation"); } }
    }

    [ClientTable(LabelKey = "AllocAccount")]
    public class GLSplitAccountClient : GLSplitAccount, INotifyPropertyChanged
    {
        /// <summary>
        /// Three properties carry Key here, RowId, Account and AllocAccount, so the key is made of
        /// the row id and both accounts.
        /// </summary>
        [Key]
        [NoSQL]
        public int PrimaryKeyId { get { return RowId; } }

        /// <summary>
        /// Required: a split with no source account fails validation.
        /// </summary>
        [Display(Name = nameof(Account), ResourceType = typeof(GLTableText))]
        [Key]
        [Required]
        public string Account { get { return _Account; } set { _Account = value; NotifyPropertyChanged(nameof(Account)); } }

        /// <summary>
        /// The allocation target must name a GLAccount.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = nameof(AllocAccount), ResourceType = typeof(GLSplitAccountText))]
        [Key]
        public string AllocAccount { get { return _AllocAccount; } set { _AllocAccount = value; NotifyPropertyChanged(nameof(AllocAccount)); } }

        [Display(Name = nameof(Pct), ResourceType = typeof(GLSplitAccountText))]
        public double Pct { get { return _Pct; } set { _Pct = value; NotifyPropertyChanged(nameof(Pct)); } }

        [Display(Name = nameof(Amount), ResourceType = typeof(GLSplitAccountText))]
        public double Amount { get { return _Amount; } set { _Amount = value; NotifyPropertyChanged(nameof(Amount)); } }

        /// <summary>
        /// Must name an existing GLTransType.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLTransType))]
        [Display(Name = nameof(TransType), ResourceType = typeof(GLDailyJournalText))]
        public string TransType { get { return _TransType; } set { _TransType = value; NotifyPropertyChanged(nameof(TransType)); } }

        [Display(Name = nameof(Accrual), ResourceType = typeof(GLSplitAccountText))]
        public bool Accrual { get { return _Accrual; } set { _Accrual = value; NotifyPropertyChanged(nameof(Accrual)); } }

        [AppEnum(EnumName = "SplitType")]
        [Display(Name = nameof(Model), ResourceType = typeof(GLSplitAccountText))]
        public string Model
        {
            // An accrual reads as entry 1 of the SplitType enum, anything else as entry 0.
            get { return AppEnums.SplitType.ToString(_Accrual ? 1 : 0); }
            set
            {
                // Null is ignored; entry 1 turns accrual on and any other text turns it off.
                if (value == null) return; var newAccrual = AppEnums.SplitType.IndexOf(value) == 1;
                // Unlike the other setters this one raises only on a real change, and then only
                // for Model, not for Accrual.
                if (newAccrual != _Accrual)
                {
                    _Accrual = newAccrual;
                    NotifyPropertyChanged(nameof(Model));
                }
            }
        }

        [Display(Name = nameof(GLSplitAccountText.NumberOfAccruals), ResourceType = typeof(GLSplitAccountText))]
        public int Periods { get { return _Periods; } set { _Periods = (byte)value; NotifyPropertyChanged(nameof(Periods)); } }

        [AppEnum(EnumName = "AccrualInterval")]
        [Display(Name = nameof(GLSplitAccountText.EveryNthMonth), ResourceType = typeof(GLSplitAccountText))]
        public string EneryNthMonth
        {
            // The stored byte is read as a position in the AccrualInterval enum.
            get { return AppEnums.AccrualInterval.ToString((int)_EneryNthMonth); }
            set
            {
                if (value == null) return;
                // The text's position in AccrualInterval is stored as a byte, so order in that
                // enum defines the stored values.
                _EneryNthMonth = (byte)AppEnums.AccrualInterval.IndexOf(value);
                NotifyPropertyChanged(nameof(EneryNthMonth));
            }
        }

        [Display(Name = nameof(FirstDayInMonth), ResourceType = typeof(GLSplitAccountText))]
        public bool FirstDayInMonth { get { return _FirstDayInMonth; } set { _FirstDayInMonth = value; NotifyPropertyChanged(nameof(FirstDayInMonth)); } }

        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = nameof(OffsetAccount), ResourceType = typeof(GLSplitAccountText))]
        public string OffsetAccount { get { return _OffsetAccount; } set { _OffsetAccount = value; NotifyPropertyChanged(nameof(OffsetAccount)); } }

        /// <summary>
        /// The five FromDimension properties map to _Dim1 through _Dim5, each checked against its
        /// own dimension table, GLDimType1 to GLDimType5.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType1), ShowPropertyName = true)]
        public string FromDimension1 { get { return _Dim1; } set { _Dim1 = value; NotifyPropertyChanged(nameof(FromDimension1)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType2), ShowPropertyName = true)]
        public string FromDimension2 { get { return _Dim2; } set { _Dim2 = value; NotifyPropertyChanged(nameof(FromDimension2)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType3), ShowPropertyName = true)]
        public string FromDimension3 { get { return _Dim3; } set { _Dim3 = value; NotifyPropertyChanged(nameof(FromDimension3)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType4), ShowPropertyName = true)]
        public string FromDimension4 { get { return _Dim4; } set { _Dim4 = value; NotifyPropertyChanged(nameof(FromDimension4)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType5), ShowPropertyName = true)]
        public string FromDimension5 { get { return _Dim5; } set { _Dim5 = value; NotifyPropertyChanged(nameof(FromDimension5)); } }

        /// <summary>
        /// The AllocDimension properties map to _AllocDim1 through _AllocDim5 against the same
        /// tables, so source and target dimensions pair by number.
        /// </summary>
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType1), ShowPropertyName = true)]
        public string AllocDimension1 { get { return _AllocDim1; } set { _AllocDim1 = value; NotifyPropertyChanged(nameof(AllocDimension1)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType2), ShowPropertyName = true)]
        public string AllocDimension2 { get { return _AllocDim2; } set { _AllocDim2 = value; NotifyPropertyChanged(nameof(AllocDimension2)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType3), ShowPropertyName = true)]
        public string AllocDimension3 { get { return _AllocDim3; } set { _AllocDim3 = value; NotifyPropertyChanged(nameof(AllocDimension3)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType4), ShowPropertyName = true)]
        public string AllocDimension4 { get { return _AllocDim4; } set { _AllocDim4 = value; NotifyPropertyChanged(nameof(AllocDimension4)); } }
        [ForeignKeyAttribute(ForeignKeyTable = typeof(GLDimType5), ShowPropertyName = true)]
        public string AllocDimension5 { get { return _AllocDim5; } set { _AllocDim5 = value; NotifyPropertyChanged(nameof(AllocDimension5)); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
