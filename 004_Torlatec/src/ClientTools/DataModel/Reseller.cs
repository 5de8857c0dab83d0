/*
 * Client wrappers expose reseller and accountant records through labelled properties that raise
 * change notifications. MasterPid shows the integer _MasterPid as text and parses text back into
 * it. MasterName and the Ref properties look up related records through ClientHelper on each read,
 * using CompanyId, a record type and one key field.
 */
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Adds no members to Distributor.
    /// </summary>
    public class DistributorClient : Distributor
    {
    }

    public class ResellerClient : Reseller
    {
        [Display(Name = "Distributor", ResourceType = typeof(SubscriptionClientText))]
        public int Belongs2Distributor
        {
            get { return this._Belongs2Distributor; }
            set
            {
                this._Belongs2Distributor = value;
                NotifyPropertyChanged("Belongs2Distributor");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Reseller))]
        [Display(Name = "Master", ResourceType = typeof(SubscriptionClientText))]
        public string MasterPid
        {
            get { return NumberConvert.ToStringNull(this._MasterPid); }
            set
            {
                // Parses the text with NumberConvert.ToInt and casts the result to int before
                // storing it.
                this._MasterPid = (int)NumberConvert.ToInt(value);
                NotifyPropertyChanged("MasterPid");
                // MasterName is computed from _MasterPid, so its binding is told to refresh along
                // with MasterPid.
                NotifyPropertyChanged("MasterName");
            }
        }

        [Display(Name = "MasterName", ResourceType = typeof(SubscriptionClientText))]
        public string MasterName
        {
            // Looks up the name on each read from CompanyId, the Reseller type and _MasterPid; no
            // value is stored here.
            get { return ClientHelper.GetName(CompanyId, typeof(Reseller), this._MasterPid); }
        }

        [Reporting]
        public ResellerClient MasterRef { get { return ClientHelper.GetRefClient<ResellerClient>(CompanyId, typeof(Reseller), this._MasterPid); } }
    }
    public class AccountantClient : Accountant
    {
        [Display(Name = "Reseller", ResourceType = typeof(SubscriptionClientText))]
        public int Belongs2Pid
        {
            get { return this._Belongs2Pid; }
            set
            {
                this._Belongs2Pid = value;
                NotifyPropertyChanged("Belongs2Pid");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(Accountant))]
        [Display(Name = "Master", ResourceType = typeof(SubscriptionClientText))]
        public string MasterPid
        {
            get { return NumberConvert.ToStringNull(this._MasterPid); }
            set
            {
                this._MasterPid = (int)NumberConvert.ToInt(value);
                NotifyPropertyChanged("MasterPid");
                // As for the reseller, changing the master id also refreshes the derived
                // MasterName.
                NotifyPropertyChanged("MasterName");
            }
        }

        [Display(Name = "MasterName", ResourceType = typeof(SubscriptionClientText))]
        public string MasterName
        {
            get { return ClientHelper.GetName(CompanyId, typeof(Accountant), this._MasterPid); }
        }

        [Display(Name = "OwnerId", ResourceType = typeof(CompanyClientText))]
        public int OwnerUid
        {
            get { return this._OwnerUid; }
            set { this._OwnerUid = value; NotifyPropertyChanged("OwnerUid"); }
        }

        /// <summary>
        /// Uses _Belongs2Pid, the reseller the accountant belongs to, while MasterRef below uses
        /// _MasterPid against the Accountant table.
        /// </summary>
        [Reporting]
        public ResellerClient ResellerRef { get { return ClientHelper.GetRefClient<ResellerClient>(CompanyId, typeof(Torlatec.DataModel.Reseller), this._Belongs2Pid); } }

        [Reporting]
        public AccountantClient MasterRef { get { return ClientHelper.GetRefClient<AccountantClient>(CompanyId, typeof(Accountant), this._MasterPid); } }
    }
}
