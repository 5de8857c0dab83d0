/*
 * Sorts debtor and creditor invoices newest first, supplies localized column titles through static
 * properties that Display attributes look up by name, and shows a creditor pack note as a creditor
 * invoice row. The comparer and the text class share no state. Each title is looked up in
 * Localization every time it is read, so a language change shows up without any rebuilding.
 */
using Torlatec.API.DebtorCreditor;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.DataModel;
using Torlatec.ClientTools.Util;
using System.Collections.Generic;
using System.Collections;
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.Controls;
using Torlatec.API.Service;

namespace Torlatec.ClientTools.DataModel
{
    public class DCInvoiceSort : IComparer
    {
        /// <summary>
        /// Sorts in descending order: newest date first, then higher invoice number, then higher
        /// order number. Both arguments must be DCInvoice or the cast throws. Example: x dated 1
        /// March and y dated 5 March give DateTime.Compare(y, x) &gt; 0, so x sorts after y.
        /// </summary>
        public int Compare(object _x, object _y)
        {
            DCInvoice x = (DCInvoice)_x, y = (DCInvoice)_y;
            int result = DateTime.Compare(y._Date, x._Date);
            if (result == 0)
            {
                // The long difference is reduced to its sign instead of being cast to int, because
                // a cast could drop the high bits and flip the sign when the numbers are far
                // apart.
                long t = y._InvoiceNumber - x._InvoiceNumber;
                if (t > 0)
                    return 1;
                else if (t < 0)
                    return -1;
                // Reached only when the date and the invoice number are equal; the order number
                // then decides.
                return y._OrderNumber - x._OrderNumber;
            }
            else
                return result;
        }
    }

    /// <summary>
    /// A Display attribute with ResourceType names a public static property here and reads it at
    /// runtime, so the property name, not the lookup key, is what it matches. Some titles share a
    /// key: Margin and DB both read "DB", MarginRatio and DG read "DG", VatTotal reads "VatAmount".
    /// The numbered variants add " 2" or " 3" to the base text.
    /// </summary>
    public class DCInvoiceText
    {
        public static string VatAmount { get { return Localization.lookup("VatAmount"); } }
        public static string NetAmount { get { return Localization.lookup("NetAmount"); } }
        public static string LineAmount { get { return Localization.lookup("LineAmount"); } }
        public static string InvoiceNumber { get { return Localization.lookup("InvoiceNumber"); } }
        public static string Voucher { get { return Localization.lookup("Voucher"); } }
        public static string EndDiscount { get { return Localization.lookup("EndDiscount"); } }
        public static string DB { get { return Localization.lookup("DB"); } }
        public static string Margin { get { return Localization.lookup("DB"); } }
        public static string DG { get { return Localization.lookup("DG"); } }
        public static string MarginRatio { get { return Localization.lookup("DG"); } }
        public static string Vat2 { get { return Localization.lookup("Vat") + " 2"; } }
        public static string Vat3 { get { return Localization.lookup("Vat") + " 3"; } }
        public static string VatPct { get { return Localization.lookup("VatPct"); } }
        public static string VatPct2 { get { return Localization.lookup("VatPct") + " 2"; } }
        public static string VatPct3 { get { return Localization.lookup("VatPct") + " 3"; } }
        public static string VatTotal { get { return Localization.lookup("VatAmount"); } }
        public static string VatTotal2 { get { return Localization.lookup("VatAmount") + " 2"; } }
        public static string VatTotal3 { get { return Localization.lookup("VatAmount") + " 3"; } }

        public static string FIKCode { get { return Localization.lookup("FIKCode"); } }
        public static string SendTime { get { return Localization.lookup("EMailSent"); } }
        public static string OIOSent { get { return Localization.lookup("OIOSent"); } }
        public static string DateSent { get { return Localization.lookup("DateSent"); } }
        public static string Deleted { get { return Localization.lookup("Deleted"); } }
        public static string OrderCreated { get { return Localization.lookup("Created"); } }
        public static string Imported { get { return Localization.lookup("Imported"); } }
        public static string StockUpdate { get { return Localization.lookup("StockUpdate"); } }
        public static string Simulation { get { return Localization.lookup("Simulation"); } }
        public static string ExchangeRate { get { return Localization.lookup("ExchangeRate"); } }
        public static string Symbol { get { return Localization.lookup("Symbol"); } }
        public static string PackNoteNumber { get { return Localization.lookup("PackNoteNumber"); } }
        public static string AmountLocalCur { get { return Localization.lookup("AmountLocalCur"); } }
        public static string ShipmentText { get { return Localization.ConcatParenthesis(Localization.lookup("Shipment"), Localization.lookup("Name")); } }
        public static string DeliveryTermText { get { return Localization.ConcatParenthesis(Localization.lookup("DeliveryTerm"), Localization.lookup("Name")); } }
        public static string MobilePayLink { get { return Localization.lookup("MobilePayLink"); } }

        public static string ErrorEmail { get { return Localization.lookup("ErrorEmail"); } }
        public static string ErrorOIO { get { return Localization.lookup("ErrorOIO"); } }
    }

    /// <summary>
    /// Grids may update pack notes but may not insert or delete them.
    /// </summary>
    [ClientTable(LabelKey = "CreditorPackNote", CanDelete = false, CanUpdate = true, CanInsert = false)]
    public class CreditorDeliveryNoteClient : CreditorInvoiceClient
    {
        /// <summary>
        /// Tags the row as a pack note, value 9 in AppEnums.DocumentType. BaseEntityType names
        /// CreditorDeliveryNote as the entity behind the row in place of the invoice type.
        /// </summary>
        public override byte __DCType() { return (byte)AppEnums.DocumentType.PackNote; }
        public override Type BaseEntityType() { return typeof(CreditorDeliveryNote); }

        /// <summary>
        /// A pack note keeps its number in the invoice number field. Both properties are read-only
        /// views of that number and of its text, shown under the pack note title.
        /// </summary>
        [Display(Name = "PackNoteNumber", ResourceType = typeof(DCInvoiceText))]
        public long PackNoteNumber { get { return _InvoiceNumber; } }

        [Display(Name = "PackNoteNumber", ResourceType = typeof(DCInvoiceText))]
        public string PackNoteAN { get { return InvoiceAN; } }
    }
}
