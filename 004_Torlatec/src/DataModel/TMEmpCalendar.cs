/*
 * Describes a working calendar keyed by a short row number, with a calendar code, a name and a
 * flag byte that holds the default and blocked markers. saveFields and loadFields stream the row
 * number, code, name and flags in that order. loadFields passes a cached copy's code and name to
 * its string reads. LoadLines fetches the calendar's lines lazily: it shares one pending query
 * among callers, stores the result in CalendarLines and exposes the pending state through
 * IsLoading.
 */
using Torlatec.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.API.System;
using Torlatec.Common.Utility;
using Torlatec.ClientTools.DataModel;

#nullable enable
namespace Torlatec.DataModel
{
    public class TMEmpCalendar : TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName, IdKey, IRowId
    {
        int _CompanyId;
        short _RowNo;
        public string _Calendar;
        public string _Name;
        byte _Flags;
        IEnumerable<TMEmpCalendarLineClient>? _CalendarLines;
        TaskCompletionSource<IEnumerable<TMEmpCalendarLineClient>>? tcs;

        /// <summary>
        /// Stored as a short, so assigned values must fit in 16 bits.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }

        public string KeyStr { get { return _Calendar; } set { _Calendar = value; } }

        public string KeyName { get { return _Name; } }

        public string PropertyOfKeyStr { get { return "Calendar"; } }

        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object? Attachment { get; set; }

        /// <summary>
        /// Bit 0 of _Flags marks the default calendar and bit 1 a blocked one; each setter changes
        /// only its own bit. Example: with _Flags = 2 (blocked), setting _Default to true gives 3.
        /// </summary>
        public bool _Default { get { return (_Flags & 1) != 0; } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }
        public bool _Blocked { get { return (_Flags & 2) != 0; } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }

        public Type BaseEntityType() { return typeof(TMEmpCalendar); }

        /// <summary>
        /// The row number decides equality when either side has one. Two row-0 calendars are equal
        /// only as the same instance, which matches the row-number hash.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as TMEmpCalendar;
            if (other != null && (other._RowNo != 0 || _RowNo != 0))
                return _RowNo == other._RowNo;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return _RowNo; }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 224; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            w.write(_Calendar);
            w.write(_Name);
            w.writeByte(_Flags);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            var cached = (TMEmpCalendar)Company.GetRecordFromCache(_CompanyId, typeof(TMEmpCalendar), _RowNo) ?? this;
            _Calendar = Streaming.readString(r, cached._Calendar, 10);
            _Name = Streaming.readString(r, cached._Name, 40);
            _Flags = r.readByte();
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public IEnumerable<TMEmpCalendarLineClient>? CalendarLines { get { return _CalendarLines; } set { _CalendarLines = value; } }

        public bool IsLoading() { return tcs != null; }

        public Task<IEnumerable<TMEmpCalendarLineClient>> LoadLines(QueryAPI qapi)
        {
            // While a query is pending its task is returned, so callers share one query.
            var pending = this.tcs;
            if (pending != null)
                return pending.Task;

            var source = new TaskCompletionSource<IEnumerable<TMEmpCalendarLineClient>>();
            // Lines that are already loaded are returned at once, without a new query.
            if (_CalendarLines != null)
                source.TrySetResult(_CalendarLines);
            else
            {
                this.tcs = source;
                // A faulted or cancelled query clears tcs and passes its outcome to the returned
                // task.
                qapi.Query<TMEmpCalendarLineClient>(this).ContinueWith(t =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        this.tcs = null;
                        if (t.IsFaulted)
                            source.TrySetException(t.Exception!.InnerExceptions);
                        else
                            source.TrySetCanceled();
                        return;
                    }
                    var lines = t.Result;
                    // The lines are stored before tcs is cleared, so IsLoading turns false only
                    // once CalendarLines is set.
                    _CalendarLines = lines;
                    this.tcs = null;
                    source.TrySetResult(lines);
                });
            }
            return source.Task;
        }
    }
}
