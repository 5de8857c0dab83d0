/*
 * Wraps a contact record for binding, validation and reporting, and links each contact to a
 * debtor, creditor or prospect account through the _DCType code and the _DCAccount key. Most
 * setters store the value and always raise PropertyChanged. DCType and DCAccount raise it only
 * when the stored value really changes. Setting DCAccount while no type is set looks the key up
 * among debtors and creditors and fills in the type when exactly one of them matches. AccountName
 * and the Creditor, Debtor and Prospect properties all read that pair and resolve it through
 * ClientHelper for the contact's CompanyId. Values for title, account type, interests and products
 * are kept as codes or masks and turned into display strings through AppEnums and CrmMember.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Collections;

using Torlatec.DataModel;
using Torlatec.Common;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Supplies localized labels for the Display attributes of ContactClient. Several keys differ
    /// from the property names: Mobil looks up "MobilPhone", Title looks up "WorkPosition".
    /// </summary>
    public class ContactClientText
    {
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Mobil { get { return Localization.lookup("MobilPhone"); } }
        /// <summary>
        /// Mobile returns the same text as Mobil, so a label asked for under either name matches.
        /// </summary>
        public static string Mobile { get { return Mobil; } }
        public static string Title { get { return Localization.lookup("WorkPosition"); } }
        public static string Invoice { get { return Localization.lookup("Invoice"); } }
        public static string InterestNote { get { return Localization.lookup("InterestNote"); } }
        public static string AccountStatement { get { return Localization.lookup("AccountStatement"); } }
        public static string CollectionLetter { get { return Localization.lookup("CollectionLetter"); } }
        public static string Packnote { get { return Localization.lookup("Packnote"); } }
        public static string Confirmation { get { return Localization.lookup("Confirmation"); } }
        public static string Offer { get { return Localization.lookup("Offer"); } }
        public static string Contact { get { return Localization.lookup("Contact"); } }
        public static string ReferenceId { get { return Localization.lookup("ReferenceId"); } }
        public static string DocumentContact { get { return Localization.lookup("DocumentContact"); } }
    }
    [ClientTable(LabelKey = "Contacts")]
    public class ContactClient : Torlatec.DataModel.Contact, INotifyPropertyChanged
    {
        /// <summary>
        /// Public field with no logic of its own here. It is returned unchanged by AccountSource at
        /// the end of this class.
        /// </summary>
        public object accntSource;

        /// <summary>
        /// Serves as the Key column. The getter reads the inherited RowId and the setter writes
        /// _RowId directly, and the label comes from VouchersClientText.
        /// </summary>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText)), Key]
        public int PrimaryKeyId { get { return RowId; } set { _RowId = value; NotifyPropertyChanged("PrimaryKeyId"); } }
        [Display(Name = "Name", ResourceType = typeof(ContactClientText)), Required, StringLength(60)]
        public string Name { get { return _Name; } set { _Name = value; NotifyPropertyChanged("Name"); } }
        [Display(Name = "Email", ResourceType = typeof(UserClientText)), StringLength(60)]
        public string Email { get { return _Email; } set { _Email = value; NotifyPropertyChanged("Email"); } }
        [Display(Name = "Mobil", ResourceType = typeof(ContactClientText)), StringLength(20)]
        public string Mobil { get { return _Mobil; } set { _Mobil = value; NotifyPropertyChanged("Mobil"); } }
        /// <summary>
        /// A second name for the same _Mobil field. It has no Display or StringLength attribute,
        /// and its setter raises the event under "Mobil", so bindings on "Mobile" get no
        /// notification from it.
        /// </summary>
        public string Mobile { get { return _Mobil; } set { _Mobil = value; NotifyPropertyChanged("Mobil"); } }
        [Display(Name = "Invoice", ResourceType = typeof(ContactClientText))]
        public bool Invoice { get { return _Invoice; } set { _Invoice = value; NotifyPropertyChanged("Invoice"); } }
        [Display(Name = "AccountStatement", ResourceType = typeof(ContactClientText))]
        public bool AccountStatement { get { return _AccountStatement; } set { _AccountStatement = value; NotifyPropertyChanged("AccountStatement"); } }
        [Display(Name = "InterestNote", ResourceType = typeof(ContactClientText))]
        public bool InterestNote { get { return _InterestNote; } set { _InterestNote = value; NotifyPropertyChanged("InterestNote"); } }
        [Display(Name = "CollectionLetter", ResourceType = typeof(ContactClientText))]
        public bool CollectionLetter { get { return _CollectionLetter; } set { _CollectionLetter = value; NotifyPropertyChanged("CollectionLetter"); } }
        /// <summary>
        /// The getter turns the stored ContactTitle code into its AppEnums text. The setter maps
        /// text back to a code with IndexOf. A null value is ignored and raises no event, so
        /// clearing the field in a view keeps the old title.
        /// </summary>
        [Display(Name = "Title", ResourceType = typeof(ContactClientText)), AppEnum(EnumName = "ContactTitle")]
        public string Title { get { return AppEnums.ContactTitle.ToString((int)this._Title); } set { if (value == null) return; this._Title = (ContactTitle)AppEnums.ContactTitle.IndexOf(value); NotifyPropertyChanged("Title"); } }

        /// <summary>
        /// Interests and Products are stored as member masks and shown as strings. Both directions
        /// go through CrmMember with the current CompanyId, so the conversion depends on the
        /// company set on the record at the moment of the read or write.
        /// </summary>
        [Display(Name = "Interests", ResourceType = typeof(DCAccountText))]
        public string Interests { get { return CrmMember.GetMemberMask(CompanyId, _Interests, typeof(Torlatec.DataModel.CrmInterest)); } set { _Interests = CrmMember.SetMemberMask(CompanyId, value, typeof(Torlatec.DataModel.CrmInterest)); NotifyPropertyChanged("Interests"); } }
        [Display(Name = "Products", ResourceType = typeof(DCAccountText))]
        public string Products { get { return CrmMember.GetMemberMask(CompanyId, _Products, typeof(Torlatec.DataModel.CrmProduct)); } set { _Products = CrmMember.SetMemberMask(CompanyId, value, typeof(Torlatec.DataModel.CrmProduct)); NotifyPropertyChanged("Products"); } }
        /// <summary>
        /// Returns null while _DCType is 0, meaning no account type has been chosen, and otherwise
        /// returns the text of the DebtorCreditorProspect code. The setter ignores null, casts the
        /// IndexOf result to byte, and raises the event only when the code actually changes.
        /// </summary>
        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText)), AppEnum(EnumName = "DebtorCreditorProspect")]
        public string DCType { get { if (_DCType > 0) return AppEnums.DebtorCreditorProspect.ToString((int)_DCType); return null; } set { if (value == null) return; byte dc = (byte)AppEnums.DebtorCreditorProspect.IndexOf(value); if (dc != _DCType) { _DCType = dc; NotifyPropertyChanged("DCType"); } } }
        [Display(Name = "Account", ResourceType = typeof(GLDailyJournalText)), ForeignKey(ForeignKeyTable = null, IsValidate = false)]
        public string DCAccount
        {
            get { return _DCAccount; }
            set
            {
                // Blank or whitespace input is stored as null, so an empty grid cell and a cleared
                // value are treated the same.
                if (string.IsNullOrWhiteSpace(value))
                    value = null;
                // Nothing is stored or raised when the normalized value equals the current one.
                if (StreamingManager.equal(_DCAccount, value))
                    return;

                _DCAccount = value;

                // The type is inferred only when the value is non-null and no type is set yet. For
                // example, key "1000" found as a debtor and not as a creditor sets Debtor. If it
                // is found as both or as neither, _DCType stays 0. An existing type is never
                // overwritten here.
                if (value != null && _DCType == 0)
                {
                    bool isDebtor = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Debtor), value) != null;
                    bool isVendor = ClientHelper.GetRef(CompanyId, typeof(Torlatec.DataModel.Creditor), value) != null;
                    if (isDebtor && !isVendor)
                        _DCType = (byte)DCType_.Debtor;
                    else if (!isDebtor && isVendor)
                        _DCType = (byte)DCType_.Creditor;
                }
                // Only "DCAccount" is raised, even when the block above has just set _DCType, so
                // views bound to DCType or AccountName are not told of the inferred type.
                NotifyPropertyChanged("DCAccount");
            }
        }
        [Display(Name = "Name", ResourceType = typeof(GLTableText)), NoSQL]
        public string AccountName
        {
            get
            {
                // Chooses the table to search from _DCType. With no type or an unknown code it
                // returns null without a lookup. Otherwise ClientHelper.GetName resolves
                // _DCAccount in that table for this company. NoSQL marks this value as computed
                // and not a stored column.
                Type AccType;
                if (_DCType == (byte)DCType_.Debtor)
                    AccType = typeof(Torlatec.DataModel.Debtor);
                else if (_DCType == (byte)DCType_.Creditor)
                    AccType = typeof(Torlatec.DataModel.Creditor);
                else if (_DCType == (byte)DCType_.Prospect)
                    AccType = typeof(Torlatec.DataModel.CrmProspect);
                else
                    return null;

                return ClientHelper.GetName(CompanyId, AccType, this._DCAccount);
            }
        }
        [Display(Name = "Packnote", ResourceType = typeof(ContactClientText))]
        public bool Packnote { get { return _Packnote; } set { _Packnote = value; NotifyPropertyChanged("Packnote"); } }
        [Display(Name = "Confirmation", ResourceType = typeof(ContactClientText))]
        public bool Confirmation { get { return _Confirmation; } set { _Confirmation = value; NotifyPropertyChanged("Confirmation"); } }
        [Display(Name = "Offer", ResourceType = typeof(ContactClientText))]
        public bool Offer { get { return _Offer; } set { _Offer = value; NotifyPropertyChanged("Offer"); } }
        [Display(Name = "EAN", ResourceType = typeof(DCAccountText)), StringLength(13)]
        public string EAN { get { return _EAN; } set { _EAN = value; NotifyPropertyChanged("EAN"); } }
        [Display(Name = "DocumentContact", ResourceType = typeof(ContactClientText))]
        public bool GetEmailIfContact { get { return _GetEmailIfContact; } set { _GetEmailIfContact = value; NotifyPropertyChanged("GetEmailIfContact"); } }

        [Display(Name = "ReferenceId", ResourceType = typeof(ContactClientText))]
        [StringLength(20)]
        public string ReferenceId { get { return _ReferenceId; } set { _ReferenceId = value; NotifyPropertyChanged("ReferenceId"); } }
        [Reporting]
        public CreditorClient Creditor
        {
            // Creditor, Debtor and Prospect each return null unless _DCType is that kind and an
            // account key is set. Otherwise the property fetches the referenced client record
            // through ClientHelper.GetRefClient for reports.
            get
            {
                if (_DCType == (byte)DCType_.Creditor && _DCAccount != null)
                    return ClientHelper.GetRefClient<CreditorClient>(CompanyId, typeof(Torlatec.DataModel.Creditor), _DCAccount);

                return null;
            }
        }
        [Reporting]
        public DebtorClient Debtor
        {
            get
            {
                if (_DCType == (byte)DCType_.Debtor && _DCAccount != null)
                    return ClientHelper.GetRefClient<DebtorClient>(CompanyId, typeof(Torlatec.DataModel.Debtor), _DCAccount);

                return null;
            }
        }
        [Reporting]
        public CrmProspectClient Prospect
        {
            get
            {
                if (_DCType == (byte)DCType_.Prospect && _DCAccount != null)
                    return ClientHelper.GetRefClient<CrmProspectClient>(CompanyId, typeof(Torlatec.DataModel.CrmProspect), _DCAccount);

                return null;
            }
        }

        public IEnumerable<UserDocsClient> Attachments { get; set; }
        public IEnumerable<UserNotesClient> Notes { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call skips raising the event when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns the instance itself so computed properties can be reached under this name.
        /// JsonIgnore keeps Newtonsoft.Json from serializing this self-reference.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        /// <summary>
        /// Looks up the company for CompanyId through Global on each read. The value is not cached
        /// on the contact.
        /// </summary>
        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }

        /// <summary>
        /// Read-only view of the public accntSource field.
        /// </summary>
        public object AccountSource { get { return accntSource; } }
    }
}
