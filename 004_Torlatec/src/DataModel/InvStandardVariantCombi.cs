/*
 * Holds one combination of a standard variant code with up to five variant codes, each paired with
 * a line number, as a child record of InvStandardVariant. SetMaster fills the parent code or one
 * variant slot from a master entity, and Equals and GetHashCode key the record on those six codes.
 * saveFields and loadFields stream the record. From format 4 on, each record is written as a
 * difference from the previous record on the same stream, which writer and reader each keep in
 * clientParm. Records must therefore be read back in the order, and with the format, they were
 * written.
 */
using Torlatec.Common;
using Torlatec.Common.Utility;
using System;
namespace Torlatec.DataModel
{
    public class InvStandardVariantCombi : TorlatecChildEntity
    {
        /// <summary>
        /// Reports whether the parent code is present, as judged by Streaming.HasValue.
        /// </summary>
        public bool MasterIsSet()
        {
            return Streaming.HasValue(_StandardVariant);
        }

        public Type GetMaster()
        {
            return typeof(InvStandardVariant);
        }

        /// <summary>
        /// CompanyId is always taken from the master. An InvStandardVariant supplies the parent
        /// code. An InvVariant fills only the slot matching its __VariantType, so an InvVariant2
        /// with _Variant "X" sets _Variant2 to "X" and leaves the other slots as they were. A type
        /// value outside 1 to 5, such as the base class's 0, changes no slot.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var i = MasterEntity as InvStandardVariant;
            if (i != null)
                _StandardVariant = i._Code;
            else if (MasterEntity is InvVariant v)
            {
                switch (v.__VariantType)
                {
                    case 1: _Variant1 = v._Variant; break;
                    case 2: _Variant2 = v._Variant; break;
                    case 3: _Variant3 = v._Variant; break;
                    case 4: _Variant4 = v._Variant; break;
                    case 5: _Variant5 = v._Variant; break;
                }
            }
        }

        public Type BaseEntityType()
        {
            return typeof(InvStandardVariantCombi);
        }

        /// <summary>
        /// Two records are equal when the standard variant and all five variant codes match. Line
        /// numbers and CompanyId are not compared, and GetHashCode draws on the same six codes, so
        /// equal records hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rec = obj as InvStandardVariantCombi;
            if (rec != null)
            {
                return _StandardVariant == rec._StandardVariant &&
                       _Variant1 == rec._Variant1 &&
                       _Variant2 == rec._Variant2 &&
                       _Variant3 == rec._Variant3 &&
                       _Variant4 == rec._Variant4 &&
                       _Variant5 == rec._Variant5;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (Util.GetHashCode(_StandardVariant) *
                  Util.GetHashCode(_Variant1) *
                  Util.GetHashCode(_Variant2) *
                  Util.GetHashCode(_Variant3) *
                  Util.GetHashCode(_Variant4) *
                  Util.GetHashCode(_Variant5));
        }

        private int _CompanyId;
        public string _StandardVariant;
        public string _Variant1;
        public string _Variant2;
        public string _Variant3;
        public string _Variant4;
        public string _Variant5;
        /// <summary>
        /// Each _LineNumberN travels with _VariantN: it is written, read, copied or reset together
        /// with it.
        /// </summary>
        public float _LineNumber1;
        public float _LineNumber2;
        public float _LineNumber3;
        public float _LineNumber4;
        public float _LineNumber5;

        /// <summary>
        /// Maps the client API version to a save format: 86 or higher gives 4, 77 to 85 gives 3,
        /// and anything lower gives 2. loadFields accepts formats 1 to 4.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion >= 86 ? 4 : ClientAPIVersion >= 77 ? 3 : 2;
        }
        public int ClassId()
        {
            return 139;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // nextColumnToSave starts as the highest slot holding a non-null variant. With only
            // _Variant1 and _Variant2 set it is 2, and the slots above it are not written.
            int nextColumnToSave, flags;
            if (_Variant5 != null)
                nextColumnToSave = 5;
            else if (_Variant4 != null)
                nextColumnToSave = 4;
            else if (_Variant3 != null)
                nextColumnToSave = 3;
            else if (_Variant2 != null)
                nextColumnToSave = 2;
            else if (_Variant1 != null)
                nextColumnToSave = 1;
            else
                nextColumnToSave = 0;
            // Format 4 writes a flag byte marking which of the standard variant and variants 1 to
            // 3 differ from the previous record written, which is held in clientParm. Variants 4
            // and 5 have no flag and are written whenever their column is included.
            if (SaveVersion >= 4)
            {
                var m =  w.clientParm as InvStandardVariantCombi;
                // With no previous record all four flags (0xF) are set, so every field up to the
                // column count is written.
                if (m != null)
                {
                    flags = 0;
                    if (_StandardVariant != m._StandardVariant)
                        flags |= 0x1;
                    // A changed slot raises the column count to at least that slot, so the count
                    // the reader receives always covers every flagged slot, even one that changed
                    // to null.
                    if (_Variant1 != m._Variant1)
                    {
                        flags |= 0x2;
                        if (nextColumnToSave < 1)
                            nextColumnToSave = 1;
                    }
                    if (_Variant2 != m._Variant2)
                    {
                        flags |= 0x4;
                        if (nextColumnToSave < 2)
                            nextColumnToSave = 2;
                    }
                    if (_Variant3 != m._Variant3)
                    {
                        flags |= 0x8;
                        if (nextColumnToSave < 3)
                            nextColumnToSave = 3;
                    }
                }
                else
                    flags = 0xF;
                w.writeByte((byte)flags);
            }
            else
                flags = 0x7F;
            // The current record becomes the reference for the next one. Older formats write no
            // flag byte, so flags stays 0x7F and every included column is written.
            w.clientParm = this;
            if ((flags & 0x1) != 0)
                Streaming.writeString(_StandardVariant, w);
            // Formats before 3 carry no column count, so exactly two variant columns are written
            // and variants 3 to 5 are left out of the stream.
            if (SaveVersion >= 3)
                w.write((byte)nextColumnToSave);
            else
                nextColumnToSave = 2;
            // Worked case: the previous record has the same standard variant and _Variant1, but
            // _Variant2 differs and no slot above it is set. The output is flag byte 0x04, column
            // count 2, then only _Variant2 and _LineNumber2.
            if (nextColumnToSave >= 1 && (flags & 0x2) != 0)
            {
                Streaming.writeString(_Variant1, w);
                w.write(_LineNumber1);
            }
            if (nextColumnToSave >= 2 && (flags & 0x4) != 0)
            {
                Streaming.writeString(_Variant2, w);
                w.write(_LineNumber2);
            }
            if (nextColumnToSave >= 3 && (flags & 0x8) != 0)
            {
                Streaming.writeString(_Variant3, w);
                w.write(_LineNumber3);
            }
            if (nextColumnToSave >= 4)
            {
                Streaming.writeString(_Variant4, w);
                w.write(_LineNumber4);
            }
            if (nextColumnToSave >= 5)
            {
                Streaming.writeString(_Variant5, w);
                w.write(_LineNumber5);
            }
        }

        /// <summary>
        /// Reads the layout saveFields wrote for the given format; formats outside 1 to 4 go to
        /// VersionException.Exit.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 4)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            int flags;
            InvStandardVariantCombi m;
            // From format 4, the previous record read on this reader supplies every field whose
            // flag bit is clear; when there is none, this record itself does. This record then
            // becomes the reference for the next read.
            if (SavedWithVersion >= 4)
            {
                var parm = r.clientParm;
                m = parm as InvStandardVariantCombi ?? this;
                flags = r.readByte();
                r.clientParm = this;
            }
            else
            {
                // Formats below 4 have no flag byte, so 0x7F marks every field as present in the
                // stream.
                m = this; flags = 0x7F;
            }

            if ((flags & 0x1) != 0)
                _StandardVariant = Streaming.ReadKeyStr(r, typeof(InvStandardVariant));
            else
                _StandardVariant = m._StandardVariant;

            int nextColumnToSave;
            // Formats below 3 have no column count and always hold two variant columns.
            if (SavedWithVersion >= 3)
                nextColumnToSave = r.readByte();
            else
                nextColumnToSave = 2;

            // A column within the count is read from the stream when flagged, or otherwise copied
            // with its line number from the reference record. Columns above the count are reset to
            // null and 0.
            if (nextColumnToSave >= 1)
            {
                if ((flags & 0x2) != 0)
                {
                    _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                    _LineNumber1 = r.readSingle();
                }
                else
                {
                    _Variant1 = m._Variant1;
                    _LineNumber1 = m._LineNumber1;
                }
            }
            else
            {
                _Variant1 = null;
                _LineNumber1 = 0f;
            }
            if (nextColumnToSave >= 2)
            {
                if ((flags & 0x4) != 0)
                {
                    _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                    _LineNumber2 = r.readSingle();
                }
                else
                {
                    _Variant2 = m._Variant2;
                    _LineNumber2 = m._LineNumber2;
                }
            }
            else
            {
                _Variant2 = null;
                _LineNumber2 = 0f;
            }
            if (nextColumnToSave >= 3)
            {
                if ((flags & 0x8) != 0)
                {
                    _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                    _LineNumber3 = r.readSingle();
                }
                else
                {
                    _Variant3 = m._Variant3;
                    _LineNumber3 = m._LineNumber3;
                }
            }
            else
            {
                _Variant3 = null;
                _LineNumber3 = 0f;
            }
            // Variants 4 and 5 have no flag bit, so within the count they are always read from the
            // stream.
            if (nextColumnToSave >= 4)
            {
                _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                _LineNumber4 = r.readSingle();
            }
            else
            {
                _Variant4 = null;
                _LineNumber4 = 0f;
            }
            if (nextColumnToSave >= 5)
            {
                _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                _LineNumber5 = r.readSingle();
            }
            else
            {
                _Variant5 = null;
                _LineNumber5 = 0f;
            }
        }
        /// <summary>
        /// CompanyId can be set only while it is still 0; later assignments are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId==0)_CompanyId = value; } }
    }
}
