/*
 * Provides an ordering for bank statement lines and a bindable wrapper for a single imported line.
 * The comparer sorts by transaction date, then by line number. The wrapper keeps the imported
 * amount in cents and derives the decimal amount, debit, credit and the difference from the marked
 * sum from it. It lets the user override the imported text without losing the original, and
 * exposes account, VAT, voucher, settlement, dimension and currency fields with change
 * notifications. Derived values such as HasVoucher, HasNote and AccountName are re-announced by
 * the setters they depend on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Non-generic comparer for sorting untyped collections; both arguments must be
    /// BankStatementLine instances, or the casts throw InvalidCastException.
    /// </summary>
    public class BankStatementLineSort : System.Collections.IComparer
    {
        public int Compare(object _x, object _y)
        {
            var x = (BankStatementLine)_x;
            var y = (BankStatementLine)_y;
            // Date decides first; only lines on the same date fall through to the line-number
            // comparison.
            var dateCmp = DateTime.Compare(x._Date, y._Date);
            if (dateCmp != 0)
                return dateCmp;
            return x.LineNumber - y.LineNumber;
        }
    }


    /// <summary>
    /// Marked with CanDelete and CanInsert set to false; the key parts Bank, Date and LineNo and
    /// several other fields below have getters only.
    /// </summary>
    [ClientTable(LabelKey = "Lines", CanDelete = false, CanInsert = false)]
    public class BankStatementLineClient : BankStatementLine, INotifyPropertyChanged
    {
       /// <summary>
       /// Hides the base event with new; handlers must be attached through this type.
       /// </summary>
       new public event PropertyChangedEventHandler PropertyChanged;
       new public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }


        //
        // Bank. Key in BankStatement
        //

[System.ComponentModel.DataAnnotations.Display(Name = "Bank", ResourceType = typeof(GLDailyJournalLineText))]
[Key()]
public string Bank  { get { return ClientHelper.GetKey(this.CompanyId, typeof(Torlatec.DataModel.BankStatement), this.BankId); } }

    
    // Date. Key in BankStatement

[System.ComponentModel.DataAnnotations.Display(Name = "Date", ResourceType = typeof(GLDailyJournalText))]
[Key()]
public DateTime Date  { get { return _Date; } }

    
    //
    // LineNo. Key in BankStatement
    //

[System.ComponentModel.DataAnnotations.Display(Name = "BankLine", ResourceType = typeof(GLDailyJournalText))]
[Key()]
public int LineNo  { get { return this.LineNumber; } }

    
[System.ComponentModel.DataAnnotations.Display(Name = "PostedDate", ResourceType = typeof(GLDailyJournalLineText))]
public DateTime PostedDate  
	{
		get { return _PostedDate; }
		set { _PostedDate = value; NotifyPropertyChanged("PostedDate"); }
	}

	
[Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText)), AppEnum(EnumName="GLAccountType")]
        public string AccountType          
		{
			// Unlike the import map, _AccountType is a plain byte here and is used directly as the
			// list index.
			get { return AppEnums.GLAccountType.ToString(_AccountType); }
			set 
			{ 
				if (value == null) return;
				byte bValue = (byte)AppEnums.GLAccountType.IndexOf(value); 
				// A changed type clears Account through its setter, which also re-announces
				// AccountName.
				if (bValue != _AccountType)
				{
					_AccountType = bValue; 
					NotifyPropertyChanged("AccountType");
					Account = null;
				}
			}
		}

	
[Display(Name = "Account", ResourceType = typeof(GLDailyJournalText)), ForeignKey(ForeignKeyTable=null,IsValidate=false)]
public string Account 
            { 
                get { return _Account; }
                set { 
                        // Blank input is turned into null before comparing, so whitespace is never
                        // stored as an account.
                        if (string.IsNullOrWhiteSpace(value)) value = null;
                        if (_Account != value) 
                        { 
                                _Account = value; 
                                NotifyPropertyChanged("Account"); 
                                NotifyPropertyChanged("AccountName"); 
                        }
                }
            }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLVat)), Display(Name = "Vat", ResourceType = typeof(GLDailyJournalLineText))]
        public string Vat
        {
            get { return this._Vat; }
            set
            {
                // Returning early on an unchanged value avoids raising Vat and VatAmount when
                // nothing changed.
                if (_Vat == value)
                    return;
                _Vat = value;
                NotifyPropertyChanged("Vat");
                NotifyPropertyChanged("VatAmount");
            }
        }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLVatType)), Display(Name = "VatOperation", ResourceType = typeof(GLDailyJournalLineText))]
        public string VatOperation
        {
            get { return _VatOperation; }
            set
            {
                if (_VatOperation == value)
                    return;
                _VatOperation = value;
                NotifyPropertyChanged("VatOperation");
            }
        }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLTransType)), Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
public string TransType 
{ 
        get { return _TransType; }
        set { _TransType = value; NotifyPropertyChanged("TransType"); } 
}

    
[Display(Name = "Voucher", ResourceType = typeof(GLDailyJournalText))]
public int Voucher 
{ 
        get { return _Voucher; } 
        set { _Voucher = value; NotifyPropertyChanged("Voucher"); }
}

    
[Display(Name="VoucherLine", ResourceType = typeof(GLDailyJournalText))]
public int VoucherLine 
{ 
        get { return _VoucherLine; } 
        set { _VoucherLine = value; NotifyPropertyChanged("VoucherLine"); } 
}

    
[Display(Name = "Invoice", ResourceType = typeof(GLDailyJournalText))]
public string Invoice 
{ 
        get { return _Invoice; }
        set { _Invoice = value; NotifyPropertyChanged("Invoice"); }
}

    
[StringLength(60), Display(Name = "Text", ResourceType = typeof(GLDailyJournalText))]
public string Text
        {
            // Shows the user's override if there is one, otherwise the imported text: with _Text
            // "Rent" and no override it reads "Rent".
            get { return _JournalText ?? _Text; } 
            set
            {
                // Typing "Rent March" stores an override; typing "Rent" again or a blank clears it
                // to null, so the getter falls back to the imported text and no duplicate of it is
                // kept.
                _JournalText = (value == _Text || string.IsNullOrWhiteSpace(value)) ? null : value;
                NotifyPropertyChanged("Text");
            }
        }

    
/// <summary>
/// Always the imported text, unaffected by edits made through Text.
/// </summary>
[StringLength(60), Display(Name = "OriginalText", ResourceType = typeof(GLDailyJournalText))]
public string OriginalText { get { return _Text; } }

    
[Display(Name = "Amount", ResourceType = typeof(GLDailyJournalText))]
public double Amount 
            { 
                // Amounts are held as whole cents: -12345 reads as -123.45.
                get { return _AmountCent / 100d; } 
            }

    
/// <summary>
/// Positive amounts only: 12345 cents gives 123.45, while zero and negative amounts give 0.
/// </summary>
[Display(Name = "Debit", ResourceType = typeof(GLDailyJournalText)), NoSQL]
public double Debit  { get { return _AmountCent <= 0 ? 0d : _AmountCent / 100d; } }

    
/// <summary>
/// Negative amounts shown as positive: -12345 cents gives 123.45; zero and positive amounts give 0.
/// At most one of Debit and Credit is non-zero.
/// </summary>
[Display(Name = "Credit", ResourceType = typeof(GLDailyJournalText)), NoSQL]
public double Credit  { get { return _AmountCent >= 0 ? 0d : _AmountCent / -100d; } }

    
[Display(Name = "OnHold", ResourceType = typeof(GLDailyJournalLineText))]
public bool OnHold
        {
            get { return _OnHold; }
            set { _OnHold = value; NotifyPropertyChanged("OnHold"); }
        }
    
[Display(Name = "Void", ResourceType = typeof(GLDailyJournalLineText))]
public bool Void
        {
            get { return _Void; }
            set { _Void = value; NotifyPropertyChanged("Void"); }
        }

    
/// <summary>
/// MultiLine, Reconciled and JournalPostedId have no setters and can't be changed through this
/// wrapper.
/// </summary>
[Display(Name = "MultiLine", ResourceType = typeof(GLDailyJournalLineText))]
public bool MultiLine  { get { return _MultiLine; } }

    
[Display(Name = "Reconciled", ResourceType = typeof(GLDailyJournalLineText))]
public bool Reconciled  { get { return _Reconciled; } }

    
[Display(Name = "JournalPostedId", ResourceType = typeof(GLDailyJournalText))]
        public Int32 JournalPostedId
        {
            get { return _JournalPostedId; }
        }

    
[StringLength(200), Display(Name = "Settlements", ResourceType = typeof(GLDailyJournalText))]
public string Settlement
		{
			get { return _Settlement; }
			set { _Settlement = value; NotifyPropertyChanged("Settlement"); }
		}

	
[Display(Name = "SettleValue", ResourceType = typeof(GLDailyJournalText)), AppEnum(EnumName="SettleValueType")]
public string SettleValue
		{
			// The enum is cast to int for the name lookup.
			get { return AppEnums.SettleValueType.ToString((int)_SettleValue); }
			set
			{
				// Null is ignored; any other name is stored and announced even if it matches the
				// current value.
				if (value == null) return;
				_SettleValue = (SettleValueType)AppEnums.SettleValueType.IndexOf(value);
				NotifyPropertyChanged("SettleValue");
			}
		}

	/// <summary>
	/// True for any non-zero document reference; the VoucherReference setter announces both
	/// properties.
	/// </summary>
	[Display(Name = "HasVoucher", ResourceType = typeof(GLDailyJournalText))]
        public bool HasVoucher { get { return _DocumentRef != 0; } }

	[Display(Name = "DocumentRef", ResourceType = typeof(GLDailyJournalLineText))]
        public int VoucherReference { get { return _DocumentRef; } set { _DocumentRef = value; NotifyPropertyChanged("VoucherReference"); NotifyPropertyChanged("HasVoucher"); } }

	
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType1))]
public string Dimension1
        {
            get { return _Dim1; }
            set { _Dim1 = value; NotifyPropertyChanged("Dimension1"); }
        }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType2))]
public string Dimension2
        {
            get { return _Dim2; }
            set { _Dim2 = value; NotifyPropertyChanged("Dimension2"); }
        }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType3))]
public string Dimension3
        {
            get { return _Dim3; }
            set { _Dim3 = value; NotifyPropertyChanged("Dimension3"); }
        }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType4))]
public string Dimension4
        {
            get { return _Dim4; }
            set { _Dim4 = value; NotifyPropertyChanged("Dimension4"); }
        }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDimType5))]
public string Dimension5
        {
            get { return _Dim5; }
            set { _Dim5 = value; NotifyPropertyChanged("Dimension5"); }
        }

    
[Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
public string AccountName  { get { return GLDailyJournalLineClient.getName(_Account, _AccountType, this.CompanyId); } }

    
[StringLength(40), Display(Name="IBAN")]
public string IBAN { get { return _IBAN; } }

    
[StringLength(300), Display(Name = "Note", ResourceType = typeof(DCOrderText))]
		public string Note
		{
			get { return _Note; }
			// HasNote is derived from _Note, so it is announced with every change.
			set { _Note = value; NotifyPropertyChanged("Note"); NotifyPropertyChanged("HasNote"); }
		}
		/// <summary>
		/// Only null or empty counts as no note; a note made of spaces still counts.
		/// </summary>
		public bool HasNote { get { return !string.IsNullOrEmpty(_Note); } }

	
/// <summary>
/// Also cents: 7550 marked cents read as 75.50.
/// </summary>
[Display(Name = "SumMarked", ResourceType = typeof(GLDailyJournalText))]
public double SumMarked { get { return _SumMarkedCent / 100d; } }

    
/// <summary>
/// Amount minus the marked sum, taken in cents before dividing: 10000 and 7550 give 24.50, and a
/// negative result means more is marked than the line's amount.
/// </summary>
[Display(Name = "Dif", ResourceType = typeof(GLDailyJournalText))]
public double Diff { get { return (_AmountCent - _SumMarkedCent) / 100d; } }

    
[Display(Name = "Currency", ResourceType = typeof(GLDailyJournalText)), AppEnum(EnumName="Currencies", Enumtype=typeof(Currencies))]
public string Currency
        {
            // _Currency is a Currencies enum here, cast to int for the name lookup and cast back
            // from the list position in the setter.
            get { return AppEnums.Currencies.ToString((int)_Currency); }
            set
            {
                if (value == null) return;
                var bValue = (Currencies)AppEnums.Currencies.IndexOf(value);
                if (bValue != _Currency)
                {
                    _Currency = bValue;
                    NotifyPropertyChanged("Currency");
                }
            }
        }

    
[Display(Name = "AmountCur", ResourceType = typeof(GLDailyJournalText))]
public double? AmountCur
        {
            // The stored double is passed through ClientHelper.DoubleTestNull to produce the
            // nullable value shown.
            get { return ClientHelper.DoubleTestNull(_AmountCur); }
            set {
                // A value is stored only if it differs; clearing stores 0d, and clearing when
                // already 0 raises nothing.
                if (value.HasValue) {
                    var newVal = value.Value;
                    if (_AmountCur == newVal) return;
                    _AmountCur = newVal;
                } else {
                    if (_AmountCur == 0d) return;
                    _AmountCur = 0d;
                }
                NotifyPropertyChanged("AmountCur"); 
            }
        }

    
	/// <summary>
	/// Resolves the owning statement from BankId on each read.
	/// </summary>
	[Reporting]
        public BankStatementClient BankRef { get { return ClientHelper.GetRefClient<BankStatementClient>(this.CompanyId, typeof(Torlatec.DataModel.BankStatement), this.BankId); } }
	/// <summary>
	/// Returns the object itself; JsonIgnore keeps it out of Json.NET output.
	/// </summary>
	[JsonIgnore]
	public object CalculatedFields { get { return this; } }
	/// <summary>
	/// The company is looked up from CompanyId on each read.
	/// </summary>
	[Reporting]
	public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
	[StringLength(300), Display(Name = "Info", ResourceType = typeof(GLDailyJournalText))]
	public string Info
	{
		get { return _Info; }
		set { _Info = value; NotifyPropertyChanged("Info"); }
	}
}
}
