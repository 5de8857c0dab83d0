/*
 * Defines a VAT type record that streams itself in three versions, plus a cache filter that picks
 * records by their sale or buy direction. Several booleans share the `_Flags` byte, and sixteen
 * signed byte positions are packed into the two 64-bit fields `_Positions` and `_PositionsB`.
 * `Version` maps the client API version to a stream version. `saveFields` and `loadFields` then
 * write and read the fields in the same order: version 2 appends `_PositionsB`, and version 3
 * appends the percentages, the date and `_Positions`. Once a country is set, a record's identity
 * is its country plus its row number.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Vat types.
    /// </summary>
    public class VatTypeSQLCacheFilter : SQLCacheFilter
    {
        /// <summary>
        /// The direction this filter accepts, compared against bit 0 of each record's flags.
        /// </summary>
        readonly GLVatSaleBuy VatType;
        public VatTypeSQLCacheFilter(SQLCache cache, GLVatSaleBuy VatType) : base(cache)
        {
            this.VatType = VatType;
        }

        /// <summary>
        /// Casts `rec` directly, so a record of any other type throws `InvalidCastException`
        /// instead of returning false.
        /// </summary>
        public override bool IsValid(object rec)
        {
            return (((GLVatType)rec)._VatType == VatType);
        }
    }
	/// <summary>
	/// The row number is a byte and is unique only within a country, which is why `Equals` and
	/// `GetHashCode` combine both values.
	/// </summary>
	public class GLVatType : TorlatecBaseEntity, TorlatecStreamableEntity , IdKey, IRowId, IdKeyName
    {
        private Int32 _CompanyId;
        public byte _CountryId;
        public byte _RowNo;
        public String _Code;
        public String _Name;
        public byte _Flags;
        public double _Pct1;
        public double _Pct2;
        public DateTime _Date;
        public Int64 _Positions;
		public Int64 _PositionsB;
		// User code begin: Torlatec.Client.DataModel.GLVatType.CS
		// User code end

        public Type BaseEntityType()
        {
            return typeof(GLVatType);
        }
        /// <summary>
        /// The setter truncates to a byte, so 300 is stored as 44.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }
        public String KeyStr { get { return _Code; } set { _Code = value; } }
        public String PropertyOfKeyStr { get { return "Code";}}
        public String KeyName { get { return _Name; } }
        public DateTime UpdatedAt { get; set; }
		public Boolean HasNotes { get { return false; } set {  } }
		public Boolean HasDocs { get { return false; } set {  } }
		public Object Attachment { get; set; }
		/// <summary>
		/// Bit 0 of `_Flags`. The setter stores 0 for `Sale` and 1 for any other value, and the
		/// getter casts that raw bit back to `GLVatSaleBuy`.
		/// </summary>
		public GLVatSaleBuy _VatType { get { return (GLVatSaleBuy)(_Flags & 1); } set { _Flags = (Byte)((_Flags & ~1) | (value == GLVatSaleBuy.Sale ? 0 : 1)); } }
		/// <summary>
		/// Bit 1 of `_Flags`. `_UseOffsetAccount` on the next line is its read-only inverse and has
		/// no storage of its own.
		/// </summary>
		public Boolean _NoOffsetAccount { get { return ((_Flags & 2) != 0); } set { _Flags = (Byte)((_Flags & ~2) | (value ? 2 : 0)); } }
		public Boolean _UseOffsetAccount { get { return !((_Flags & 2) != 0); } }
		/// <summary>
		/// Bit 2 of `_Flags`. Each setter clears only its own bit, so the other flags are kept.
		/// </summary>
		public Boolean _UseTransAccount { get { return ((_Flags & 4) != 0); } set { _Flags = (Byte)((_Flags & ~4) | (value ? 4 : 0)); } }
		
		// User code begin: Torlatec.Client.DataModel.GLVatType.CS
        // User code end

        public override bool Equals(Object obj)
        {
            // User code begin: Torlatec.Client.DataModel.GLVatType.Equals
            GLVatType x = (obj as GLVatType);
            // A record whose country is still 0, such as a newly constructed one, is equal only to
            // itself.
            if (x != null && x._CountryId != 0)
                return _CountryId == x._CountryId && _RowNo == x._RowNo;            
            return this == x;
            // User code end
        }
        public override int GetHashCode()
        {
            // Puts the country in bit 16 and up and adds the row, so country 3, row 7 gives 196608
            // + 7 = 196615. Records that are equal by country and row therefore hash alike.
            return (_CountryId << 16) + _RowNo;
        }
        public int Version(int ClientAPIVersion)
        {
            // API versions below 11 get version 1, versions 11 to 58 get version 2, and 59 and up
            // get version 3.
            if (ClientAPIVersion < 59)
                if (ClientAPIVersion < 11)
                    return 1;
                else
                    return 2;
            else
                return 3;
        }
        public int ClassId()
        {
            return 113;
        }

        /// <summary>
        /// The write order must match `loadFields` exactly, because the stream carries no field
        /// markers.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // User code begin: Torlatec.Client.DataModel.GLVatType.beforesave

            // User code end

            w.write(_CountryId);
            w.write(_RowNo);
            w.write(_Flags);
            Streaming.writeString(_Code, w);
            Streaming.writeString(_Name, w);
            // Version 1 streams stop after the name, so `_PositionsB` and everything later is left
            // out.
            if (SaveVersion >= 2)
                Streaming.writeNum(_PositionsB, w);
            // Only version 3 carries the percentages, the date and the first position block.
            if (SaveVersion >= 3) {
                Streaming.writeMoney(_Pct1, w);
                Streaming.writeMoney(_Pct2, w);
                Streaming.writeSmallDate(_Date, w);
                Streaming.writeNum(_Positions, w);
            }

            // User code begin: Torlatec.Client.DataModel.GLVatType.aftersave
		
            // User code end
        }

        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            // Any version outside 1 to 3 is handed to `VersionException.Exit` before anything is
            // read.
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
				VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _CountryId = r.readByte();
            _RowNo = r.readByte();
            _Flags = r.readByte();
            _Code = r.readString(5);
            _Name = r.readString(300);
            // When an older stream is read, these fields keep whatever values they held before the
            // load.
            if (SavedWithVersion >= 2)
                _PositionsB = Streaming.readNum64Null(r);
            if (SavedWithVersion >= 3) {
                _Pct1 = Streaming.readMoney16Null(r);
                _Pct2 = Streaming.readMoney16Null(r);
                _Date = Streaming.readSmallDateNull(r);
                _Positions = Streaming.readNum64Null(r);
            }

            // User code begin: Torlatec.Client.DataModel.GLVatType.loadFields

            // User code end

            // User code begin: Torlatec.Client.DataModel.GLVatType.afterloadfields

            // User code end

        }
        /// <summary>
        /// The company can be set only while it is 0; later assignments are ignored. `loadFields`
        /// writes the backing field directly and so bypasses this rule.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
		/// <summary>
		/// Position 1 is the low byte of `_Positions`. The getter truncates to a signed byte, so
		/// 0xFF reads as -1. The setter masks the value to 8 bits, so -1 is stored as 0xFF, and it
		/// clears the old byte before OR-ing in the new one.
		/// </summary>
		public SByte _Position1 { get { return (SByte)(_Positions); } set { _Positions = (_Positions & ~(Int64)0xFF) | (((Int64)value) & 0xFF); } }
        /// <summary>
        /// Positions 2 to 6 use the same mask and shift pattern at bits 8, 16, 24, 32 and 40.
        /// </summary>
        public SByte _Position2 { get { return (SByte)(_Positions >> 8); } set { _Positions = (_Positions & ~(Int64)(0xFF << 8)) | ((((Int64)value) & 0xFF) << 8); } }
        public SByte _Position3 { get { return (SByte)(_Positions >> 16); } set { _Positions = (_Positions & ~(Int64)(0xFF << 16)) | ((((Int64)value) & 0xFF) << 16); } }
        public SByte _Position4 { get { return (SByte)(_Positions >> 24); } set { _Positions = (_Positions & ~((Int64)0xFF << 24)) | ((((Int64)value) & 0xFF) << 24); } }
        public SByte _Position5 { get { return (SByte)(_Positions >> 32); } set { _Positions = (_Positions & ~((Int64)0xFF << 32)) | ((((Int64)value) & 0xFF) << 32); } }
        public SByte _Position6 { get { return (SByte)(_Positions >> 40); } set { _Positions = (_Positions & ~((Int64)0xFF << 40)) | ((((Int64)value) & 0xFF) << 40); } }
        /// <summary>
        /// Position 7 reads bits 56 and up, and position 8 reads bits 48 to 55. The setter for 7
        /// stores the full byte at bit 56.
        /// </summary>
        public SByte _Position7 { get { return (SByte)(_Positions >> 56); } set { _Positions = (_Positions & ~((Int64)0xFF << 56)) | ((((Int64)value) & 0xFF) << 56); } }
        public SByte _Position8 { get { return (SByte)(_Positions >> 48); } set { _Positions = (_Positions & ~((Int64)0xFF << 48)) | ((((Int64)value) & 0xFF) << 48); } }
        /// <summary>
        /// Position 9 shares the low byte of `_PositionsB` with `_ModelBoxId`, so setting either
        /// one changes the other.
        /// </summary>
        public SByte _Position9 { get { return (SByte)(_PositionsB); } set { _PositionsB = (_PositionsB & ~(Int64)0xFF) | (((Int64)value) & 0xFF); } }
        /// <summary>
        /// Positions 10 to 15 occupy bits 8 to 55 of `_PositionsB` in steps of 8.
        /// </summary>
        public SByte _Position10 { get { return (SByte)(_PositionsB >> 8); } set { _PositionsB = (_PositionsB & ~(Int64)(0xFF << 8)) | ((((Int64)value) & 0xFF) << 8); } }
        public SByte _Position11 { get { return (SByte)(_PositionsB >> 16); } set { _PositionsB = (_PositionsB & ~(Int64)(0xFF << 16)) | ((((Int64)value) & 0xFF) << 16); } }
        public SByte _Position12 { get { return (SByte)(_PositionsB >> 24); } set { _PositionsB = (_PositionsB & ~((Int64)0xFF << 24)) | ((((Int64)value) & 0xFF) << 24); } }
        public SByte _Position13 { get { return (SByte)(_PositionsB >> 32); } set { _PositionsB = (_PositionsB & ~((Int64)0xFF << 32)) | ((((Int64)value) & 0xFF) << 32); } }
        public SByte _Position14 { get { return (SByte)(_PositionsB >> 40); } set { _PositionsB = (_PositionsB & ~((Int64)0xFF << 40)) | ((((Int64)value) & 0xFF) << 40); } }
        public SByte _Position15 { get { return (SByte)(_PositionsB >> 48); } set { _PositionsB = (_PositionsB & ~((Int64)0xFF << 48)) | ((((Int64)value) & 0xFF) << 48); } }
        /// <summary>
        /// Like position 7, the setter keeps the full byte at bit 56.
        /// </summary>
        public SByte _Position16 { get { return (SByte)(_PositionsB >> 56); } set { _PositionsB = (_PositionsB & ~((Int64)0xFF << 56)) | ((((Int64)value) & 0xFF) << 56); } }
        /// <summary>
        /// Reads the same byte as position 9, but unsigned, so 0xFF reads as 255 here and as -1
        /// there.
        /// </summary>
        public Byte _ModelBoxId { get { return (byte)_PositionsB; } set { _PositionsB = (_PositionsB & ~(Int64)0xFF) | (((Int64)value) & 0xFF); } }


        // User code begin: Torlatec.Client.DataModel.GLVatType.CS

        public GLVatType()
        {

        }

        // User code end 
	}
}
