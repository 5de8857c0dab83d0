/*
 * Binds a bank statement account for editing: the ledger account key, bank identification fields,
 * matching tolerances, currency and five dimension codes, with most setters raising change
 * notifications without comparing old and new values. The current balance is derived by adding the
 * opening balance to the stored transaction balance. Related records (the ledger account and the
 * company) are reached through reference properties that resolve the stored keys on demand via
 * ClientHelper and Global. Currency is exposed as a name and kept as a byte index into the
 * AppEnums currency list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Torlatec.DataModel;
using Torlatec.Common;
using Newtonsoft.Json;

using System.ComponentModel.DataAnnotations;
using System;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "BankStatement")]
    public class BankStatementClient : BankStatement, INotifyPropertyChanged
    {
       /// <summary>
       /// Declared with new, so it hides the base event; only handlers attached through this type
       /// see these notifications.
       /// </summary>
       new public event PropertyChangedEventHandler PropertyChanged;
       new public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }

        
/// <summary>
/// The ledger account number is both this record's key and a required reference into the GLAccount
/// table.
/// </summary>
[Required, ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLAccount)), Display(Name = "LedgerAccount", ResourceType = typeof(GLDailyJournalText)), Key]
public string Account 
        { 
            get { return _Account; } 
            set
            {
                // Assigned and announced without comparing to the old value.
                _Account = value; 
                NotifyPropertyChanged("Account");
            } 
        }

    
[StringLength(50), Display(Name = "Name", ResourceType = typeof(GLDailyJournalText))]
public string Name 
        { 
            get { return _Name; } 
            set
             { 
                 _Name = value; 
                 NotifyPropertyChanged("Name");
              } 
        }

    
[ForeignKey(ForeignKeyTable = typeof(Torlatec.DataModel.GLDailyJournal)), Display(Name = "Journal", ResourceType = typeof(GLDailyJournalText))]
public string Journal 
        { get { return _Journal; } 
          set 
             {
		        	_Journal = value;
		       		NotifyPropertyChanged("Journal");
               }
        }

    
/// <summary>
/// Computed on each read: an opening balance of 1000 and a transaction balance of 250.5 give
/// 1250.5. The StartBalance setter announces only StartBalance, not this sum.
/// </summary>
[Display(Name = "CurBalance", ResourceType = typeof(GLTableText)), NoSQL]
public double Balance { get { return _StartBalance + _TransBalance; } }

    
[Display(Name = "OpeningBalance", ResourceType = typeof(GLDailyJournalLineText))]
        public double StartBalance
        {
            get { return _StartBalance; }
            set { _StartBalance = value; NotifyPropertyChanged("StartBalance"); }
        }

    
/// <summary>
/// Stored as given, with no range check; the caption comes from a company-settings resource.
/// </summary>
[Display(Name = "MaxPennyDif", ResourceType = typeof(CompanySettingsClientText))]
public double AllowedDifInMatch
        {
            get { return _AllowedDifInMatch; }
            set { _AllowedDifInMatch = value; NotifyPropertyChanged("AllowedDifInMatch"); }
        }

    
/// <summary>
/// No bounds are enforced here; zero and negative day counts are stored as given.
/// </summary>
[Display(Name = "Days", ResourceType = typeof(PaymentText))]
public int DaysSlip
        {
            get { return _DaysSlip; }
            set { _DaysSlip = value; NotifyPropertyChanged("DaysSlip"); }
        }

    
/// <summary>
/// Getter only, so it can't be changed through this wrapper.
/// </summary>
[Display(Name="LastDate", ResourceType = typeof(GLDailyJournalLineText))]
public DateTime LastTransaction { get { return _LastTransaction; } }

    
/// <summary>
/// The length limits on SWIFT and the bank account fields are declared by attributes; the setters
/// themselves store whatever they receive.
/// </summary>
[StringLength(11), Display(Name = "SWIFT") ]
public string SWIFT 
        { 
            get { return _SWIFT; } 
            set { _SWIFT = value; NotifyPropertyChanged("SWIFT"); } 
        }

    
[StringLength(8), Display(Name = "BankPart1", ResourceType = typeof(CompanyClientText))]
public string BankAccountPart1
        {
            get { return _BankAccountPart1; }
            set { _BankAccountPart1 = value; NotifyPropertyChanged("BankAccountPart1"); }
        }

    
[StringLength(20), Display(Name = "BankAccount", ResourceType = typeof(CompanyClientText))]
public string BankAccountPart2
        {
            get { return _BankAccountPart2; }
            set { _BankAccountPart2 = value; NotifyPropertyChanged("BankAccountPart2"); }
        }

    
[StringLength(40), Display(Name="IBAN")]
public string IBAN 
        { 
            get { return _IBAN; } 
            set { _IBAN = value; NotifyPropertyChanged("IBAN"); } 
        }

    
[StringLength(20), Display(Name = "ContractId", ResourceType = typeof(CompanyClientText))]
public string ContractId
        {
            get { return _ContractId; } 
            set { _ContractId = value; NotifyPropertyChanged("ContractId"); }
        }

    
[StringLength(20), Display(Name = "BankCompanyId", ResourceType = typeof(CompanyClientText))]
public string BankCompanyId
        {
            get { return _BankCompanyId; }
            set { _BankCompanyId = value; NotifyPropertyChanged("BankCompanyId"); }
        }

    
[Display(Name = "BankConnect2Journal", ResourceType = typeof(GLTableText))]
public bool BankConnect2Journal
        {
            get { return _BankConnect2Journal; }
            set { _BankConnect2Journal = value; NotifyPropertyChanged("BankConnect2Journal"); }
        }

    
[Display(Name = "Currency", ResourceType = typeof(DCAccountText)), AppEnum(EnumName="Currencies")]
public string Currency
        {
            // Here _Currency is a byte, passed straight to ToString as the list index.
            get { return AppEnums.Currencies.ToString(_Currency); }
            set
            {
                // Null leaves the value unchanged; otherwise the name's position in the list, cast
                // to byte, is stored and announced only if it differs.
                if (value == null) return;
                var bValue = (byte)AppEnums.Currencies.IndexOf(value);
                if (bValue != _Currency)
                {
                    _Currency = bValue;
                    NotifyPropertyChanged("Currency");
                }
            }
        }

    
/// <summary>
/// Dimension1 to Dimension5 map to _Dim1 to _Dim5, each pointing into its own GLDimType table.
/// </summary>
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

    
/// <summary>
/// Resolved on each read by looking up _Account in the company's GLAccount table through
/// ClientHelper.
/// </summary>
[Reporting]
        public GLAccountClient GLAccount { get { return ClientHelper.GetRefClient<Torlatec.ClientTools.DataModel.GLAccountClient>(this.CompanyId, typeof(Torlatec.DataModel.GLAccount), _Account); } }

    
/// <summary>
/// Plain holder with no change notification; this class does not fill it.
/// </summary>
public IEnumerable<BankStatementLineClient> Lines { get; set; }

/// <summary>
/// Returns the object itself; JsonIgnore keeps Json.NET from serializing the instance again through
/// it.
/// </summary>
[JsonIgnore]
public object CalculatedFields { get { return this; } }
/// <summary>
/// Fetched from Global for this record's CompanyId each time it is read.
/// </summary>
[Reporting]
public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
}
}
