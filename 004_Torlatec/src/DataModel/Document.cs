/*
 * Holds one stored document record: its file bytes, accounting fields, approval state and
 * user-defined fields. It streams that record to and from a binary format. saveFields and
 * loadFields share one layout: a row id, a 64-bit mask and the _Flags byte, then each optional
 * block in a fixed order. Both the writer and the reader keep the last record they handled in
 * clientParm. Several fields are therefore written only when they differ from that record, and the
 * reader copies them from it otherwise. User fields live either as raw bytes in _CustomFields or
 * as a materialised TableFieldDataRow, and the accessors switch between the two lazily.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;
using static Torlatec.Script.parser;
using Streaming = Torlatec.Common.StreamingManager;

namespace Torlatec.DataModel
{
    public class Document : ITableFieldData, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Used as the plain number 10 wherever a version is compared or returned: Version returns
        /// it for client API 74 to 76, and saveFields writes the _Url block only when SaveVersion
        /// &gt;= 10.
        /// </summary>
        public const int FixedFolders = 10;
        /// <summary>
        /// Has no payload in the stream. saveFields sets mask bit 28 when it is true, and
        /// loadFields restores it from that bit, so it is false after loading any record without
        /// the bit.
        /// </summary>
        public bool _InJournal;
#region enums
        /// <summary>
        /// Written and read as one whole byte right after the mask. Bits 1, 2, 4 and 8 back the
        /// read-only _Attached, _Zipped, _InEnvelope and _Envelope properties, and bit 16 backs
        /// _OnHold.
        /// </summary>
        private byte _Flags;
        /// <summary>
        /// Never streamed as a byte: its bits 1, 2 and 4 travel as mask bits 11, 19 and 27, and bit
        /// 8 (_NoCompress) sets mask bit 36 on save.
        /// </summary>
        private byte _Flags2;

        /// <summary>
        /// Each setter clears its bit and then ORs it back in when value is true. For example,
        /// _Flags 26 (bits 16, 8 and 2) with _OnHold = false becomes 10, and setting it true again
        /// restores 26.
        /// </summary>
        public bool _OnHold { get => (_Flags & 16) != 0; set => _Flags = (byte)(_Flags & ~16 | (value ? 16 : 0)); }
        public bool _Approved { get => (_Flags2 & 1) != 0; set => _Flags2 = (byte)((_Flags2 & ~1) | (value ? 1 : 0)); }
        public bool _Approved2 { get => (_Flags2 & 2) != 0; set => _Flags2 = (byte)((_Flags2 & ~2) | (value ? 2 : 0)); }
        public bool _SentToBilagscan { get => (_Flags2 & 4) != 0; set => _Flags2 = (byte)((_Flags2 & ~4) | (value ? 4 : 0)); }
        public bool _NoCompress { get => (_Flags2 & 8) != 0; set => _Flags2 = (byte)((_Flags2 & ~8) | (value ? 8 : 0)); }

        /// <summary>
        /// Two saved documents compare by row id alone, so separately loaded copies of one row are
        /// equal. If both row ids are 0, only the same instance counts as equal, which keeps
        /// unsaved documents distinct. A null or non-Document argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Document;
            if (other != null && (other._RowId != 0 || this._RowId != 0))
                return this._RowId == other._RowId;
            return object.ReferenceEquals(this, other);
        }
        /// <summary>
        /// Returns the row id so it agrees with Equals: equal saved documents share it, and all
        /// unsaved ones hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
#endregion
        /// <summary>
        /// Returned by ClassId, and also used as the table id when user-field definitions are
        /// looked up for this type.
        /// </summary>
        private const int CLASSID = 66;

        public Type BaseEntityType() { return typeof(Document); }
        /// <summary>
        /// Maps a client API version to the stream version that saveFields should write. For
        /// example, API 80 is below 84, 83 and 82 but not below 77, so it returns 11; anything
        /// below 50 gets 6, and 84 or above gets 14.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 84)
            {
                if (ClientAPIVersion < 83)
                {
                    if (ClientAPIVersion < 82)
                    {
                        if (ClientAPIVersion < 77)
                        {
                            if (ClientAPIVersion < 74)
                            {
                                if (ClientAPIVersion < 73)
                                {
                                    if (ClientAPIVersion < 67)
                                    {
                                        if (ClientAPIVersion < 50)
                                            return 6;
                                        return 7;
                                    }
                                    return 8;
                                }
                                return 9;
                            }
                            return FixedFolders;
                        }
                        return 11;
                    }
                    return 12;
                }
                return 13;
            }
            return 14;
        }
        public int ClassId() { return CLASSID; }

        /// <summary>
        /// Copies the master's company id directly, bypassing the set-once rule of the CompanyId
        /// setter. A null master changes nothing.
        /// </summary>
        public void SetMaster(Torlatec.Common.TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity != null)
            {
                this._CompanyId = MasterEntity.CompanyId;
            }
        }

        /// <summary>
        /// Only documents whose _Envelope bit is set hold a serialised array of DocumentEnvelope
        /// entries in _Data. This deserialises that array with the document's company id, and
        /// returns null when the bit is clear or there is no data.
        /// </summary>
        public DocumentEnvelope[] GetEnvelopeContent()
        {
            if (!_Envelope || _Data == null)
                return null;
            var reuse = StreamingManagerReuse.Create(_Data, CompanyId);
            var content = (DocumentEnvelope[])reuse.ToArray(typeof(DocumentEnvelope));
            reuse.Release();
            return content;
        }

        /// <summary>
        /// Reads four bytes at offset as a little-endian int and XORs the result with xo. For bytes
        /// 01 02 00 00 and xo 0, it yields 0x0201 = 513.
        /// </summary>
        private static int getInt(byte[] buf, int offset, int xo)
        {
            return ((buf[offset + 3] << 24 | buf[offset + 2] << 16 | buf[offset + 1] << 8 | buf[offset]) ^ xo);
        }

        /// <summary> <see cref="Document.GetGuid()"/></summary>
        public static Guid GetGuid(int _CompanyId, int _RowId)
        {
            // Both ids must be non-zero, otherwise Guid.Empty is returned. The same company and
            // row pair always yields the same Guid, because every part is computed from those two
            // ids alone.
            if (_RowId == 0 || _CompanyId == 0)
                return Guid.Empty;

            // GetDocument undoes this by XORing the first four bytes with the same constant, so
            // the two places must use the same value.
            int a = _RowId ^ 1991589412;
            // The company id is shifted left by one here and shifted back right in GetDocument, so
            // the round trip only holds while the shifted value still fits in an int.
            int b = (_CompanyId << 1) ^ (595976623 * _RowId);
            int c = (472074567 * _RowId);
            long d = (2179176729L * _RowId);
            // This Guid constructor lays a and the two halves of b out little-endian in bytes 0 to
            // 7 of ToByteArray, which is exactly where GetDocument reads them back.
            return new Guid(
                (uint)a,
                (ushort)b,
                (ushort)(b >> 16),
                (byte)c,
                (byte)(c >> 8),
                (byte)(c >> 16),
                (byte)(c >> 24),
                (byte)d,
                (byte)(d >> 8),
                (byte)(d >> 16),
                (byte)(d >> 24));
        }

        /// <summary> <see cref="Document.GetGuid()"/></summary>
        public static Document GetDocument(Guid guid)
        {
            // Uses ToByteArray so the byte positions match the layout GetGuid produced.
            return GetDocument(guid.ToByteArray());
        }
        /// <summary>
        /// Recovers only the row id and company id. Every other field of the returned Document is
        /// left at its default, so the result serves as a key rather than a loaded record. Only the
        /// first eight bytes of buf are read.
        /// </summary>
        public static Document GetDocument(byte[] buf)
        {
            int xo = 1991589412;
            // Reverses the XOR applied to the first Guid field. A result of 0 means no row and
            // gives null.
            int _RowId = getInt(buf, 0, xo);
            if (_RowId == 0)
                return null;
            // Bytes 4 to 7 hold b from GetGuid. XORing them with the same product of the row id
            // leaves the company id shifted left by one, and the right shift restores it.
            int _CompanyId = getInt(buf, 4, 595976623 * _RowId) >> 1;

            return new Document() { _RowId = _RowId, _CompanyId = _CompanyId };
        }

        /// <summary>
        /// Writes one record in the layout loadFields expects: row id, the 64-bit mask, the _Flags
        /// byte, then each block whose bit is set, and finally user fields for version 11 and up.
        /// The block order differs from bit order. Version-dependent bits are set only when
        /// SaveVersion is high enough for that block.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Bits 0, 1, 2, 3, 7, 16 and 33 mean "differs from the previous record"; the other
            // bits mean "has a value". For example, a record with the same creator, creation time,
            // content, extension, creditor, approvers and sender email as the record before it
            // writes none of those blocks.
            long flags = 0;
            // clientParm holds the record previously written on this writer; it is set at the end
            // of this method.
            var mas = w.clientParm as Document;
            if (mas != null)
            {
                if (_Uid != mas._Uid)
                    flags |= (1L << 0);
                if (_Created != mas._Created)
                    flags |= (1L << 1);
                if (_Content != mas._Content)
                    flags |= (1L << 2);
                if (_Fileextension != mas._Fileextension)
                    flags |= (1L << 3);
                if (_CreditorAccount != mas._CreditorAccount)
                    flags |= (1L << 7);
                if (_Approver1 != mas._Approver1 || _Approver2 != mas._Approver2)
                    flags |= (1L << 16);
                if (_FromEmail != mas._FromEmail && SaveVersion >= 14)
                    flags |= (1L << 33);
            }
            else
            {
                // With no previous record, every delta block is written so the reader gets full
                // values. The sender email is still skipped when it is null or the version is
                // below 14.
                flags = (1L << 0) | (1L << 1) | (1L << 2) | (1L << 3) | (1L << 7) | (1L << 16);
                if (_FromEmail != null && SaveVersion >= 14)
                    flags |= (1L << 33);
            }
            if (_Text != null)
                flags |= (1L << 4);
            if (Streaming.HasValue(_Amount))
                flags |= (1L << 5);
            // _Data is sent only when the writer is for internal use, the row is new, or the array
            // is not the same instance that loadFields stored in _LoadedData. Because byte[] !=
            // compares references, replacing the array counts as a change but editing it in place
            // does not.
            if (_Data != null && (w.InternalUse || _RowId == 0 || _Data != _LoadedData))
                flags |= (1L << 6);
            if (Streaming.HasValue(_DocumentDate))
                flags |= (1L << 8);
            if (_Invoice != null)
                flags |= (1L << 9);
            if (Streaming.HasValue(_PostingDate))
                flags |= (1L << 10);
            if (_Approved)
                flags |= (1L << 11);
            if (_CostAccount != null || _Vat != null)
                flags |= (1L << 12);
            if (_PayAccount != null || Streaming.HasValue(_PayDate))
                flags |= (1L << 13);
            if (_TransType != null)
                flags |= (1L << 14);
            if (_Dim1 != null || _Dim2 != null || _Dim3 != null || _Dim4 != null || _Dim5 != null)
                flags |= (1L << 15);
            if (_PaymentId != null)
                flags |= (1L << 17);
            if (_PaymentMethod != 0)
                flags |= (1L << 18);
            if (_Approved2)
                flags |= (1L << 19);
            if (_PostingInstruction != null)
                flags |= (1L << 20);
            if (_Project != null)
                flags |= (1L << 21);
            if (_PrCategory != null)
                flags |= (1L << 22);
            // Later blocks are gated by version so an older target never receives a bit it cannot
            // parse: purchase number from 7, offset accounts from 8, quantity from 9.
            if (Streaming.HasValue(_PurchaseNumber) && SaveVersion >= 7)
                flags |= (1L << 23);
            if (_OffsetAccountList != null && SaveVersion >= 8)
                flags |= (1L << 24);
            if (Streaming.HasValue(_Qty) && SaveVersion >= 9)
                flags |= (1L << 25);
            if (_Url != null && SaveVersion >= FixedFolders)
                flags |= (1L << 26);
            if (_SentToBilagscan)
                flags |= (1L << 27);
            if (_InJournal)
                flags |= (1L << 28);
            if (_Reference != null && SaveVersion >= 12)
                flags |= (1L << 29);
            // Folder and approval dates need version 13, while split and entered VAT need 14, so
            // bits 34 and 35 pass both tests.
            if (SaveVersion >= 13)
            {
                if (Streaming.HasValue(_ViewInFolder))
                    flags |= (1L << 30);
                if (Streaming.HasValue(_Approved1Date))
                    flags |= (1L << 31);
                if (Streaming.HasValue(_Approved2Date))
                    flags |= (1L << 32);
                if ((_Split != null || Streaming.HasValue(_SplitToDate)) && SaveVersion >= 14)
                    flags |= (1L << 34);
                if (Streaming.HasValue(_EnteredVatAmount) && SaveVersion >= 14)
                    flags |= (1L << 35);
            }
            // Only a mask bit; no payload is written for bit 36.
            if (_NoCompress)
                flags |= (1L << 36);

            // Row id and mask always come first, because the reader needs the mask to know which
            // blocks follow.
            w.writeNum(_RowId);
            w.writeNum(flags);
            // _Flags is written as a whole byte whatever the mask says, unlike _Flags2, whose bits
            // live inside the mask.
            w.writeByte(_Flags);
            // From here on, the write order must match the read order in loadFields exactly.
            // Inserting a block anywhere else shifts every later field.
            if ((flags & (1L << 0)) != 0)
            {
                w.writeNum(_Uid);
                w.write(_UserName);
                w.write(_UserLogidId);
            }
            if ((flags & (1L << 1)) != 0)
                Streaming.writeSmallDateTime(_Created, w);
            if ((flags & (1L << 2)) != 0)
                w.writeByte((byte)_Content);
            if ((flags & (1L << 3)) != 0)
                w.writeByte((byte)_Fileextension);
            if ((flags & (1L << 4)) != 0)
                w.writeNotNullStr(_Text);
            if ((flags & (1L << 5)) != 0)
            {
                Streaming.writeMoneyNotNull(_Amount, w);
                Streaming.writeNum(_Currency, w);
            }
            if ((flags & (1L << 8)) != 0)
                Streaming.writeSmallDate(_DocumentDate, w);
            if ((flags & (1L << 9)) != 0)
            {
                // From version 14 the invoice is written as a string. Older versions get the
                // number NumberConvert.GetOnlyNumbers returns for it, which loadFields turns back
                // into a string.
                if (SaveVersion >= 14)
                    w.writeNotNullStr(_Invoice);
                else
                    w.writeNum(NumberConvert.GetOnlyNumbers(_Invoice));
            }
            if ((flags & (1L << 10)) != 0)
            {
                Streaming.writeSmallDate(_PostingDate, w);
                w.writeNum(_Voucher);
                w.writeNum(_JournalPostedId);
            }
            if ((flags & (1L << 20)) != 0)
                w.writeNotNullStr(_PostingInstruction);
            if ((flags & (1L << 17)) != 0)
                w.writeNotNullStr(_PaymentId);
            if ((flags & (1L << 23)) != 0)
                w.writeNum(_PurchaseNumber);
            if ((flags & (1L << 25)) != 0)
                Streaming.writeMoneyNotNull(_Qty, w);
            if ((flags & (1L << 33)) != 0)
                w.write(_FromEmail);
            if ((flags & (1L << 35)) != 0)
                Streaming.writeMoneyNotNull(_EnteredVatAmount, w);
            if ((flags & (1L << 18)) != 0)
                w.writeByte((byte)_PaymentMethod);
            if ((flags & (1L << 12)) != 0)
            {
                Streaming.writeString(_CostAccount, w);
                Streaming.writeString(_Vat, w);
                Streaming.writeString(_VatOperation, w);
            }
            if ((flags & (1L << 13)) != 0)
            {
                Streaming.writeString(_PayAccount, w);
                Streaming.writeSmallDate(_PayDate, w);
            }
            if ((flags & (1L << 14)) != 0)
                Streaming.writeString(_TransType, w);
            if ((flags & (1L << 15)) != 0)
            {
                Streaming.writeString(_Dim1, w);
                Streaming.writeString(_Dim2, w);
                Streaming.writeString(_Dim3, w);
                Streaming.writeString(_Dim4, w);
                Streaming.writeString(_Dim5, w);
            }
            if ((flags & (1L << 7)) != 0)
                Streaming.writeString(_CreditorAccount, w);
            if ((flags & (1L << 16)) != 0)
            {
                Streaming.writeString(_Approver1, w);
                Streaming.writeString(_Approver2, w);
            }

            if ((flags & (1L << 21)) != 0)
                Streaming.writeString(_Project, w);
            if ((flags & (1L << 22)) != 0)
                Streaming.writeString(_PrCategory, w);
            if ((flags & (1L << 34)) != 0)
            {
                Streaming.writeString(_Split, w);
                Streaming.writeSmallDate(_SplitFromDate, w);
                Streaming.writeSmallDate(_SplitToDate, w);
            }
            if ((flags & (1L << 6)) != 0)
                Streaming.writeBytes(_Data, w);
            if ((flags & (1L << 24)) != 0)
                Streaming.writeBytes(_OffsetAccountList, w);
            // Size is written without any mask bit for versions 9 to 14, cast to short, and
            // loadFields reads it under the same version test.
            if (SaveVersion >= 9 && SaveVersion <= 14)
                Streaming.writeShortId((short)_SizeKB, w);
            if ((flags & (1L << 26)) != 0)
                w.writeNotNullStr(_Url);
            if ((flags & (1L << 29)) != 0)
                w.writeNotNullStr(_Reference);
            if ((flags & (1L << 30)) != 0)
                Streaming.writeShortId(_ViewInFolder, w);
            if ((flags & (1L << 31)) != 0)
                Streaming.writeSmallDateTime(_Approved1Date, w);
            if ((flags & (1L << 32)) != 0)
                Streaming.writeSmallDateTime(_Approved2Date, w);

            // Makes this record the comparison base for the next saveFields call on the same
            // writer, mirroring loadFields on the reader side.
            w.clientParm = this;
            // The company id is taken from the writer after the record is written, replacing any
            // earlier value.
            _CompanyId = w.CompanyId;

            // User fields are written only for versions 11 and up: materialised ones are packed
            // from the current field definitions, otherwise the raw bytes are written unchanged.
            var bytes = SaveVersion >= 11 ? userFields?.PackFieldsInStreamingManager(UserFieldDef()) : null;
            if (bytes != null)
            {
                w.writeBytes(bytes);
                bytes.Release();
            }
            else if (SaveVersion >= 11)
                Streaming.writeBytes(_CustomFields, w);
        }
        /// <summary>
        /// Reads a record written by saveFields for stream versions 6 to 14; any other version goes
        /// to VersionException.Exit. Fields whose delta bit is clear are copied from the previous
        /// record read. Most fields whose presence bit is clear are reset to null, 0 or
        /// DateTime.MinValue.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 6 || SavedWithVersion > 14)
                VersionException.Exit(this, SavedWithVersion);

            // The first record read on a stream has no previous record, so the object serves as
            // its own base and absent delta fields keep their current values.
            var mas = r.clientParm as Document ?? this;
            // The company id comes from the reader and is set before any field is read.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            long flags = r.readNum();
            _Flags = r.readByte();
            if ((flags & (1L << 0)) != 0)
            {
                _Uid = (int)r.readNum();
                _UserName = r.readString(_UserName);
                _UserLogidId = r.readString(_UserLogidId);
            }
            else
            {
                // The creator is unchanged, so the user id, name and login are copied from the
                // base record.
                _Uid = mas._Uid;
                _UserName = mas._UserName;
                _UserLogidId = mas._UserLogidId;
            }
            if ((flags & (1L << 1)) != 0)
                _Created = Streaming.readSmallDateTime(r);
            else
                _Created = mas._Created;
            if ((flags & (1L << 2)) != 0)
                _Content = (ContentTypes)r.readByte();
            else
                _Content = mas._Content;
            if ((flags & (1L << 3)) != 0)
                _Fileextension = (FileextensionsTypes)r.readByte();
            else
                _Fileextension = mas._Fileextension;
            // Text is a presence field, so a clear bit empties it rather than inheriting it.
            if ((flags & (1L << 4)) != 0)
                _Text = Streaming.readStringClientOrg(r, _Text, 80);
            else
                _Text = null;
            if ((flags & (1L << 5)) != 0)
            {
                _Amount = Streaming.readMoney(r);
                _Currency = Streaming.readByteNull(r);
            }
            else
            {
                _Amount = 0;
                _Currency = 0;
            }
            if ((flags & (1L << 8)) != 0)
                _DocumentDate = Streaming.readSmallDateNull(r);
            else
                _DocumentDate = DateTime.MinValue;
            if ((flags & (1L << 9)) != 0)
            {
                if (SavedWithVersion >= 14)
                    _Invoice = Streaming.readStringClientOrg(r, _Invoice, 20);
                else
                    _Invoice = NumberConvert.ToStringNull(r.readNum());
            }
            else
                _Invoice = null;
            if ((flags & (1L << 10)) != 0)
            {
                _PostingDate = Streaming.readSmallDate(r);
                _Voucher = (int)r.readNum();
                _JournalPostedId = (int)r.readNum();
            }
            else
            {
                _PostingDate = DateTime.MinValue;
                _Voucher = 0;
                _JournalPostedId = 0;
            }
            // These four booleans have no payload; their mask bits alone carry the value.
            _Approved = (flags & (1L << 11)) != 0;
            _Approved2 = (flags & (1L << 19)) != 0;
            _SentToBilagscan = (flags & (1L << 27)) != 0;
            _InJournal = (flags & (1L << 28)) != 0;
            if ((flags & (1L << 20)) != 0)
                _PostingInstruction = Streaming.readStringClientOrg(r, _PostingInstruction, 300);
            else
                _PostingInstruction = null;
            if ((flags & (1L << 17)) != 0)
                _PaymentId = Streaming.readStringClientOrg(r, _PaymentId, 50);
            else
                _PaymentId = null;
            if ((flags & (1L << 23)) != 0)
                _PurchaseNumber = (int)r.readNum();
            else
                _PurchaseNumber = 0;
            if ((flags & (1L << 25)) != 0)
                _Qty = Streaming.readMoney32(r);
            else
                _Qty = 0;
            // Sender email is a delta field (bit 33), so it is inherited when its bit is clear,
            // unlike the presence fields around it.
            if ((flags & (1L << 33)) != 0)
                _FromEmail = Streaming.readStringClientOrg(r, _FromEmail, 60);
            else
                _FromEmail = mas._FromEmail;
            if ((flags & (1L << 35)) != 0)
                _EnteredVatAmount = Streaming.readMoney32(r);
            else
                _EnteredVatAmount = 0;

            // The writer skips this byte when the payment method equals 0; when the bit is clear,
            // the reader uses VendorBankAccount.
            if ((flags & (1L << 18)) != 0)
                _PaymentMethod = (PaymentTypes)r.readByte();
            else
                _PaymentMethod = PaymentTypes.VendorBankAccount;
            if ((flags & (1L << 12)) != 0)
            {
                _CostAccount = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLAccount));
                _Vat = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLVat));
                _VatOperation = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLVatType));
            }
            else
                _CostAccount = _Vat = _VatOperation = null;
            if ((flags & (1L << 13)) != 0)
            {
                _PayAccount = Streaming.ReadKeyStr(r, typeof(GLAccount));
                _PayDate = Streaming.readSmallDate(r);
            }
            else
            {
                _PayAccount = null;
                _PayDate = DateTime.MinValue;
            }
            if ((flags & (1L << 14)) != 0)
                _TransType = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLTransType));
            else
                _TransType = null;
            if ((flags & (1L << 15)) != 0)
            {
                _Dim1 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType1));
                _Dim2 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType2));
                _Dim3 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType3));
                _Dim4 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType4));
                _Dim5 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType5));
            }
            else
                _Dim1 = _Dim2 = _Dim3 = _Dim4 = _Dim5 = null;

            // Creditor and approvers are delta fields and are inherited from the base record when
            // their bits are clear.
            if ((flags & (1L << 7)) != 0)
                _CreditorAccount = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Creditor));
            else if (mas != null)
                _CreditorAccount = mas._CreditorAccount;

            if ((flags & (1L << 16)) != 0)
            {
                _Approver1 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Employee));
                _Approver2 = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Employee));
            }
            else if (mas != null)
            {
                _Approver1 = mas._Approver1;
                _Approver2 = mas._Approver2;
            }
            if ((flags & (1L << 21)) != 0)
                _Project = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Project));
            else
                _Project = null;
            if ((flags & (1L << 22)) != 0)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.PrCategory));
            else
                _PrCategory = null;
            if ((flags & (1L << 34)) != 0)
            {
                _Split = Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLSplitTemplate));
                _SplitFromDate = Streaming.readSmallDateNull(r);
                _SplitToDate = Streaming.readSmallDateNull(r);
            }

            // _Data is null when bit 6 is clear. After loading, _LoadedData points to this same
            // array, so saving an unchanged document does not resend it.
            if ((flags & (1L << 6)) != 0)
                _Data = Streaming.readBytes(r);
            else
                _Data = null;
            if ((flags & (1L << 24)) != 0)
                _OffsetAccountList = Streaming.readBytes(r);
            else
                _OffsetAccountList = null;
            // Matches the size write in saveFields for versions 9 to 14; records from older
            // versions get 0.
            if (SavedWithVersion >= 9 && SavedWithVersion <= 14)
                _SizeKB = StreamingManager.readShortId(r);
            else
                _SizeKB = 0;
            if ((flags & (1L << 26)) != 0)
                _Url = Streaming.readStringClientOrg(r, _Url, 255);
            else
                _Url = null;
            if ((flags & (1L << 29)) != 0)
                _Reference = Streaming.readStringClientOrg(r, _Reference, 30);
            else
                _Reference = null;
            if ((flags & (1L << 30)) != 0)
                _ViewInFolder = Streaming.readShortIdNull(r);
            else
                _ViewInFolder = 0;
            if ((flags & (1L << 31)) != 0)
                _Approved1Date = Streaming.readSmallDateTimeNull(r);
            else
                _Approved1Date = DateTime.MinValue;
            if ((flags & (1L << 32)) != 0)
                _Approved2Date = Streaming.readSmallDateTimeNull(r);
            else
                _Approved2Date = DateTime.MinValue;
            // When readBytes reports through unchanged that the bytes differ, or the reader is for
            // internal use, the materialised user fields are dropped. The next access then
            // rebuilds them from the new bytes.
            if (SavedWithVersion >= 11)
            {
                _CustomFields = Streaming.readBytes(_CustomFields, r, out var unchanged);
                if (r.InternalUse || (!unchanged))
                    this.userFields = null;
            }

            // Sets this record as the base for the next loadFields call on the same reader.
            r.clientParm = this;
            // Records which array came from storage, so saveFields can tell by reference whether
            // the file bytes were replaced.
            _LoadedData = _Data;
        }

        /// <summary>
        /// Reads from the materialised row when it exists; builds it from the stored bytes when
        /// only the bytes exist; returns null when the document has neither.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            return (userFields != null) ? userFields[index] : (_CustomFields != null) ? UserField[index] : null;
        }

        public long GetUserFieldInt64(int index)
        {
            // Chooses the field source the same way, but passes null to the TableFieldDataRow
            // helper when there are neither materialised fields nor bytes, leaving the result for
            // that case to the helper.
            var fields = userFields ?? ((_CustomFields == null) ? null : UserField);
            return TableFieldDataRow._getInt64(fields, index);
        }
        public DateTime GetUserFieldDateTime(int index)
        {
            var fields = userFields ?? ((_CustomFields == null) ? null : UserField);
            return TableFieldDataRow._getDateTime(fields, index);
        }
        public DateTime? GetUserFieldDateTimeNull(int index)
        {
            var fields = userFields ?? ((_CustomFields == null) ? null : UserField);
            return TableFieldDataRow._getDateTimeNull(fields, index);
        }
        public double GetUserFieldDouble(int index)
        {
            var fields = userFields ?? ((_CustomFields == null) ? null : UserField);
            return TableFieldDataRow._getDouble(fields, index);
        }
        public float GetUserFieldSingle(int index)
        {
            var fields = userFields ?? ((_CustomFields == null) ? null : UserField);
            return TableFieldDataRow._getSingle(fields, index);
        }
        public bool GetUserFieldBoolean(int index)
        {
            var fields = userFields ?? ((_CustomFields == null) ? null : UserField);
            return TableFieldDataRow._getBoolean(fields, index);
        }
        public string GetUserFieldString(int index)
        {
            var fields = userFields ?? ((_CustomFields == null) ? null : UserField);
            return TableFieldDataRow._getString(fields, index);
        }

        /// <summary>
        /// The name overloads resolve the index from the company's field definitions for this
        /// class, then call the index versions.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }

        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// Setting a default value on a document with no user fields does nothing, so no row is
        /// built just to hold it; in every other case the value is stored, materialising through
        /// UserField when needed. For example, SetUserFieldInt64(2, 0) on a fresh document leaves
        /// both userFields and _CustomFields null.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, (long)value);
            else if (value != 0 || _CustomFields != null)
                UserField.setValue(index, (long)value);
        }

        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != DateTime.MinValue || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != null || _CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, (double)value);
            else if (value != 0d || _CustomFields != null)
                UserField.setValue(index, (double)value);
        }

        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, (float)value);
            else if (value != 0f || _CustomFields != null)
                UserField.setValue(index, (float)value);
        }

        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, (bool)value);
            else if (value || _CustomFields != null)
                UserField.setValue(index, (bool)value);
        }

        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || _CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Returns the class id, because user-field definitions are stored per class.
        /// </summary>
        public int UserFieldTableId()
        {
            return CLASSID;
        }
        /// <summary>
        /// Definitions are looked up by company, so a document whose company id is still 0 asks for
        /// company 0.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }
        /// <summary>
        /// Going through UserField materialises the row even for a read.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }
        /// <summary>
        /// Always materialises the row first, unlike the typed setters, which skip default values.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }
        public IEnumerable<UserDefinedField> UserFields
        {
            get
            {
                return UserFieldDef();
            }
        }
        /// <summary>
        /// Treats the user field's string value as a key and loads the referenced record within
        /// this document's company.
        /// </summary>
        public IdKey FieldUserMasterRef(int index, int TableId)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index));
        }
        public IdKey FieldMasterRef(int index, Type RefType)
        {
            return ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index));
        }

        /// <summary>
        /// Replaces all user fields with the given values and drops the stored bytes, so saveFields
        /// packs these values instead of the old bytes.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
            _CustomFields = null;
        }

        /// <summary>
        /// Materialised user fields. Null until first access through UserField or SetUserFields,
        /// and cleared again by loadFields when the stored bytes change.
        /// </summary>
        TableFieldDataRow userFields;

        /// <summary>
        /// On first access the getter builds the row from _CustomFields with this company and
        /// class, then nulls the bytes so the row is the only source from then on. The setter does
        /// not touch _CustomFields.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                if (userFields == null)
                {
                    userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID);
                    _CustomFields = null;
                }
                return userFields;
            }
            set
            {
                userFields = value;
            }
        }

        public Document()
        {
        }

        /// <summary>
        /// Copies only identity and display fields from an envelope entry. The company id stays 0,
        /// so GetGuid returns Guid.Empty until CompanyId is set.
        /// </summary>
        public Document(DocumentEnvelope Docref)
        {
            _RowId = Docref.RowId;
            _Text = Docref._Text;
            _Fileextension = Docref._Fileextension;
            _Content = Docref._Content;
        }

        /// <summary>
        /// The CompanyId property sets this only once, but SetMaster, loadFields and saveFields
        /// overwrite it directly.
        /// </summary>
        int _CompanyId;

        /// <summary> Assigns the RowId only if no RowId is set yet </summary>
        /// <param name="RowId">Assigned RowId</param>
        public void SelectRowId(int RowId)
        {
            // Keeps an existing row id: a document with row id 5 ignores SelectRowId(9), while one
            // with row id 0 takes 9.
            if (this._RowId == 0)
                this._RowId = RowId;
        }

        /// <summary>
        /// 0 means not yet stored: Equals falls back to reference identity, GetGuid returns
        /// Guid.Empty, and saveFields always sends _Data.
        /// </summary>
        protected internal int _RowId;

        public int _Uid;
        public string _Invoice;
        public int _Voucher;
        public int _JournalPostedId;
        public int _PurchaseNumber;
        public DateTime _Created;
        public DateTime _DocumentDate;
        public DateTime _PostingDate;
        public DateTime _PayDate;
        public DateTime _Approved1Date;
        public DateTime _Approved2Date;
        /// <summary>
        /// Read-only views of the low four _Flags bits; they change only when loadFields reads the
        /// flags byte.
        /// </summary>
        public bool _Attached { get => (_Flags & 1) != 0; }
        public bool _Zipped { get => (_Flags & (1 << 1)) != 0; }
        public bool _InEnvelope { get => (_Flags & (1 << 2)) != 0; }
        public bool _Envelope { get => (_Flags & (1 << 3)) != 0; }
        public FileextensionsTypes _Fileextension;

        public ContentTypes _Content;
        public byte _Currency;
        public double _Amount, _Qty, _EnteredVatAmount;
        public string _Text, _TransType, _CreditorAccount, _CostAccount, _PayAccount;
        public string _PrCategory, _Project, _PostingInstruction;
        public string _Reference, _FromEmail;
        public short _ViewInFolder;
        public string _Vat, _VatOperation;
        public string _Dim1, _Dim2, _Dim3, _Dim4, _Dim5;
        public string _UserName, _Url, _UserLogidId;
        public string _Approver1, _Approver2, _Split;
        public DateTime _SplitFromDate, _SplitToDate;
        public PaymentTypes _PaymentMethod;
        public string _PaymentId;
        /// <summary>
        /// Streamed only for versions 9 to 14; records loaded from other versions get 0.
        /// </summary>
        public int _SizeKB;
        /// <summary>
        /// Serialised offset account lines, as one byte array; null means none, which is what
        /// _HasOffsetAccounts reports.
        /// </summary>
        byte[] _OffsetAccountList;
        /// <summary>Do never use this field, as it is loaded into <see cref="Document.UserField"/></summary>
        byte[] _CustomFields;
        /// <summary>
        /// _LoadedData holds the array most recently loaded; saveFields compares it by reference
        /// with _Data to decide whether the file bytes are sent.
        /// </summary>
        public byte[] _LoadedData, _Data;

        public bool _HasOffsetAccounts { get => _OffsetAccountList != null; }

        /// <summary>
        /// Deserialises the stored lines into the requested type using this document's company id,
        /// and returns null when none are stored.
        /// </summary>
        public GLOffsetAccountLine[] GetOffsetAccount(Type type)
        {
            return _OffsetAccountList == null ? null : (GLOffsetAccountLine[])StreamingManager.ToArray(type, _OffsetAccountList, 88, _CompanyId);
        }
        /// <summary>
        /// Null clears the list. Otherwise the lines are serialised with this document's company
        /// id, and the resulting bytes replace the old list.
        /// </summary>
        public void SetOffsetAccount(IEnumerable<GLOffsetAccountLine> OffsetAccounts)
        {
            if (OffsetAccounts == null)
            {
                _OffsetAccountList = null;
                return;
            }
            var reuse = StreamingManagerReuse.Create(_CompanyId);
            reuse.ToStream(OffsetAccounts);
            _OffsetAccountList = reuse.ToByteArrayAndExit();
        }

        /// <summary>
        /// Generates a deterministic Guid from CompanyId and RowId.
        /// </summary>
        /// <returns>Guid or Guid.Empty if no RowId or CompanyId</returns>
        public Guid GetGuid()
        {
            // Uses the same computation as the static overload, so it returns Guid.Empty while
            // either id is 0.
            return Document.GetGuid(_CompanyId, _RowId);
        }

        /// <summary>
        /// The setter only takes effect while the company id is 0, so this property cannot move a
        /// document to another company.
        /// </summary>
        public int CompanyId
        {
            get { return _CompanyId; }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        /// <summary>
        /// Unlike SelectRowId, this setter overwrites any existing row id, which also changes the
        /// results of Equals and GetHashCode.
        /// </summary>
        public int RowId
        {
            get { return _RowId; }
            set { _RowId = value; }
        }

        public bool IsWebUrl
        {
            get
            {
                return _Url != null && (_Url.StartsWith("http", StringComparison.OrdinalIgnoreCase) || _Url.StartsWith("www", StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
