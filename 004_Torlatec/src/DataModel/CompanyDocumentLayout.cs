/*
 * Describes the page layout of a company's printed business documents: a name, a font, five free
 * texts, a flags byte and two 70-byte arrays, _Rows and _Cols. Many printable elements keep their
 * vertical and horizontal position at a shared index of these arrays. The many byte properties are
 * named views onto single array slots, so callers read and write positions without touching the
 * arrays. A new instance holds zeroed arrays until SetDefault fills a default layout. saveFields
 * and loadFields stream the record in one fixed order, and loading hands the read helpers the
 * values of a cached record with the same row number when one exists.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Within a company, a layout's identity is its row number. Equals and GetHashCode use _RowNo,
    /// and loadFields looks up the cached copy by it.
    /// </summary>
    public class CompanyDocumentLayout : TorlatecBaseEntity, TorlatecStreamableEntity, IdKeyName
    {
        /// <summary>
        /// Stores only the low byte of the value, so 300 becomes 44 and a row number above 255
        /// cannot round-trip.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }

        /// <summary>
        /// The arrays are indexed by element rather than by row. Index k of _Rows pairs with index
        /// k of _Cols for most header elements, while indexes 0–9 of _Cols hold item-line columns
        /// and several slots of _Rows also hold column or size values. Every accessor indexes these
        /// arrays directly, so an array shorter than the index used throws
        /// IndexOutOfRangeException.
        /// </summary>
        private byte[] _Rows;   // 70 bytes
        private byte[] _Cols;   // 70 bytes

        private int _CompanyId;
        private byte _RowNo;
        public string _Name;
        public string _Font;
        /// <summary>
        /// Bit 0 is Default, bit 1 Landscape, bit 2 HasWatermark, bit 3 hides totals and bit 4
        /// FitToPage. Each property's setter masks out only its own bit.
        /// </summary>
        private byte _Flags;
        /// <summary>
        /// Holds a CompanyLayoutType value as a byte; UseFor and KeyName read it back through that
        /// enum.
        /// </summary>
        private byte _UseFor;

        public string _FreeText1;
        public string _FreeText2;
        public string _FreeText3;
        public string _FreeText4;
        public string _FreeText5;

        public String KeyStr { get { return _Name; } set { _Name = value; } }
        /// <summary>
        /// The key name is the enum name of the layout's use, not the stored _Name.
        /// </summary>
        public string KeyName { get { return ((CompanyLayoutType)_UseFor).ToString(); } }
        public string PropertyOfKeyStr { get { return "Name"; } }

        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// These members exist only to satisfy the entity interface: the getters return fixed
        /// values and the setters discard their input.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get { return null; } set { } }
        /// <summary>
        /// Raw watermark bytes, streamed last by both saveFields and loadFields.
        /// </summary>
        public byte[] _Watermark;

        /// <summary>
        /// LastMessage, MessageLanguage, MessageType and UpdatedAt are not written by saveFields,
        /// so they are not kept through a save and load.
        /// </summary>
        public string LastMessage;
        public Language MessageLanguage;
        public DebtorEmailType MessageType;

        #region Flags propertys
        /// <summary>
        /// For example, with _Flags 0x06, setting true gives (0x06 &amp; 0xfe) | 1 = 0x07, and
        /// setting false leaves 0x06.
        /// </summary>
        public bool _Default
        {
            get { return (_Flags & 0x1) != 0; }
            set { _Flags = (byte)((_Flags & 0xfe) | (value ? 1 : 0)); }
        }

        public bool _Landscape
        {
            get { return (_Flags & 2) != 0; }
            set { _Flags = (byte)((_Flags & 0xfd) | (value ? 2 : 0)); }
        }

        public bool _HasWatermark
        {
            get { return (_Flags & 4) != 0; }
            set { _Flags = (byte)((_Flags & 0xfb) | (value ? 4 : 0)); }

        }

        /// <summary>
        /// This flag is stored inverted: a clear bit 3 means totals are shown. Both a zeroed flags
        /// byte and the value 1 set by SetDefault therefore show totals.
        /// </summary>
        public bool _ShowTotals
        {
            get { return (_Flags & 8) == 0; }
            set { _Flags = (byte)((_Flags & 0xf7) | (value ? 0 : 8)); }
        }

        public bool _FitToPage
        {
            get { return (_Flags & 16) != 0; }
            set { _Flags = (byte)((_Flags & 0xef) | (value ? 16 : 0)); }
        }

        #endregion

        /// <summary>
        /// Row number 0 marks a record without identity. If both sides have row 0, only the same
        /// instance is equal; otherwise equality is by row number alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            var cf = obj as CompanyDocumentLayout;
            if (cf != null && (cf._RowNo != 0 || _RowNo != 0))
                return _RowNo == cf._RowNo;
            return this == cf;
        }

        /// <summary>
        /// Matches Equals for numbered rows, because equal row numbers give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowNo;
        }

        public Type BaseEntityType()
        {
            return typeof(Torlatec.DataModel.CompanyDocumentLayout);
        }

        #region Unistream

        /// <summary>
        /// Clients at API version 70 or above get format 4, which adds the font string after the
        /// free texts; older clients get format 3 without it.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            return ClientAPIVersion >= 70 ? 4 : 3;
        }

        public int ClassId()
        {
            return 10;
        }

        /// <summary>
        /// Writes only the listed indexes of the row array and leaves all others as they were. The
        /// highest index written is 48, so the array must hold at least 49 bytes. Read back through
        /// the accessors, index 21 is _PaymentDateRow (66), 32 is _CompanyBankRow (121), 33 is
        /// _CompanySWITFRow (126) and 36 is _CompanyRegNoRow (18).
        /// </summary>
        private static void SetDefaultRow(byte[] rb)
        {
            rb[0] = 72;     // FirstGridRow
            rb[1] = 120;    // LastGridRow
            rb[2] = 30;     // Max Text Lines on item
            rb[3] = 4;      // LeftMargin
            rb[4] = 5;      // Height for Itemrows
            rb[10] = 22;    // AddressRow
            rb[11] = 0;
            rb[12] = 2;    // Logo addressRow
            rb[13] = 58;    // Account Row
            rb[14] = 46;    // DocName Row (First row in header)
            rb[15] = 50;    // DocNumber Row
            rb[16] = 54;    // OrderNumber Row
            rb[17] = 62;    // Date Row
            rb[18] = 70;    // YourRef Row
            rb[19] = 0;     // OurRef Row
            rb[20] = 0;     // Payment Row
            rb[21] = 66;
            rb[25] = 0;     // FreeText1
            rb[26] = 4;     // FreeText2
            rb[27] = 8;     // FreeText3
            rb[28] = 12;    // FreeText4
            rb[29] = 16;    // FreeText5
            rb[30] = 0;     // Remark
            rb[31] = 0;     //Watermark
            rb[32] = 121;
            rb[33] = 126;
            rb[34] = 38;
            rb[35] = 0;
            rb[36] = 18;
            rb[48] = 10;    //LogoHeight
        }

        /// <summary>
        /// Follows the same pattern for columns. Indexes 0–5 set the item, text, quantity, price,
        /// discount-percent and total columns to 1, 10, 65, 80, 100 and 110, and index 51 sets
        /// _MessageCol to 3, the highest index written.
        /// </summary>
        private static void SetDefaultCol(byte[] cb)
        {
            cb[0] = 1;
            cb[1] = 10;
            cb[2] = 65;
            cb[3] = 80;
            cb[4] = 100;
            cb[5] = 110;
            cb[10] = 3; //GAddrCol
            cb[11] = 0; //GDelCol Number
            cb[12] = 90; //Logo Address Col
            cb[13] = 85; //Account Col
            cb[14] = 85; //GDocumentName Col
            cb[15] = 85;
            cb[16] = 85; //GOrderNumber col
            cb[17] = 85; //GDateCol
            cb[18] = 85;
            cb[19] = 0; //GOurRefCol
            cb[20] = 0; //GPayCol
            cb[21] = 85; //GPayDateCol
            cb[25] = 4; //FreeText1
            cb[26] = 4; //FreeText2
            cb[27] = 4; //FreeText3
            cb[28] = 4; //FreeText4
            cb[29] = 4; //FreeText5
            cb[30] = 0; // Remark 4 Col
            cb[31] = 0; // Watermark
            cb[32] = 3;
            cb[33] = 3;
            cb[34] = 80;
            cb[35] = 0;
            cb[36] = 80;
            cb[48] = 20;    //LogoWidth
            cb[51] = 3;
        }

        /// <summary>
        /// The field order must match loadFields: row number, name, five free texts, the font
        /// (format 4 only), flags, use, row array, column array and watermark. The company id is
        /// not written; loading takes it from the reader.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_RowNo);

            Streaming.writeString(_Name, w);
            Streaming.writeString(_FreeText1, w);
            Streaming.writeString(_FreeText2, w);
            Streaming.writeString(_FreeText3, w);
            Streaming.writeString(_FreeText4, w);
            Streaming.writeString(_FreeText5, w);
            if (SaveVersion >= 4)
                Streaming.writeString(_Font, w);

            w.write(_Flags);
            w.write(_UseFor);

            // The local names are swapped relative to the arrays, but the write order is still
            // _Rows then _Cols, which is the order loadFields reads them in.
            var cb = _Rows;
            var rb = _Cols;

            StreamingManager.writeBytes(cb, w);
            StreamingManager.writeBytes(rb, w);

            Streaming.writeBytes(_Watermark, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only formats 3 and 4 are accepted; any other version throws before anything is read.
            if (SavedWithVersion < 3 || SavedWithVersion > 4)
                throw new VersionException(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = r.readByte();
            // The row number read first identifies the cached copy of this record; when the cache
            // has none, the instance itself is used. Each string read receives that record's
            // current value together with the stream.
            var rec = (CompanyDocumentLayout)Company.GetRecordFromCache(_CompanyId, typeof(CompanyDocumentLayout), _RowNo) ?? this;
            _Name = Streaming.readString(r, rec._Name, 30);
            _FreeText1 = Streaming.readString(r, rec._FreeText1, 100);
            _FreeText2 = Streaming.readString(r, rec._FreeText2, 100);
            _FreeText3 = Streaming.readString(r, rec._FreeText3, 100);
            _FreeText4 = Streaming.readString(r, rec._FreeText4, 100);
            _FreeText5 = Streaming.readString(r, rec._FreeText5, 100);
            // Format 3 carries no font, so in that case _Font keeps its earlier value.
            if (SavedWithVersion >= 4)
                _Font = Streaming.readString(r, rec._Font, 50);
  
            _Flags = r.readByte();
            _UseFor = r.readByte();

            // With InternalUse set, the byte arrays are read from the stream alone; otherwise the
            // read calls also receive the cached record's arrays.
            if (r.InternalUse)
            {
                _Rows = Streaming.readBytes(r);
                _Cols = Streaming.readBytes(r);
                _Watermark = Streaming.readBytes(r);
            }
            else
            {
                _Rows = Streaming.readBytes(rec._Rows, r);
                _Cols = Streaming.readBytes(rec._Cols, r);
                _Watermark = Streaming.readBytes(rec._Watermark, r);
            }
        }
        #endregion

        /// <summary>
        /// Both arrays start as 70 zeroed bytes, so every position reads 0 until SetDefault or
        /// loadFields replaces them.
        /// </summary>
        public CompanyDocumentLayout()
        {
            _Rows = new byte[70];
            _Cols = new byte[70];
        }

        /// <summary>
        /// Setting _Flags to 1 clears all other flags: Default on, Landscape off, no watermark,
        /// totals shown and FitToPage off. Array indexes that the two helpers do not write keep
        /// their current values.
        /// </summary>
        public void SetDefault()
        {
            _Flags = 1;
            SetDefaultCol(_Cols);
            SetDefaultRow(_Rows);
        }

        #region Property Accessors
        /// <summary>
        /// The id can be set only while it is zero, so later assignments are ignored. loadFields
        /// writes the field directly from the reader.
        /// </summary>
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        public CompanyLayoutType UseFor
        {
            get { return (CompanyLayoutType)_UseFor; }
            set { _UseFor = (byte)value; }
        }

        /// <summary>
        /// Indexes 0–9 of _Cols hold item-line settings: item, text, quantity, price, discount
        /// percent, total, unit, cartons, line font size and weight.
        /// </summary>
        public byte _ItemCol
        {
            get { return _Cols[0];}
            set { _Cols[0] = value;}
        }

        public byte _TextCol
        {
            get { return _Cols[1]; }
            set { _Cols[1] = value;}
        }

        public byte _QtyCol
        {
            get { return _Cols[2]; }
            set { _Cols[2] = value; }
        }

        public byte _PriceCol
        {
            get { return _Cols[3]; }
            set { _Cols[3] = value; }
        }

        public byte _DiscountPctCol
        {
            get { return _Cols[4]; }
            set { _Cols[4] = value; }
        }

        public byte _TotalCol
        {
            get { return _Cols[5]; }
            set { _Cols[5] = value; }
        }

        public byte _UnitCol
        {
            get { return _Cols[6]; }
            set { _Cols[6] = value; }
        }

        public byte _CartonsLineCol
        {
            get { return _Cols[7]; }
            set { _Cols[7] = value; }
        }

        public byte _LineFontSize
        {
            get { return _Cols[8]; }
            set { _Cols[8] = value; }
        }

        public byte _WeightCol
        {
            get { return _Cols[9]; }
            set { _Cols[9] = value; }
        }
        /// <summary>
        /// Despite the Col name, this value and the next four (_Variant2Col, _WarehouseCol,
        /// _LocationCol, _VolumeCol) live in _Rows at indexes 5–9, beside the item-line columns at
        /// the same indexes of _Cols.
        /// </summary>
        public byte _Variant1Col
        {
            get { return _Rows[5]; }
            set { _Rows[5] = value; }
        }

        public byte _Variant2Col
        {
            get { return _Rows[6]; }
            set { _Rows[6] = value; }
        }//6

        public byte _WarehouseCol
        {
            get { return _Rows[7]; }
            set { _Rows[7] = value; }
        }

        public byte _LocationCol
        {
            get { return _Rows[8]; }
            set { _Rows[8] = value; }
        }

        public byte _VolumeCol
        {
            get { return _Rows[9]; }
            set { _Rows[9] = value; }
        }

        /// <summary>
        /// Stored in _Rows at index 55, not in _Cols; _Cols[55] holds _Variant4Col.
        /// </summary>
        public byte _DiscountCol
        {
            get { return _Rows[55]; }
            set { _Rows[55] = value; }
        }

        /// <summary>
        /// Indexes 0 and 1 bound the item grid, which SetDefault places between rows 72 and 120.
        /// </summary>
        public byte _GridStartRow
        {
            get { return _Rows[0]; }
            set { _Rows[0] = value; }
        }//0 72

        public byte _GridEndRow
        {
            get { return _Rows[1]; }
            set { _Rows[1] = value; }
        }//1 120

        /// <summary>
        /// From here on, each header element pairs a row at some index of _Rows with a column at
        /// the same index of _Cols. For example, the address uses index 10 and defaults to row 22,
        /// column 3.
        /// </summary>
        public byte _AddressRow
        {
            get { return _Rows[10]; }
            set { _Rows[10] = value; }
        }//10 22

        public byte _AddressCol
        {
            get { return _Cols[10]; }
            set { _Cols[10] = value; }
        }

        public byte _DeliveryRow
        {
            get { return _Rows[11]; }
            set { _Rows[11] = value; }
        }//11 0

        public byte _DeliveryCol
        {
            get { return _Cols[11]; }
            set { _Cols[11] = value; }
        }//11 0

        public byte _LogoRow
        {
            get { return _Rows[12]; }
            set { _Rows[12] = value; }
        }

        public byte _LogoCol
        {
            get { return _Cols[12]; }
            set { _Cols[12] = value; }
        }//12 90

        public byte _AccountRow
        {
            get { return _Rows[13]; }
            set { _Rows[13] = value; }
        }//13 58

        public byte _AccountCol
        {
            get { return _Cols[13]; }
            set { _Cols[13] = value; }
        }


        public byte _DocNameRow
        {
            get { return _Rows[14]; }
            set { _Rows[14] = value; }
        }//14 46

        public byte _DocNameCol
        {
            get { return _Cols[14]; }
            set { _Cols[14] = value; }
        }//14 85

        public byte _DocNumRow
        {
            get { return _Rows[15]; }
            set { _Rows[15] = value; }
        }//15 50
        public byte _DocNumCol
        {
            get { return _Cols[15]; }
            set { _Cols[15] = value; }
        }//15 85
        public byte _OrderNumberRow
        {
            get { return _Rows[16]; }
            set { _Rows[16] = value; }
        }//16 54
        public byte _OrderNumberCol
        {
            get { return _Cols[16]; }
            set { _Cols[16] = value; }
        }//16

        public byte _DateRow
        {
            get { return _Rows[17]; }
            set { _Rows[17] = value; }
        }

        public byte _DateCol
        {
            get { return _Cols[17]; }
            set { _Cols[17] = value; }
        }//17 85

        public byte _YourRefRow
        {
            get { return _Rows[18]; }
            set { _Rows[18] = value; }
        }

        public byte _YourRefCol
        {
            get { return _Cols[18]; }
            set { _Cols[18] = value; }
        }//18 85

        public byte _OurRefRow
        {
            get { return _Rows[19]; }
            set { _Rows[19] = value; }
        }
        public byte _OurRefCol
        {
            get { return _Cols[19]; }
            set { _Cols[19] = value; }
        }//19

        public byte _PaymentRow
        {
            get { return _Rows[20]; }
            set { _Rows[20] = value; }
        }

        public byte _PaymentCol
        {
            get { return _Cols[20]; }
            set { _Cols[20] = value; }
        }//20 0

        public byte _PaymentDateRow
        {
            get { return _Rows[21]; }
            set { _Rows[21] = value; }
        }

        public byte _PaymentDateCol
        {
            get { return _Cols[21]; }
            set { _Cols[21] = value; }
        }//21 85

        public byte _DeliveryDateRow
        {
            get { return _Rows[22]; }
            set { _Rows[22] = value; }
        }

        public byte _DeliveryDateCol
        {
            get { return _Cols[22]; }
            set { _Cols[22] = value; }
        }//22

        public byte _FreeText1Row
        {
            get { return _Rows[25]; }
            set { _Rows[25] = value; }
        }//25 0

        public byte _FreeText1Col
        {
            get { return _Cols[25]; }
            set { _Cols[25] = value; }
        }//25

        public byte _FreeText2Row
        {
            get { return _Rows[26]; }
            set { _Rows[26] = value; }
        }//26 4

        public byte _FreeText2Col
        {
            get { return _Cols[26]; }
            set { _Cols[26] = value; }
        }//26 4

        public byte _FreeText3Row
        {
            get { return _Rows[27]; }
            set { _Rows[27] = value; }
        }//27 8

        public byte _FreeText3Col
        {
            get { return _Cols[27]; }
            set { _Cols[27] = value; }
        }//27 4

        public byte _FreeText4Row
        {
            get { return _Rows[28]; }
            set { _Rows[28] = value; }
        }//28 12

        public byte _FreeText4Col
        {
            get { return _Cols[28]; }
            set { _Cols[28] = value; }
        }//28 4

        public byte _FreeText5Row
        {
            get { return _Rows[29]; }
            set { _Rows[29] = value; }
        }// 29 16

        public byte _FreeText5Col
        {
            get { return _Cols[29]; }
            set { _Cols[29] = value; }
        }// 29 4

        public byte _RemarkRow
        {
            get { return _Rows[30]; }
            set { _Rows[30] = value; }
        }// 30

        public byte _RemarkCol
        {
            get { return _Cols[30]; }
            set { _Cols[30] = value; }
        }// 30

        public byte _WatermarkRow
        {
            get { return _Rows[31]; }
            set { _Rows[31] = value; }
        }//31

        public byte _WatermarkCol
        {
            get { return _Cols[31]; }
            set { _Cols[31] = value; }
        }//31

        public byte _CompanyBankRow
        {
            get { return _Rows[32]; }
            set { _Rows[32] = value; }
        }

        public byte _CompanyBankCol
        {
            get { return _Cols[32]; }
            set { _Cols[32] = value; }
        }

        public byte _CompanySWITFRow
        {
            get { return _Rows[33]; }
            set { _Rows[33] = value; }
        }

        public byte _CompanySWIFTCol
        {
            get { return _Cols[33]; }
            set { _Cols[33] = value; }
        }

        public byte _CompanyIBANRow
        {
            get { return _Rows[34]; }
            set { _Rows[34] = value; }
        }

        public byte _CompanyIBANCol
        {
            get { return _Cols[34]; }
            set { _Cols[34] = value; }
        }

        public byte _CompanyFIKRow
        {
            get { return _Rows[35]; }
            set { _Rows[35] = value; }
        }

        public byte _CompanyFIKCol
        {
            get { return _Cols[35]; }
            set { _Cols[35] = value; }
        }

        public byte _CompanyRegNoRow
        {
            get { return _Rows[36]; }
            set { _Rows[36] = value; }
        }

        public byte _CompanyRegNoCol
        {
            get { return _Cols[36]; }
            set { _Cols[36] = value; }
        }

        public byte _DebtorRegNoRow
        {
            get { return _Rows[37]; }
            set { _Rows[37] = value; }
        }

        public byte _DebtorRegNoCol
        {
            get { return _Cols[37]; }
            set { _Cols[37] = value; }
        }

        public byte _PaymentFIKCodeRow
        {
            get { return _Rows[38]; }
            set { _Rows[38] = value; }
        }

        public byte _PaymentFIKCodeCol
        {
            get { return _Cols[38]; }
            set { _Cols[38] = value; }
        }

        public byte _CompanyAddressRow
        {
            get { return _Rows[39]; }
            set { _Rows[39] = value; }
        }

        public byte _CompanyAddressCol
        {
            get { return _Cols[39]; }
            set { _Cols[39] = value; }
        }

        /// <summary>
        /// Indexes 2–4 of _Rows hold the text-line count, left margin and item-row height, which
        /// default to 30, 4 and 5.
        /// </summary>
        public byte _DocTextLength
        {
            get { return _Rows[2]; }
            set { _Rows[2] = value; }
        }

        public byte _LeftMargin
        {
            get { return _Rows[3]; }
            set { _Rows[3] = value; }
        }

        public byte _RowHeight
        {
            get { return _Rows[4]; }
            set { _Rows[4] = value; }
        }

        /// <summary>
        /// A private slot at index 40 of _Cols; the same index of _Rows holds _EmployeeCol.
        /// </summary>
        byte _version
        {
            get { return _Cols[40]; }
            set { _Cols[40] = value; }
        }

        public byte _EmployeeCol
        {
            get { return _Rows[40]; }
            set { _Rows[40] = value; }
        }

        /// <summary>
        /// The file type is stored as a single byte in _Cols[41], so its enum value must fit in
        /// 0–255.
        /// </summary>
        public FileextensionsTypes _Fileextension
        {
            get { return (FileextensionsTypes)_Cols[41]; }
            set { _Cols[41] = (byte)value; }
        }

        /// <summary>
        /// Stored in _Rows[42]; _Cols[42] holds _WeekCol.
        /// </summary>
        public byte _VatPctCol
        {
            get { return _Rows[42]; }
            set { _Rows[42] = value; }
        }

        public byte _WeekCol
        {
            get { return _Cols[42]; }
            set { _Cols[42] = value; }
        }

        public byte _DateOrderCol
        {
            get { return _Cols[43]; }
            set { _Cols[43] = value; }
        }

        public byte _ShipmentRow
        {
            get { return _Rows[44]; }
            set { _Rows[44] = value; }
        }

        public byte _ShipmentCol
        {
            get { return _Cols[44]; }
            set { _Cols[44] = value; }
        }

        public byte _ProjectRow
        {
            get { return _Rows[45]; }
            set { _Rows[45] = value; }
        }

        public byte _ProjectCol
        {
            get { return _Cols[45]; }
            set { _Cols[45] = value; }
        }

        public byte _EANRow
        {
            get { return _Rows[46]; }
            set { _Rows[46] = value; }
        }

        public byte _EANCol
        {
            get { return _Cols[46]; }
            set { _Cols[46] = value; }
        }

        public byte _RequisitionRow
        {
            get { return _Rows[47]; }
            set { _Rows[47] = value; }
        }

        public byte _RequisitionCol
        {
            get { return _Cols[47]; }
            set { _Cols[47] = value; }
        }

        /// <summary>
        /// The logo size shares index 48, with the height in _Rows and the width in _Cols; they
        /// default to 10 and 20.
        /// </summary>
        public byte _LogoHeight
        {
            get { return _Rows[48]; }
            set { _Rows[48] = value; }
        }

        public byte _LogoWidth
        {
            get { return _Cols[48]; }
            set { _Cols[48] = value; }
        }

        public byte _ContactRow
        {
            get { return _Rows[49]; }
            set { _Rows[49] = value; }
        }
        public byte _ContactCol
        {
            get { return _Cols[49]; }
            set { _Cols[49] = value; }
        }

        public byte _DeliveryTermRow
        {
            get { return _Rows[50]; }
            set { _Rows[50] = value; }
        }

        public byte _DeliveryTermCol
        {
            get { return _Cols[50]; }
            set { _Cols[50] = value; }
        }

        public byte _MessageRow
        {
            get { return _Rows[51]; }
            set { _Rows[51] = value; }
        }

        public byte _MessageCol
        {
            get { return _Cols[51]; }
            set { _Cols[51] = value; }
        }

        /// <summary>
        /// The page-number position is the row slot of index 52; the column slot at that index is
        /// _PhotoCol.
        /// </summary>
        public byte _PageNumberPos
        {
            get { return _Rows[52]; }
            set { _Rows[52] = value; }
        }

        public byte _PhotoCol
        {
            get { return _Cols[52]; }
            set { _Cols[52] = value; }
        }

        public byte _PhoneRow
        {
            get { return _Rows[53]; }
            set { _Rows[53] = value; }
        }

        public byte _PhoneCol
        {
            get { return _Cols[53]; }
            set { _Cols[53] = value; }
        }

        public byte _WwwRow
        {
            get { return _Rows[54]; }
            set { _Rows[54] = value; }
        }

        public byte _WwwCol
        {
            get { return _Cols[54]; }
            set { _Cols[54] = value; }
        }

        /// <summary>
        /// _Variant3Col uses _Cols[23], while _Variant4Col and _Variant5Col use _Cols[55] and
        /// _Rows[56].
        /// </summary>
        public byte _Variant3Col
        {
            get { return _Cols[23]; }
            set { _Cols[23] = value; }
        }

        public byte _Variant4Col
        {
            get { return _Cols[55]; }
            set { _Cols[55] = value; }
        }

        public byte _Variant5Col
        {
            get { return _Rows[56]; }
            set { _Rows[56] = value; }
        }

        public byte _CompanyBankNameRow
        {
            get { return _Rows[57]; }
            set { _Rows[57] = value; }
        }

        /// <summary>
        /// The bank-name row is at _Rows[57] but its column is at _Cols[58]. _Cols[56] holds
        /// _TopMargin and _Rows[58] holds _ButtomMargin.
        /// </summary>
        public byte _CompanyBankNameCol
        {
            get { return _Cols[58]; }
            set { _Cols[58] = value; }
        }

        public byte _TopMargin
        {
            get { return _Cols[56]; }
            set { _Cols[56] = value; }
        }

        public byte _ButtomMargin
        {
            get { return _Rows[58]; }
            set { _Rows[58] = value; }
        }

        public byte _VatNumberRow
        {
            get { return _Rows[59]; }
            set { _Rows[59] = value; }
        }

        public byte _VatNumberCol
        {
            get { return _Cols[59]; }
            set { _Cols[59] = value; }
        }
 
        /// <summary>
        /// Index 62 is the highest slot any accessor uses, so both arrays need at least 63 bytes.
        /// </summary>
        public byte _PhotoIconCol
        {
            get { return _Cols[60]; }
            set { _Cols[60] = value; }
        }

        public byte _WWWIconCol
        {
            get { return _Cols[61]; }
            set { _Cols[61] = value; }
        }
 
        public byte _AttachmentIconCol
        {
            get { return _Cols[62]; }
            set { _Cols[62] = value; }
        }        

        #endregion
    }
}
