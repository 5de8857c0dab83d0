/*
 * Links an employee to a calendar for a date range. It can be attached from either side through
 * SetMaster, which copies the calendar code or the employee number depending on the master's type.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using System;
#nullable enable
namespace Torlatec.DataModel
{
    public class TMEmpCalendarSetup : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _RowId;
        int _CompanyId;
        public string _Calendar;
        public string _Employee;
        public DateTime _ValidFrom;
        public DateTime _ValidTo;

        /// <summary>
        /// Attachment is judged by the calendar code only, even when the master was an employee.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_Calendar); }
        public Type GetMaster() { return typeof(TMEmpCalendar); }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is TMEmpCalendar calendar)
                _Calendar = calendar._Calendar;
            else if (MasterEntity is Employee employee)
                _Employee = employee._Number;
        }

        public Type BaseEntityType() { return typeof(TMEmpCalendarSetup); }

        /// <summary>
        /// Once this record has a calendar, identity is the calendar-and-employee pair. The row id
        /// and the dates are not compared, so two setups for the same pair over different periods
        /// are equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as TMEmpCalendarSetup;
            if (other != null && Streaming.HasValue(_Calendar))
                return _Calendar == other._Calendar && _Employee == other._Employee;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return Util.GetHashCode(_Calendar) * Util.GetHashCode(_Employee); }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 228; }

        /// <summary>
        /// The row id is written after both keys and before the dates, and loadFields reads in the
        /// same order.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Calendar, w);
            Streaming.writeString(_Employee, w);
            StreamingManager.writeNum(_RowId, w);
            Streaming.writeSmallDate(_ValidFrom, w);
            Streaming.writeSmallDate(_ValidTo, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Calendar = Streaming.ReadKeyStr(r, typeof(TMEmpCalendar));
            _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            _RowId = (int)r.readNum();
            _ValidFrom = Streaming.readSmallDate(r);
            _ValidTo = Streaming.readSmallDate(r);
        }

        public int RowId { get { return _RowId; } set { _RowId = value; } }

        /// <summary>
        /// Only the first nonzero company id is kept.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
