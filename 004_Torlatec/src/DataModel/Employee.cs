/*
 * Holds one employee record for a company and moves it to and from a binary stream through
 * saveFields and loadFields, which must read and write the same fields in the same order. From
 * save version 12 a presence bit mask leads the record. Older versions use a fixed mask reduced
 * step by step for fields that version lacks. Related price rows and time transactions are fetched
 * lazily through a query API, and one pending task is shared per collection. User-defined fields
 * stay as packed bytes in _CustomFields until a getter or setter unpacks them into the userFields
 * row.
 */
namespace Torlatec.DataModel
{
    public class Employee : Torlatec.Common.TorlatecBaseEntity, Torlatec.Common.TorlatecStreamableEntity, Torlatec.Common.IdKey, Torlatec.Common.IRowId, ITableFieldData, Torlatec.Common.IdKeyName, Torlatec.Script.parser.ObjectWithUserDefinedFields
    {
        /// <summary>
        /// Returned by ClassId and UserFieldTableId, and used as the table id for every user field
        /// lookup in this class.
        /// </summary>
        public const int CLASSID = 95;

        private int _CompanyId;
        private short _RowNo;
        public string _Number;
        public string _Name;
        /// <summary>
        /// Bit flags: 1 Invoice, 2 Confirmation, 4 Offer, 8 inverted ShowCost, 16 ApproveOnEmail.
        /// They are streamed as one byte regardless of version.
        /// </summary>
        private byte _Flags;
        public string _Address1;
        public string _Address2;
        public string _City;
        public string _ZipCode;
        public string _Email;
        public string _PrivateEmail;
        public string _Mobil;
        public string _PrivateMobil;
        public string _PersonalId;
        public string _PayId;
        public string _VechicleRegNo;
        public System.DateTime _Hired;
        public System.DateTime _Terminated;
        public System.DateTime _TMCloseDate;
        public System.DateTime _TMApproveDate;
        public ContactTitle _Title;
        public double _CostPrice;
        public double _SalesPrice;
        public int _Uid;
        public int _MNENo;
        public string _UserName;
        public string _UserLogidId;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public string _Group;
        public string _PayrollCategory;
        public string _Approver;
        public string _Approver2;
        public string _Warehouse;
        /// <summary>
        /// Packed user-field bytes as read from or written to the stream. They are turned into a
        /// TableFieldDataRow only when the UserField property is first used.
        /// </summary>
        private byte[] _CustomFields;

        /// <summary>
        /// Write-once: the setter only takes effect while the id is still 0, so a record cannot be
        /// moved to another company this way. SetMaster, saveFields and loadFields assign the field
        /// directly and bypass this guard.
        /// </summary>
        public int CompanyId
        {
            get { return _CompanyId; }
            set { if (_CompanyId == 0) _CompanyId = value; }
        }

        private System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.EmpPayrollCategoryEmployeeClient> _EmpPrices;
        public System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.EmpPayrollCategoryEmployeeClient> EmpPrices { get { return _EmpPrices; } set { _EmpPrices = value; } }
        /// <summary>
        /// Holds the pending load while a price query is in flight and is null otherwise. IsLoading
        /// reports this state, and concurrent LoadPrices callers share its task.
        /// </summary>
        System.Threading.Tasks.TaskCompletionSource<System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.EmpPayrollCategoryEmployeeClient>> tcs;

        public bool IsLoading() { return tcs != null; }
        /// <summary>
        /// Returns the cached price rows in an already completed task when _EmpPrices is set.
        /// Otherwise it starts one query keyed on this employee and publishes the completion source
        /// in tcs, so a second call made before the query finishes gets the same task instead of a
        /// second query.
        /// </summary>
        public System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.EmpPayrollCategoryEmployeeClient>> LoadPrices(Torlatec.API.System.QueryAPI qapi)
        {
            var tc = tcs;
            if (tc != null)
                return tc.Task;

            tc = new System.Threading.Tasks.TaskCompletionSource<System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.EmpPayrollCategoryEmployeeClient>>();
            if (_EmpPrices != null)
                tc.TrySetResult(_EmpPrices);
            else
            {
                tcs = tc;
                var task = qapi.Query<Torlatec.ClientTools.DataModel.EmpPayrollCategoryEmployeeClient>(this);
                // The continuation clears tcs on every outcome, so a failed or cancelled load can
                // be retried. On failure it forwards all inner exceptions, not the
                // AggregateException wrapper. _EmpPrices is only cached on success.
                task.ContinueWith((t) =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        tcs = null;
                        if (t.IsFaulted)
                            tc.TrySetException(t.Exception.InnerExceptions);
                        else
                            tc.TrySetCanceled();
                        return;
                    }
                    var param = t.Result;
                    // The result is cached before tcs is cleared, so a caller that sees IsLoading
                    // false afterwards finds the rows already in _EmpPrices.
                    _EmpPrices = param;
                    tcs = null;
                    tc.TrySetResult(param);
                });
            }
            return tc.Task;
        }

        private System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.TMJournalLineClient> _TMTransactions;
        public System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.TMJournalLineClient> TMTransactions { get { return _TMTransactions; } set { _TMTransactions = value; } }

        /// <summary>
        /// Same role as tcs, but for the time-journal transaction load.
        /// </summary>
        System.Threading.Tasks.TaskCompletionSource<System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.TMJournalLineClient>> tts;

        public bool IsLoadingTrans() { return tts != null; }
        /// <summary>
        /// Works like LoadPrices, with the query narrowed to journal lines whose Date starts at
        /// _TMApproveDate. Once loaded, the result is cached in _TMTransactions and is not queried
        /// again, even if _TMApproveDate changes later.
        /// </summary>
        public System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.TMJournalLineClient>> LoadTMTrans(Torlatec.API.System.QueryAPI qapi)
        {
            var ts = tts;
            if (ts != null)
                return ts.Task;

            ts = new System.Threading.Tasks.TaskCompletionSource<System.Collections.Generic.IEnumerable<Torlatec.ClientTools.DataModel.TMJournalLineClient>>();
            if (_TMTransactions != null)
                ts.TrySetResult(_TMTransactions);
            else
            {
                tts = ts;

                // The filter value is the approve date in the current culture's short date format
                // followed by "..". It is read when the query starts, so the loaded set reflects
                // the approve date at that moment.
                var param = new Torlatec.Common.PropValuePair[] { Torlatec.Common.PropValuePair.GenereteWhereElements(nameof(Torlatec.ClientTools.DataModel.TMJournalLineClient.Date),
                    typeof(System.DateTime), string.Format("{0:d}..", _TMApproveDate)) };
                var task = qapi.Query<Torlatec.ClientTools.DataModel.TMJournalLineClient>(this, param);
                task.ContinueWith((t) =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        tts = null;
                        if (t.IsFaulted)
                            ts.TrySetException(t.Exception.InnerExceptions);
                        else
                            ts.TrySetCanceled();
                        return;
                    }
                    var tmparam = t.Result;
                    _TMTransactions = tmparam;
                    tts = null;
                    ts.TrySetResult(tmparam);
                });
            }
            return ts.Task;            
        }

        /// <summary>
        /// Bit 1 backs HasNotes and bit 2 backs HasDocs. The byte is streamed only when nonzero,
        /// under presence bit 0x4000000.
        /// </summary>
        byte AttachmentFlags;

        /// <summary>
        /// Attaches the record to the master's company by writing _CompanyId directly, which
        /// bypasses the once-only guard on CompanyId. It also resets the row number, so the record
        /// counts as new for Equals and GetHashCode.
        /// </summary>
        public void SetMaster(Torlatec.Common.TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            _RowNo = 0;
        }

        /// <summary>
        /// The row number is stored as a short, so the setter truncates any value outside the Int16
        /// range.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }

        public string KeyStr
        {
            get { return _Number; }
            set { _Number = value; }
        }

        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Number"; } }

        public System.DateTime UpdatedAt { get; set; }

        public object Attachment { get; set; }
        /// <summary>
        /// Each setter clears its own bit and then ORs the new value back in, leaving the other bit
        /// untouched. For example, with AttachmentFlags 3, setting HasNotes to false gives 2.
        /// </summary>
        public bool HasNotes { get { return (AttachmentFlags & 1) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 2) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); } }

        public bool _Invoice { get { return (this._Flags & 1) != 0; } set { this._Flags = (byte)((this._Flags & (~1)) | (value ? 1 : 0)); } }
        public bool _Confirmation { get { return (this._Flags & 2) != 0; } set { this._Flags = (byte)((this._Flags & (~2)) | (value ? 2 : 0)); } }
        public bool _Offer { get { return (this._Flags & 4) != 0; } set { this._Flags = (byte)((this._Flags & (~4)) | (value ? 4 : 0)); } }

        /// <summary>
        /// This bit is inverted: a set bit 8 means false. A new record with _Flags 0 therefore
        /// shows cost. Setting _ShowCost to false on flags 0 gives 8.
        /// </summary>
        public bool _ShowCost { get { return (this._Flags & 8) == 0; } set { this._Flags = (byte)((this._Flags & (~8)) | (value ? 0 : 8)); } }


        public bool _ApproveOnEmail { get { return (this._Flags & 16) != 0; } set { this._Flags = (byte)((this._Flags & (~16)) | (value ? 16 : 0)); } }

        /// <summary>
        /// Once either record has a nonzero row number, identity is decided by row number alone.
        /// Two unsaved records (both 0) fall back to this == other. A non-Employee argument makes
        /// other null, so the comparison is against null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Employee;
            if (other != null)
            {
                if (other._RowNo != 0 || _RowNo != 0)
                    return _RowNo == other._RowNo;
            }
            return this == other;
        }

        /// <summary>
        /// Consistent with Equals for saved rows. All records with row number 0 share hash code 0.
        /// </summary>
        public override int GetHashCode() { return _RowNo; }
        /// <summary>
        /// Maps the client's API version to the save format this class writes for it. For example,
        /// 67 gives 6, 68 gives 7, 80 gives 9, 87 gives 11, and 88 or higher gives 12. It must stay
        /// within the 6..12 range that loadFields accepts.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 68) return 6; else if (ClientAPIVersion < 69) return 7; else if (ClientAPIVersion < 79) return 8; else if (ClientAPIVersion < 84) return 9; else if (ClientAPIVersion < 87) return 10; else if (ClientAPIVersion < 88) return 11; else return 12;
        }
        public int ClassId() { return CLASSID; }
        const int ignoreCustomField = 535298047;
        /// <summary>
        /// Writes the record in the order that loadFields reads it. Fields guarded by a mask bit
        /// are written only when that bit is set. Row number, number, name, flags and title are
        /// always written. As a side effect, _CompanyId is taken from the writer.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            int fields;
            // From version 12 the mask marks which fields are present, so null strings and values
            // without content cost nothing beyond their bit. Bit 128 covers the whole user block,
            // meaning Uid, UserName and UserLogidId, and is set when either name is non-null.
            if (SaveVersion >= 12)
            {
                fields = 0;
                if (_Address1 != null) fields |= 1;
                if (_Address2 != null) fields |= 2;
                if (_City != null) fields |= 4;
                if (_ZipCode != null) fields |= 8;
                if (_Mobil != null) fields |= 16;
                if (_Email != null) fields |= 32;
                if (_PersonalId != null) fields |= 64;
                if (_UserLogidId != null || _UserName != null) fields |= 128;
                if (_PayrollCategory != null) fields |= 256;
                if (_Approver != null) fields |= 512;
                if (_Approver2 != null) fields |= 1024;
                if (Torlatec.Common.Utility.Util.HasValue(_Hired)) fields |= 2048;
                if (Torlatec.Common.Utility.Util.HasValue(_CostPrice)) fields |= 4096;
                if (Torlatec.Common.Utility.Util.HasValue(_SalesPrice)) fields |= 8192;
                if (Torlatec.Common.Utility.Util.HasValue(_TMCloseDate)) fields |= 16384;
                if (Torlatec.Common.Utility.Util.HasValue(_TMApproveDate)) fields |= 32768;
                if (Torlatec.Common.Utility.Util.HasValue(_Terminated)) fields |= 65536;
                if (_PayId != null) fields |= 131072;
                if (_Group != null) fields |= 262144;
                if (_Warehouse != null) fields |= 524288;
                if (_VechicleRegNo != null) fields |= 0x100000;
                if (_Dim1 != null) fields |= 0x200000;
                if (_Dim2 != null) fields |= 0x400000;
                if (_Dim3 != null) fields |= 0x800000;
                // Bits from 0x1000000 upward are cast with unchecked, so any later bit that
                // reaches the int sign bit still compiles.
                if (_Dim4 != null) fields |= unchecked((int)0x1000000);
                if (_Dim5 != null) fields |= unchecked((int)0x2000000);
                if (AttachmentFlags != 0) fields |= unchecked((int)0x4000000);
                if (_PrivateMobil != null) fields |= unchecked((int)0x8000000);
                if (_PrivateEmail != null) fields |= unchecked((int)0x10000000);
                if (Torlatec.Common.Utility.Util.HasValue(_MNENo)) fields |= unchecked((int)0x20000000);
                // The mask is only written for version 12 and later. Older readers derive it from
                // the version instead, as the else branch below does.
                w.writeNum(fields);
            }
            else
            {
                // The subtractions are cumulative, so version 6 applies all five. 12288 is the
                // CostPrice (4096) plus SalesPrice (8192) bits. 256 is PayrollCategory, 0xC000 is
                // TMCloseDate plus TMApproveDate, 1536 is Approver plus Approver2, and 0x18000000
                // is PrivateMobil plus PrivateEmail. For example, version 9 only subtracts 1536
                // and 0x18000000.
                fields = ignoreCustomField;
                if (SaveVersion < 7)
                    fields -= 12288;
                if (SaveVersion < 8)
                    fields -= 256;
                if (SaveVersion < 9)
                    fields -= 0xC000;
                if (SaveVersion < 10)
                    fields -= 1536;
                if (SaveVersion < 11)
                    fields -= 0x18000000;
            }


            // From here on, the write order is the wire format and is mirrored exactly in
            // loadFields. Moving any line requires the same move on the reading side.
            Torlatec.Common.StreamingManager.writeShortId(_RowNo, w);
            w.write(_Number);
            w.write(_Name);
            w.write(_Flags);
            if ((fields & 1) != 0) w.write(_Address1);
            if ((fields & 2) != 0) w.write(_Address2);
            if ((fields & 4) != 0) w.write(_City);
            if ((fields & 8) != 0) w.write(_ZipCode);
            if ((fields & 16) != 0) w.write(_Mobil);
            if ((fields & 32) != 0) w.write(_Email);
            if ((fields & 64) != 0) w.write(_PersonalId);
            if ((fields & 0x8000000) != 0) w.write(_PrivateMobil);
            if ((fields & 0x10000000) != 0) w.write(_PrivateEmail);
            if ((fields & 0x100000) != 0) w.writeNotNullStr(_VechicleRegNo);
            if ((fields & 4096) != 0)
                Torlatec.DataModel.Streaming.writeMoney(_CostPrice, w);            
            if ((fields & 8192) != 0)
                Torlatec.DataModel.Streaming.writeMoney(_SalesPrice, w);
            if ((fields & 16384) != 0)
                Torlatec.DataModel.Streaming.writeSmallDate(_TMCloseDate, w);
            if ((fields & 32768) != 0)
                Torlatec.DataModel.Streaming.writeSmallDate(_TMApproveDate, w);
            if ((fields & 131072) != 0)
                w.write(_PayId);
            if ((fields & 2048) != 0)
                Torlatec.DataModel.Streaming.writeSmallDate(_Hired, w);
            if ((fields & 65536) != 0)
                Torlatec.DataModel.Streaming.writeSmallDate(_Terminated, w);
            if ((fields & 0x20000000) != 0)
                w.writeNum(_MNENo);

            // Uid is written before the always-present title byte, and the two user names after
            // it. Both the reader and the writer split the bit-128 block around _Title this way.
            if ((fields & 128) != 0)
                Torlatec.DataModel.Streaming.writeNum(_Uid, w);
            w.write((byte)_Title);
            if ((fields & 128) != 0)
            {
                w.write(_UserName);
                w.write(_UserLogidId);
            }

            if ((fields & 0x4000000) != 0)
                w.write(AttachmentFlags);

            if ((fields & 0x200000) != 0)  // Dimension no 1
                w.write(_Dim1);
            if ((fields & 0x400000) != 0)  // Dimension 2
                w.write(_Dim2);
            if ((fields & 0x800000) != 0)  // Dimension no 3
                w.write(_Dim3);
            if ((fields & 0x1000000) != 0)  // Dimension no 4
                w.write(_Dim4);
            if ((fields & 0x2000000) != 0)  // Dimension no 5
                w.write(_Dim5);
            if ((fields & 262144) != 0)
                w.write(_Group);

            if ((fields & 256) != 0)
                w.write(_PayrollCategory);
            if ((fields & 512) != 0)
                w.write(_Approver);
            if ((fields & 1024) != 0)
                w.write(_Approver2);
            if ((fields & 524288) != 0)
                w.write(_Warehouse);
            // Saving assigns the writer's company to this record, overriding whatever _CompanyId
            // held before.
            _CompanyId = w.CompanyId;
            // Unpacked user fields take precedence and are repacked against the current field
            // definitions. When packing yields nothing, a single zero byte is written in place of
            // the field block. If nothing was ever unpacked, the original _CustomFields bytes pass
            // through unchanged.
            if (userFields != null)
            {
                var strm = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (strm != null)
                {
                    w.writeBytes(strm);
                    strm.Release();
                }
                else
                    w.writeByte0();
            }
            else
                Torlatec.DataModel.Streaming.writeBytes(_CustomFields, w);
        }

        /// <summary>
        /// Rebuilds the record from the stream in the same order that saveFields uses. Versions
        /// outside 6..12 are rejected through VersionException.Exit before anything is read.
        /// </summary>
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 6 || SavedWithVersion > 12)
                Torlatec.Common.VersionException.Exit(this, SavedWithVersion);

            int fields;
            // Version 12 and later read the mask from the stream. Older versions rebuild it from
            // the same cumulative subtractions that saveFields uses, so both sides agree on which
            // fields exist.
            if (SavedWithVersion >= 12)
                fields = (int)r.readNum();
            else
            {
                fields = ignoreCustomField;
                if (SavedWithVersion < 7)
                    fields -= 12288;
                if (SavedWithVersion < 8)
                    fields -= 256;
                if (SavedWithVersion < 9)
                    fields -= 0xC000;
                if (SavedWithVersion < 10)
                    fields -= 1536;
                if (SavedWithVersion < 11)
                    fields -= 0x18000000;
            }

            // The company comes from the reader, not from the CompanyId setter. This lets a record
            // loaded into an object that already has a company take the reader's company.
            _CompanyId = r.CompanyId;
            _RowNo = Torlatec.Common.StreamingManager.readShortId(r);
            // x is the cached record with the same company, type and row number, or this record
            // when none is cached. Its current values are passed to the read helpers and become
            // the source of reused user fields below.
            var x = (Employee)Torlatec.DataModel.Company.GetRecordFromCache(_CompanyId, typeof(Employee), _RowNo) ?? this;
            _Number = Torlatec.DataModel.Streaming.readString(r, x._Number, 20);
            _Name = Torlatec.DataModel.Streaming.readString(r, x._Name, 40);
            _Flags = r.readByte();
            // String fields whose bit is clear are set to null, so a reused instance loses stale
            // values.
            if ((fields & 1) != 0) _Address1 = Torlatec.DataModel.Streaming.readString(r, x._Address1, 40); else _Address1 = null;
            if ((fields & 2) != 0) _Address2 = Torlatec.DataModel.Streaming.readString(r, x._Address2, 40); else _Address2 = null;
            if ((fields & 4) != 0) _City = Torlatec.DataModel.Streaming.readString(r, x._City, 30); else _City = null;
            if ((fields & 8) != 0) _ZipCode = Torlatec.DataModel.Streaming.readString(r, x._ZipCode, 12); else _ZipCode = null;
            if ((fields & 16) != 0) _Mobil = Torlatec.DataModel.Streaming.readString(r, x._Mobil, 20); else _Mobil = null;
            if ((fields & 32) != 0) _Email = Torlatec.DataModel.Streaming.readString(r, x._Email, 60); else _Email = null;
            if ((fields & 64) != 0) _PersonalId = Torlatec.DataModel.Streaming.readString(r, x._PersonalId, 15); else _PersonalId = null;
            if ((fields & 0x8000000) != 0) _PrivateMobil = Torlatec.DataModel.Streaming.readString(r, x._PrivateMobil, 20); else _PrivateMobil = null;
            if ((fields & 0x10000000) != 0) _PrivateEmail = Torlatec.DataModel.Streaming.readString(r, x._PrivateEmail, 60); else _PrivateEmail = null;
            if ((fields & 0x100000) != 0) _VechicleRegNo = Torlatec.DataModel.Streaming.readString(r, x._VechicleRegNo, 20); else _VechicleRegNo = null;
            // Unlike the strings, money and date fields whose bit is clear are not assigned, so
            // they keep whatever this instance held before the read.
            if ((fields & 4096) != 0) _CostPrice = Torlatec.DataModel.Streaming.readMoney32Null(r);
            if ((fields & 8192) != 0) _SalesPrice = Torlatec.DataModel.Streaming.readMoney32Null(r);
            if ((fields & 16384) != 0) _TMCloseDate = Torlatec.DataModel.Streaming.readSmallDateNull(r);
            if ((fields & 32768) != 0) _TMApproveDate = Torlatec.DataModel.Streaming.readSmallDateNull(r);
            if ((fields & 131072) != 0) _PayId = Torlatec.DataModel.Streaming.readString(r, x._PayId, 20); else _PayId = null;
            if ((fields & 2048) != 0) _Hired = Torlatec.DataModel.Streaming.readSmallDateNull(r);
            if ((fields & 65536) != 0) _Terminated = Torlatec.DataModel.Streaming.readSmallDateNull(r);
            if ((fields & 0x20000000) != 0) _MNENo = (int)r.readNum();

            if ((fields & 128) != 0) _Uid = Torlatec.DataModel.Streaming.readNum32Null(r);
            _Title = (ContactTitle)r.readByte();
            // Without bit 128, the whole user block is cleared together, including Uid, which was
            // not read.
            if ((fields & 128) != 0)
            {
                _UserName = r.readString(x._UserName);
                _UserLogidId = r.readString(x._UserLogidId);
            }
            else
            {
                _UserName = null;
                _UserLogidId = null;
                _Uid = 0;
            }
            if ((fields & 0x4000000) != 0) AttachmentFlags = r.readByte(); else AttachmentFlags = 0;

            // Key fields are read through ReadKeyStr with the referenced entity type: dimension
            // types, employee group, payroll category, employee for both approvers, and warehouse.
            if ((fields & 0x200000) != 0) _Dim1 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType1)); else _Dim1 = null;
            if ((fields & 0x400000) != 0) _Dim2 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType2)); else _Dim2 = null;
            if ((fields & 0x800000) != 0) _Dim3 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType3)); else _Dim3 = null;
            if ((fields & 0x1000000) != 0) _Dim4 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType4)); else _Dim4 = null;
            if ((fields & 0x2000000) != 0) _Dim5 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.GLDimType5)); else _Dim5 = null;
            if ((fields & 262144) != 0) _Group = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.EmployeeGroup)); else _Group = null;

            if ((fields & 256) != 0) _PayrollCategory = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.EmpPayrollCategory)); else _PayrollCategory = null;
            if ((fields & 512) != 0) _Approver = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Employee)); else _Approver = null;
            if ((fields & 1024) != 0) _Approver2 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.Employee)); else _Approver2 = null;
            if ((fields & 524288) != 0) _Warehouse = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(Torlatec.DataModel.InvWarehouse)); else _Warehouse = null;

            bool unchanged;
            // unchanged comes from readBytes. Unpacked user fields are taken over from the cached
            // record only when the bytes are unchanged and the reader is not for internal use. In every
            // other case they are dropped and rebuilt lazily from _CustomFields.
            _CustomFields = Torlatec.DataModel.Streaming.readBytes(x._CustomFields, r, out unchanged);
            if (!r.InternalUse && unchanged)
                userFields = x.userFields;
            else
                userFields = null;
        }

        /// <summary>
        /// Uses unpacked values when present. It returns null without unpacking when the record has
        /// no custom bytes. Otherwise, reading UserField unpacks _CustomFields once and keeps the
        /// row.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            if (userFields != null)
                return userFields[index];
            if (_CustomFields == null)
                return null;
            return UserField[index];
        }
        public long GetUserFieldInt64(int index)
        {
            // Passes null to the typed helper when there are neither unpacked values nor custom
            // bytes, so no empty row is created just to read. The typed getters below all follow
            // this pattern.
            return Torlatec.Common.TableFieldDataRowBase._getInt64(userFields ?? ((_CustomFields != null) ? UserField : null), index);
        }
        public System.DateTime GetUserFieldDateTime(int index)
        {
            return Torlatec.Common.TableFieldDataRowBase._getDateTime(userFields ?? ((_CustomFields != null) ? UserField : null), index);
        }
        public System.DateTime? GetUserFieldDateTimeNull(int index)
        {
            return Torlatec.Common.TableFieldDataRowBase._getDateTimeNull(userFields ?? ((_CustomFields != null) ? UserField : null), index);
        }
        public double GetUserFieldDouble(int index)
        {
            return Torlatec.Common.TableFieldDataRowBase._getDouble(userFields ?? ((_CustomFields != null) ? UserField : null), index);
        }
        public float GetUserFieldSingle(int index)
        {
            return Torlatec.Common.TableFieldDataRowBase._getSingle(userFields ?? ((_CustomFields != null) ? UserField : null), index);
        }
        public bool GetUserFieldBoolean(int index)
        {
            return Torlatec.Common.TableFieldDataRowBase._getBoolean(userFields ?? ((_CustomFields != null) ? UserField : null), index);
        }
        public string GetUserFieldString(int index)
        {
            return Torlatec.Common.TableFieldDataRowBase._getString(userFields ?? ((_CustomFields != null) ? UserField : null), index);
        }

        /// <summary>
        /// Name-based overloads resolve the name to an index with GetUserFieldIndex for this
        /// company and class, then delegate to the index-based versions.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public System.DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public System.DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }
        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, System.DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, System.DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }

        /// <summary>
        /// Setting a default value (here 0) on a record with no custom bytes and nothing unpacked
        /// does nothing, so no row is created. For example, SetUserFieldInt64(2, 0) on a fresh
        /// record leaves userFields null, while SetUserFieldInt64(2, 5) unpacks a row and stores 5.
        /// The setters below follow this pattern with their own defaults.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0L || this._CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// The default that is skipped here is DateTime.MinValue.
        /// </summary>
        public void SetUserFieldDateTime(int index, System.DateTime value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != System.DateTime.MinValue || this._CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDateTimeNull(int index, System.DateTime? value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != null || this._CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0D || this._CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != 0 || this._CustomFields != null)
                UserField.setValue(index, value);
        }

        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (value != false || this._CustomFields != null)
                UserField.setValue(index, value);
        }

        /// <summary>
        /// Both null and empty strings count as the default and are skipped when there is nothing
        /// to update.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null)
                userFields.setValue(index, value);
            else if (!string.IsNullOrEmpty(value) || this._CustomFields != null)
                UserField.setValue(index, value);
        }

        public int UserFieldTableId() { return Torlatec.DataModel.Employee.CLASSID; }

        /// <summary>
        /// Field definitions are looked up per company, which is why _CompanyId must be set before
        /// user fields are packed or resolved.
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
        /// Goes through UserField, so this always unpacks the row, unlike the index-based getters
        /// above.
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
        /// Always unpacks through UserField and assigns without the default-value check that the
        /// typed setters use.
        /// </summary>
        public void SetUserFieldIdx(int index, object value)
        {
            UserField[index] = value;
        }

        public System.Collections.Generic.IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }

        /// <summary>
        /// Treats the user field value as a key string and resolves it in the given table of this
        /// employee's company through GetRefForceLoad.
        /// </summary>
        public Torlatec.Common.IdKey FieldUserMasterRef(int index, int TableId)
        {
            var val = GetUserFieldString(index);
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, val);
        }

        public Torlatec.Common.IdKey FieldMasterRef(int index, System.Type RefType)
        {
            var val = GetUserFieldString(index);
            return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, val);
        }

        /// <summary>
        /// Replaces any unpacked or lazily built row with one built from the given values. From
        /// then on saveFields packs these values instead of passing _CustomFields through.
        /// </summary>
        public void SetUserFields(object[] Values)
        {
            userFields = new TableFieldDataRow(Values);
        }

        /// <summary>
        /// Null until the user fields are unpacked or set. While it is non-null, it takes priority
        /// over _CustomFields in every getter, setter and saveFields.
        /// </summary>
        private TableFieldDataRow userFields;
        public TableFieldDataRow UserField
        {
            // Builds the row on first access from the packed bytes, company and class id, then
            // caches it. A record loaded with changed bytes gets its row rebuilt here on the next
            // access.
            get { return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID)); }
            set { userFields = value; }
        }

        public System.Type BaseEntityType() { return typeof(Torlatec.DataModel.Employee); }
    }
}
