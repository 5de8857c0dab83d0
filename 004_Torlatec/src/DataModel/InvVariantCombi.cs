/*
 * Serializes a combination of an item key and up to five variant keys, each variant with a float
 * line number, plus a quantity and a flag byte. Records are streamed one after another through a
 * CustomWriter or CustomReader. The previous record is kept in clientParm, and each record writes
 * only the fields that differ from it. saveFields and loadFields must walk the mask bits in the
 * same order. Each of them stores the current record back into clientParm, so the next record in
 * the stream is compared against this one.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class InvVariantCombi : TorlatecChildEntity
    {
        /// <summary>
        /// Bit flags for the leading mask byte. A set bit means the field is present in the stream;
        /// a clear bit means the reader copies the field from the previous record.
        /// </summary>
        enum SaveMask
        {
            Item = 1,
            Variant1 = 2,
            Variant2 = 4,
            Variant3 = 8,
            Variant4 = 16,
            Variant5 = 32,
            /// <summary>
            /// Mask is 1|2|4 = 7. Used when there is no previous record, so item, Variant1 and
            /// Variant2 are always written; Variant3–5 are added to it only for save version 3.
            /// </summary>
            Mask = Item | Variant1 | Variant2,
        }

        int _RowId;
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        /// <summary>
        /// Obtain the CompanyId
        /// </summary>
        /// <value>The CompanyId</value>
        int _CompanyId;
        /// <summary>
        /// Write-once setter: it assigns only while the id is still 0. SetMaster and loadFields set
        /// the field directly and bypass this rule.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public byte _Flags;
        public string _Item, _Variant1, _Variant2, _Variant3, _Variant4, _Variant5;
        public float _LineNumber1, _LineNumber2, _LineNumber3, _LineNumber4, _LineNumber5;
        public double _Qty;

        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Item);
        }
        public Type GetMaster()
        {
            return typeof(InvItem);
        }
        /// <summary>
        /// Fills in the key part that comes from the master. An InvItem supplies the item key. An
        /// InvVariant supplies one variant key, placed in the slot chosen by its __VariantType. In
        /// both cases RowId is reset to 0.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var itm = MasterEntity as InvItem;
            if (itm != null)
            {
                _Item = itm._Item;
                _RowId = 0;
                return;
            }
            var v = MasterEntity as InvVariant;
            if (v != null)
            {
                // A __VariantType outside 1–5 matches no case, so it leaves every slot unchanged,
                // though RowId is still cleared below.
                switch (v.__VariantType)
                {
                    case 1: _Variant1 = v._Variant; break;
                    case 2: _Variant2 = v._Variant; break;
                    case 3: _Variant3 = v._Variant; break;
                    case 4: _Variant4 = v._Variant; break;
                    case 5: _Variant5 = v._Variant; break;
                }
                _RowId = 0;
            }
        }
        public Type BaseEntityType()
        {
            return typeof(InvVariantCombi);
        }
        /// <summary>
        /// When either side has a nonzero RowId, identity is the RowId, so two records with RowId 0
        /// and 5 are unequal. When both are 0, only reference equality counts.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var o = obj as InvVariantCombi;
            if (o != null && (o._RowId != 0 || _RowId != 0))
                return _RowId == o._RowId;
            return this == o;
        }
        public override int GetHashCode()
        {
            return _RowId;
        }

        /// <summary>
        /// Client API below 77 gets save version 2, which carries no Variant3–5. For example, 76
        /// gives 2 and 77 gives 3.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 77 ? 2 : 3;
        }
        public int ClassId()
        {
            return 137;
        }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Starts from the full base set; replaced below when a previous record exists in
            // clientParm.
            int mask = (int)SaveMask.Mask;
            var m = w.clientParm as InvVariantCombi;
            // Delta mode: a bit is set only if that variant string differs from the previous
            // record's. A line number is written only alongside its variant, so a change in the
            // line number alone does not set a bit.
            if (m != null)
            {
                mask = 0;
                if (_Item != m._Item)
                    mask += (int)SaveMask.Item;
                if (_Variant1 != m._Variant1)
                    mask += (int)SaveMask.Variant1;
                if (_Variant2 != m._Variant2)
                    mask += (int)SaveMask.Variant2;
                if (SaveVersion >= 3)
                {
                    if (_Variant3 != m._Variant3)
                        mask += (int)SaveMask.Variant3;
                    if (_Variant4 != m._Variant4)
                        mask += (int)SaveMask.Variant4;
                    if (_Variant5 != m._Variant5)
                        mask += (int)SaveMask.Variant5;
                }
            }
            else
            {
                // With no previous record and version 3, the mask becomes 7 + 8 + 16 + 32 = 63, so
                // every field is written.
                if (SaveVersion >= 3)
                    mask += (int)(SaveMask.Variant3 | SaveMask.Variant4 | SaveMask.Variant5);
            }

            // Header order is the mask byte, then RowId, then the flagged fields from Item to
            // Variant5. loadFields reads them in this same order.
            w.write((byte)mask);
            w.writeNum(_RowId);

            if ((mask & (int)SaveMask.Item) != 0) Streaming.writeString(_Item, w);
            if ((mask & (int)SaveMask.Variant1) != 0)
            {
                Streaming.writeString(_Variant1, w);
                w.write(_LineNumber1);
            }
            if ((mask & (int)SaveMask.Variant2) != 0)
            {
                Streaming.writeString(_Variant2, w);
                w.write(_LineNumber2);
            }
            if ((mask & (int)SaveMask.Variant3) != 0)
            {
                Streaming.writeString(_Variant3, w);
                w.write(_LineNumber3);
            }
            if ((mask & (int)SaveMask.Variant4) != 0)
            {
                Streaming.writeString(_Variant4, w);
                w.write(_LineNumber4);
            }
            if ((mask & (int)SaveMask.Variant5) != 0)
            {
                Streaming.writeString(_Variant5, w);
                w.write(_LineNumber5);
            }

            // The quantity is written through writeMoney after multiplying by 100. loadFields
            // divides the number it reads by 10000.
            Streaming.writeMoney(_Qty * 100, w);
            w.write(_Flags);
            // Makes this record the comparison base for the next saveFields call on the same
            // writer.
            w.clientParm = this;
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 2 and 3 are accepted; anything else goes to VersionException.Exit.
            if (SavedWithVersion < 2 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            // With no previous record, m is this object, so a field whose bit is clear keeps its
            // current value.
            var m = r.clientParm as InvVariantCombi ?? this;


            int mask = r.readByte();
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();

            if ((mask & (int)SaveMask.Item) != 0)
                _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = m._Item;

            if ((mask & (int)SaveMask.Variant1) != 0)
            {
                _Variant1 = Streaming.ReadKeyStr(r, typeof(InvVariant1));
                _LineNumber1 = r.readSingle();
            }
            else
            {
                _Variant1 = m._Variant1;
                _LineNumber1 = m._LineNumber1;
            }

            if ((mask & (int)SaveMask.Variant2) != 0)
            {
                _Variant2 = Streaming.ReadKeyStr(r, typeof(InvVariant2));
                _LineNumber2 = r.readSingle();
            }
            else
            {
                _Variant2 = m._Variant2;
                _LineNumber2 = m._LineNumber2;
            }

            // Version 2 writers never set bits 8, 16 or 32, so for such streams Variant3–5 and
            // their line numbers always come from m.
            if ((mask & (int)SaveMask.Variant3) != 0)
            {
                _Variant3 = Streaming.ReadKeyStr(r, typeof(InvVariant3));
                _LineNumber3 = r.readSingle();
            }
            else
            {
                _Variant3 = m._Variant3;
                _LineNumber3 = m._LineNumber3;
            }

            if ((mask & (int)SaveMask.Variant4) != 0)
            {
                _Variant4 = Streaming.ReadKeyStr(r, typeof(InvVariant4));
                _LineNumber4 = r.readSingle();
            }
            else
            {
                _Variant4 = m._Variant4;
                _LineNumber4 = m._LineNumber4;
            }

            if ((mask & (int)SaveMask.Variant5) != 0)
            {
                _Variant5 = Streaming.ReadKeyStr(r, typeof(InvVariant5));
                _LineNumber5 = r.readSingle();
            }
            else
            {
                _Variant5 = m._Variant5;
                _LineNumber5 = m._LineNumber5;
            }

            // For example, a stored number of 12500 loads as a quantity of 1.25.
            _Qty = r.readNum() / 10000d;
            _Flags = r.readByte();

            r.clientParm = this;
        }
    }
}
