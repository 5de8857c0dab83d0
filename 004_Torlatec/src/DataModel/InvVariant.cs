/*
 * Models the codes of five variant dimensions. InvVariant carries the code, name, line number and
 * row id, plus the streaming logic. InvVariant1 to InvVariant5 differ only in the dimension number
 * they report through __VariantType and the type they give as BaseEntityType. That number feeds
 * ClassId, Equals and GetHashCode, so distinct records of different dimensions never compare
 * equal. The static helpers join up to five variant codes or names of an IVariant into one
 * ';'-separated string, and split such a string back into the five slots.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
namespace Torlatec.DataModel
{
    public class InvVariant : TorlatecStreamableEntity
    {
        /// <summary>
        /// Bounds the loop in SetMultiVariant, matching the five numbered subclasses.
        /// </summary>
        public const int MaxVariantensions = 5;
        /// <summary>
        /// The base reports dimension 0, which InvStandardVariantCombi.SetMaster maps to no slot.
        /// </summary>
        private const byte _VariantType = 0;

        private int _CompanyId;
        private int _RowId;

        /// <summary>
        /// Once either row id is nonzero, equality needs both the same dimension and the same row
        /// id. Records both at row 0 are equal only as the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rec = obj as InvVariant;
            if (rec != null && (_RowId != 0 || rec._RowId != 0))
                return this.__VariantType == rec.__VariantType && this._RowId == rec._RowId;
            return ReferenceEquals(this, rec);
        }
        /// <summary>
        /// For row 7 of dimension 2 the hash is 7 * (2 + 1) = 21. Adding 1 keeps dimension 0 from
        /// turning every hash into 0.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId * (__VariantType + 1);
        }
        public string _Variant;
        public virtual byte __VariantType { get { return _VariantType; } }

        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public string _Name;
        public string KeyStr
        {
            get { return _Variant; }
            set { _Variant = value; }
        }

        public string KeyName { get { return _Name; } }
        public string PropertyOfKeyStr { get { return "Variant"; } }

        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Variants keep no attachments: both flags read false and assignments are discarded.
        /// </summary>
        public bool HasNotes
        {
            get { return false; }
            set { }
        }
        public bool HasDocs
        {
            get { return false; }
            set { }
        }
        public object Attachment { get; set; }

        public float _LineNumber;

        /// <summary>
        /// Client API versions below 87 get format 2; all others get format 3.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion < 87 ? 2 : 3;
        }

        /// <summary>
        /// ClassId is 260 plus the dimension, so InvVariant1 to InvVariant5 report 261 to 265.
        /// </summary>
        public int ClassId()
        {
            return 260 + __VariantType;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Format 3 writes the row id with writeNum. Format 2 uses a short id, so a row id
            // above 0x7fff (32767) is passed to VersionException.Exit.
            if (SaveVersion >= 3)
                w.writeNum(_RowId);
            else
            {
                if (_RowId > 0x7fff)
                    VersionException.Exit(this, SaveVersion);
                StreamingManager.writeShortId((short)_RowId, w);
            }
            w.write(_Variant);
            w.write(_Name);
            w.write(_LineNumber);
        }

        /// <summary>
        /// Accepts formats 2 and 3. The row id, read first, picks the cached record of the same
        /// concrete type through BaseEntityType. That record's code and name are passed to
        /// Streaming.readString with lengths 20 and 40; without a cached record the object itself
        /// is used.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            if (SavedWithVersion >= 3)
                _RowId = (int)r.readNum();
            else
                _RowId = StreamingManager.readShortId(r);
            // The cast works because each subclass implements TorlatecBaseEntity; the base class
            // alone does not.
            var rec = (InvVariant)Company.GetRecordFromCache(_CompanyId, ((TorlatecBaseEntity)this).BaseEntityType(), _RowId) ?? this;
            _Variant = Streaming.readString(r, rec._Variant,20);
            _Name = Streaming.readString(r, rec._Name,40);
            _LineNumber = r.readSingle();
        }
        /// <summary>
        /// Only InvVariant and its subclasses can construct it.
        /// </summary>
        protected InvVariant() { }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        /// <summary>
        /// Joins Variant1 up to the highest non-null slot, checking from Variant5 down, with ';'
        /// between slots. Variant1 "A" and Variant2 "B" with the rest null gives "A;B", and with
        /// only Variant1 set it is returned unchanged.
        /// </summary>
        internal static string VariantStr(Torlatec.ClientTools.DataModel.IVariant v)
        {
            if (v.Variant5 != null)
                return StringBuilderReuse.Create(v.Variant1).Append(';').Append(v.Variant2).Append(';').Append(v.Variant3).Append(';').Append(v.Variant4).Append(';').Append(v.Variant5).ToStringAndRelease();
            else if (v.Variant4 != null)
                return StringBuilderReuse.Create(v.Variant1).Append(';').Append(v.Variant2).Append(';').Append(v.Variant3).Append(';').Append(v.Variant4).ToStringAndRelease();
            else if (v.Variant3 != null)
                return StringBuilderReuse.Create(v.Variant1).Append(';').Append(v.Variant2).Append(';').Append(v.Variant3).ToStringAndRelease();
            else if (v.Variant2 != null)
                return v.Variant1 + ";" + v.Variant2;
            else
                return v.Variant1;
        }
        /// <summary>
        /// Applies the same joining rule as VariantStr to the name slots.
        /// </summary>
        internal static string VariantNameStr(Torlatec.ClientTools.DataModel.IVariant v)
        {
            if (v.Variant5Name != null)
                return StringBuilderReuse.Create(v.Variant1Name).Append(';').Append(v.Variant2Name).Append(';').Append(v.Variant3Name).Append(';').Append(v.Variant4Name).Append(';').Append(v.Variant5Name).ToStringAndRelease();
            else if (v.Variant4Name != null)
                return StringBuilderReuse.Create(v.Variant1Name).Append(';').Append(v.Variant2Name).Append(';').Append(v.Variant3Name).Append(';').Append(v.Variant4Name).ToStringAndRelease();
            else if (v.Variant3Name != null)
                return StringBuilderReuse.Create(v.Variant1Name).Append(';').Append(v.Variant2Name).Append(';').Append(v.Variant3Name).ToStringAndRelease();
            else if (v.Variant2Name != null)
                return v.Variant1Name + ";" + v.Variant2Name;
            else
                return v.Variant1Name;
        }
        /// <summary>
        /// Splits value at each ';' into up to five slots. Empty or whitespace pieces become null,
        /// slots beyond the last piece are set to null, and pieces after the fifth are dropped. A
        /// null value clears all five. For "A;;C", Variant1 is "A", Variant2 null, Variant3 "C",
        /// and Variant4 and Variant5 null.
        /// </summary>
        internal static void SetMultiVariant(Torlatec.ClientTools.DataModel.IVariant v, string value)
        {
            string variant;
            int pos = value != null ? 0 : -1;
            for (int i = 0; i < MaxVariantensions; i++)
            {
                if (pos >= 0)
                {
                    var splitpos = value.IndexOf(';', pos);
                    if (splitpos >= 0)
                    {
                        variant = value.Substring(pos, splitpos - pos);
                        pos = splitpos + 1;
                    }
                    else
                    {
                        // A trailing ';' leaves pos at the end of the string, so this piece is
                        // empty and becomes null.
                        variant = value.Substring(pos);
                        pos = -1; // we are done
                    }
                    if (String.IsNullOrWhiteSpace(variant))
                        variant = null;
                }
                else
                    variant = null;
                switch (i)
                {
                    case 0:
                        v.Variant1 = variant;
                        break;
                    case 1:
                        v.Variant2 = variant;
                        break;
                    case 2:
                        v.Variant3 = variant;
                        break;
                    case 3:
                        v.Variant4 = variant;
                        break;
                    case 4:
                        v.Variant5 = variant;
                        break;
                }
            }
        }
    }

    public class InvVariant1 : InvVariant, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public override byte __VariantType { get { return 1; } }
        public Type BaseEntityType()
        {
            return typeof(InvVariant1);
        }
    }

    public class InvVariant2 : InvVariant, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public override byte __VariantType { get { return 2; } }
        public Type BaseEntityType()
        {
            return typeof(InvVariant2);
        }
    }

    public class InvVariant3 : InvVariant, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public override byte __VariantType { get { return 3; } }
        public Type BaseEntityType()
        {
            return typeof(InvVariant3);
        }
    }

    public class InvVariant4 : InvVariant, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public override byte __VariantType { get { return 4; } }
        public Type BaseEntityType()
        {
            return typeof(InvVariant4);
        }
    }

    public class InvVariant5 : InvVariant, TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        public override byte __VariantType { get { return 5; } }
        public Type BaseEntityType()
        {
            return typeof(InvVariant5);
        }
    }
}
