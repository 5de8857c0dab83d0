/*
 * Records a change to one row of some table: the table's class id, the row id, the user id and
 * name, an action byte and a time. SetMaster fills the table, company and row ids from the changed
 * entity. saveFields and loadFields stream the record. From version 3 on, they encode each record
 * as a delta against the previous record, which is kept in the writer's or reader's clientParm.
 * Records must therefore be read back in the same order, through one reader, as they were written
 * through one writer.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class TableChangeLog : TorlatecChildEntity
    {
        public const int CLASSID = 64;

        public int _CompanyId, _TableId, _TableRowId, _Uid;
        public byte _Action;
        public DateTime _Time;
        public string _UserName;

        public bool MasterIsSet()
        {
            // The master counts as set once a table id has been assigned.
            return _TableId != 0;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // The changed entity's class id becomes the table id, and the cast throws if it is not
            // a TorlatecStreamableEntity. The row id comes from IdKey first, then from IRowId, and
            // otherwise keeps its previous value.
            _TableId = ((TorlatecStreamableEntity)MasterEntity).ClassId();
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is IdKey idKey)
            {
                _TableRowId = idKey.RowId;
            }
            else if (MasterEntity is IRowId rid)
            {
                _TableRowId = rid.RowId;
            }
        }
        /// <summary>
        /// The setter assigns only while the company id is still zero, so the first nonzero value
        /// is kept.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int TableId { get { return _TableId; } }
        public int TableRowId { get { return _TableRowId; } }
        public int Uid { get { return _Uid; } }
        public byte Action { get { return _Action; } }
        public DateTime Time { get { return _Time; } }
        public override bool Equals(object obj)
        {
            var instance = obj as TableChangeLog;
            // When the other record has a nonzero user id, two records are equal if their table
            // and row ids match; otherwise the comparison falls back to ==.
            if (instance != null && instance._Uid != 0)
                return _TableId == instance._TableId && _TableRowId == instance._TableRowId;
            return this == instance;
        }

        public override int GetHashCode()
        {
            // Records that are equal share both ids and so hash alike. For example, table 64 and
            // row 10 give 640, and any row id of 0 gives 0.
            return _TableId * _TableRowId;
        }
        public Type BaseEntityType()
        {
            return typeof(TableChangeLog);
        }

        public int Version(int ClientAPIVersion)
        {
            // Clients below API 73 get version 2, which has no mask byte.
            if (ClientAPIVersion < 73)
                return 2;
            return 3;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int mask;
            var prevInstance = w.clientParm as TableChangeLog;
            // Mask bits mark the fields that differ from the previous record: 1 for time, 2 for
            // user id plus name, 4 for action, 8 for table id. For example, a record that differs
            // from the previous one only in time gets mask 1 and writes just the row id and the
            // time.
            if (prevInstance != null && SaveVersion >= 3)
            {
                mask = 0;
                if (_Time != prevInstance._Time)
                    mask |= 1;
                if (_Uid != prevInstance._Uid)
                    mask |= 2;
                if (_Action != prevInstance._Action)
                    mask |= 4;
                if (_TableId != prevInstance._TableId)
                    mask |= 8;
            }
            else
                mask = 0xf;
            // Version 2 writes no mask byte, and its readers take all four fields as present.
            if (SaveVersion >= 3)
                w.writeByte((byte)mask);
            if ((mask & 8) != 0)
                w.writeNum(_TableId);
            // The row id is written for every record, whatever the mask.
            w.writeNum(_TableRowId);
            if ((mask & 2) != 0)
                w.writeNum(_Uid);
            if ((mask & 1) != 0)
                w.writeSmallDateTime(_Time);
            if ((mask & 4) != 0)
                w.writeByte(_Action);
            // The user name travels with the user id bit, so it is only written when the id
            // changed.
            if ((mask & 2) != 0)
                w.writeString(_UserName);

            // This record becomes the baseline for the next saveFields call on the same writer.
            w.clientParm = this;
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 2 and 3 can be read.
            if (SavedWithVersion < 2 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            int mask;
            var prevInstance = r.clientParm as TableChangeLog;
            if (SavedWithVersion >= 3)
                mask = r.readByte();
            else
                mask = 0xf;

            // The company id comes from the reader's context, not from the stream.
            _CompanyId = r.CompanyId;
            if ((mask & 8) != 0)
                _TableId = (int)r.readNum();
            else
                _TableId = prevInstance._TableId;
            _TableRowId = (int)r.readNum();
            if ((mask & 2) != 0)
                _Uid = (int)r.readNum();
            else
                _Uid = prevInstance._Uid;
            if ((mask & 1) != 0)
                _Time = r.readSmallDateTime();
            else
                _Time = prevInstance._Time;
            if ((mask & 4) != 0)
                _Action = r.readByte();
            else
                _Action = prevInstance._Action;
            if ((mask & 2) != 0)
            {
                var _UserNameTmp = r.readString();
                // A null name keeps the existing _UserName, unless the user id is 0, in which case
                // the name is cleared.
                if (_UserNameTmp != null)
                    _UserName = _UserNameTmp;
                else if (_Uid == 0)
                    _UserName = null;
            }
            else
                _UserName = prevInstance._UserName;
            // This record becomes the baseline for the next record read.
            r.clientParm = this;
        }
    }
}
