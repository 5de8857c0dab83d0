/*
 * Defines the header and line records a client streams to the API to post ledger entries.
 * GLPostingHeader packs its boolean options into one flag byte and streams its fields in a fixed
 * order. GLPostingLine first builds a bit mask of which optional fields hold data and writes that
 * mask, then writes the always-present fields and only those optional ones whose bit is set.
 * loadFields reads the mask and must walk the same order, so any new field has to be added in both
 * methods at the same position.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;

/* Classes used for sending data to the API */

namespace Torlatec.API.GeneralLedger
{
    public class GLPostingHeader : TorlatecStreamableEntity
    {
        public bool GenerateVoucher;
        /// <summary>
        /// Each setter clears its bit and then sets it from the value; for example, _Flags 5 with
        /// NoDateSum set to true becomes (5 &amp; ~2) | 2 = 7.
        /// </summary>
        public bool OneVoucherForAll { get { return (_Flags & 1) != 0; } set { _Flags = (byte)(_Flags & ~1 | (value ? 1 : 0)); } }
        public bool NoDateSum { get { return (_Flags & 2) != 0; } set { _Flags = (byte)(_Flags & ~2 | (value ? 2 : 0)); } }
        /// <summary>
        /// Shares bit 2 with NoDateSum in the opposite sense: setting one to true sets the other to
        /// false.
        /// </summary>
        public bool DateMustBeZero { get { return (_Flags & 2) == 0; } set { _Flags = (byte)(_Flags & ~2 | (!value ? 2 : 0)); } }
        public bool VoucherMustBeZero { get { return (_Flags & 4) != 0; } set { _Flags = (byte)(_Flags & ~4 | (value ? 4 : 0)); } }
        public bool ThisIsConversion { get { return (_Flags & 8) != 0; } set { _Flags = (byte)(_Flags & ~8 | (value ? 8 : 0)); } }
        public bool UseApproved { get { return (_Flags & 16) != 0; } set { _Flags = (byte)(_Flags & ~16 | (value ? 16 : 0)); } }
        public bool VeryLargeImport { get { return (_Flags & 32) != 0; } set { _Flags = (byte)(_Flags & ~32 | (value ? 32 : 0)); } }
        public bool NewVoucherPerLine { get { return (_Flags & 64) != 0; } set { _Flags = (byte)(_Flags & ~64 | (value ? 64 : 0)); } }
        byte _Flags;
        public int FixedVoucherNumber;
        public string Comment;
        public string NumberSerie;
        public string TransType;
        public DateTime Date;

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 115; }

        /// <summary>
        /// Field order here must match loadFields: serie, type, date, voucher switch, flag byte,
        /// comment, fixed voucher number.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(NumberSerie, w);
            Streaming.writeString(TransType, w);
            Streaming.writeSmallDate(Date, w);
            w.write(GenerateVoucher);
            w.write(_Flags);
            Streaming.writeString(Comment, w);
            StreamingManager.writeNum(FixedVoucherNumber, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1) VersionException.Exit(this, SavedWithVersion);

            NumberSerie = r.readString();
            TransType = r.readString();
            Date = Streaming.readSmallDate(r);
            GenerateVoucher = r.readBoolean();
            _Flags = r.readByte();
            // The comment is read with a cap of 40 passed to the reader.
            Comment = StreamingManager.readString(r, 40);
            FixedVoucherNumber = (int)r.readNum();
        }
    }

    public class GLPostingLine : TorlatecStreamableEntity
    {
        /// <summary>
        /// Format numbers returned by Version: clients below API 84 get 7, all others get 8.
        /// </summary>
        const int UnDefined = 7;
        const int CurrentVersion = 8;
        /// <summary>
        /// True maps to Voucher and false to Invoice; loadFields turns flag bit 12 into Voucher and
        /// its absence into Invoice.
        /// </summary>
        public bool SettleIsVoucher
        {
            get { return SettleType == SettleValueType.Voucher; }
            set { SettleType = (SettleValueType)(value ? (int)SettleValueType.Voucher : (int)SettleValueType.Invoice); }
        }

        /// <summary>
        /// Three options share _Flags bits 1, 2 and 4; the byte is streamed whole, right after the
        /// account type.
        /// </summary>
        public bool IgnoreCurDif { get { return (_Flags & 1) != 0; } set { _Flags = (byte)(_Flags & ~1 | (value ? 1 : 0)); } }
        public bool ForceSettlement { get { return (_Flags & 2) != 0; } set { _Flags = (byte)(_Flags & ~2 | (value ? 2 : 0)); } }
        public bool UseVATEntered { get { return (_Flags & 4) != 0; } set { _Flags = (byte)(_Flags & ~4 | (value ? 4 : 0)); } }

        public DateTime Date;
        public DateTime DueDate;
        public DateTime DocumentDate;
        public double Qty;
        public double Amount;
        public double AmountCur;
        public double UsedCachDiscount;
        public double VatAmountFixed;
        public Currencies? Currency;
        public string Project;
        public string Task;
        public string PrCategory;
        public string WorkSpace;
        public string TransType;
        public string Vat;
        public string Asset;
        public DCPostType DCPostType;
        public GLJournalAccountType AccountType;
        public string Account;
        public int Voucher;
        public string Invoice;
        public int DocumentRef;
        public bool VatHasBeenDeducted;
        public bool DoNotAllocate;
        public bool Correction;
        public string Text;
        public string Note;
        public string ReferenceNumber;
        byte _Flags;
        public string Settlements;
        public SettleValueType SettleType;
        public int SplitRowId;
        public short SplitStartDate;
        public short SplitEndDate;
        public bool SkipLineOnPosting;
        public string PaymentId;
        public string SWIFT;
        public byte PaymentMethod;
        public string ProjectText;

        /// <summary>
        /// Up to five dimension values, with slot 0 holding dimension 1; GetDim and SetDim treat
        /// index 0 as the account itself.
        /// </summary>
        internal string[] Dimensions;

        /// <summary>
        /// Index 0 returns Account and index n returns Dimensions[n-1], so GetDim(2) gives
        /// Dimensions[1]. A negative index, a missing dimension array or an index past the array's
        /// length gives null.
        /// </summary>
        public string GetDim(int index)
        {
            if (index < 0)
                return null;
            if (index == 0)
                return Account;
            if (Dimensions !=null && index <= Dimensions.Length)
                return Dimensions[index - 1];
            return null;
        }

        /// <summary>
        /// Accepts only indexes 0 to 5 and ignores any others. Storing null when no array exists
        /// leaves the array unallocated; any other value allocates all five slots first.
        /// </summary>
        public void SetDim(int index, string value)
        {
            if (index < 0 || index > 5)
                return;
            if (index == 0)
                Account = value;
            else
            {
                if (Dimensions == null)
                {
                    if (value == null)
                        return;
                    Dimensions = new string[5];
                }
                Dimensions[index - 1] = value;
            }
        }

        public int Version(int ClientAPIVersion) { return ClientAPIVersion < 84 ? UnDefined : CurrentVersion; }
        public int ClassId() { return 114; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // A set bit n means the optional value tested for it is written later, so fields that
            // are null, zero or default are left out of the stream entirely. Bits 6, 10 and 19
            // carry booleans and add no data, and bit 12 carries the settle type.
            int flags = 0;
            if (Invoice != null)
                flags |= (1 << 0);
            if (Text != null)
                flags |= (1 << 1);
            if (DueDate.HasValue())
                flags |= (1 << 2);
            if (DocumentDate.HasValue())
                flags |= (1 << 3);
            if (DCPostType != 0)
                flags |= (1 << 4);
            if (AccountType != GLJournalAccountType.Finans)
                flags |= (1 << 5);
            if (VatHasBeenDeducted)
                flags |= (1 << 6);
            if (AmountCur != 0.0)
                flags |= (1 << 7);
            if (Vat.HasValue())
                flags |= (1 << 8);
            if (TransType.HasValue())
                flags |= (1 << 9);
            if (DoNotAllocate)
                flags |= (1 << 10);
            if (Settlements != null)
            {
                flags |= (1 << 11);
                // Bit 12 only matters together with bit 11, since loadFields reads the settle type
                // only when settlements are present.
                if (SettleType != 0)
                    flags |= (1 << 12);
            }
            if (Project.HasValue())
                flags |= (1 << 13);
            if (PrCategory.HasValue())
                flags |= (1 << 14);
            if (SplitRowId != 0)
                flags |= (1 << 15);
            if (Note != null)
                flags |= (1 << 16);
            if (UsedCachDiscount != 0.0)
                flags |= (1 << 17);
            if (VatAmountFixed != 0.0)
                flags |= (1 << 18);
            if (Correction)
                flags |= (1 << 19);
            if (DocumentRef != 0)
                flags |= (1 << 20);
            if (ReferenceNumber != null)
                flags |= (1 << 21);
            if (Qty != 0d)
                flags |= (1 << 22);
            if (Task.HasValue())
                flags |= (1 << 23);
            if (ProjectText != null)
                flags |= (1 << 24);
            if (WorkSpace.HasValue())
                flags |= (1 << 25);

            // Account, amount and voucher, and later the date and the option byte, are written
            // whatever the mask holds.
            w.writeNum(flags);
            w.write(Account);
            Torlatec.DataModel.Streaming.writeMoney(Amount, w);
            w.writeNum(Voucher);
            if ((flags & (1 << 0)) != 0)
            {
                // Format 8 streams the invoice as text. Older formats carry only the number that
                // NumberConvert.GetOnlyNumbers derives from it, which loadFields turns back into a
                // string.
                if (SaveVersion >= 8)
                    w.writeNotNullStr(Invoice);
                else
                    w.writeNum(Torlatec.Common.Utility.NumberConvert.GetOnlyNumbers(Invoice));
            }

            if ((flags & (1 << 20)) != 0)
                w.writeNum(DocumentRef);
            if ((flags & (1 << 1)) != 0)
                w.writeNotNullStr(Text);
            Torlatec.DataModel.Streaming.writeSmallDate(Date, w);
            if ((flags & (1 << 2)) != 0)
                Torlatec.DataModel.Streaming.writeSmallDate(DueDate, w);
            if ((flags & (1 << 3)) != 0)
                Torlatec.DataModel.Streaming.writeSmallDate(DocumentDate, w);
            if ((flags & (1 << 4)) != 0)
                w.writeByte((byte)DCPostType);
            if ((flags & (1 << 5)) != 0)
                w.writeByte((byte)AccountType);
            w.writeByte(_Flags);
            if ((flags & (1 << 9)) != 0)
                w.write(TransType);
            if ((flags & (1 << 8)) != 0)
                w.write(Vat);
            if ((flags & (1 << 13)) != 0)
            {
                // Task is streamed only inside a project, so a task set without a project is not
                // sent.
                w.write(Project);
                if ((flags & (1 << 23)) != 0)
                    w.write(Task);
            }
            if ((flags & (1 << 14)) != 0)
                w.write(PrCategory);

            if ((flags & (1 << 25)) != 0)
                w.write(WorkSpace);

            if ((flags & (1 << 17)) != 0)
                Streaming.writeMoney(UsedCachDiscount, w);

            if ((flags & (1 << 18)) != 0)
                Streaming.writeMoney(VatAmountFixed, w);

            // The currency byte goes only with a foreign amount, so a line with AmountCur 0 sends
            // no currency.
            if ((flags & (1 << 7)) != 0)
            {
                Streaming.writeMoney(AmountCur, w);
                Streaming.writeNum((byte?)Currency, w);
            }

            if ((flags & (1 << 11)) != 0)
                w.writeNotNullStr(Settlements);

            if ((flags & (1 << 15)) != 0)
                w.writeNum(SplitRowId);

            if ((flags & (1 << 16)) != 0)
                w.writeNotNullStr(Note);

            if ((flags & (1 << 21)) != 0)
                w.writeNotNullStr(ReferenceNumber);

            if ((flags & (1 << 22)) != 0)
                Streaming.writeMoney(Qty, w);

            if ((flags & (1 << 24)) != 0)
                w.writeNotNullStr(ProjectText);

            // Trailing null slots are trimmed and the rest are written from the highest index
            // down: {A, null, C, null, null} writes count 3, then slots 2, 1 and 0.
            if (Dimensions == null)
                w.writeByte(0);
            else
            {
                var no = Dimensions.Length;
                while (no > 0 && (Dimensions[no - 1] == null))
                    no--;

                w.writeByte((byte)no);
                no--;
                while (no >= 0)
                {
                    Streaming.writeString(Dimensions[no], w);
                    no--;
                }
            }
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 7 || SavedWithVersion > 8)
                VersionException.Exit(this, SavedWithVersion);

            // Bits are tested as 1 << (n - 1), so n is one more than the bit number used by
            // saveFields. In the unparenthesised forms, 1 << 6 - 1 still means bit 5, because
            // subtraction binds before a shift.
            int flags = r.readInt();
            Account = r.readString();
            Amount = Torlatec.DataModel.Streaming.readMoney(r);
            Voucher = r.readInt();
            if ((flags & (1 << (1 - 1))) != 0)
            {
                if (SavedWithVersion >= 8)
                    Invoice = r.readString(60);
                else
                    Invoice = Torlatec.Common.Utility.NumberConvert.ToStringNull(r.readNum());
            }
            if ((flags & (1 << (21 - 1))) != 0)
                DocumentRef = r.readInt();
            if ((flags & (1 << (2 - 1))) != 0)
                Text = StreamingManager.readString(r, 50);

            // Format 7 also has a date here, but it is read and dropped, leaving Date at its
            // default.
            if (SavedWithVersion < 8)
                Streaming.readSmallDate(r); // we could have old format data
            else
                Date = Streaming.readSmallDate(r);

            if ((flags & (1 << (3 - 1))) != 0)
                DueDate = Streaming.readSmallDate(r);

            if ((flags & (1 << (4 - 1))) != 0)
                DocumentDate = Streaming.readSmallDate(r);

            if ((flags & (1 << (5 - 1))) != 0)
                DCPostType = (DCPostType)r.readByte();

            if ((flags & (1 << 6 - 1)) != 0)
                AccountType = (GLJournalAccountType)r.readByte();

            _Flags = r.readByte();

            if ((flags & (1 << (10 - 1))) != 0)
                TransType = r.readString();

            if ((flags & (1 << (9 - 1))) != 0)
                Vat = r.readString();

            if ((flags & (1 << (14 - 1))) != 0)
            {
                Project = r.readString();
                if ((flags & (1 << 24 - 1)) != 0)
                    Task = r.readString();
            }

            if ((flags & (1 << (15 - 1))) != 0)
                PrCategory = r.readString();

            if ((flags & (1 << 26 - 1)) != 0)
                WorkSpace = r.readString();

            // These three options exist only as mask bits, with no data of their own in the
            // stream.
            VatHasBeenDeducted = (flags & (1 << (7 - 1))) != 0;
            Correction = (flags & (1 << (20 - 1))) != 0;
            DoNotAllocate = (flags & (1 << (11 - 1))) != 0;

            if ((flags & (1 << (18 - 1))) != 0)
                UsedCachDiscount = Torlatec.DataModel.Streaming.readMoney(r);
            if ((flags & (1 << (19 - 1))) != 0)
                VatAmountFixed = Torlatec.DataModel.Streaming.readMoney(r);

            // Read order from here on must mirror saveFields: cash discount, fixed VAT, foreign
            // amount with currency, settlements, split row, note, reference, quantity, project
            // text, then dimensions.
            if ((flags & (1 << (8 - 1))) != 0)
            {
                AmountCur = Torlatec.DataModel.Streaming.readMoney(r);
                Currency = (Currencies)r.readByte();
            }

            if ((flags & (1 << (12 - 1))) != 0)
            {
                Settlements = r.readString();
                SettleType = (flags & (1 << (13 - 1))) != 0 ? SettleValueType.Voucher : SettleValueType.Invoice;
            }

            if ((flags & (1 << 16 - 1)) != 0)
                SplitRowId = r.readInt();

            // Note is read with a cap of 300, just as Text is read with 50, ReferenceNumber with
            // 20 and ProjectText with 1000.
            if ((flags & (1 << 17 - 1)) != 0)
                Note = StreamingManager.readString(r, 300);

            if ((flags & (1 << 22 - 1)) != 0)
                ReferenceNumber = StreamingManager.readString(r, 20);

            if ((flags & (1 << 23 - 1)) != 0)
                Qty = Streaming.readMoney(r);

            if ((flags & (1 << 25 - 1)) != 0)
                ProjectText = r.readString(1000);

            // Values arrive from the highest index down, so filling Dimensions[dims] while
            // counting down puts each value back in the slot it was written from; the array is
            // always five long.
            int dims = r.readByte();
            if (dims > 0)
            {
                Dimensions = new string[5];
                while (--dims >= 0)
                    Dimensions[dims] = r.readString();
            }
        }
    }
}
