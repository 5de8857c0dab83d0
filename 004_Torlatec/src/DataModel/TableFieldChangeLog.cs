/*
 * Records a change to one field of a table row. The old and new values are held as a pair of
 * integers, doubles or strings, alongside the field id, property name, user and time. saveFields
 * and loadFields delta-encode each record against the previous one kept in clientParm. The low two
 * mask bits choose the kind of value pair. The reader also accepts mask bit 128, which saveFields
 * does not set; it means two full records of the changed type follow, and they are loaded into
 * oldRec and newRec.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class TableFieldChangeLog : TorlatecChildEntity
    {
        /// <summary>
        /// SetMaster stores the changed entity in oldRec. loadFields replaces both fields when the
        /// stream carries full records.
        /// </summary>
        public TorlatecBaseEntity oldRec, newRec;

        public const int CLASSID = 64;

        internal int _CompanyId;
        public int _TableId, _TableRowId, _Uid;
        public DateTime _Time;
        public int _FieldId;
        public string _UserName;

        public long _OldInt, _NewInt;
        public double _OldDbl, _NewDbl;
        public string _OldStr, _NewStr, _PropName;

        public bool MasterIsSet()
        {
            return _TableId != 0;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _TableId = ((TorlatecStreamableEntity)MasterEntity).ClassId();
            _CompanyId = MasterEntity.CompanyId;
            // oldRec is kept so that loadFields can find out which entity type to create when full
            // records follow.
            oldRec = MasterEntity;
            if (MasterEntity is IdKey idKey)
            {
                _TableRowId = idKey.RowId;
            }
            else if (MasterEntity is IRowId rid)
            {
                _TableRowId = rid.RowId;
            }
        }

        public override bool Equals(object obj)
        {
            var instance = obj as TableFieldChangeLog;
            // When the other record has a nonzero user id, equality needs the same table, row,
            // field and time; otherwise the comparison falls back to ==.
            if (instance != null && instance._Uid != 0)
                return _TableId == instance._TableId && _TableRowId == instance._TableRowId && _FieldId == instance._FieldId && _Time == instance._Time;
            return this == instance;
        }

        public override int GetHashCode()
        {
            // For example, table 64, row 10 and field 3 give 1920, and any zero id gives 0.
            return _TableId * _TableRowId * _FieldId;
        }

        public Type BaseEntityType()
        {
            return typeof(TableFieldChangeLog);
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return CLASSID;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Mask layout: bits 1–2 give the value kind (1 integer, 2 double, 3 string), 4 is
            // time, 8 is field id plus property name, 16 is user id plus name, 32 is row id, 64 is
            // table id. The mask starts at 1, so this method always writes the integer pair.
            int mask = 1;
            var prevInstance = w.clientParm as TableFieldChangeLog;
            if (prevInstance != null)
            {
                if (_Time != prevInstance._Time)
                    mask |= 4;
                if (_FieldId != prevInstance._FieldId)
                    mask |= 8;
                if (_Uid != prevInstance._Uid)
                    mask |= 16;
                if (_TableRowId != prevInstance._TableRowId)
                    mask |= 32;
                if (_TableId != prevInstance._TableId)
                    mask |= 64;
            }
            else
                mask |= 4 + 8 + 16 + 32 + 64;
            w.writeByte((byte)mask);
            if ((mask & 64) != 0)
                w.writeNum(_TableId);
            if ((mask & 4) != 0)
                w.write(_Time.Ticks);
            if ((mask & 32) != 0)
                w.writeNum(_TableRowId);
            if ((mask & 16) != 0)
            {
                w.writeNum(_Uid);
                w.writeString(_UserName);
            }
            // A kind of 0 would write no value pair; here the kind is always 1.
            switch (mask & 3)
            {
                case 1:
                    w.writeNum(_OldInt);
                    w.writeNum(_NewInt);
                    break;
                case 2:
                    w.writeDouble(_OldDbl);
                    w.writeDouble(_NewDbl);
                    break;
                case 3:
                    w.writeString(_OldStr);
                    w.writeString(_NewStr);
                    break;
            }
            if ((mask & 8) != 0)
            {
                w.writeShortId((short)_FieldId);
                w.writeString(_PropName);
            }
            w.clientParm = this;
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 can be read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            var prevInstance = r.clientParm as TableFieldChangeLog;
            // The fields are read in the same order saveFields writes them: mask, table, time,
            // row, user, values, field.
            var b = r.readByte();
            _CompanyId = r.CompanyId;
            if ((b & 64) != 0)
                _TableId = (int)r.readNum();
            else
                _TableId = prevInstance._TableId;
            if ((b & 4) != 0)
                _Time = new DateTime(r.readInt64());
            else
                _Time = prevInstance._Time;
            if ((b & 32) != 0)
                _TableRowId = (int)r.readNum();
            else
                _TableRowId = prevInstance._TableRowId;
            if ((b & 16) != 0)
            {
                _Uid = (int)r.readNum();
                var tmp = r.readString();
                if (tmp != null)
                    _UserName = tmp;
                else if (_Uid == 0)
                    _UserName = null;
            }
            else
            {
                _Uid = prevInstance._Uid;
                _UserName = prevInstance._UserName;
            }
            // A kind of 0 reads no values and leaves the value fields as they were.
            switch (b & 3)
            {
                case 1:
                    _OldInt = r.readNum64Null();
                    _NewInt = r.readNum64Null();
                    break;
                case 2:
                    _OldDbl = r.readDoubleNull();
                    _NewDbl = r.readDoubleNull();
                    break;
                case 3:
                    _OldStr = r.readString();
                    _NewStr = r.readString();
                    break;
            }
            if ((b & 8) != 0)
            {
                _FieldId = r.readShortId();
                _PropName = r.readString();
            }
            else
            {
                _FieldId = prevInstance._FieldId;
                _PropName = prevInstance._PropName;
            }

            // The type of the full records is taken from the previous record's oldRec, else from
            // this record's oldRec, else from the oldRec of the reader's UpdateInto target. If no
            // type is found, neither record is read.
            if ((b & 128) != 0)
            {
                var theType = prevInstance != null ? prevInstance.oldRec.GetType() : (oldRec != null ? oldRec.GetType() : (r.UpdateInto as TableFieldChangeLog)?.oldRec?.GetType());
                if (theType != null)
                {
                    // The old record is read first and the new record second, each into a fresh
                    // instance of that type.
                    oldRec = (TorlatecBaseEntity)Activator.CreateInstance(theType);
                    r.ToObject((TorlatecStreamableEntity)oldRec);
                    newRec = (TorlatecBaseEntity)Activator.CreateInstance(theType);
                    r.ToObject((TorlatecStreamableEntity)newRec);
                }
            }
            r.clientParm = this;
        }

        /// <summary>
        /// The setter assigns only while the company id is zero.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
