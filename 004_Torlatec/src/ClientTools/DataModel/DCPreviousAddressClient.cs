/*
 * Client-side, bindable view of a previous-address row. Each settable property writes the
 * inherited backing field and raises PropertyChanged so bound views refresh. The read-only
 * properties work out the account name and the referenced records on demand, from the company id
 * and the stored account key. DateChange and DCAccount are both marked Key, so the two together
 * identify a row. Nothing here is cached: every read of AccountName or Debtor goes back through
 * ClientHelper.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Util;
namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "PreviousAddresses")]
    public class DCPreviousAddressClient : DCPreviousAddress, INotifyPropertyChanged
    {
        /// <summary>
        /// One half of the row's key, together with DCAccount. The setter raises PropertyChanged
        /// even when the assigned value equals the current one.
        /// </summary>
        [Display(Name = "Changed", ResourceType = typeof(DCOrderText)), Key]
        public DateTime DateChange
        {
            get { return _DateChange; }
            set { _DateChange = value; NotifyPropertyChanged("DateChange"); }
        }
 
        /// <summary>
        /// Gets or sets the Name value.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(DCGroupText)), StringLength(60)]
        public string Name
        {
            set { _Name = value; NotifyPropertyChanged("Name"); }
            get { return _Name; }
        }

        [Display(Name = "Address1", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address1
        {
            set { _Address1 = value; NotifyPropertyChanged("Address1"); }
            get { return _Address1; }
        }

        [Display(Name = "Address2", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address2
        {
            set { _Address2 = value; NotifyPropertyChanged("Address2"); }
            get { return _Address2; }
        }

        [Display(Name = "Address3", ResourceType = typeof(DCAccountText)), StringLength(60)]
        public string Address3
        {
            set { _Address3 = value; NotifyPropertyChanged("Address3"); }
            get { return _Address3; }
        }

        [Display(Name = "City", ResourceType = typeof(DCAccountText)), StringLength(30)]
        public string City
        {
            set { _City = value; NotifyPropertyChanged("City"); }
            get { return _City; }
        }

        [Display(Name = "ZipCode", ResourceType = typeof(DCAccountText)), StringLength(12)]
        public string ZipCode
        {
            // Unlike the other setters, an assignment equal to the current value returns early, so
            // no PropertyChanged is raised for it.
            set { if (_ZipCode == value) return; _ZipCode = value; NotifyPropertyChanged("ZipCode"); }
            get { return _ZipCode; }
        }

        [ForeignKey(ForeignKeyTable = typeof(Debtor)), Display(Name = "DAccount", ResourceType = typeof(DCOrderText)), Key]
        public string DCAccount
        {
            // AccountName is computed from _DCAccount, so it is announced here too; without that,
            // bound views would keep showing the previous account's name.
            set { _DCAccount = value; NotifyPropertyChanged("DCAccount"); NotifyPropertyChanged("AccountName"); }
            get { return _DCAccount; }
        }

        [Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
        public string AccountName
        {
            // Looked up again on every read from CompanyId, the Debtor table and the current
            // _DCAccount.
            get { return ClientHelper.GetName(CompanyId, typeof(Debtor), _DCAccount); }
        }
        [Reporting]
        public DebtorClient Debtor { get { return ClientHelper.GetRefClient<DebtorClient>(this.CompanyId, typeof(Debtor), _DCAccount); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached; with none, the call
            // does nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the object itself; JsonIgnore keeps Json.NET from serializing this
        /// self-reference back into the same object.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public object CalculatedFields { get { return this; } }
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(this.CompanyId); } }
    }

}
