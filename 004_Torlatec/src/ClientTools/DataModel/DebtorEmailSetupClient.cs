/*
 * Wraps the debtor email setup and debtor message records in client classes that a grid or form
 * can bind to. Each public property reads or writes a backing field inherited from the base record
 * and then raises PropertyChanged with its own name. Enum-backed fields are shown as strings. They
 * are converted to and from the AppEnums lists by integer index, so a form can show and edit them
 * as text. Attributes on each property supply the localized label, the key columns, the required
 * flags and the CompanySMTP foreign-key table. Both classes raise change events through their own
 * hiding event, so listeners must subscribe through these types or through the interface.
 */
using System;
using Torlatec.ClientTools;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Attributes;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "EmailSetup")]
    public partial class DebtorEmailSetupClient : DebtorEmailSetup, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Name and EmailType both carry Key, so together they form the record's identity. Required
        /// applies to Name alone. Display gets the label by reading the static property called Name
        /// on DebtorEmailSetupClientText.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(DebtorEmailSetupClientText))]
        [Required]
        [Key]
        public string Name
        {
            get { return _Name; }
            set
            {
                this._Name = value;
                // Raised on every assignment, even when the value is unchanged. The string must
                // match the property name exactly or bound controls will not refresh.
                NotifyPropertyChanged("Name");
            }
        }

        [Display(Name = "EmailSendFrom", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string EmailSendFrom
        {
            get { return _EmailSendFrom; }
            set
            {
                this._EmailSendFrom = value;
                NotifyPropertyChanged("EmailSendFrom");
            }
        }

        [Display(Name = "NameInEmail", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string NameInEmail
        {
            get { return _NameInEmail; }
            set
            {
                this._NameInEmail = value;
                NotifyPropertyChanged("NameInEmail");
            }
        }

        [Display(Name = "EmailSubject", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string EmailSubject
        {
            get { return _EmailSubject; }
            set
            {
                this._EmailSubject = value;
                NotifyPropertyChanged("EmailSubject");
            }
        }

        [Display(Name = "Body", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string Body
        {
            get { return _Body; }
            set
            {
                this._Body = value;
                NotifyPropertyChanged("Body");
            }
        }

        /// <summary>
        /// The stored enum is cast to int and used as an index into the AppEnums.Language list, so
        /// the enum's numeric values and the list order must line up. For example, an enum value of
        /// 2 shows the list's third entry.
        /// </summary>
        [Display(Name = "Language", ResourceType = typeof(DebtorEmailSetupClientText))]
        [AppEnum(EnumName = "Language")]
        public string Language
        {
            get { return AppEnums.Language.ToString((int)_Language); }
            set
            {
                // A null assignment is ignored entirely: the field keeps its previous language and
                // no change event is raised.
                if (value == null)
                    return;
                // The reverse mapping casts the string's position in the list back to the enum, so
                // renaming or reordering list entries changes what is stored.
                _Language = (Language)AppEnums.Language.IndexOf(value);
                NotifyPropertyChanged("Language");
            }
        }

        [Display(Name = "EmailType", ResourceType = typeof(DebtorEmailSetupClientText))]
        [AppEnum(EnumName = "DebtorEmailType")]
        [Key]
        public string EmailType
        {
            get { return AppEnums.DebtorEmailType.ToString((int)_EmailType); }
            set
            {
                // Same index mapping as Language, but with no early return, so every assignment
                // reaches IndexOf and raises the event.
                _EmailType = (DebtorEmailType)AppEnums.DebtorEmailType.IndexOf(value);
                NotifyPropertyChanged("EmailType");
            }
        }

        /// <summary>
        /// Exposed as Default but labelled through the IsDefault text property.
        /// </summary>
        [Display(Name = "IsDefault", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool Default
        {
            get { return _Default; }
            set
            {
                this._Default = value;
                NotifyPropertyChanged("Default");
            }
        }

        /// <summary>
        /// No ResourceType is given here, so Display returns the literal name Unicode as the label
        /// instead of a localized string.
        /// </summary>
        [Display(Name = "Unicode")]
        public bool Unicode
        {
            get { return _Unicode; }
            set
            {
                this._Unicode = value;
                NotifyPropertyChanged("Unicode");
            }
        }

        [Display(Name = "EmployeeAsSender", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool EmployeeAsSender
        {
            get { return _EmployeeAsSender; }
            set
            {
                this._EmployeeAsSender = value;
                NotifyPropertyChanged("EmployeeAsSender");
            }
        }

        [Display(Name = "Html", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool Html
        {
            get { return _Html; }
            set
            {
                this._Html = value;
                NotifyPropertyChanged("Html");
            }
        }

        [Display(Name = "Bcc", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string Bcc
        {
            get { return _Bcc; }
            set
            {
                this._Bcc = value;
                NotifyPropertyChanged("Bcc");
            }
        }

        [Display(Name = "Host", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string Host
        {
            get { return _host; }
            set
            {
                this._host = value;
                NotifyPropertyChanged("Host");
            }
        }

        [Display(Name = "Port", ResourceType = typeof(DebtorEmailSetupClientText))]
        public int Port
        {
            get { return _port; }
            set
            {
                this._port = value;
                NotifyPropertyChanged("Port");
            }
        }

        [Display(Name = "SmtpUser", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string SmtpUser
        {
            get { return _smtpUser; }
            set
            {
                this._smtpUser = value;
                NotifyPropertyChanged("SmtpUser");
            }
        }

        [Display(Name = "UseSSL", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool UseSSL
        {
            // Backed by _Ssl, while the event carries the public name UseSSL, which is the name
            // bindings listen for.
            get { return _Ssl; }
            set
            {
                this._Ssl = value;
                NotifyPropertyChanged("UseSSL");
            }
        }

        [Display(Name = "ReplyTo", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string ReplyTo
        {
            get { return _ReplyTo; }
            set
            {
                this._ReplyTo = value;
                NotifyPropertyChanged("ReplyTo");
            }
        }

        [Display(Name = "AddSenderToCC", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool AddSenderToCC
        {
            get { return _AddSenderToCC; }
            set
            {
                this._AddSenderToCC = value;
                NotifyPropertyChanged("AddSenderToCC");
            }
        }

        [Display(Name = "AllowDifferentSender", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool AllowDifferentSender
        {
            get { return _AllowDifferentSender; }
            set
            {
                this._AllowDifferentSender = value;
                NotifyPropertyChanged("AllowDifferentSender");
            }
        }

        [Display(Name = "RemoveSpecialSign", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool RemoveSpecialSign
        {
            get { return _RemoveSpecialSign; }
            set
            {
                _RemoveSpecialSign = value;
                NotifyPropertyChanged("RemoveSpecialSign");
            }
        }
        /// <summary>
        /// Providor and SenderProvidor are spelled as in the enum list and resource keys. The
        /// getter and setter use the same index mapping as Language, without the null guard.
        /// </summary>
        [Display(Name = "Providor", ResourceType = typeof(DebtorEmailSetupClientText))]
        [AppEnum(EnumName = "SenderProvidor")]
        public string Providor
        {
            get { return AppEnums.SenderProvidor.ToString((int)_Providor); }
            set
            {
                _Providor = (SenderProvidor)AppEnums.SenderProvidor.IndexOf(value);
                NotifyPropertyChanged("Providor");
            }
        }

        /// <summary>
        /// ForeignKey ties the value to CompanySMTP records. The property holds only the key
        /// string, not the referenced object.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(CompanySMTP))]
        [Display(Name = "CompanySMTP", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string CompanySMTP
        {
            get { return _companySMTP; }
            set
            {
                _companySMTP = value;
                NotifyPropertyChanged("CompanySMTP");
            }
        }
        /// <summary>
        /// The new keyword hides any same-named member of the base record. This class lists
        /// INotifyPropertyChanged itself, so the interface resolves to this event, and handlers
        /// attached through a base-typed reference are not called by the setters here.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected new void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call does nothing, not even creating the
            // event args.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }


    [ClientTable(LabelKey = "Messages")]
    public partial class DebtorMessagesClient : DebtorMessage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Name and MessageType form this message record's key, mirroring Name and EmailType on the
        /// setup class.
        /// </summary>
        [Display(Name = "Name", ResourceType = typeof(DebtorEmailSetupClientText))]
        [Required]
        [Key]
        public string Name
        {
            get { return _Name; }
            set
            {
                this._Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Stored as Text but labelled with the Body resource, the same label the setup class uses
        /// for its Body.
        /// </summary>
        [Display(Name = "Body", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string Text
        {
            get { return _Text; }
            set
            {
                this._Text = value;
                NotifyPropertyChanged("Text");
            }
        }

        [Display(Name = "Language", ResourceType = typeof(DebtorEmailSetupClientText))]
        [AppEnum(EnumName = "Language")]
        public string Language
        {
            get { return AppEnums.Language.ToString((int)_Language); }
            set
            {
                if (value == null)
                    return;
                _Language = (Language)AppEnums.Language.IndexOf(value);
                NotifyPropertyChanged("Language");
            }
        }

        /// <summary>
        /// Uses the same DebtorEmailType list and index mapping as EmailType on the setup class, so
        /// messages and setups are classified by the same values.
        /// </summary>
        [Display(Name = "MessageType", ResourceType = typeof(DebtorEmailSetupClientText))]
        [AppEnum(EnumName = "DebtorEmailType")]
        [Key]
        public string MessageType
        {
            get { return AppEnums.DebtorEmailType.ToString((int)_MessageType); }
            set
            {
                _MessageType = (DebtorEmailType)AppEnums.DebtorEmailType.IndexOf(value);
                NotifyPropertyChanged("MessageType");
            }
        }

        [Display(Name = "IsDefault", ResourceType = typeof(DebtorEmailSetupClientText))]
        public bool Default
        {
            get { return _Default; }
            set
            {
                this._Default = value;
                NotifyPropertyChanged("Default");
            }
        }

        /// <summary>
        /// Hides the base member the same way as in DebtorEmailSetupClient, with the same effect on
        /// subscribers.
        /// </summary>
        public new event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected new void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
