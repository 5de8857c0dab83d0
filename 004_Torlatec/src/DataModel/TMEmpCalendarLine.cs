/*
 * Represents one dated entry of a calendar, with hours and a description. The entry is tied to its
 * calendar by the calendar code, and two lines with the same calendar and date count as the same
 * entry.
 */
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
using System;

#nullable enable
namespace Torlatec.DataModel
{
    public class TMEmpCalendarLine : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;
        public string _Calendar;
        
        public string _Description;
        public DateTime _Date;
        public double _Hours;

        public bool MasterIsSet() { return Streaming.HasValue(_Calendar); }
        public Type GetMaster() { return typeof(TMEmpCalendar); }

        /// <summary>
        /// Only a TMEmpCalendar master fills the calendar code; other masters set just the company
        /// id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is TMEmpCalendar calendar)
                _Calendar = calendar._Calendar;
        }

        public Type BaseEntityType() { return typeof(TMEmpCalendarLine); }

        /// <summary>
        /// The calendar-and-date comparison applies once this line has a calendar; before that,
        /// only the same instance is equal. Example: two lines of one calendar on one date are
        /// equal even if their hours differ.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as TMEmpCalendarLine;
            if (other != null && Streaming.HasValue(_Calendar))
                return _Calendar == other._Calendar && _Date == other._Date;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return Util.GetHashCode(_Calendar) * Util.GetHashCode(_Date); }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 225; }

        /// <summary>
        /// The order must match loadFields: calendar, hours, date, description.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Calendar, w);
            Streaming.writeMoney(_Hours, w);
            Streaming.writeSmallDate(_Date, w);
            Streaming.writeString(_Description, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Calendar = Streaming.ReadKeyStr(r, typeof(TMEmpCalendar));
            _Hours = Streaming.readMoney(r);
            _Date = Streaming.readSmallDate(r);
            // The description read is given this object's own current description.
            _Description = Streaming.readStringClientOrg(r, _Description, 50);
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
