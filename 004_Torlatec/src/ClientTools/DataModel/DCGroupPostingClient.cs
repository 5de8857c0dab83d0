/*
 * Wraps one posting row of the shared DCGroupPosting record so client code can bind to it, keyed
 * by the combination of Group, InvGroup and DCType. Properties read and write base fields and
 * raise PropertyChanged; DCType also converts between the stored number and a DebtorCreditor enum
 * text. The reporting properties resolve the referenced inventory, debtor or creditor group
 * through ClientHelper.GetRefClient on every read. DCType decides which of the two group lookups
 * returns a record.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "DCGroupPosting")]
    public class DCGroupPostingClient : Torlatec.DataModel.DCGroupPosting, INotifyPropertyChanged
    {   
        #region Table Data Fields

        /// <summary>
        /// Group names no foreign-key table and skips validation because the same code can stand
        /// for a debtor group or a creditor group; DebtorGroup and CreditorGroup below pick the
        /// table from _DCType.
        /// </summary>
        [Display(Name = "Group", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = null, IsValidate = false), Required, Key]
        public string Group
        {
            get { return _Group; }
            set { _Group = value; NotifyPropertyChanged("Group"); }
        }
        [Display(Name = "InvGroup", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(InvGroup)), Required, Key]
        public string InvGroup
        {
            get { return _InvGroup; }
            set { _InvGroup = value; NotifyPropertyChanged("InvGroup"); }
        }
        /// <summary>
        /// DCType is the third key part; Group and InvGroup alone do not identify a row.
        /// </summary>
        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText)), Required, AppEnum(EnumName = "DebtorCreditor"), Key()]
        public string DCType
        {
            // A stored value of 0 or below reads as null, so a row whose type was never set shows
            // an empty type; any positive value is turned into its DebtorCreditor text.
            get { return _DCType <= 0 ? null : AppEnums.DebtorCreditor.ToString(_DCType); }
            // Null input is ignored. Otherwise the text's index in DebtorCreditor is cast to byte
            // and stored, and PropertyChanged fires only when that byte differs from the current
            // one: assigning the text at index 2 twice raises one notification.
            set { if (value != null) { var val = (byte)AppEnums.DebtorCreditor.IndexOf(value); if (val != _DCType) { _DCType = val; NotifyPropertyChanged("DCType"); } } }
        }
        /// <summary>
        /// The revenue, cost and VAT accounts below notify on every assignment, even when the value
        /// is unchanged, unlike DCType.
        /// </summary>
        [Display(Name = "RevenueAccount", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string RevenueAccount
        {
            get { return _RevenueAccount; }
            set { _RevenueAccount = value; NotifyPropertyChanged("RevenueAccount"); }
        }
        [Display(Name = "RevenueAccount1", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string RevenueAccount1
        {
            get { return _RevenueAccount1; }
            set { _RevenueAccount1 = value; NotifyPropertyChanged("RevenueAccount1"); }
        }
        [Display(Name = "RevenueAccount2", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string RevenueAccount2
        {
            get { return _RevenueAccount2; }
            set { _RevenueAccount2 = value; NotifyPropertyChanged("RevenueAccount2"); }
        }
        [Display(Name = "RevenueAccount3", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string RevenueAccount3
        {
            get { return _RevenueAccount3; }
            set { _RevenueAccount3 = value; NotifyPropertyChanged("RevenueAccount3"); }
        }
        [Display(Name = "RevenueAccount4", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string RevenueAccount4
        {
            get { return _RevenueAccount4; }
            set { _RevenueAccount4 = value; NotifyPropertyChanged("RevenueAccount4"); }
        }
        /// <summary>
        /// The label key is "CostAccount0", while the property and its field carry no suffix.
        /// </summary>
        [Display(Name = "CostAccount0", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string CostAccount
        {
            get { return _CostAccount; }
            set { _CostAccount = value; NotifyPropertyChanged("CostAccount"); }
        }
        [Display(Name = "CostAccount1", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string CostAccount1
        {
            get { return _CostAccount1; }
            set { _CostAccount1 = value; NotifyPropertyChanged("CostAccount1"); }
        }
        [Display(Name = "CostAccount2", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string CostAccount2
        {
            get { return _CostAccount2; }
            set { _CostAccount2 = value; NotifyPropertyChanged("CostAccount2"); }
        }
        [Display(Name = "CostAccount3", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string CostAccount3
        {
            get { return _CostAccount3; }
            set { _CostAccount3 = value; NotifyPropertyChanged("CostAccount3"); }
        }
        [Display(Name = "CostAccount4", ResourceType = typeof(InvGroupText)), ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        public string CostAccount4
        {
            get { return _CostAccount4; }
            set { _CostAccount4 = value; NotifyPropertyChanged("CostAccount4"); }
        }
        [Display(Name = "Vat", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string Vat
        {
            get { return _Vat; }
            set { _Vat = value; NotifyPropertyChanged("Vat"); }
        }
        [Display(Name = "Vat1", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string Vat1
        {
            get { return _Vat1; }
            set { _Vat1 = value; NotifyPropertyChanged("Vat1"); }
        }
        [Display(Name = "Vat2", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string Vat2
        {
            get { return _Vat2; }
            set { _Vat2 = value; NotifyPropertyChanged("Vat2"); }
        }
        [Display(Name = "Vat3", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string Vat3
        {
            get { return _Vat3; }
            set { _Vat3 = value; NotifyPropertyChanged("Vat3"); }
        }
        [Display(Name = "Vat4", ResourceType = typeof(DCGroupText)), ForeignKey(ForeignKeyTable = typeof(GLVat))]
        public string Vat4
        {
            get { return _Vat4; }
            set { _Vat4 = value; NotifyPropertyChanged("Vat4"); }
        }
        #endregion

        #region References   Reporting resolvers

        /// <summary>
        /// Looked up afresh from _InvGroup and CompanyId on each read; nothing is cached in this
        /// class.
        /// </summary>
        [Reporting]
        public InvGroupClient InventoryGroup { get { return ClientHelper.GetRefClient<InvGroupClient>(this.CompanyId, typeof(Torlatec.DataModel.InvGroup), _InvGroup); } }

        /// <summary>
        /// Returns a debtor group only when _DCType is 1; for any other type it returns null
        /// without a lookup.
        /// </summary>
        [Reporting]
        public DebtorGroupClient DebtorGroup { get { if (_DCType == 1) return ClientHelper.GetRefClient<DebtorGroupClient>(CompanyId, typeof(Torlatec.DataModel.DebtorGroup), _Group); return null; } }
        /// <summary>
        /// Mirrors DebtorGroup for _DCType 2, so at most one of the two properties is non-null for
        /// a given row.
        /// </summary>
        [Reporting]
        public CreditorGroupClient CreditorGroup { get { if (_DCType == 2) return ClientHelper.GetRefClient<CreditorGroupClient>(CompanyId, typeof(Torlatec.DataModel.CreditorGroup), _Group); return null; } }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when a handler is attached; every setter
        /// above routes through it.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
