/*
 * Supplies the localized label texts that the Display attributes of the table-definition clients
 * (fields, headers, shares and properties) resolve by name. Each static getter calls
 * Localization.lookup on every read, so the current language is used at display time. Most keys
 * equal the property name, but some do not, so renaming a key must follow the string and not the
 * property.
 */
using System;

namespace Torlatec.ClientTools.DataModel
{
    public class TableFieldsText
    {
        public static string Name { get { return Localization.lookup("Name"); } }
        public static string Prompt { get { return Localization.lookup("Prompt"); } }
        public static string Type { get { return Localization.lookup("Type"); } }
        public static string Format { get { return Localization.lookup("Format"); } }
        public static string Delete { get { return Localization.lookup("Delete"); } }
        public static string Mandatory { get { return Localization.lookup("Mandatory"); } }
        public static string Hide { get { return Localization.lookup("Hide"); } }
        public static string FieldNumber { get { return Localization.lookup("FieldNumber"); } }
        public static string GroupName { get { return Localization.lookup("GroupName"); } }
        public static string ReadOnly { get { return Localization.lookup("ReadOnly"); } }
        /// <summary>
        /// IsSelected looks up "Select", RefTable looks up "Reference" and Multiline looks up
        /// "MultiLine", so each differs from its property name.
        /// </summary>
        public static string IsSelected { get { return Localization.lookup("Select"); } }
        public static string Index { get { return Localization.lookup("Index"); } }
        public static string RefTable { get { return Localization.lookup("Reference"); } }
        public static string Script { get { return Localization.lookup("Script"); } }
        public static string Multiline { get { return Localization.lookup("MultiLine"); } }
        public static string OnPropertyChange { get { return Localization.lookup("OnPropertyChange"); } }
        public static string OnlyRunOnPropertyChange { get { return Localization.lookup("OnlyRunOnPropertyChange"); } }
        public static string Length { get { return Localization.lookup("Length"); } }
        public static string TableNo { get { return Localization.lookup("TableNo"); } }
        public static string Property { get { return Localization.lookup("Property"); } }
        public static string Value { get { return Localization.lookup("Value"); } }
        public static string ShowInDropdown { get { return Localization.lookup("ShowInDropdown"); } }
        public static string IsCSharp { get { return Localization.lookup("IsCSharp"); } }
        public static string BlockedOnEdit { get { return Localization.lookup("BlockedOnEdit"); } }
        public static string Width { get { return Localization.lookup("Width"); } }
        public static string RemoveCheckmarkInHeader { get { return Localization.lookup("RemoveCheckmarkInHeader"); } }
        public static string Math { get { return Localization.lookup("Math"); } }
        public static string MultiSelection { get { return Localization.lookup("MultiSelection"); } }
        public static string Trigger { get { return Localization.lookup("Trigger"); } }
        /// <summary>
        /// The Order label comes from the "Fieldsetting" key and not from an "Order" key.
        /// </summary>
        public static string Order { get { return Localization.lookup("Fieldsetting"); } }
        /// <summary>
        /// Built from two lookups. The text for "ViewInOBJ" is used as a composite format string
        /// with the "DataGrid" text as argument {0}, so the translation of "ViewInOBJ" must contain
        /// a {0} placeholder.
        /// </summary>
        public static string ShowInGrid { get { return string.Format(Localization.lookup("ViewInOBJ"), Localization.lookup("DataGrid")); } }
    }
}
