/*
 * Supplies localized captions for user settings fields. Each static property resolves its resource
 * key on every read, so no state is kept and the captions follow whatever Localization returns at
 * that moment.
 */
using System.ComponentModel;
using Torlatec.ClientTools;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Several properties read a key that differs from their own name, so search by key, not by
    /// property name, when a caption shows wrong text.
    /// </summary>
    public class UserClientText
    {
        public static string UserId { get { return Localization.lookup("UserId"); } }
        public static string PartnerId { get { return Localization.lookup("PartnerId"); } }
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string LoginId { get { return Localization.lookup("LoginId"); } }
        public static string Email { get { return Localization.lookup("Email"); } }
        /// <summary>
        /// Status reads the UserStatus key, and Created below reads UserCreated.
        /// </summary>
        public static string Status { get { return Localization.lookup("UserStatus"); } }
        /// <summary>
        /// Role, Name and the other single-word captions use a key equal to their property name.
        /// </summary>
        public static string Role { get { return Localization.lookup("Role"); } }
        public static string Created { get { return Localization.lookup("UserCreated"); } }
        /// <summary>
        /// Nationality reads NationalityKey, and Phone below reads PhoneNo.
        /// </summary>
        public static string Nationality { get { return Localization.lookup("NationalityKey"); } }
        public static string CountryCode { get { return Localization.lookup("CountryCode"); } }
        public static string Phone { get { return Localization.lookup("PhoneNo"); } }
        public static string Language { get { return Localization.lookup("Language"); } }
        public static string Theme { get { return Localization.lookup("Theme"); } }
        public static string AutoDropDown { get { return Localization.lookup("AutoDropDown"); } }
        public static string Contact { get { return Localization.lookup("Contact"); } }
        public static string Description { get { return Localization.lookup("Description"); } }
        public static string ClosePageOnEsc { get { return Localization.lookup("ClosePageOnEsc"); } }
        public static string MultiplyLogin { get { return Localization.lookup("MultiplyLogin"); } }
        /// <summary>
        /// Joins two separately translated words with a space in a fixed order, so the word order
        /// is the same in every language. DefaultPrinter, DefaultPath, AppDocPath and ConfirmDelete
        /// are built the same way.
        /// </summary>
        public static string OperationName { get { return Localization.lookup("Operation") + " " + Localization.lookup("Name"); } }
        public static string Company { get { return Localization.lookup("Company"); } }
        public static string BelongsTo { get { return Localization.lookup("BelongsTo"); } }
        /// <summary>
        /// The caption comes from the FormulaCalculation key.
        /// </summary>
        public static string AllowMathExpression { get { return Localization.lookup("FormulaCalculation"); } }
        public static string CreatedBy { get { return Localization.lookup("CreatedBy"); } }
        public static string UpdatedBy { get { return Localization.lookup("UpdatedBy"); } }
        public static string ShowOnWeb { get { return Localization.lookup("ShowOnWeb"); } }
        public static string AutoSave { get { return Localization.lookup("AutoSave"); } }
        public static string ServerUser { get { return Localization.lookup("ServerUser"); } }
        /// <summary>
        /// ColumnFilter reads FilterByField, and Category below reads CategoryGrouping.
        /// </summary>
        public static string ColumnFilter { get { return Localization.lookup("FilterByField"); } }
        public static string Delay { get { return Localization.lookup("Delay"); } }
        public static string Delayed { get { return Localization.lookup("Delayed"); } }
        public static string UnlimitedSpeed { get { return Localization.lookup("UnlimitedSpeed"); } }
        public static string UserType { get { return Localization.lookup("UserType"); } }
        public static string Category { get { return Localization.lookup("CategoryGrouping"); } }
        public static string DefaultCompany { get { return Localization.lookup("DefaultCompany"); } }
        public static string DefaultPrinter { get { return Localization.lookup("Default") + " " + Localization.lookup("Printer"); } }
        public static string DefaultPath { get { return Localization.lookup("Default") + " " + Localization.lookup("Path"); } }
        public static string AppDocPath { get { return Localization.lookup("Document") + " " + Localization.lookup("Path"); } }
        public static string ShowGridLines { get { return Localization.lookup("ShowGridLines"); } }
        public static string ConfirmDelete { get { return Localization.lookup("Delete") + " " + Localization.lookup("Confirmation"); } }
        public static string UseDefaultBrowser { get { return Localization.lookup("UseDefaultBrowser"); } }
        /// <summary>
        /// Uses the Sendinvoicebyemail key, spelled exactly as the lookup expects it.
        /// </summary>
        public static string SendInvoice { get { return Localization.lookup("Sendinvoicebyemail"); } }
    }

}
