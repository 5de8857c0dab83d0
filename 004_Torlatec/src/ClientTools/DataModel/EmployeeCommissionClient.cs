/*
 * Client-side, bindable commission rule. It links an employee to optional item, item group, debtor
 * group and debtor account keys, plus a date range, a fixed price, a rate and flags. Each key
 * setter also raises PropertyChanged for its matching name property, because those names are
 * fetched through ClientHelper.GetName from _CompanyId and the current key on every read. Two
 * boolean backing fields are shown as enum texts through AppEnums, so they can be bound as choice
 * lists. The Ref properties fetch the full referenced client records the same way, for reporting.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.ClientTools;
using Torlatec.ClientTools.Util;
using System.ComponentModel;
using System.Linq.Expressions;
namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "EmployeeCommission")]
    public class EmployeeCommissionClient : EmployeeCommission, INotifyPropertyChanged
    {
        /// <summary>
        /// Exposes the inherited row id as the key. Reads go through RowId, while writes set _RowId
        /// directly and notify under the name PrimaryKeyId.
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText)), Key]
        public int PrimaryKeyId
        {
            get { return RowId; }
            set { _RowId = value; NotifyPropertyChanged("PrimaryKeyId"); }
        }
        [ForeignKey(ForeignKeyTable = typeof(Employee)), Display(Name = "Employee", ResourceType = typeof(EmployeeText))]
        public string Employee
        {
            get { return _Employee; }
            // EmployeeName is derived from _Employee, so it is notified alongside. The same
            // pairing of key and name is repeated for Item, ItemGroup, DebGroup and Account below.
            set { _Employee = value; NotifyPropertyChanged("Employee"); NotifyPropertyChanged(nameof(EmployeeName)); }
        }

        [Display(Name = "EmployeeName", ResourceType = typeof(ProjectTransClientText)), NoSQL]
        public string EmployeeName
        {
            // Fetched fresh on each read from _CompanyId, the Employee table and the stored key;
            // the name is never held in a field.
            get { return ClientHelper.GetName(_CompanyId, typeof(Employee), _Employee); }
        }
        [ForeignKey(ForeignKeyTable = typeof(InvItem)), Display(Name = "Item", ResourceType = typeof(EmployeeCommissionClientText))]
        public string Item
        {
            get { return _Item; }
            set { _Item = value; NotifyPropertyChanged("Item"); NotifyPropertyChanged(nameof(ItemName)); }
        }

        [Display(Name = "ItemName", ResourceType = typeof(InvItemAccountNameText)), NoSQL]
        public string ItemName
        {
            get { return ClientHelper.GetName(_CompanyId, typeof(InvItem), _Item); }
        }

        [ForeignKey(ForeignKeyTable = typeof(InvGroup)), Display(Name = "ItemGroup", ResourceType = typeof(EmployeeCommissionClientText))]
        public string ItemGroup
        {
            get { return _ItemGroup; }
            set { _ItemGroup = value; NotifyPropertyChanged("ItemGroup"); NotifyPropertyChanged(nameof(ItemGroupName)); }
        }

        [Display(Name = "ItemGroupName", ResourceType = typeof(InventoryText)), NoSQL]
        public string ItemGroupName
        {
            get { return ClientHelper.GetName(_CompanyId, typeof(InvGroup), _ItemGroup); }
        }
        [ForeignKey(ForeignKeyTable = typeof(DebtorGroup)), Display(Name = "DebGroup", ResourceType = typeof(EmployeeCommissionClientText))]
        public string DebGroup
        {
            get { return _DebGroup; }
            // The name derived from this key is GroupName rather than DebGroupName, so that is the
            // name notified; notifying any other name would leave the shown group name stale.
            set { _DebGroup = value; NotifyPropertyChanged("DebGroup"); NotifyPropertyChanged(nameof(GroupName)); }
        }

        [Display(Name = "GroupName", ResourceType = typeof(DCOrderGroupText)), NoSQL]
        public string GroupName
        {
            get { return ClientHelper.GetName(_CompanyId, typeof(DebtorGroup), _DebGroup); }
        }
        [ForeignKey(ForeignKeyTable = typeof(Debtor)), Display(Name = "Account", ResourceType = typeof(EmployeeCommissionClientText))]
        public string Account
        {
            get { return _Account; }
            set { _Account = value; NotifyPropertyChanged("Account"); NotifyPropertyChanged(nameof(AccountName)); }
        }

        [Display(Name = "AccountName", ResourceType = typeof(EmployeeCommissionClientText)), NoSQL]
        public string AccountName
        {
            // The account key is always looked up in the Debtor table.
            get { return ClientHelper.GetName(_CompanyId, typeof(Debtor), _Account); }
        }

        [Display(Name = "FromDate", ResourceType = typeof(EmployeeCommissionClientText))]
        public DateTime FromDate
        {
            get { return _FromDate; }
            set { _FromDate = value; NotifyPropertyChanged("FromDate"); }
        }
        [Display(Name = "ToDate", ResourceType = typeof(EmployeeCommissionClientText))]
        public DateTime ToDate
        {
            get { return _ToDate; }
            set { _ToDate = value; NotifyPropertyChanged("ToDate"); }
        }
        [Display(Name = "FixedPrice", ResourceType = typeof(EmployeeCommissionClientText))]
        public double FixedPrice
        {
            get { return _FixedPrice; }
            set { _FixedPrice = value; NotifyPropertyChanged("FixedPrice"); }
        }
        [Display(Name = "Rate", ResourceType = typeof(EmployeeCommissionClientText))]
        public double Rate
        {
            get { return _Rate; }
            set { _Rate = value; NotifyPropertyChanged("Rate"); }
        }
        [Display(Name = "Disabled", ResourceType = typeof(EmployeeCommissionClientText))]
        public bool Disabled
        {
            get { return _Disabled; }
            set { _Disabled = value; NotifyPropertyChanged("Disabled"); }
        }

        [AppEnum(EnumName = "TotalOrLine"), Display(Name = "PerLine", ResourceType = typeof(EmployeeCommissionClientText))]
        public string PerLine
        {
            get
            {
                // Turns the stored bool into the TotalOrLine text at index 1 when true and at
                // index 0 when false.
                return AppEnums.TotalOrLine.ToString(_PerLine ? 1 : 0);
            }
            set
            {
                // A null value is ignored: the flag keeps its value and nothing is notified.
                if (value == null)
                    return;
                // Any text whose index is not 0 sets the flag. For example, the entry at index 1
                // gives IndexOf 1, and 1 != 0 makes _PerLine true; the entry at index 0 makes it
                // false.
                _PerLine = AppEnums.TotalOrLine.IndexOf(value) != 0;
                NotifyPropertyChanged("PerLine");
            }
        }
        [AppEnum(EnumName = "MarginOrRevenue"), Display(Name = "Base", ResourceType = typeof(EmployeeCommissionClientText))]
        public string IsRevenue
        {
            get
            {
                // Same mapping as PerLine, using the MarginOrRevenue texts: index 1 when
                // _IsRevenue is true, index 0 when it is false.
                return AppEnums.MarginOrRevenue.ToString(_IsRevenue ? 1 : 0);
            }
            set
            {
                if (value == null)
                    return;
                // Null is ignored; otherwise the bool is true exactly when the chosen text is not
                // at index 0.
                _IsRevenue = AppEnums.MarginOrRevenue.IndexOf(value) != 0;
                NotifyPropertyChanged("IsRevenue");
            }
        }
        [Display(Name = "KeepLooking", ResourceType = typeof(EmployeeCommissionClientText))]
        public bool KeepLooking
        {
            get { return _KeepLooking; }
            set { _KeepLooking = value; NotifyPropertyChanged("KeepLooking"); }
        }
        /// <summary>
        /// Resolved from the current _Employee on each read. Every Ref property below follows the
        /// same pattern, each with its own table type and key field.
        /// </summary>
        [Reporting]
        public EmployeeClient EmployeeRef { get { return ClientHelper.GetRefClient<EmployeeClient>(_CompanyId, typeof(Employee), _Employee); } }
        [Reporting]
        public InvItemClient ItemRef { get { return ClientHelper.GetRefClient<InvItemClient>(_CompanyId, typeof(InvItem), _Item); } }
        [Reporting]
        public InvGroupClient ItemGroupRef { get { return ClientHelper.GetRefClient<InvGroupClient>(_CompanyId, typeof(InvGroup), _ItemGroup); } }
        [Reporting]
        public DebtorGroupClient DebGroupRef { get { return ClientHelper.GetRefClient<DebtorGroupClient>(_CompanyId, typeof(DebtorGroup), _DebGroup); } }
        [Reporting]
        public DebtorClient AccountRef { get { return ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Debtor), _Account); } }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // The null-conditional invoke lets the setters run safely before any handler is
            // attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns the object itself and is left out of Json.NET serialization, so the
        /// self-reference is not written.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Resolved from _CompanyId on every read.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(_CompanyId); } }
    }
}
