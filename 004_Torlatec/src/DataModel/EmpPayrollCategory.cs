/*
 * Describes a payroll category: its number, name, pricing, dimensions and flags, saved and loaded
 * in a binary layout whose version depends on the client API version. The layout written by
 * saveFields must match the order read by loadFields. Row numbers are used for equality and
 * hashing. LoadRates fetches the category's per-employee rates once and caches them in Rates. The
 * pending task is kept in tcs, so a call made while a query is running gets that same task.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.Common.Utility;
using System.Threading.Tasks;
using Torlatec.API.System;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.DataModel
{
    public class EmpPayrollCategory : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        /// <summary>
        /// Only SetMaster, loadFields and the write-once CompanyId setter assign this.
        /// </summary>
        private int _CompanyId;
        /// <summary>
        /// Stored as a short, so RowId values must fit in Int16 because the RowId setter narrows
        /// them with a cast.
        /// </summary>
        protected internal short _RowNo;
        public string _Number;
        public string _Name;
        public string _Item;
        public string _PrCategory;
        public string _InternalProject;
        public string _ExternCode;
        public string _InvoiceText;
        /// <summary>
        /// Packs two booleans: bit 0x01 backs _ATP, and bit 0x02 set means the category is not
        /// invoiceable.
        /// </summary>
        private byte _Flags;
        public ItemUnit _Unit;
        public PayrollType _PayrollType;
        public InternalType _InternalType;
        public double _Rate;
        public double _SalesPrice;
        public double _Factor;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;

        /// <summary>
        /// Copies only the master's company id and no key fields.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity) { _CompanyId = MasterEntity.CompanyId; }
        [Key]
        public int RowId { get { return _RowNo; } set { _RowNo = (Int16)value; } }
        [NoSql]
        public string KeyStr { get { return _Number; } set { _Number = value; } }
        [NoSql]
        public string KeyName { get { return _Name; } }
        [NoSql]
        public string PropertyOfKeyStr { get { return "Number"; } }
        [NoSql]
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Constant false, and the setter discards its value, so notes and documents never register
        /// on this entity.
        /// </summary>
        [NoSql]
        public bool HasNotes { get { return false; } set { } }
        [NoSql]
        public bool HasDocs { get { return false; } set { } }
        [NoSql]
        public object Attachment { get; set; }
        /// <summary>
        /// Sets or clears bit 0x01 and leaves other bits alone, for example _Flags 0x02 with _ATP
        /// set to true becomes 0x03.
        /// </summary>
        public bool _ATP { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)(value == true ? _Flags | 0x01 : _Flags & ~0x01); } }
        /// <summary>
        /// Inverted bit, so a zero _Flags reads as invoiceable; setting false sets 0x02 and setting
        /// true clears it.
        /// </summary>
        public bool _Invoiceable { get { return (_Flags & 0x02) == 0; } set { _Flags = (byte)(value == false ? _Flags | 0x02 : _Flags & ~0x02); } }
        public Type BaseEntityType() { return typeof(EmpPayrollCategory); }
        /// <summary>
        /// If either row number is nonzero, only row numbers are compared, so row 0 and row 5
        /// differ. Two unsaved rows (both 0) are equal only if they are the same object, and a
        /// non-EmpPayrollCategory argument gives false.
        /// </summary>
        public override bool Equals(object obj) { var Row = obj as EmpPayrollCategory; if (Row != null) { if ((Row._RowNo != 0) || (this._RowNo != 0)) return this._RowNo == Row._RowNo; } return Object.ReferenceEquals(this, Row); }
        /// <summary>
        /// Consistent with Equals because equal rows share a row number; all unsaved rows hash to
        /// 0.
        /// </summary>
        public override int GetHashCode() { return _RowNo; }
        /// <summary>
        /// Client API below 76 gives layout 3, 76 to 80 gives 4, and 81 or higher gives 5. For
        /// example, client 80 gets the category field but not the internal project, type or factor.
        /// </summary>
        public int Version(int ClientAPIVersion) { if (ClientAPIVersion < 76)  return 3; if (ClientAPIVersion < 81) return 4; return 5; }
        public int ClassId() { return 98; }
        /// <summary>
        /// The category field is written only from version 4 on and the later three only from
        /// version 5 on, matching what loadFields reads.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_Number, w);
            Streaming.writeString(_Name, w);
            // The raw flags byte is written, so both flag bits travel together.
            w.write(_Flags);
            Streaming.writeString(_ExternCode, w);
            Streaming.writeMoney(_Rate, w);
            Streaming.writeString(_InvoiceText, w);
            Streaming.writeMoney(_SalesPrice, w);
            // Both enums are written as single bytes, so their values must fit in 0 to 255.
            w.write((byte)_PayrollType);
            w.write((byte)_Unit);
            Streaming.writeString(_Item, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
            if (SaveVersion >= 4)
                Streaming.writeString(_PrCategory, w);
            if (SaveVersion >= 5)
            {
                Streaming.writeString(_InternalProject, w);
                w.write((byte)_InternalType);
                Streaming.writeMoney(_Factor, w);
            }
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Layouts 3 to 5 are accepted, and any other is passed to VersionException.Exit.
            if (SavedWithVersion < 3 || SavedWithVersion > 5) VersionException.Exit(this, SavedWithVersion);
            // Must be set before the cache lookup below, which is keyed by this company id.
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // Uses the cached record with the same company and row number, or this object if there
            // is none. Its current strings are passed to each readString call below.
            var cr = (EmpPayrollCategory)Company.GetRecordFromCache(_CompanyId, typeof(EmpPayrollCategory), (int)_RowNo) ?? this;
            _Number = Streaming.readString(r, cr._Number, 10);
            _Name = Streaming.readString(r, cr._Name, 40);
            _Flags = r.readByte();
            _ExternCode = Streaming.readString(r, cr._ExternCode, 10);
            _Rate = Streaming.readMoney32Null(r);
            _InvoiceText = Streaming.readString(r, cr._InvoiceText, 60);
            _SalesPrice = Streaming.readMoney32Null(r);
            _PayrollType = (PayrollType)r.readByte();
            _Unit = (ItemUnit)r.readByte();
            // Reference fields are read as key strings of their referenced types, in the same
            // order saveFields writes them.
            _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            _Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            // Fields absent from older layouts are not assigned, so a reused object keeps their
            // previous values.
            if (SavedWithVersion >= 4)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            if (SavedWithVersion >= 5)
            {
                _InternalProject = Streaming.ReadKeyStr(r, typeof(Project));
                _InternalType = (InternalType)r.readByte();
                _Factor = Streaming.readMoney16Null(r);
            }
        }
        /// <summary>
        /// Write-once: the setter has effect only while the id is still zero. SetMaster and
        /// loadFields assign the field directly.
        /// </summary>
        [Key]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        /// <summary>
        /// Cache filled by LoadRates. Once it is non-null, later loads return it without querying.
        /// </summary>
        [NoSql]
        public IEnumerable<EmpPayrollCategoryEmployeeClient> Rates { get; set; }

        /// <summary>
        /// Non-null only while a rate query is in flight, which is what IsLoading reports.
        /// </summary>
        [NoSql]
        TaskCompletionSource<IEnumerable<EmpPayrollCategoryEmployeeClient>> tcs;
        public bool IsLoading() { return tcs != null; }
        public Task<IEnumerable<EmpPayrollCategoryEmployeeClient>> LoadRates(QueryAPI qapi)
        {
            // The field is copied to a local so that the check and the returned task use one
            // instance, even if the continuation clears tcs meanwhile.
            var ltcs = tcs;
            if (ltcs != null) return ltcs.Task;
            ltcs = new TaskCompletionSource<IEnumerable<EmpPayrollCategoryEmployeeClient>>();
            // With rates already cached, the returned task is already complete and tcs is left
            // null.
            if (Rates != null)
                ltcs.TrySetResult(Rates);
            else
            {
                tcs = ltcs;
                // This category is passed as the query's master, so only its rates are fetched.
                var query = qapi.Query<EmpPayrollCategoryEmployeeClient>(this);
                // When the query finishes it caches the rates and clears tcs before completing the
                // task, so callers resumed by it already see the cache. If the query fails or is
                // cancelled, tcs is cleared and the task is faulted or cancelled.
                query.ContinueWith((res) =>
                {
                    if (res.IsFaulted || res.IsCanceled)
                    {
                        tcs = null;
                        // Passing InnerExceptions unwraps the AggregateException, so awaiting
                        // callers see the query's own exceptions.
                        if (res.IsFaulted)
                            ltcs.TrySetException(res.Exception.InnerExceptions);
                        else
                            ltcs.TrySetCanceled();
                        return;
                    }
                    var result = res.Result;
                    Rates = result;
                    tcs = null;
                    ltcs.TrySetResult(result);

                });
            }
            return ltcs.Task;
        }
    }
}
