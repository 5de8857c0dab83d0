using System;
using Torlatec.API.GeneralLedger;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.API.DebtorCreditor
{
    /// <summary>
    /// The client types an invoice reply is read as; handed to the reader in clientParm.
    /// </summary>
    public class InvoiceTypes
    {
        public Type DCInvoiceType;
        public Type InvTransType;
    }

    /// <summary>
    /// Reply of an invoice posting: the ledger result (errors, journal, invoice number, or the
    /// simulated GL transactions when the reader's type is set), then, when a flag byte is set, the
    /// invoice header and its inventory lines, read as the classes of the reader's InvoiceTypes.
    /// </summary>
    public class InvoicePostingResult : TorlatecStreamableEntity
    {
        public PostingResult ledgerRes = new PostingResult();
        public DCInvoice Header;
        public InvTrans[] Lines;

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 120; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            ledgerRes.saveFields(w, 2);
            if (Header != null)
            {
                w.writeByte(1);
                w.ToStream(Header);
                w.ToStream(Lines ?? Array.Empty<InvTrans>(), false);
            }
            else
                w.writeByte(0);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            ledgerRes.loadFields(r, 2);
            if (r.readBoolean())
            {
                var types = r.clientParm as InvoiceTypes;
                Header = (DCInvoice)r.ToObject(types?.DCInvoiceType ?? typeof(DebtorInvoice));
                Lines = (InvTrans[])r.ToArray(types?.InvTransType ?? typeof(InvTrans));
            }
        }
    }
}
