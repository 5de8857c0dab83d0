/*
 * Provides read-only client views of document-send log records for debtors and creditors, along
 * with localized column captions and a comparer that sorts newest first. DCDocSendLogClient maps
 * the base record's underscore fields to display properties. It converts the stored date to local
 * time and turns enum codes into text through AppEnums. The debtor and creditor subclasses add the
 * keyed account and look up the name and the referenced client by that account. __DCType is 1 for
 * the debtor class and 2 for the creditor class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.DataModel;
using static Torlatec.ClientTools.Localization;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Display attributes refer to these properties by property name, and each read calls
    /// Localization.lookup again. Some property names differ from the lookup key they use: Fails
    /// reads "Error", To reads "SentTo", DocNumber reads "DocNum" and LogType reads "Type".
    /// </summary>
    public static class DCDocSendLogClientText
    {
        public static string Created { get { return Localization.lookup("Created"); } }
        public static string Message { get { return Localization.lookup("Message"); } }
        public static string Fails { get { return Localization.lookup("Error"); } }
        public static string To { get { return Localization.lookup("SentTo"); } }
        public static string Server { get { return Localization.lookup("Server"); } }
        public static string DocNumber { get { return Localization.lookup("DocNum"); } }
        public static string Status { get { return Localization.lookup("Status"); } }
        public static string Time { get { return Localization.lookup("Time"); } }
        public static string Debtor { get { return Localization.lookup("Debtor"); } }
        public static string Creditor { get { return Localization.lookup("Creditor"); } }
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string LogType { get { return Localization.lookup("Type"); } }
    }

    public class LogDateSort : System.Collections.IComparer
    {
        /// <summary>
        /// The arguments are swapped on purpose, so later dates sort first: with x dated 1 May and
        /// y dated 3 May, Compare(y, x) is positive and x goes after y. It compares the raw _Date,
        /// not the local-time Date property, and a non-DCDocSendLog argument makes the cast throw.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            return DateTime.Compare(((DCDocSendLog)_y)._Date, ((DCDocSendLog)_x)._Date);
        }
    }
    public class DebtorSendLogClient : DCDocSendLogClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Overrides the base kind marker with 1 here and 2 in CreditorSendLogClient, so each
        /// subclass reports which kind of account it holds.
        /// </summary>
        override public byte __DCType() { return 1; }
        public override Type BaseEntityType() { return typeof(DebtorSendLog); }

        /// <summary>
        /// Read-only key over the same stored _DCAccount that DCAccount exposes, declared here as a
        /// foreign key into Debtor.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Debtor))]
        [Display(Name = "Debtor", ResourceType = typeof(DCDocSendLogClientText))]
        [Key]
        public string Account { get { return _DCAccount; } }

        [Display(Name = "Name", ResourceType = typeof(DCDocSendLogClientText))]
        [NoSQL]
        public string Name
        {
            get
            {
                // Calculated on every read from the company and account, because the name is not
                // kept on the log record.
                return ClientHelper.GetName(_CompanyId, typeof(Debtor), _DCAccount);
            }
        }
        [Reporting]
        public DebtorClient Debtor
        {
            get
            {
                // Resolves the full debtor client for reports by the same company and account
                // pair.
                return ClientHelper.GetRefClient<DebtorClient>(_CompanyId, typeof(Debtor), _DCAccount);
            }
        }
    }
    public class CreditorSendLogClient : DCDocSendLogClient, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        override public byte __DCType() { return 2; }
        public override Type BaseEntityType() { return typeof(CreditorSendLog); }
        /// <summary>
        /// Mirrors the debtor class, with the stored account declared as a foreign key into
        /// Creditor.
        /// </summary>
        [ForeignKey(ForeignKeyTable = typeof(Creditor))]
        [Display(Name = "Creditor", ResourceType = typeof(DCDocSendLogClientText))]
        [Key]
        public string Account { get { return _DCAccount; } }
        [Display(Name = "Name", ResourceType = typeof(DCDocSendLogClientText))]
        [NoSQL]
        public string Name
        {
            get
            {
                return ClientHelper.GetName(_CompanyId, typeof(Creditor), _DCAccount);
            }
        }
        [Reporting]
        public CreditorClient Creditor
        {
            get
            {
                return ClientHelper.GetRefClient<CreditorClient>(_CompanyId, typeof(Creditor), _DCAccount);
            }
        }
    }
    /// <summary>
    /// All properties are getters over base fields, so nothing here raises PropertyChanged unless
    /// NotifyPropertyChanged is called explicitly.
    /// </summary>
    public abstract class DCDocSendLogClient : DCDocSendLog, INotifyPropertyChanged
    {
        [Display(Name = "Time", ResourceType = typeof(DCDocSendLogClientText))]
        [Key]
        public DateTime Date { get { return _Date.ToLocalTime(); } }

        [Display(Name = "UserId", ResourceType = typeof(UserDocsClientText))]
        public int UserId { get { return _Uid; } }

        [StringLength(1000)]
        [Display(Name = "Message", ResourceType = typeof(DCDocSendLogClientText))]
        public string Message { get { return _Message; } }

        [Display(Name = "To", ResourceType = typeof(DCDocSendLogClientText))]
        public string To { get { return _To; } }
        
        [Display(Name = "Bcc", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string Bcc { get { return _BCC; } }
        
        [Display(Name = "CC", ResourceType = typeof(DebtorEmailSetupClientText))]
        public string Cc { get { return _CC; } }
        
        [Display(Name = "Server", ResourceType = typeof(DCDocSendLogClientText))]
        public string Server { get { return _Server; } }
        
        [Display(Name = "DCAccount", ResourceType = typeof(GLDailyJournalText))]
        public string DCAccount { get { return _DCAccount; } }

        [Display(Name = "AccountType", ResourceType = typeof(GLDailyJournalText))]
        [AppEnum(EnumName = "DebtorCreditor")]
        public string DCType { get { return AppEnums.DebtorCreditor.ToString((int)_DCType); } }
        
        [Display(Name = "DocNumber", ResourceType = typeof(DCDocSendLogClientText))]
        public long DocNumber{ get { return _DocNumber; } }
        
        [Display(Name = "DocumentUseFor", ResourceType = typeof(CompanyDocumentLayoutText))]
        [AppEnum(EnumName = "CompanyDocLayout", Enumtype = typeof(CompanyDocumentUse))]
        public string DocType { get { return AppEnums.CompanyDocLayout.ToString((int)_DocType); } }

        [Display(Name = "Status", ResourceType = typeof(DCDocSendLogClientText))]
        [AppEnum(EnumName = "DocumentStatus", Enumtype = typeof(DCDocStatus))]
        public string Status { get { return AppEnums.DocumentStatus.ToString((int)_Status); } }
        
        [Display(Name = "LogType", ResourceType = typeof(DCDocSendLogClientText))]
        public string LogType{get { return _LogType.ToString(); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, so the check skips raising the event.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
