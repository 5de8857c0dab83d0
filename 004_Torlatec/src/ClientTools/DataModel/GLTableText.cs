/*
 * Supplies the display texts for general ledger table columns. Each static property calls
 * Localization.lookup on every read, so the text follows whatever language is active at that
 * moment. The property names are the targets of Display attributes that name this type as their
 * ResourceType. The DataAnnotations lookup finds the text by property name, so renaming a property
 * here breaks every attribute that points to the old name. Several properties use a lookup key
 * that differs from the property name. A few build their text from two looked-up words.
 */
using Torlatec.ClientTools.Util;
using Torlatec.API.Service;
using Torlatec.DataModel;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.API.System;

namespace Torlatec.ClientTools.DataModel
{
    public class GLTableText
    {
        /// <summary>
        /// The label Account uses the key "AccountNumber" and Name uses "AccountName", so the
        /// property name and the lookup key cannot be swapped for each other.
        /// </summary>
        public static string Account { get { return Localization.lookup("AccountNumber"); } }
        public static string DAccount { get { return Localization.lookup("DAccount"); } }
        public static string CAccount { get { return Localization.lookup("CAccount"); } }
        public static string Name { get { return Localization.lookup("AccountName"); } }
        public static string AccountType { get { return Localization.lookup("AccountType"); } }
        public static string DimUsed { get { return Localization.lookup("Dimensions"); } }
        public static string Sum { get { return Localization.lookup("Sum"); } }
        public static string Vat { get { return Localization.lookup("Vat"); } }
        public static string BlockedInJournal { get { return Localization.lookup("BlockedInJournal"); } }
        public static string PageBreak { get { return Localization.lookup("PageBreak"); } }
        public static string Blocked { get { return Localization.lookup("Blocked"); } }
        public static string MandatoryTax { get { return Localization.lookup("MandatoryTax"); } }
        public static string SystemAccount { get { return Localization.lookup("SystemAccount"); } }
        public static string Percentage { get { return Localization.lookup("Percentage"); } }
        public static string CalculationExpression { get { return Localization.lookup("CalculationExpression"); } }
        /// <summary>
        /// SaveTotal is shown with the "SaveIn" text.
        /// </summary>
        public static string SaveTotal { get { return Localization.lookup("SaveIn"); } }
        /// <summary>
        /// HideInBalance in GLAccountClient refers to this property by the name "Hide".
        /// </summary>
        public static string Hide { get { return Localization.lookup("Hide"); } }
        public static string CurBalance { get { return Localization.lookup("CurBalance"); } }
        public static string NewBalance { get { return Localization.lookup("NewBalance"); } }
        public static string Change { get { return Localization.lookup("Change"); } }
        public static string LastPeriod { get { return Localization.lookup("LastPeriod"); } }
        /// <summary>
        /// PrimoAccount uses the shorter "Primo" key.
        /// </summary>
        public static string PrimoAccount { get { return Localization.lookup("Primo"); } }
        public static string ExternalNo { get { return Localization.lookup("ExternalAccountNumber"); } }
        public static string ExternalName { get { return Localization.lookup("ExternalName"); } }
        public static string MandatoryCategory { get { return Localization.lookup("MandatoryCategory"); } }
        /// <summary>
        /// IsReconciled uses the key "Reconciled". The Reconciled column of GLAccountClient takes
        /// its label from GLDailyJournalText instead of this property.
        /// </summary>
        public static string IsReconciled { get { return Localization.lookup("Reconciled"); } }
        public static string DATEVAuto { get { return Localization.lookup("DATEVAuto"); } }

        public static string ThisYear { get { return Localization.lookup("ThisYear"); } }
        /// <summary>
        /// Joins two looked-up words with a space: the text for "Debit" followed by the text for
        /// "ThisYear". CThisYear, DPrevYear and CPrevYear follow the same pattern.
        /// </summary>
        public static string DThisYear { get { return string.Format("{0} {1}", Localization.lookup("Debit"), Localization.lookup("ThisYear")); } }
        public static string CThisYear { get { return string.Format("{0} {1}", Localization.lookup("Credit"), Localization.lookup("ThisYear")); } }
        public static string PrevYear { get { return Localization.lookup("PrevYear"); } }
        /// <summary>
        /// The previous-year debit and credit labels combine "Debit" or "Credit" with the
        /// "PrevYear" text.
        /// </summary>
        public static string DPrevYear { get { return string.Format("{0} {1}", Localization.lookup("Debit"), Localization.lookup("PrevYear")); } }
        public static string CPrevYear { get { return string.Format("{0} {1}", Localization.lookup("Credit"), Localization.lookup("PrevYear")); } }
        public static string Total { get { return Localization.lookup("Total"); } }
        public static string DebetCreditPref { get { return Localization.lookup("DebetCreditPref"); } }
        public static string StandardAccount { get { return Localization.lookup("StandardAccount"); } }
        public static string CurBalanceCur { get { return Localization.lookup("CurBalanceCur"); } }
        public static string ConsolidationAccount { get { return Localization.lookup("ConsolidationAccount"); } }
        /// <summary>
        /// The label BankConnect2Journal uses a lookup key identical to its property name, as most
        /// labels here do.
        /// </summary>
        public static string BankConnect2Journal { get { return Localization.lookup("BankConnect2Journal"); } }
    }
}
