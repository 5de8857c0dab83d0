/*
 * Stores a saved user report: owner user id, target company and sub id, name, comment, layout
 * bytes and a flags byte of options. Subclasses override __ReportVersion to fix the report version
 * number that saveFields writes.
 */
using System;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class UserReport : TorlatecStreamableEntity
    {
        public const int CLASSID = 101;
        int _CompanyId;
        private byte _ReportVersion;

        int _RowId;
        int _Uid;
        public string _Name;
        public string _Comment;

        /// <summary>
        /// Each flag property below reads or changes one bit of this byte and leaves the others as
        /// they are.
        /// </summary>
        private byte _Flags;
        public int _ForCompanyId;
        public int _ForSubId;

        public DateTime _UpdatedAt;

        public byte[] _Layout;

        public bool MasterIsSet()
        {
            // The master is treated as always set.
            return true;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // Only a Company master sets the company id, taken from its row id.
            var comp = MasterEntity as Company;
            if (comp != null)
            {
                this._CompanyId = comp.RowId;
            }
        }

        public bool _OpenForEdit { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & ~0x01) | (value ? 0x01 : 0)); } }
        public bool _AllUsers { get { return (_Flags & 0x02) != 0; } set { _Flags = (byte)((_Flags & ~0x02) | (value ? 0x02 : 0)); } }
        public bool _Compressed { get { return (_Flags & 0x04) != 0; } set { _Flags = (byte)((_Flags & ~0x04) | (value ? 0x04 : 0)); } }
        public bool _AllCompanies { get { return (_Flags & 0x8) != 0; } set { _Flags = (byte)((_Flags & ~0x8) | (value ? 0x8 : 0)); } }
        public bool _Default { get { return (_Flags & 0x10) != 0; } set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0x10 : 0)); } }
        public bool _CustomSource { get { return (_Flags & 0x20) != 0; } set { _Flags = (byte)((_Flags & ~0x20) | (value ? 0x20 : 0)); } }

        public UserReport()
        {
            // New reports start with _AllCompanies set, and with no other flags.
            _Flags = 0x8;
        }

        public Type BaseEntityType()
        {
            return typeof(UserReport);
        }

        public override bool Equals(object obj)
        {
            var instance = obj as UserReport;
            // If either side has a row id, equality is by row id; otherwise the comparison falls
            // back to ==.
            if (instance != null && ((instance._RowId != 0) || (_RowId != 0)))
                return _RowId == instance._RowId;
            return this == instance;
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        public int Version(int ClientAPIVersion)
        {
            // Version 5 adds the updated-at time to the stream; clients below API 77 get version
            // 4.
            if (ClientAPIVersion < 77)
                return 4;
            return 5;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// The base class returns the value loadFields read, while subclasses return a fixed
        /// number.
        /// </summary>
        public virtual byte __ReportVersion()
        {
            return _ReportVersion;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeNum(_Uid);
            // Saving changes _ForCompanyId itself. With _AllCompanies set it becomes 0; otherwise
            // a zero value becomes the writer's company. For example, with the flag clear, 0 and
            // writer company 12, the value 12 is stored and written.
            if (_AllCompanies)
                _ForCompanyId = 0;
            else if (_ForCompanyId == 0)
                _ForCompanyId = w.CompanyId;
            w.writeNum(_ForCompanyId);
            w.writeByte(_Flags);
            w.write(_Name);
            w.write(_Comment);
            if (SaveVersion >= 5)
                w.writeSmallDateTime(_UpdatedAt);
            // The virtual value is written rather than the field, so subclasses write their own
            // fixed number. loadFields stores it back in _ReportVersion.
            w.writeNum(__ReportVersion());
            w.writeNum(_ForSubId);
            w.writeBytes(_Layout);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 4 and 5 can be read.
            if (SavedWithVersion < 4 || SavedWithVersion > 5)
                VersionException.Exit(this, SavedWithVersion);

            _RowId = (int)r.readNum();
            _Uid = (int)r.readNum();
            _ForCompanyId = r.readNum32Null();
            _Flags = r.readByte();
            _CompanyId = r.CompanyId;
            _Name = r.readStringClientOrg(_Name, 40);
            _Comment = r.readStringClientOrg(_Comment, 200);
            if (SavedWithVersion >= 5)
                _UpdatedAt = r.readSmallDateTimeNull();
            _ReportVersion = (byte)r.readNum();
            _ForSubId = r.readNum32Null();
            _Layout = r.readBytes();
        }

        /// <summary>
        /// The setter assigns only while the company id is zero.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public int Uid { get { return _Uid; } }
    }
}
