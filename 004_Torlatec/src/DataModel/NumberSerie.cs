/*
 * Represents a number series record, plus a cache filter that selects series by whether they
 * generate keys. Six booleans share the `_Flags` byte. `Version` returns 1 for API versions below
 * 64 and 2 otherwise; version 2 inserts `_Length` between `_LastValue` and `_Next` in both
 * `saveFields` and `loadFields`. While loading, the record already cached under the same company
 * and row supplies prior string values to the string reader. Identity and hash are the row number.
 */
using System;
using Torlatec.Common;
using System.Linq;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Supplied SerieCache filter .
    /// </summary>
    public class NumberSerieSQLCacheFilter : SQLCacheFilter
    {
        readonly bool GenerateKey;
        public NumberSerieSQLCacheFilter(SQLCache cache, bool GenerateKey) : base(cache)
        {
            this.GenerateKey = GenerateKey;
        }

        /// <summary>
        /// Casts `rec` directly and compares it with bit 32 of the record's flags (`_GenerateKey`).
        /// </summary>
        public override bool IsValid(object rec)
        {
            return ((NumberSerie)rec)._GenerateKey == GenerateKey;
        }
    }

	public class NumberSerie : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        private Int32 _CompanyId;
        private Int16 _RowNo;
        public String _Serie;
        public String _Name;
        public byte _Flags;
        public byte _Length;
        public Int32 _FirstValue;
        public Int32 _Next;
        public Int32 _LastValue;
        public String _Prefix;
		/// <summary>
		/// The setter truncates to `Int16`, so values outside -32768 to 32767 wrap around.
		/// </summary>
		public Int32 RowId { get { return _RowNo; } set { _RowNo = (Int16)value; } }
        public String KeyStr { get { return _Serie; } set { _Serie = value; } }
        public String KeyName { get { return _Name; } }
        public String PropertyOfKeyStr { get { return "Serie";}}
        public DateTime UpdatedAt { get; set; }
		public Boolean HasNotes { get { return false; } set {  } }
		public Boolean HasDocs { get { return false; } set {  } }
		public Object Attachment { get; set; }
		/// <summary>
		/// The six flags use bits 1, 2, 4, 8, 16 and 32. Each setter clears and sets only its own
		/// bit.
		/// </summary>
		public Boolean _Blocked { get { return ((_Flags & 1) != 0); } set { _Flags = (Byte)((_Flags & ~1) | (value ? 1 : 0)); } }
		public Boolean _Manual { get { return ((_Flags & 2) != 0); } set { _Flags = (Byte)((_Flags & ~2) | (value ? 2 : 0)); } }
		public Boolean _Continuous { get { return ((_Flags & 4) != 0); } set { _Flags = (Byte)((_Flags & ~4) | (value ? 4 : 0)); } }
		public Boolean _KeepAbortedNumbers { get { return ((_Flags & 8) != 0); } set { _Flags = (Byte)((_Flags & ~8) | (value ? 8 : 0)); } }
		public Boolean _InUse { get { return ((_Flags & 16) != 0); } set { _Flags = (Byte)((_Flags & ~16) | (value ? 16 : 0)); } }
		public Boolean _GenerateKey { get { return ((_Flags & 32) != 0); } set { _Flags = (Byte)((_Flags & ~32) | (value ? 32 : 0)); } }
		
		// User code begin: Torlatec.Client.DataModel.NumberSerie.CS
        // User code end

        public Type BaseEntityType()
        {
            return typeof(NumberSerie);
        }

        public override bool Equals(Object obj)
        {
            // User code begin: Torlatec.Client.DataModel.NumberSerie.Equals
            NumberSerie x = (obj as NumberSerie);
            if (x != null)
            {
                // If either row number is nonzero, the row numbers decide. Two unsaved records,
                // both with row 0, are equal only when they are the same object.
                if (x._RowNo != 0 || _RowNo != 0) //default c# init for construct
                    return _RowNo == x._RowNo;
            }
            return this == x;
            // User code end
        }

        public override int GetHashCode()
        {
            // Returns the row number, which is consistent with `Equals` whenever a row number is
            // set.
            return _RowNo;
        }

        public int Version(int ClientAPIVersion)
        {
            // API versions below 64 get version 1, which leaves out `_Length`.
            if (ClientAPIVersion < 64)
                return 1;
            else
                return 2;
        }
        public int ClassId()
        {
            return 41;
        }

        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // User code begin: Torlatec.Client.DataModel.NumberSerie.beforesave

            // User code end

            Streaming.writeShortId(_RowNo, w);
            Streaming.writeString(_Serie, w);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Prefix, w);
            w.writeByte(_Flags);
            Streaming.writeMaxVal(_FirstValue, Int32.MaxValue, w);
            Streaming.writeMaxVal(_LastValue, Int32.MaxValue, w);
            // `_Length` sits between the last and next values in the stream, so `loadFields` must
            // read it at exactly this point.
            if (SaveVersion >= 2)
                Streaming.writeNum(_Length, w);
            Streaming.writeMaxVal(_Next, Int32.MaxValue, w);

            // User code begin: Torlatec.Client.DataModel.NumberSerie.aftersave
		
            // User code end
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Versions other than 1 or 2 go to `VersionException.Exit`.
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
				VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            // Looks up the cached record with this company and row and falls back to this object
            // if none is found. Its current strings are passed to `readString` for series, name
            // and prefix.
            var This = (NumberSerie)(Company.GetRecordFromCache(_CompanyId, typeof(NumberSerie), _RowNo) as TorlatecBaseEntity) ?? (NumberSerie)this;
            _Serie = Streaming.readString(r, This._Serie, 10);
            _Name = Streaming.readString(r, This._Name, 30);
            _Prefix = Streaming.readString(r, This._Prefix, 10);
            _Flags = r.readByte();
            var val = (int)r.readNum();
            // A stored first value of 0 or less is raised to 1; for example, -5 loads as 1.
            _FirstValue = Math.Max(1,val);
            _LastValue = (int)r.readNum();
            // A version 1 stream leaves `_Length` as it was before the load.
            if (SavedWithVersion >= 2)
                _Length = Streaming.readByteNull(r);
            _Next = (int)r.readNum();

            // User code begin: Torlatec.Client.DataModel.NumberSerie.loadFields

            // User code end

            // User code begin: Torlatec.Client.DataModel.NumberSerie.afterloadfields

            // User code end

        }


        // User code begin: Torlatec.Client.DataModel.NumberSerie.CS

        public NumberSerie()
        {

        }

        // User code end 

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
	}
}
