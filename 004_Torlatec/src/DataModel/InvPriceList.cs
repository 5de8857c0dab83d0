/*
 * Holds a price list header shared by the debtor and creditor subclasses, which differ only in the
 * __DCType code and their entity type. Eight boolean options are packed as bits of _Flags and two
 * attachment markers as bits of AttachmentFlags, and both bytes are streamed whole. saveFields and
 * loadFields follow five formats chosen by Version, and loading consults a cached record of the
 * same kind. LoadPrices fetches the price lines once through QueryAPI, links each line back to
 * this list and keeps them in ItemPrices.
 */
using System;
using Torlatec.Common;
using Torlatec.API.System;
using System.Threading.Tasks;
using Torlatec.ClientTools.DataModel;
using System.Collections.Generic;

namespace Torlatec.DataModel
{
    public class InvPriceList : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Bit 0x01 backs HasNotes and bit 0x02 backs HasDocs; the byte is streamed whole from
        /// format 4.
        /// </summary>
        private byte AttachmentFlags;
        /// <summary>
        /// Stays 0 for the base class. DebtorPriceList overrides __DCType to return 1 and
        /// CreditorPriceList to return 2.
        /// </summary>
        const byte _DCType = 0;

        private int _CompanyId;
        private short _RowNo;
        public DateTime _ValidFrom;
        public DateTime _ValidTo;
        public string _Name;
        public string _LinkToPricelist;
        private byte _Flags;
        public byte _Currency;
        public double _MarginRatio;
        public double _SalesCharge;
        public double _ExchangeRate;
        /// <summary>
        /// Pending load shared by concurrent LoadPrices calls. It is non-null only while a query is
        /// running, which is what IsLoading reports.
        /// </summary>
        TaskCompletionSource<IEnumerable<InvPriceListLineClient>> tcs;

        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return String.Empty; } }
        public string PropertyOfKeyStr { get { return "Name"; } }
        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return (AttachmentFlags & 0x01) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x01) | (value ? 0x01 : 0)); } }
        public bool HasDocs { get { return (AttachmentFlags & 0x02) != 0; } set { AttachmentFlags = (byte)((AttachmentFlags & ~0x02) | (value ? 0x02 : 0)); } }
        public object Attachment { get; set; }
        public virtual byte __DCType() { return _DCType; }

        public virtual Type BaseEntityType()
        {
            return typeof(InvPriceList);
        }
        /// <summary>
        /// Each option owns one bit of _Flags. The setter clears its bit and sets it again only
        /// when true, leaving the other seven bits unchanged; for example, _Flags 0x05 with
        /// _InclVat set to true gives 0x07.
        /// </summary>
        public bool _Active
        {
            get { return (_Flags & 0x01) != 0; }
            set { _Flags = (byte)((_Flags & ~0x01) | (value ? 0x01 : 0)); }
        }
        public bool _InclVat
        {
            get { return (_Flags & 0x02) != 0; }
            set { _Flags = (byte)((_Flags & ~0x02) | (value ? 0x02 : 0)); }
        }
        public bool _RoundMargin
        {
            get { return (_Flags & 0x04) != 0; }
            set { _Flags = (byte)((_Flags & ~0x04) | (value ? 0x04 : 0)); }
        }
        public bool _FirstMatch
        {
            get { return (_Flags & 0x08) != 0; }
            set { _Flags = (byte)((_Flags & ~0x08) | (value ? 0x08 : 0)); }
        }
        public bool _PriceUpdate
        {
            get { return (_Flags & 0x10) != 0; }
            set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0x10 : 0)); }
        }
        public bool _UseDeliveryDate
        {
            get { return (_Flags & 0x20) != 0; }
            set { _Flags = (byte)((_Flags & ~0x20) | (value ? 0x20 : 0)); }
        }
        public bool _PriceAndDiscount
        {
            get { return (_Flags & 0x40) != 0; }
            set { _Flags = (byte)((_Flags & ~0x40) | (value ? 0x40 : 0)); }
        }
        public bool _DiscountGroupFirst
        {
            get { return (_Flags & 0x80) != 0; }
            set { _Flags = (byte)((_Flags & ~0x80) | (value ? 0x80 : 0)); }
        }

        public override bool Equals(object obj)
        {
            var q1 = obj as InvPriceList;
            if (q1 != null)
            {
                if (q1._RowNo != 0 || _RowNo != 0)
                    return _RowNo == q1._RowNo;
            }
            return (object)this == (object)q1;
        }
        public override int GetHashCode()
        {
            return _RowNo;
        }
        /// <summary>
        /// API below 47 gives format 1 and 47 to 76 gives format 2 (margin ratio). 77 to 79 gives
        /// format 3 (sales charge), 80 to 87 gives format 4 (attachment flags), and 88 or later
        /// gives format 5 (exchange rate).
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 88)
            {
                if (ClientAPIVersion < 80)
                {
                    if (ClientAPIVersion < 77)
                    {
                        if (ClientAPIVersion < 47)
                            return 1;
                        return 2;
                    }
                    return 3;
                }
                return 4;
            }
            return 5;
        }
        /// <summary>
        /// Only type code 2 yields class id 30; the debtor type and the base class both yield 29.
        /// </summary>
        public int ClassId()
        {
            if (__DCType() == 2) // crediter
                return 30;
            return 29;
        }
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Name);
            w.writeByte(_Flags);
            Streaming.writeSmallDateTime(_ValidFrom, w);
            Streaming.writeSmallDateTime(_ValidTo, w);
            Streaming.writeNum(_Currency, w);
            if (SaveVersion >= 2)
                Streaming.writeMoney(_MarginRatio, w);
            if (SaveVersion >= 3)
                Streaming.writeMoney(_SalesCharge, w);
            if (SaveVersion >= 4)
                w.writeByte(AttachmentFlags);
            w.write(_LinkToPricelist);
            // The exchange rate is written only for a nonzero currency and from format 5, as the
            // reader expects.
            if (_Currency != 0 && SaveVersion >= 5)
                StreamingManager.writeDouble(_ExchangeRate, w);
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // Type code 2 selects the creditor type, and every other code selects the debtor type.
            // The same type is used for the cache lookup and for reading the linked price list
            // key.
            var type = __DCType() == 2 ? typeof(CreditorPriceList) : typeof(DebtorPriceList);
            // A cached record with the same company, type and row number supplies the previous
            // name passed to readString; without one, this object serves.
            var obj = (InvPriceList)Company.GetRecordFromCache(_CompanyId, type, (int)_RowNo) ?? this;
            _Name = Streaming.readString(r, obj._Name, 40);
            _Flags = r.readByte();
            _ValidFrom = Streaming.readSmallDateTimeNull(r);
            _ValidTo = Streaming.readSmallDateTimeNull(r);
            _Currency = Streaming.readByteNull(r);
            if (SavedWithVersion >= 2)
                _MarginRatio = Streaming.readMoney16Null(r);
            if (SavedWithVersion >= 3)
                _SalesCharge = Streaming.readMoney32Null(r);
            if (SavedWithVersion >= 4)
                AttachmentFlags = r.readByte();
            _LinkToPricelist = Streaming.ReadKeyStr(r, type);
            // In every other case the exchange rate is reset to 0, so a value from an earlier load
            // does not remain.
            if (_Currency != 0 && SavedWithVersion >= 5)
                _ExchangeRate = StreamingManager.readDouble(r);
            else
                _ExchangeRate = 0;
        }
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
        /// A _Currency of 0 means no currency and reads as null, and setting null stores 0.
        /// </summary>
        public Currencies? CurrencyEnum
        {
            get
            {
                if (_Currency <= 0)
                    return null;
                return (Currencies)_Currency;
            }
            set
            {
                _Currency = (byte)(value.HasValue ? value.Value : 0);
            }

        }

        /// <summary>
        /// Stays null until a query result arrives. A null result leaves it null, so the next
        /// LoadPrices queries again.
        /// </summary>
        public IEnumerable<InvPriceListLineClient> ItemPrices { get; set; }

        public bool IsLoading()
        {
            return tcs != null;
        }

        /// <summary>
        /// Concurrent callers share the pending task. Prices that are already loaded are returned
        /// as a completed task without querying. The task completes only in the continuation; a
        /// faulted or cancelled query clears tcs so a later call queries again.
        /// </summary>
        public Task<IEnumerable<InvPriceListLineClient>> LoadPrices(QueryAPI qapi)
        {
            var ret = tcs;
            if (ret != null)
                return ret.Task;

            ret = new TaskCompletionSource<IEnumerable<InvPriceListLineClient>>();
            if (ItemPrices != null)
                ret.TrySetResult(ItemPrices);
            else
            {
                // tcs is stored before the query starts, so calls made during the query get this
                // same task.
                this.tcs = ret;
                qapi.Query<InvPriceListLineClient>(this).ContinueWith(e => {
                    if (e.IsFaulted || e.IsCanceled)
                    {
                        tcs = null;
                        if (e.IsFaulted)
                            ret.TrySetException(e.Exception.InnerExceptions);
                        else
                            ret.TrySetCanceled();
                        return;
                    }
                    var arr = e.Result;
                    // Each line is linked back to this list before the lines are published. tcs is
                    // cleared before TrySetResult, so continuations of the task already see
                    // IsLoading as false.
                    if (arr != null)
                        for (int i = 0; i < arr.Length; i++)
                            arr[i].pList = this;
                    ItemPrices = arr;
                    tcs = null;
                    ret.TrySetResult(arr);
                });
            }
            return ret.Task;
        }
    }
}
