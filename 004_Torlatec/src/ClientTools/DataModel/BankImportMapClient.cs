/*
 * Wraps a bank-import mapping row for data binding. Each rule pairs a search text and match flags
 * (Equal, StartsWith, Contains) with a map type, an account and an offset account, and each
 * account is qualified by an account type. Enum-backed properties are exposed as strings and
 * translated through AppEnums name lists to and from the stored enum fields. Changing an account
 * type clears the matching account, and changing an account also re-announces its derived name so
 * views bound to AccountName refresh. Account names are looked up when read rather than stored.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;
using Torlatec.Common;
using System;

namespace Torlatec.ClientTools.DataModel
{
    public class BankImportMapClient : BankImportMap, INotifyPropertyChanged
    {
       /// <summary>
       /// Declared with new, this event hides the base type's member of the same name; handlers
       /// attached through a BankImportMap-typed reference don't receive changes raised here.
       /// </summary>
       new public event PropertyChangedEventHandler PropertyChanged;
       /// <summary>
       /// Raises the event only when at least one handler is attached; most setters below route
       /// through here.
       /// </summary>
       new public void NotifyPropertyChanged(string propertyName) { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }


/// <summary>
/// Read-only alias exposing BankImportId as the first part of a two-part key; PrimaryKey2Id
/// supplies RowId as the second.
/// </summary>
[Key, NoSQL]
        public Int32 PrimaryKey1Id { get { return this.BankImportId; } }

[Key, NoSQL]
        public Int32 PrimaryKey2Id { get { return this.RowId; } }

[Required, StringLength(40), Display(Name="SearchText", ResourceType = typeof(BankImportFormatClientText))]
public string Text 
            { 
                get { return _Text; }
                // Unlike the other setters, this one raises no change notification.
                set { _Text = value; } 
            }

    
[Display(Name="AccountType", ResourceType = typeof(GLDailyJournalText)), AppEnum(EnumName="GLAccountType")]
public string AccountType 
            { 
                // The stored enum is cast to byte and used as an index into the GLAccountType name
                // list.
                get { return AppEnums.GLAccountType.ToString((byte)_AccountType); } 
                set
                {
                    // A null is ignored rather than treated as a reset, so the current type stays
                    // in place.
                    if (value == null) return;
                    var bValue = (GLJournalAccountType)AppEnums.GLAccountType.IndexOf(value); 
                    // Only a real change notifies; it then clears Account through its setter,
                    // which drops the old account and re-announces Account and AccountName.
                    if (bValue != _AccountType) {  _AccountType = bValue; NotifyPropertyChanged("AccountType"); Account = null; }
                }
            }

    
[ForeignKey(ForeignKeyTable=null,IsValidate=false), Display(Name="Account", ResourceType = typeof(GLDailyJournalText))]
public string Account 
            { 
                get { return _Account; }
                set { 
                    // Blank or whitespace input is stored as null, so "" and "  " both count as no
                    // account.
                    if (string.IsNullOrWhiteSpace(value)) value = null; 
                    if (_Account != value)
                     { 
                        _Account = value; 
                        NotifyPropertyChanged("Account"); 
                        // AccountName is computed from _Account, so it is announced together with
                        // it.
                        NotifyPropertyChanged("AccountName"); 
                    }
                }
            }

    
[Display(Name="PostOffsetAccountType", ResourceType = typeof(GLDailyJournalText)), AppEnum(EnumName="GLAccountType")]
public string OffsetAccountType 
            { 
                get { return AppEnums.GLAccountType.ToString((byte)_OffsetAccountType); } 
                set
                {
                    if (value == null) return;
                    var bValue = (GLJournalAccountType)AppEnums.GLAccountType.IndexOf(value); 
                    // Same rule as AccountType: a changed offset type clears OffsetAccount.
                    if (bValue != _OffsetAccountType) {  _OffsetAccountType = bValue; NotifyPropertyChanged("OffsetAccountType"); OffsetAccount = null; }
                }
            }

    
[ForeignKey(ForeignKeyTable=null,IsValidate=false), Display(Name="OffsetAccount", ResourceType = typeof(GLDailyJournalText))]
public string OffsetAccount 
            { 
                get { return _OffsetAccount; }
                set { 
                    if (string.IsNullOrWhiteSpace(value)) value = null; 
                    if (_OffsetAccount != value)
                     { 
                        _OffsetAccount = value; 
                        NotifyPropertyChanged("OffsetAccount"); 
                        NotifyPropertyChanged("OffsetAccountName"); 
                    }
                }
            }

    
/// <summary>
/// Looked up on every read from the account, its type and the company; nothing is cached here.
/// </summary>
[Display(Name="Name", ResourceType = typeof(GLTableText)), NoSQL]
public string AccountName  { get { return GLDailyJournalLineClient.getName(_Account, (byte)_AccountType, this.CompanyId); } }

    
[Display(Name="Name", ResourceType = typeof(GLTableText)) , NoSQL]
public string OffsetAccountName  { get { return GLDailyJournalLineClient.getName(_OffsetAccount, (byte)_OffsetAccountType, this.CompanyId); } }

    
[Display(Name="MapType", ResourceType = typeof(BankImportFormatClientText)), AppEnum(EnumName="MapType")]
public string MapType 
            { 
                get { return AppEnums.MapType.ToString((byte)_MapType); } 
                set
                {
                    if (value == null) return;
                    var bValue = (MapTypeEnum)AppEnums.MapType.IndexOf(value); 
                    // Unlike the account types, a changed map type clears no other field.
                    if (bValue != _MapType) {  _MapType = bValue; NotifyPropertyChanged("MapType"); }
                }
            }
        
[Display(Name="Equal", ResourceType = typeof(BankImportFormatClientText))]
public bool Equal 
            { 
                get { return _Equal; }
                // Notifies on every assignment, even when the value is unchanged; StartsWith and
                // Contains behave the same.
                set {
                        _Equal = value; 
                        NotifyPropertyChanged("Equal"); 
                }
            }

    
[Display(Name="StartsWith", ResourceType = typeof(BankImportFormatClientText))]
public bool StartsWith 
            { 
                get { return _StartsWith; }
                set {
                        _StartsWith = value; 
                        NotifyPropertyChanged("StartsWith"); 
                }
            }

    
[Display(Name="Contains", ResourceType = typeof(BankImportFormatClientText))]
public bool Contains 
            { 
                get { return _Contains; }
                set {
                        _Contains = value; 
                        NotifyPropertyChanged("Contains"); 
                }
            }
       }
}
