/*
 * Layout group shared by debtor and creditor setups, holding bank details plus document, report
 * and email names. saveFields serializes these into a separate buffer, stores the bytes in _Data,
 * and then lets CompanyGroup.saveFields write the row header with that blob. loadFields reverses
 * the process: the base load runs first so that _Data is filled, and then the blob is parsed.
 * Which fields are stored depends on __SetupType: 1 stores the sales document fields, and 2 stores
 * the purchase fields, but only from version 5. A setup byte inside each branch tells how many
 * optional field groups follow. SetCompanyBank copies the bank details onto a Company.
 */
using Torlatec.Common;
using Torlatec.Common.Attributes;

namespace Torlatec.DataModel
{
    public class DCLayoutGroup : CompanyGroup
    {
        /// <summary>
        /// Bank fields are saved first, except _BankName, which goes into a trailer only from
        /// version 8.
        /// </summary>
        public string _NationalBank;
        public string _BankName;
        public string _SWIFT;
        public string _IBAN;
        public string _FIK;

        public string _Invoice;
        public string _Creditnote;
        public string _Packnote;
        public string _OrderConfirmation;
        public string _Offer;

        public string _InvoiceRep;
        public string _CreditnoteRep;
        public string _PacknoteRep;
        public string _OrderConfirmationRep;
        public string _OfferRep;
        public string _StatementRep;
        public string _StatementCurRep;
        public string _CollectionRep;
        public string _InterestNoteRep;
        public string _InterestNoteCurRep;
        public string _CollectionCurRep;
        public string _PickingListRep;

        public string _InvoiceEmail;
        public string _CreditnoteEmail;
        public string _PacknoteEmail;
        public string _OrderConfirmationEmail;
        public string _OfferEmail;
        public string _StatementEmail;
        public string _StatementCurEmail;
        public string _CollectionEmail;
        public string _InterestNoteEmail;

        public string _PurchaseOrderRep;
        public string _PurchaseRequisitionRep;
        public string _PurchasePacknoteRep;
        public string _PurchaseRequestRep;
        public string _PurchaseInvoiceRep;
        public string _PurchaseCreditnoteRep;

        public string _PurchaseOrderEmail;
        public string _PurchaseRequisitionEmail;
        public string _PurchasePacknoteEmail;
        public string _PurchaseRequestEmail;
        public string _PurchaseInvoiceEmail;
        public string _PurchaseCreditnoteEmail;

        public string _PhotoAttachmentGroup;

        /// <summary>
        /// Builds the payload in a separate writer tied to the company, stores its bytes in _Data,
        /// and only then calls base.saveFields, which writes the row header followed by that blob;
        /// calling the base first would save the previous payload.
        /// </summary>
        public override void saveFields(CustomWriter wOrg, int SaveVersion)
        {
            var w = StreamingManagerReuse.Create(wOrg.CompanyId);
            Streaming.writeString(_NationalBank, w);
            Streaming.writeString(_SWIFT, w);
            Streaming.writeString(_IBAN, w);
            Streaming.writeString(_FIK, w);
            var SetupType = __SetupType();
            // Setup type 1 (debtor groups) writes the sales document names and report names; the
            // statement, collection and interest note reports follow from version 2.
            if (SetupType == 1)
            {
                Streaming.writeString(_Invoice, w);
                Streaming.writeString(_Creditnote, w);
                Streaming.writeString(_Packnote, w);
                Streaming.writeString(_OrderConfirmation, w);
                Streaming.writeString(_Offer, w);
                Streaming.writeString(_InvoiceRep, w);
                Streaming.writeString(_CreditnoteRep, w);
                Streaming.writeString(_PacknoteRep, w);
                Streaming.writeString(_OrderConfirmationRep, w);
                Streaming.writeString(_OfferRep, w);

                if (SaveVersion >= 2)
                {
                    Streaming.writeString(_StatementRep, w);
                    Streaming.writeString(_CollectionRep, w);
                    Streaming.writeString(_InterestNoteRep, w);
                    Streaming.writeString(_StatementCurRep, w);
                }

                if (SaveVersion >= 3)
                {
                    // The setup byte is the lowest level that covers the data. Version 7 or later
                    // with a picking list gives 4, version 6 or later otherwise gives 3, and
                    // versions 3 to 5 give 2. For example, version 8 with _PickingListRep null
                    // writes 3 and skips the picking list.
                    byte setup;
                    if (SaveVersion >= 7 && _PickingListRep != null)
                        setup = 4;
                    else if (SaveVersion >= 6)
                        setup = 3;
                    else
                        setup = 2;

                    w.write(setup);

                    Streaming.writeString(_InvoiceEmail, w);
                    Streaming.writeString(_CreditnoteEmail, w);
                    Streaming.writeString(_PacknoteEmail, w);
                    Streaming.writeString(_OrderConfirmationEmail, w);
                    Streaming.writeString(_OfferEmail, w);
                    Streaming.writeString(_StatementEmail, w);
                    Streaming.writeString(_CollectionEmail, w);
                    Streaming.writeString(_InterestNoteEmail, w);
                    Streaming.writeString(_StatementCurEmail, w);
                    // Written for every setup value produced here; the loader reads it only when
                    // setup is at least 2, which this branch always satisfies.
                    Streaming.writeString(_PhotoAttachmentGroup, w);

                    if (setup >= 3)
                    {
                        Streaming.writeString(_InterestNoteCurRep, w);
                        Streaming.writeString(_CollectionCurRep, w);
                    }
                    if (setup >= 4)
                    {
                        Streaming.writeString(_PickingListRep, w);
                    }
                }
            }
            else if (SetupType == 2 && SaveVersion >= 5)
            {
                // Creditor data exists only from version 5. Setup is 4 from version 9 when any of
                // the three newest fields is non-null, 3 from version 6 when _PurchaseInvoiceRep
                // is set, and otherwise 1. For example, version 9 with only
                // _PurchaseCreditnoteEmail set gives 4, so _PurchaseInvoiceRep is written too,
                // possibly as null.
                byte setup;
                if (SaveVersion >= 9 && (_PurchaseCreditnoteRep != null || _PurchaseInvoiceEmail != null || _PurchaseCreditnoteEmail != null))
                    setup = 4;
                else if (SaveVersion >= 6 && _PurchaseInvoiceRep != null)
                    setup = 3;
                else
                    setup = 1;

                w.write(setup);
                Streaming.writeString(_PurchaseOrderRep, w);
                Streaming.writeString(_PurchaseRequisitionRep, w);
                Streaming.writeString(_PurchasePacknoteRep, w);
                Streaming.writeString(_PurchaseRequestRep, w);
                Streaming.writeString(_PurchaseOrderEmail, w);
                Streaming.writeString(_PurchaseRequisitionEmail, w);
                Streaming.writeString(_PurchasePacknoteEmail, w);
                Streaming.writeString(_PurchaseRequestEmail, w);
                if (setup >= 3)
                {
                    Streaming.writeString(_PurchaseInvoiceRep, w);
                }

                if (setup >= 4)
                {
                    Streaming.writeString(_PurchaseCreditnoteRep, w);
                    Streaming.writeString(_PurchaseInvoiceEmail, w);
                    Streaming.writeString(_PurchaseCreditnoteEmail, w);
                }
            }
            if (SaveVersion >= 8)
            {
                // Trailer marker 1 tells the loader that a bank name follows; the loader skips the
                // name when it reads 0.
                w.write((byte)1);
                Streaming.writeString(_BankName, w);
            }
            w.writeByte0();
            _Data = w.ToByteArrayAndExit(0);
            base.saveFields(wOrg, SaveVersion);
        }


        public override void loadFields(CustomReader rOrg, int SavedWithVersion)
        {
            // The base load must run first, since it fills _Data, which is then parsed in exactly
            // the order saveFields wrote it.
            base.loadFields(rOrg, SavedWithVersion);
            var r = StreamingManagerReuse.Create(_Data, rOrg.CompanyId);

            _NationalBank = r.readString();
            _SWIFT = r.readString();
            _IBAN = r.readString();
            _FIK = r.readString();
            var SetupType = __SetupType();
            if (SetupType == 1)
            {
                _Invoice = r.readString();
                _Creditnote = r.readString();
                _Packnote = r.readString();
                _OrderConfirmation = r.readString();
                _Offer = r.readString();
                _InvoiceRep = r.readString();
                _CreditnoteRep = r.readString();
                _PacknoteRep = r.readString();
                _OrderConfirmationRep = r.readString();
                _OfferRep = r.readString();
                if (SavedWithVersion >= 2)
                {
                    _StatementRep = r.readString();
                    _CollectionRep = r.readString();
                    _InterestNoteRep = r.readString();
                    _StatementCurRep = r.readString();
                }

                // Below version 3, saveFields wrote no setup byte at this point, and the
                // SavedWithVersion check keeps the email block from being read in that case.
                var setup = r.readByte();
                if (setup >= 1 && SavedWithVersion >= 3)
                {
                    _InvoiceEmail = r.readString();
                    _CreditnoteEmail = r.readString();
                    _PacknoteEmail = r.readString();
                    _OrderConfirmationEmail = r.readString();
                    _OfferEmail = r.readString();
                    _StatementEmail = r.readString();
                    _CollectionEmail = r.readString();
                    _InterestNoteEmail = r.readString();
                    _StatementCurEmail = r.readString();
                    if (setup >= 2)
                    {
                        _PhotoAttachmentGroup = r.readString();
                    }

                    if (setup >= 3)
                    {
                        _InterestNoteCurRep = r.readString();
                        _CollectionCurRep = r.readString();
                    }
                    if (setup >= 4)
                    {
                        _PickingListRep = r.readString();
                    }
                }
            }
            else if (SetupType == 2 && SavedWithVersion >= 5)
            {
                // Setup 1 carries only the eight order, requisition, packnote and request fields;
                // 3 adds the purchase invoice report, and 4 adds the credit note report and both
                // emails.
                var setup = r.readByte();
                _PurchaseOrderRep = r.readString();
                _PurchaseRequisitionRep = r.readString();
                _PurchasePacknoteRep = r.readString();
                _PurchaseRequestRep = r.readString();
                _PurchaseOrderEmail = r.readString();
                _PurchaseRequisitionEmail = r.readString();
                _PurchasePacknoteEmail = r.readString();
                _PurchaseRequestEmail = r.readString();
                if (setup >= 3)
                {
                    _PurchaseInvoiceRep = r.readString();
                }

                if (setup >= 4)
                {
                    _PurchaseCreditnoteRep = r.readString();
                    _PurchaseInvoiceEmail = r.readString();
                    _PurchaseCreditnoteEmail = r.readString();
                }
            }
            if (SavedWithVersion >= 8)
            {
                // Marker byte from the version 8 trailer; a 0 leaves _BankName as it was.
                var setup = r.readByte();
                if (setup >= 1)
                    _BankName = r.readString();
            }
            // The reader obtained from StreamingManagerReuse is released once the last field has
            // been read.
            r.Release();
        }

        /// <summary>
        /// Copies only non-null bank fields onto the company, so a null in the group keeps the
        /// company's own value, while an empty string overwrites it.
        /// </summary>
        public void SetCompanyBank(Company Comp)
        {
            if (_FIK != null)
                Comp._FIK = _FIK;
            if (_SWIFT != null)
                Comp._SWIFT = _SWIFT;
            if (_IBAN != null)
                Comp._IBAN = _IBAN;
            if (_NationalBank != null)
                Comp._NationalBank = _NationalBank;
            if (_BankName != null)
                Comp._BankName = _BankName;
        }
    }
}
