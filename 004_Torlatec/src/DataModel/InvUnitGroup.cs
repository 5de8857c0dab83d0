/*
 * Describes unit groups and the conversion lines inside them. InvUnitGroup is a keyed record
 * matched by row number; its code, name, two status flags and two attachment flags are streamed in
 * one fixed layout. InvUnitGroupLine is a child of a group that stores a factor from one unit code
 * to another, and it is matched by group code and unit pair. The static ConvertStaticUnits
 * supplies fixed factors between unit codes without any group and returns 0 for any pair it does
 * not list.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class InvUnitGroup : TorlatecBaseEntity, Torlatec.Common.IdKeyName, TorlatecStreamableEntity
    {
        private int _CompanyId;
        /// <summary>
        /// AttachmentFlags keeps HasNotes in bit 0 and HasDocs in bit 1. saveFields stores these
        /// two bits in the top two bits of the flag byte.
        /// </summary>
        private byte AttachmentFlags;

        /// <summary>
        /// _RowNo is a 16-bit value. The RowId setter casts and keeps only the low 16 bits, so
        /// 40000 would be stored as -25536.
        /// </summary>
        private short _RowNo;
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }
        public string _UnitGroup, _Name;
        public string KeyStr
        {
            get { return _UnitGroup; }
            set { _UnitGroup = value; }
        }

        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "UnitGroup"; } }

        public Type BaseEntityType()
        {
            return typeof(InvUnitGroup);
        }
        /// <summary>
        /// When either record has a nonzero row number, equality is decided by row number alone.
        /// Two records both at row 0 are equal only if they are the same instance. GetHashCode
        /// returns the row number, which agrees with this rule.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rec = obj as InvUnitGroup;
            if (rec != null && (_RowNo != 0 || rec._RowNo != 0))
                return this._RowNo == rec._RowNo;
            return Object.ReferenceEquals(this, rec);
        }

        public override int GetHashCode()
        {
            return _RowNo;
        }

        /// <summary>
        /// _Flags holds _Default in bit 0 and _Blocked in bit 1; only its low six bits survive a
        /// save and load.
        /// </summary>
        private byte _Flags;

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 226;
        }

        public DateTime UpdatedAt { get; set; }
        public bool HasNotes
        {
            get { return ((AttachmentFlags & 1) != 0); }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~1) | (value ? 1 : 0)); }
        }
        public bool HasDocs
        {
            get { return ((AttachmentFlags & 2) != 0); }
            set { AttachmentFlags = (byte)((AttachmentFlags & ~2) | (value ? 2 : 0)); }
        }
        public object Attachment { get; set; }

        /// <summary>
        /// The layout is a short row id, the group code, the name, then one byte combining _Flags
        /// with AttachmentFlags shifted left by 6. With _Default and HasDocs set, the byte is 0x01
        /// | (2 &lt;&lt; 6) = 0x81.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_UnitGroup, w);
            Streaming.writeString(_Name, w);
            w.writeByte((byte)(_Flags | (AttachmentFlags << 6)));
        }
        /// <summary>
        /// Only format 1 is accepted. The row number must be read first because it selects the
        /// cached record for this company and row. That record's current code and name are passed
        /// to Streaming.readString with the lengths 10 and 40, and when nothing is cached the
        /// record itself is used.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            var rec = (InvUnitGroup)Company.GetRecordFromCache(_CompanyId, typeof(InvUnitGroup), (int)_RowNo) ?? this;
            _UnitGroup = Streaming.readString(r, rec._UnitGroup, 10);
            _Name = Streaming.readString(r, rec._Name, 40);
            // The byte is split back: 0x81 gives _Flags = 0x81 & 0x3F = 1 and AttachmentFlags =
            // 0x81 >> 6 = 2.
            var flags = r.readByte();
            _Flags = (byte)(flags & 0x3F);
            AttachmentFlags = (byte)(flags >> 6);
        }

        /// <summary>
        /// Each setter sets or clears its own bit and leaves the other bits of _Flags unchanged.
        /// </summary>
        public bool _Default { get { return ((_Flags & 1) != 0); } set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); } }
        public bool _Blocked { get { return ((_Flags & 2) != 0); } set { _Flags = (byte)((_Flags & ~2) | (value ? 2 : 0)); } }
        /// <summary>
        /// As with the other records, CompanyId can be set only while still 0.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        /// <summary>
        /// Casts both enum values to byte and uses the same table as the byte overload.
        /// </summary>
        public static double ConvertStaticUnits(ItemUnit FromUnit, ItemUnit ToUnit) { return ConvertStaticUnits((byte)FromUnit, (byte)ToUnit); }
        /// <summary>
        /// Returns a fixed factor for an ordered pair of unit codes, and 0 for any pair not listed.
        /// Each pair appears in one direction only, so 19 to 18 gives 1000 but 18 to 19 gives 0. A
        /// code paired with itself also gives 0, so callers must treat 0 as no known factor.
        /// </summary>
        public static double ConvertStaticUnits(byte FromUnit, byte ToUnit)
        {
            switch(FromUnit)
            {
                // Factors chain within a group: 19 to 18 is 1000 and 18 to 17 is 100, so 19 to 17
                // is their product, 100*1000 = 100000. Likewise 19 to 16 is 1000*1000.
                case 19:
                    switch (ToUnit)
                    {
                        case 18:
                            return 1000;
                        case 17:
                            return 100*1000;
                        case 16:
                            return 1000*1000;
                        default:
                            return 0;
                    }
                case 18:
                    switch (ToUnit)
                    {
                        case 17:
                            return 100;
                        case 16:
                            return 1000;
                        default:
                            return 0;
                    }
                case 17:
                    switch (ToUnit)
                    {
                        case 16:
                            return 10;
                        default:
                            return 0;
                    }
                // 20 steps to 78 by 10 and 78 to 92 by 10, giving 100 for 20 to 92. The largest
                // value listed, 1000000000 for 20 to 12, still fits in an int before being
                // returned as a double.
                case 20:
                    switch (ToUnit)
                    {
                        case 78:
                            return 10;

                        case 92:
                            return 100;

                        case 13:
                            return 1000;

                        case 34:
                            return 1000000;

                        case 12:
                            return 1000000000;

                        default:
                            return 0;
                    }
                case 92:
                    switch (ToUnit)
                    {
                        case 13:
                            return 10;

                        case 34:
                            return 10000;

                        case 12:
                            return 10000000;

                        default:
                            return 0;
                    }
                // The chain continues: 13 to 34 is 1000 and 34 to 12 is 1000, so 13 to 12 is
                // 1000000.
                case 13:
                    switch (ToUnit)
                    {
                        case 34:
                            return 1000;

                        case 12:
                            return 1000000;

                        default:
                            return 0;
                    }

                case 34:
                    if (ToUnit == 12)
                        return 1000;
                    return 0;
                // 78 is listed only towards 13 and 92; the step into 78 from 20 is handled by the
                // case for 20.
                case 78:
                    switch (ToUnit)
                    {
                        case 13:
                            return 100;
                        case 92:
                            return 10;
                        default:
                            return 0;

                    }
                // 11, 10, 9 and 8 form a chain of tens, so 11 to 8 is 10 * 10 * 10 = 1000.
                case 11:
                    switch (ToUnit)
                    {
                        case 10:
                            return 10;
                        case 9:
                            return 100;
                        case 8:
                            return 1000;
                        default:
                            return 0;
                    }
                case 10:
                    switch (ToUnit)
                    {
                        case 9:
                            return 10;
                        case 8:
                            return 100;
                        default:
                            return 0;
                    }
                case 9:
                    switch (ToUnit)
                    {
                        case 8:
                            return 10;
                        default:
                            return 0;
                    }
                // 23 to 21 is the product of its steps: 10000 * 100 = 1000000.
                case 23:
                    switch (ToUnit)
                    {
                        case 22:
                            return 10000;
                        case 21:
                            return 1000000;
                        default:
                            return 0;
                    }
                case 22:
                    switch (ToUnit)
                    {
                        case 21:
                            return 100;
                        default:
                            return 0;
                    }
                // 26 to 24 equals 1000000 * 1000, the product of 26 to 25 and 25 to 24.
                case 26:
                    switch (ToUnit)
                    {
                        case 25:
                            return 1000000;
                        case 24:
                            return 1000000000;
                        default:
                            return 0;
                    }
                case 25:
                    switch (ToUnit)
                    {
                        case 24:
                            return 1000;
                        default:
                            return 0;
                    }
                case 50: 
                    switch (ToUnit)
                    {
                        case 49:
                            return 1000;
                        case 48:
                            return 1000000;
                        default:
                            return 0;
                    }
                // 85, 86, 87 and 1 each step by 10, so 85 to 1 is 1000.
                case 85:
                    switch (ToUnit)
                    {
                        case 86:
                            return 10;
                        case 87:
                            return 100;
                        case 1:
                            return 1000;
                        default:
                            return 0;
                    }
                case 86:
                    switch (ToUnit)
                    {
                        case 87:
                            return 10;
                        case 1:
                            return 100;
                        default:
                            return 0;
                    }
                
                case 87:
                    switch (ToUnit)
                    {
                        case 1:
                            return 10;
                        default:
                            return 0;
                    }
                case 49:
                    switch (ToUnit)
                    {
                        case 48:
                            return 1000;
                        default:
                            return 0;
                    }
                // 45 is listed only towards 11, so 45 to 10 returns 0 even though 11 to 10 is 10.
                case 45:
                    switch (ToUnit)
                    {
                        case 11:
                            return 100;
                        default:
                            return 0;
                    }
                // 54, 33 and 31 each have a single listed target.
                case 54:
                    switch (ToUnit)
                    {
                        case 1:
                            return 12;
                        default:
                            return 0;
                    }
                case 33:
                    switch (ToUnit)
                    {
                        case 6:
                            return 365;
                        default:
                            return 0;
                    }
                case 31:
                    switch (ToUnit)
                    {
                        case 6:
                            return 7;
                        default:
                            return 0;
                    }
                // 6, 4, 5 and 97 chain through 24, 60 and 60: 6 to 97 is 24 * 60 * 60 = 86400 and
                // 4 to 97 is 3600.
                case 6:
                    switch (ToUnit)
                    {
                        case 4 :
                            return 24;
                        case 5 :
                            return 24 * 60;
                        case 97 :
                            return 24 * 60 * 60;
                        default:
                            return 0;
                    }
                case 4:
                    switch (ToUnit)
                    {
                        case 5:
                            return 60;
                        case 97 :
                            return 60 * 60;
                        default:
                            return 0;
                    }
                
                case 5:
                    switch (ToUnit)
                    {
                        case 97:
                            return 60;
                        default:
                            return 0;
                    }
                case 89:
                    if (ToUnit == 88)
                        return 1000;
                    else
                        return 0;
                // Any FromUnit not listed above returns 0, including codes that appear only as
                // targets, such as 16, 12 or 97.
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Child of InvUnitGroup holding one factor for a unit pair; lines of the same group differ by
    /// _FromUnit and _ToUnit.
    /// </summary>
    public class InvUnitGroupLine : TorlatecChildEntity
    {
        private int _CompanyId;
        public string _UnitGroup;
        public double _Factor;
        public byte _FromUnit, _ToUnit;

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_UnitGroup);
        }
        public Type GetMaster()
        {
            return typeof(InvUnitGroup);
        }

        /// <summary>
        /// CompanyId is always copied; the group code is copied only when the master is an
        /// InvUnitGroup.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var g = MasterEntity as InvUnitGroup;
            if (g != null)
                _UnitGroup = g._UnitGroup;
        }


        public Type BaseEntityType()
        {
            return typeof(InvUnitGroupLine);
        }
        /// <summary>
        /// When this line has a group code, it equals another line with the same group code and
        /// unit pair, and the factor is not compared. Otherwise only the same instance is equal.
        /// GetHashCode uses the same three fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rec = obj as InvUnitGroupLine;
            if (rec != null && Streaming.HasValue(_UnitGroup))
            {
                return _UnitGroup == rec._UnitGroup && _FromUnit == rec._FromUnit && _ToUnit == rec._ToUnit;
            }
            return Object.ReferenceEquals(this, rec);
        }
        public override int GetHashCode()
        {
            return Util.GetHashCode(_UnitGroup) * Util.GetHashCode(_FromUnit) * Util.GetHashCode(_ToUnit);
        }
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 227;
        }
        
        /// <summary>
        /// Layout: group code, from-unit byte, to-unit byte, then the factor as a double.
        /// loadFields reads them back in this order.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_UnitGroup, w);
            w.write(_FromUnit);
            w.write(_ToUnit);
            w.write(_Factor);
        }
        /// <summary>
        /// Only format 1 is accepted and any other throws VersionException. The group code is read
        /// through Streaming.ReadKeyStr with the master type.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _UnitGroup = Streaming.ReadKeyStr(r, typeof(InvUnitGroup));
            _FromUnit = r.readByte();
            _ToUnit = r.readByte();
            _Factor = r.readDouble();
        }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
