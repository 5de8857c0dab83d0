/*
 * Presents a debtor invoice as a packing note: it keeps every DebtorInvoiceClient member, swaps in
 * its own type code and base entity type, and shows the stored invoice number as PackNoteNumber.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "PackNotes", CanDelete = false, CanUpdate = true, CanInsert = false)]
    public class DebtorDeliveryNoteClient : DebtorInvoiceClient
    {
        public override byte __DCType() { return 8; }
        public override Type BaseEntityType() { return typeof(Torlatec.DataModel.DebtorDeliveryNote); }

        [Display(Name = "PackNoteNumber", ResourceType = typeof(DCInvoiceText))]
        public Int64 PackNoteNumber { get { return _InvoiceNumber; } }
    }
}
