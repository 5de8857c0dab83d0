/*
 * A project record tied to a debtor account holds addresses, references, dates, pricing, and
 * summed sales and cost figures, and it converts these to and from a compact binary stream.
 * saveFields writes the row id and number first, then a 64-bit presence mask showing which fields
 * hold values, then only the flagged fields. loadFields must read them back in exactly the same
 * order, and it reuses values from a cached copy of the same row when one exists. User-defined
 * fields are kept as packed bytes in _CustomFields and are unpacked into a TableFieldDataRow only
 * when needed. Categories and tasks that belong to the project are fetched through the query API,
 * cached on the instance and carried over to each freshly loaded copy.
 */
#pragma warning disable
using System;
using Torlatec.Common;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Util;
using Torlatec.DataModel;
using Torlatec.API.System;
using Torlatec.Common.Utility;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Torlatec.DataModel
{
    [Serializable]
    public class Project : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity, ITableFieldData, IdKey, IRowId, IdKeyName
    {
        /// <summary>
        /// Bit 1 marks notes and bit 2 marks documents. The byte is streamed only when it is
        /// nonzero, under presence bit 134217728.
        /// </summary>
        byte AttachmentFlags;
        /// <summary>
        /// ClassId and UserFieldTableId both return this value, and every user-field definition
        /// lookup is keyed by it.
        /// </summary>
        public const int CLASSID = 91;

        #region Class Members
        /// <summary>
        /// Unpacked user-field row. It stays null until UserField, SetUserFields or a cache reuse
        /// in loadFields fills it. When it is non-null it takes priority over _CustomFields in the
        /// getters, the setters and saveFields.
        /// </summary>
        private TableFieldDataRow userFields;
        /// <summary>
        /// Set from the master, the writer or the reader. Through the CompanyId property it can be
        /// set only while it is still zero.
        /// </summary>
        int _CompanyId;
        /// <summary>
        /// Zero means the project has not yet been stored. Equals and GetHashCode both depend on
        /// this value.
        /// </summary>
        int _RowId;
        public string _DCAccount;
        public Currencies _Currency;
        public string _WorkAddress1;
        public string _WorkAddress2;
        public string _WorkAddress3;
        public string _Description;
        public string _City;
        public CountryCode _WorkCountry;
        public string _ZipCode;
        public string _Number;
        public string _Name;
        public string _Group;
        public string _YourRef;
        public string _Requisition;
        public string _OurRef;
        public string _Email;
        public string _Mobil;
        public string _Payment;
        public string _PrStandard;
        public string _Vat;
        public string _PersonInCharge;
        public string _Purchaser;
        public string _MasterProject;
        public string _PrType;
        public string _Installation;
        public string _RootProject;
        /// <summary>
        /// Bit field behind _Blocked (1), _DeleteOrder (2), _InvoiceOnMaster (4) and _InvoiceAble
        /// (8, inverted). It is written as one byte whatever the presence mask holds.
        /// </summary>
        public byte _Flags;
        /// <summary>
        /// Always streamed as a single byte cast from the enum, so only the low byte of its value
        /// goes into the stream.
        /// </summary>
        public ProjectPhase _Phase;
        public DateTime _StartDate;
        public DateTime _EndDate;
        public double _EndDiscountPct;
        public double _FixedPrice;
        public double _Completion;
        public double _SalesPrice;
        public string _Dim1;
        public string _Dim2;
        public string _Dim3;
        public string _Dim4;
        public string _Dim5;
        public double _Revenue;
        public double _OnAccountSales;
        public double _MaterialsCost;
        public double _ExternalWorkCost;
        public double _LabourCost;
        public double _ExpensesCost;
        public double _MiscellaneousCost;
        public double _OtherCost;
        public double _MaterialsSales;
        public double _ExternalWorkSales;
        public double _LabourSales;
        public double _ExpensesSales;
        public double _MiscellaneousSales;
        public double _OtherSales;
        public double _AdjustmentSales;
        public double _AdjustmentCost;
        /// <summary>
        /// Packed user-field bytes as read from the stream. UserField unpacks them lazily, and they
        /// are written back unchanged when no unpacked row exists.
        /// </summary>
        byte[] _CustomFields;
        /// <summary>
        /// True once an account key has been set, either by SetMaster or by loading.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_DCAccount); }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the master type of this entity. Which is Debtor. 
        /// <para></para> 
        /// </summary>
        public Type GetMaster() { return typeof(Debtor); }

        /// <summary>
        /// Sets master data into this entity. 
        /// <para></para> 
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // The company id is copied for any master type, including one that is neither an
            // account nor an order.
            _CompanyId = MasterEntity.CompanyId;
            // An account master supplies the currency, the end discount and all five dimensions as
            // defaults. The row id is reset to 0, so the entity compares as new.
            var m = MasterEntity as Torlatec.DataModel.DCAccount;
            if (m != null)
            {
                _DCAccount = m._Account;
                _Currency = m._Currency;
                _EndDiscountPct = m._EndDiscountPct;
                _Dim1 = m._Dim1;
                _Dim2 = m._Dim2;
                _Dim3 = m._Dim3;
                _Dim4 = m._Dim4;
                _Dim5 = m._Dim5;
                _RowId = 0;
            }
            else
            {
                // An order master supplies only the account and the currency. Discount and
                // dimensions keep their previous values.
                var m1 = MasterEntity as Torlatec.DataModel.DCOrder;
                if (m1 != null)
                {
                    _DCAccount = m1._DCAccount;
                    _Currency = m1._Currency;
                    _RowId = 0;
                }
            }
        }

        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the string value of the entity key <seealso cref="Torlatec.Common.IdKey"/>.
        /// Alias for property Number.
        /// </summary>
        public string KeyStr { get { return _Number; } set { _Number = value; } }
        /// <summary>
        /// Gets the display name. Alias for property Name.
        /// </summary>
        public string KeyName { get { return _Name; } }
        /// <summary>
        /// Gets the key property name for display purposes. Returns the string value "Number".
        /// </summary>
        public string PropertyOfKeyStr { get { return "Number"; } }
        /// <summary>
        /// Gets or sets the row last update date time. Identifies when the row was created or last updated.
        /// </summary>
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Bit 1 of AttachmentFlags. The setter masks with 254 to clear only that bit before OR-ing
        /// in the new value. For example, flags 3 set to false gives 3 &amp; 254 = 2, which keeps
        /// the documents bit.
        /// </summary>
        public bool HasNotes
        {
            get
            {
                return (AttachmentFlags & 1) != 0;
            }
            set
            {
                byte HasNotes;
                HasNotes = (value) ? (byte)1 : (byte)0;
                AttachmentFlags = (byte)((AttachmentFlags & 254) | HasNotes);
            }
        }
        /// <summary>
        /// Bit 2 of AttachmentFlags, cleared with mask 253 so the notes bit is kept. For example,
        /// flags 1 set to true gives (1 &amp; 253) | 2 = 3.
        /// </summary>
        public bool HasDocs
        {
            get
            {
                return (AttachmentFlags & 2) != 0;
            }
            set
            {
                byte HasDocs;
                HasDocs = (value) ? (byte)2 : (byte)0;
                AttachmentFlags = (byte)((AttachmentFlags & 253) | HasDocs);
            }
        }
        public object Attachment { get; set; }

        /// <summary>
        /// Bit 1 of _Flags, using the same clear-then-OR pattern as the attachment flags, with mask
        /// 254.
        /// </summary>
        public bool _Blocked
        {
            get
            {
                return (_Flags & 1) != 0;
            }
            set
            {
                byte Blocked;
                Blocked = (value) ? (byte)1 : (byte)0;
                _Flags = (byte)(_Flags & 254 | Blocked);
            }
        }

        /// <summary>
        /// Bit 2 of _Flags, cleared with mask 253 before the new value is OR-ed in.
        /// </summary>
        public bool _DeleteOrder
        {
            get
            {
                return (_Flags & 2) != 0;
            }
            set
            {
                byte DeleteOrder;
                DeleteOrder = (value) ? (byte)2 : (byte)0;
                _Flags = (byte)(_Flags & 253 | DeleteOrder);
            }
        }
        /// <summary>
        /// Bit 4 of _Flags, cleared with mask 251 before the new value is OR-ed in.
        /// </summary>
        public bool _InvoiceOnMaster
        {
            get
            {
                return (_Flags & 4) != 0;
            }
            set
            {
                byte InvoiceOnMaster;
                InvoiceOnMaster = (value) ? (byte)4 : (byte)0;
                _Flags = (byte)(_Flags & 251 | InvoiceOnMaster);
            }
        }
        /// <summary>
        /// Stored inverted: bit 8 set means not invoiceable. A project whose _Flags is 0, such as a
        /// freshly constructed one, therefore reports true. Setting false writes (flags &amp; 247)
        /// | 8.
        /// </summary>
        public bool _InvoiceAble
        {
            get
            {
                return (_Flags & 8) == 0;
            }
            set
            {
                byte InvoiceAble;
                InvoiceAble = (value) ? (byte)0 : (byte)8;
                _Flags = (byte)(_Flags & 247 | InvoiceAble);
            }
        }
#endregion
        #region Basic methods & Constructor
        /// <summary>
        /// Gets the base type of the entity, which is the class type that is the lowest type of <see cref="Torlatec.Common.TorlatecBaseEntity"/> in the inheritance chain. 
        /// <para></para>
        /// <code>
        /// public override Type BaseEntityType() { return typeof(Project); } 
        /// </code> 
        /// <para></para>
        /// </summary>
        public Type BaseEntityType() { return typeof(Project); }
        /// <summary>
        /// <param name="obj">Entity to be compared. Will cast parameter implicit to T.</param>
        /// Compare itself with a another object. Returns equal if all assigned pkeys are the same.
        /// <para></para>
        ///</summary> 
        public override bool Equals(Object obj)
        {
            // Projects compare by row id as soon as either side has one, so a stored row never
            // equals an unsaved one (nonzero versus 0). Only when both ids are zero does the
            // result fall to the final == comparison. An obj that is null or not a Project reaches
            // that comparison with a null a.
            var a = obj as Project;
            if (a != null)
            {
                  if (a._RowId != 0 || this._RowId != 0) return this._RowId == a._RowId;
          }
            return this == a;
        }
        /// <summary>
        /// Calculate a hashcode of the entity. Returns the value of all primary keys put together in a hashcode.
        /// <para></para>
        /// </summary>
        public override int GetHashCode() { return _RowId; }

        #endregion
        #region Serialization
        /// <summary>
        /// Maps a client API version to the stream version that saveFields should write. For
        /// example, client 59 gives 4, 75 gives 5, 80 gives 6, 84 gives 7, and 85 or higher gives
        /// 8. Each step up adds fields that saveFields writes only at that version or above.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 60) return 4;
            if (ClientAPIVersion < 76) return 5;
            if (ClientAPIVersion < 81) return 6;
            if (ClientAPIVersion < 85) return 7;
            return 8;
        }
        public int ClassId()
        {
            return CLASSID;
        }

        /// <summary>
        /// Method saveFields Parameter w:@Torlatec.Common.CustomWriter. 
        /// used for serialization
        /// <para></para> 
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The row id and number are written before the mask, unconditionally. loadFields reads
            // them first so it can look up the cached copy of the row.
            w.writeNum((long)this._RowId);
            w.write(_Number);
            // Each optional field owns one bit. A null string, a zero enum, or a date or number
            // for which Streaming.HasValue is false leaves its bit clear, and that field is not
            // written at all. For example, a project with only Name and City set gives presence 1
            // | 256 = 257.
            long presence = 0;
            if (_Name != null)
                presence |= (long)1;
            if (_YourRef != null)
                presence |= (long)2;
            if (_Email != null)
                presence |= (long)4;
            if (_Mobil != null)
                presence |= (long)8;
            if (_WorkAddress1 != null)
                presence |= (long)16;
            if (_WorkAddress2 != null)
                presence |= (long)32;
            if (_WorkAddress3 != null)
                presence |= (long)64;
            if (_ZipCode != null)
                presence |= (long)128;
            if (_City != null)
                presence |= (long)256;
            if (_Description != null)
                presence |= (long)512;
            if (Streaming.HasValue(_StartDate))
                presence |= (long)1024;
            if (Streaming.HasValue(_EndDate))
                presence |= (long)2048;
            // Currency and work country count as absent when they are 0, and loadFields restores 0
            // for them when their bit is clear.
            if (_Currency != 0)
                presence |= (long)4096;
            if (_WorkCountry != 0)
                presence |= (long)16384;
            if (Streaming.HasValue(_EndDiscountPct))
                presence |= (long)8192;
            if (_MasterProject != null)
                presence |= (long)32768;
            if (_Group != null)
                presence |= (long)65536;
            if (_PrStandard != null)
                presence |= (long)131072;
            if (_Vat != null)
                presence |= (long)262144;
            if (_PersonInCharge != null)
                presence |= (long)524288;
            if (_Purchaser != null)
                presence |= (long)1048576;
            if (_Payment != null)
                presence |= (long)2097152;
            if (_Dim1 != null)
                presence |= (long)4194304;
            if (_Dim2 != null)
                presence |= (long)8388608;
            if (_Dim3 != null)
                presence |= (long)16777216;
            if (_Dim4 != null)
                presence |= (long)33554432;
            if (_Dim5 != null)
                presence |= (long)67108864;
            if (AttachmentFlags != 0)
                presence |= (long)134217728;
            // Bits from here on are set only for version 5 and above. A version 4 stream therefore
            // never contains PrType, FixedPrice, Installation, Completion or Requisition.
            if (SaveVersion >= 5)
            {
                if (_PrType != null)
                    presence |= (long)268435456;
                if (Streaming.HasValue(_FixedPrice))
                    presence |= (long)536870912;
                if (_Installation != null)
                    presence |= (long)1073741824;
                if (Streaming.HasValue(_Completion))
                    presence |= (long)2147483648;
                if (_Requisition != null)
                    presence |= (long)17179869184;
                // Version 6 adds the sales and cost totals as two blocks, each flagged by a single
                // bit. It also adds OurRef, RootProject and SalesPrice.
                if (SaveVersion >= 6)
                {
                    // The sales block is written when any of the listed sales totals is nonzero.
                    // Once written, it carries every sales value for the version, zeros included.
                    if (_Revenue != 0.0 || _OnAccountSales != 0.0 || _MaterialsSales != 0.0 || _ExternalWorkSales != 0.0 || _LabourSales != 0.0 || _ExpensesSales != 0.0 || _MiscellaneousSales != 0.0 || _OtherSales != 0.0)
                        presence |= (long)4294967296;
                    // The cost block follows the same rule: one nonzero cost value brings the
                    // whole block into the stream.
                    if (_MaterialsCost != 0.0 || _ExternalWorkCost != 0.0 || _LabourCost != 0.0 || _ExpensesCost != 0.0 || _MiscellaneousCost != 0.0 || _OtherCost != 0.0 || _AdjustmentCost != 0.0)
                        presence |= (long)8589934592;
                    if (_OurRef != null)
                        presence |= (long)17179869184;
                    if (_RootProject != null)
                        presence |= (long)34359738368;
                    if (Streaming.HasValue(_SalesPrice))
                        presence |= (long)68719476736;
                }
            }
            // The mask is written as one number before any optional data, because the reader needs
            // it to know which fields follow.
            w.writeNum(presence);
            #region write data
            // From here the write order is fixed and must match loadFields field for field. Moving
            // a write, or adding one without a matching read at the same place, shifts every later
            // value.
            if ((presence & ((long)1)) != 0)
            {
                w.writeNotNullStr(_Name);
            }
            if ((presence & 2) != 0)
            {
                w.writeNotNullStr(_YourRef);
            }
            // OurRef is written only for version 6 and above, and loadFields applies the same
            // version test before reading it.
            if ((presence & 17179869184L) != 0 && SaveVersion >= 6)
            {
                w.write(_OurRef);
            }
            if ((presence & 4) != 0)
            {
                w.writeNotNullStr(_Email);
            }
            if ((presence & 8) != 0)
            {
                w.writeNotNullStr(_Mobil);
            }
            if ((presence & ((long)16)) != 0)
            {
                w.writeNotNullStr(_WorkAddress1);
            }
            if ((presence & ((long)32)) != 0)
            {
                w.writeNotNullStr(_WorkAddress2);
            }
            if ((presence & ((long)64)) != 0)
            {
                w.writeNotNullStr(_WorkAddress3);
            }
            if ((presence & ((long)128)) != 0)
            {
                w.writeNotNullStr(_ZipCode);
            }
            if ((presence & ((long)256)) != 0)
            {
                w.writeNotNullStr(_City);
            }
            if ((presence & ((long)512)) != 0)
            {
                w.writeNotNullStr(_Description);
            }
            if ((presence & ((long)1024)) != 0)
            {
                // Dates use the small-date encoding and are written only when set. loadFields
                // leaves an unset date at DateTime.MinValue.
                Streaming.writeSmallDate(_StartDate, w);
            }
            if ((presence & ((long)2048)) != 0)
            {
                Streaming.writeSmallDate(_EndDate, w);
            }
            if ((presence & 17179869184L) != 0)
            {
                w.write(_Requisition);
            }
            // Flags are always present, so the reader takes this byte unconditionally, between
            // Requisition and FixedPrice.
            w.writeByte(_Flags);
            if ((presence & 536870912) != 0)
            {
                Streaming.writeMoney(_FixedPrice, w);
            }
            if ((presence & 134217728) != 0)
                w.writeByte(AttachmentFlags);
            if ((presence & ((long)4096)) != 0)
            {
                w.writeByte((byte)_Currency);
            }
            // The phase is always written, cast to one byte, and is read back at the same position
            // with no presence test.
            w.writeByte((byte)_Phase);
            if ((presence & ((long)8192)) != 0)
            {
                Streaming.writeMoneyNotNull(_EndDiscountPct, w);
            }
            if ((presence & 2147483648) != 0)
            {
                Streaming.writeMoneyNotNull(_Completion, w);
            }
            if ((presence & 68719476736) != 0)
            {
                Streaming.writeMoneyNotNull(_SalesPrice, w);
            }
            // Version 6 writes seven sales values. Version 7 adds OnAccountSales as an eighth and
            // version 8 adds AdjustmentSales as a ninth. loadFields reads the same count for the
            // same version.
            if ((presence & 4294967296L) != 0)
            {
                Streaming.writeMoney(_Revenue, w);
                Streaming.writeMoney(_MaterialsSales, w);
                Streaming.writeMoney(_ExternalWorkSales, w);
                Streaming.writeMoney(_LabourSales, w);
                Streaming.writeMoney(_ExpensesSales, w);
                Streaming.writeMoney(_MiscellaneousSales, w);
                Streaming.writeMoney(_OtherSales, w);
                if (SaveVersion >= 8)
                {
                    Streaming.writeMoney(_OnAccountSales, w);
                    Streaming.writeMoney(_AdjustmentSales, w);
                }
                else if (SaveVersion >= 7)
                    Streaming.writeMoney(_OnAccountSales, w);
            }
            // The cost block holds six values, plus AdjustmentCost at version 8.
            if ((presence & 8589934592L) != 0)
            {
                Streaming.writeMoney(_MaterialsCost, w);
                Streaming.writeMoney(_ExternalWorkCost, w);
                Streaming.writeMoney(_LabourCost, w);
                Streaming.writeMoney(_ExpensesCost, w);
                Streaming.writeMoney(_MiscellaneousCost, w);
                Streaming.writeMoney(_OtherCost, w);
                if (SaveVersion >= 8)
                {
                    Streaming.writeMoney(_AdjustmentCost, w);
                }
            }
            if ((presence & ((long)16384)) != 0)
            {
                w.writeByte((byte)_WorkCountry);
            }
            if ((presence & ((long)32768)) != 0)
            {
                w.write(_MasterProject);
            }
            // The account key is always written, even when null, and is read back as a Debtor key.
            w.write(_DCAccount);
            if ((presence & ((long)65536)) != 0)
            {
                w.write(_Group);
            }
            if ((presence & ((long)131072)) != 0)
            {
                w.write(_PrStandard);
            }
            if ((presence & ((long)262144)) != 0)
            {
                w.write(_Vat);
            }
            if ((presence & ((long)524288)) != 0)
            {
                w.write(_PersonInCharge);
            }
            if ((presence & ((long)1048576)) != 0)
            {
                w.write(_Purchaser);
            }
            if ((presence & ((long)2097152)) != 0)
            {
                w.write(_Payment);
            }
            if ((presence & ((long)4194304)) != 0)
            {
                w.write(_Dim1);
            }
            if ((presence & ((long)8388608)) != 0)
            {
                w.write(_Dim2);
            }
            if ((presence & ((long)16777216)) != 0)
            {
                w.write(_Dim3);
            }
            if ((presence & ((long)33554432)) != 0)
            {
                w.write(_Dim4);
            }
            if ((presence & ((long)67108864)) != 0)
            {
                w.write(_Dim5);
            }
            if ((presence & 268435456) != 0)
            {
                w.write(_PrType);
            }
            if ((presence & 1073741824) != 0)
            {
                w.write(_Installation);
            }
            if ((presence & 34359738368L) != 0)
            {
                w.write(_RootProject);
            }
            // The company id is taken from the writer, overwriting the entity's own value. The
            // user-field definitions below are then looked up with it.
            _CompanyId = w.CompanyId;
            // An unpacked row is repacked against the current definitions, so edits made through
            // the setters are saved. A single zero byte stands in when packing yields nothing.
            // Without an unpacked row, the original bytes are passed through untouched.
            if (userFields != null)
            {
                var stream = userFields.PackFieldsInStreamingManager(UserFieldDef());
                if (stream != null)
                {
                    w.writeBytes(stream);
                    // The packed stream is released right after being copied to the writer.
                    stream.Release();
                }
                else
                    w.writeByte(0); // mark there is no userdata
            }
            else
                Streaming.writeBytes(_CustomFields, w);
            #endregion
        }


        /// <summary>
        /// Method loadFields Parameter SavedWithVersion
        /// used for deserialization
        /// <para></para> 
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only stream versions 4 to 8 are accepted; any other version goes to
            // VersionException.Exit.
            if (SavedWithVersion < 4 || SavedWithVersion > 8)
            {
                VersionException.Exit(this, SavedWithVersion);
            }
            // The company id must be set before the cache lookup, which is keyed by company, type
            // and row id.
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // Org is the cached copy of the same row, or this instance when none is cached. Its
            // values are passed to every string read, and its custom-field bytes are compared with
            // the incoming ones.
            var Org = Company.GetRecordFromCache(_CompanyId, typeof(Project), _RowId) as Project;
            if (Org == null)
            {
                Org = this;
            }
            // The date reads below have no else branch, so the dates are reset here. An absent
            // date thus reads as DateTime.MinValue rather than a value left over from an earlier
            // load.
            _StartDate = DateTime.MinValue;
            _EndDate = DateTime.MinValue;
            _Number = Streaming.readString(r,Org._Number, 40);
            long presence = r.readNum();
            // Every optional field is either read or explicitly reset to null or zero, so an
            // instance reused for a second load keeps nothing from the first.
            if ((presence & 1) != 0) { this._Name = Streaming.readString(r, Org._Name, 60); } else { this._Name = null; }
            if ((presence & 2) != 0) { this._YourRef = Streaming.readString(r, Org._YourRef, 60); } else { this._YourRef = null; }
            // OurRef is read only from streams of version 6 or later, matching saveFields.
            if ((presence & 17179869184) != 0 && SavedWithVersion >= 6) { this._OurRef = Streaming.readString(r, Org._OurRef, 30); } else { this._OurRef = null; }
            if ((presence & 4) != 0) { this._Email = Streaming.readString(r, Org._Email, 60); } else { this._Email = null; }
            if ((presence & 8) != 0) { this._Mobil = Streaming.readString(r, Org._Mobil, 20); } else { this._Mobil = null; }
            if ((presence & 16) != 0) { this._WorkAddress1 = Streaming.readString(r, Org._WorkAddress1, 40); } else { this._WorkAddress1 = null; }
            if ((presence & 32) != 0) { this._WorkAddress2 = Streaming.readString(r, Org._WorkAddress2, 40); } else { this._WorkAddress2 = null; }
            if ((presence & 64) != 0) { this._WorkAddress3 = Streaming.readString(r, Org._WorkAddress3, 40); } else { this._WorkAddress3 = null; }
            if ((presence & 128) != 0) { this._ZipCode = Streaming.readString(r, Org._ZipCode, 12); } else { this._ZipCode = null; }
            if ((presence & 256) != 0) { this._City = Streaming.readString(r, Org._City, 30); } else { this._City = null; }
            if ((presence & 512) != 0) { this._Description = Streaming.readString(r, Org._Description, 500); } else { this._Description = null; }
            if ((presence & 1024) != 0) { this._StartDate = Streaming.readSmallDate(r); } 
            if ((presence & 2048) != 0) { this._EndDate = Streaming.readSmallDate(r); } 
            if ((presence & 17179869184) != 0) { this._Requisition = Streaming.readString(r, Org._Requisition, 30); } else { this._Requisition = null; }
            // Flags and Phase are read unconditionally, at the same positions they were written.
            this._Flags = r.readByte();
            if ((presence & 536870912) != 0) { this._FixedPrice = Streaming.readMoney(r); } else { this._FixedPrice = 0.0; }
            if ((presence & 134217728) != 0) { this.AttachmentFlags = r.readByte(); } else { this.AttachmentFlags = 0; }
            if ((presence & 4096) != 0) { this._Currency = (Torlatec.Common.Currencies)r.readByte(); } else { this._Currency = 0; }
            this._Phase = (Torlatec.DataModel.ProjectPhase)r.readByte(); 
            if ((presence & 8192) != 0) { this._EndDiscountPct = Streaming.readMoney(r); } else { this._EndDiscountPct = 0.0; }
            if ((presence & 2147483648) != 0) { this._Completion = Streaming.readMoney(r); } else { this._Completion = 0.0; }
            if ((presence & 68719476736) != 0) { this._SalesPrice = Streaming.readMoney(r); } else { this._SalesPrice = 0.0; }
            // The number of sales values read depends on the stream version: seven for 6, eight
            // for 7, nine for 8. When the block is absent, every sales total is zeroed,
            // OnAccountSales and AdjustmentSales included.
            if ((presence & 4294967296) != 0)
            {
                this._Revenue = Streaming.readMoney(r);
                this._MaterialsSales = Streaming.readMoney(r);
                this._ExternalWorkSales = Streaming.readMoney(r);
                this._LabourSales = Streaming.readMoney(r);
                this._ExpensesSales = Streaming.readMoney(r);
                this._MiscellaneousSales = Streaming.readMoney(r);
                this._OtherSales = Streaming.readMoney(r);
                if (SavedWithVersion >= 8)
                {
                    this._OnAccountSales = Streaming.readMoney(r);
                    this._AdjustmentSales = Streaming.readMoney(r);
                }
                else if (SavedWithVersion >= 7)
                    this._OnAccountSales = Streaming.readMoney(r);
            }
            else
            {
                this._Revenue = 0;
                this._MaterialsSales = 0;
                this._ExternalWorkSales = 0;
                this._LabourSales = 0;
                this._ExpensesSales = 0;
                this._MiscellaneousSales = 0;
                this._OtherSales = 0;
                this._OnAccountSales = 0;
                this._AdjustmentSales = 0;
            }
            // The cost block holds six values, or seven for version 8. When it is absent, all
            // seven are zeroed.
            if ((presence & 8589934592) != 0)
            {
                this._MaterialsCost = Streaming.readMoney(r);
                this._ExternalWorkCost = Streaming.readMoney(r);
                this._LabourCost = Streaming.readMoney(r);
                this._ExpensesCost = Streaming.readMoney(r);
                this._MiscellaneousCost = Streaming.readMoney(r);
                this._OtherCost = Streaming.readMoney(r);
                if (SavedWithVersion >= 8)
                {
                    this._AdjustmentCost = Streaming.readMoney(r);
                }
            }
            else
            {
                this._MaterialsCost = 0;
                this._ExternalWorkCost = 0;
                this._LabourCost = 0;
                this._ExpensesCost = 0;
                this._MiscellaneousCost = 0;
                this._OtherCost = 0;
                this._AdjustmentCost = 0;
            }
            if ((presence & 16384) != 0) { this._WorkCountry = (Torlatec.Common.CountryCode)r.readByte(); } else { this._WorkCountry = 0; }
            // Key fields are read through ReadKeyStr with the type of the referenced entity, in
            // the order saveFields wrote them.
            if ((presence & 32768) != 0) { this._MasterProject = Streaming.ReadKeyStr(r, typeof(Project)); } else { this._MasterProject = null; }
            // The account key has no presence bit and is always read.
            this._DCAccount = Streaming.ReadKeyStr(r, typeof(Debtor));
            if ((presence & 65536) != 0) { this._Group = Streaming.ReadKeyStr(r, typeof(ProjectGroup)); } else { this._Group = null; }
            if ((presence & 131072) != 0) { this._PrStandard = Streaming.ReadKeyStr(r, typeof(PrStandard)); } else { this._PrStandard = null; }
            if ((presence & 262144) != 0) { this._Vat = Streaming.ReadKeyStr(r, typeof(GLVat)); } else { this._Vat = null; }
            if ((presence & 524288) != 0) { this._PersonInCharge = Streaming.ReadKeyStr(r, typeof(Employee)); } else { this._PersonInCharge = null; }
            if ((presence & 1048576) != 0) { this._Purchaser = Streaming.ReadKeyStr(r, typeof(Employee)); } else { this._Purchaser = null; }
            if ((presence & 2097152) != 0) { this._Payment = Streaming.ReadKeyStr(r, typeof(PaymentTerm)); } else { this._Payment = null; }
            if ((presence & 4194304) != 0) { this._Dim1 = Streaming.ReadKeyStr(r, typeof(GLDimType1)); } else { this._Dim1 = null; }
            if ((presence & 8388608) != 0) { this._Dim2 = Streaming.ReadKeyStr(r, typeof(GLDimType2)); } else { this._Dim2 = null; }
            if ((presence & 16777216) != 0) { this._Dim3 = Streaming.ReadKeyStr(r, typeof(GLDimType3)); } else { this._Dim3 = null; }
            if ((presence & 33554432) != 0) { this._Dim4 = Streaming.ReadKeyStr(r, typeof(GLDimType4)); } else { this._Dim4 = null; }
            if ((presence & 67108864) != 0) { this._Dim5 = Streaming.ReadKeyStr(r, typeof(GLDimType5)); } else { this._Dim5 = null; }
            if ((presence & 268435456) != 0) { this._PrType = Streaming.ReadKeyStr(r, typeof(PrType)); } else { this._PrType = null; }
            if ((presence & 1073741824) != 0) { this._Installation = Streaming.ReadKeyStr(r, typeof(WorkInstallation)); } else { this._Installation = null; }
            if ((presence & 34359738368) != 0) { this._RootProject = Streaming.ReadKeyStr(r, typeof(Project)); } else { this._RootProject = null; }
            bool unchanged;
            // readBytes reports whether the bytes equal those of the cached instance. The unpacked
            // userFields of the cached instance are reused only when they do and the
            // reader is not for internal use. In every other case they are cleared, so UserField
            // unpacks them again from _CustomFields.
            this._CustomFields = Streaming.readBytes(Org._CustomFields, r, out unchanged);
            if (!r.InternalUse & unchanged) userFields = Org.userFields;
            else userFields = null;
            // Copies the loaded categories and tasks from the cached copy so a reload keeps them.
            // When Org is this instance, they stay as they were.
            OnLoad(Org);
        }
        #endregion
        #region UserFields
        /// <summary>
        /// Returns null when there is neither an unpacked row nor packed bytes. Otherwise it reads
        /// from the unpacked row, creating it from the bytes through UserField if needed.
        /// </summary>
        public object GetUserFieldIdx(int index)
        {
            return userFields == null ? (_CustomFields == null ? null : UserField[index]) : userFields[index];
        }
        public long GetUserFieldInt64(int index)
        {
            // The typed getters use the same order: an existing row, else a row unpacked from
            // _CustomFields, else null passed to the TableFieldDataRow helper. They never create a
            // row when there are no bytes.
            return TableFieldDataRow._getInt64(userFields ?? (_CustomFields == null ? null : UserField), index);
        }
        public System.DateTime GetUserFieldDateTime(int index) { return TableFieldDataRow._getDateTime(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public System.DateTime? GetUserFieldDateTimeNull(int index) { return TableFieldDataRow._getDateTimeNull(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public double GetUserFieldDouble(int index) { return TableFieldDataRow._getDouble(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public float GetUserFieldSingle(int index) { return TableFieldDataRow._getSingle(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public bool GetUserFieldBoolean(int index) { return TableFieldDataRow._getBoolean(userFields ?? (_CustomFields == null ? null : UserField), index); }
        public string GetUserFieldString(int index) { return TableFieldDataRow._getString(userFields ?? (_CustomFields == null ? null : UserField), index); }
        /// <summary>
        /// The name-based overloads resolve the index through the company's field definitions, then
        /// delegate to the index versions.
        /// </summary>
        public long GetUserFieldInt64(string Name) { return GetUserFieldInt64(GetUserFieldIndex(Name)); }
        public System.DateTime GetUserFieldDateTime(string Name) { return GetUserFieldDateTime(GetUserFieldIndex(Name)); }
        public System.DateTime? GetUserFieldDateTimeNull(string Name) { return GetUserFieldDateTimeNull(GetUserFieldIndex(Name)); }
        public double GetUserFieldDouble(string Name) { return GetUserFieldDouble(GetUserFieldIndex(Name)); }
        public float GetUserFieldSingle(string Name) { return GetUserFieldSingle(GetUserFieldIndex(Name)); }
        public bool GetUserFieldBoolean(string Name) { return GetUserFieldBoolean(GetUserFieldIndex(Name)); }
        public string GetUserFieldString(string Name) { return GetUserFieldString(GetUserFieldIndex(Name)); }
        public void SetUserFieldInt64(string Name, long value) { SetUserFieldInt64(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTime(string Name, DateTime value) { SetUserFieldDateTime(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDateTimeNull(string Name, DateTime? value) { SetUserFieldDateTimeNull(GetUserFieldIndex(Name), value); }
        public void SetUserFieldDouble(string Name, double value) { SetUserFieldDouble(GetUserFieldIndex(Name), value); }
        public void SetUserFieldSingle(string Name, float value) { SetUserFieldSingle(GetUserFieldIndex(Name), value); }
        public void SetUserFieldBoolean(string Name, bool value) { SetUserFieldBoolean(GetUserFieldIndex(Name), value); }
        public void SetUserFieldString(string Name, string value) { SetUserFieldString(GetUserFieldIndex(Name), value); }
        /// <summary>
        /// With no unpacked row and no stored bytes, writing the default value (here 0) is skipped
        /// so no row is created for nothing. Any other value creates or unpacks the row through
        /// UserField first. For example, SetUserFieldInt64(i, 0) on a fresh project changes
        /// nothing, while SetUserFieldInt64(i, 5) creates the row.
        /// </summary>
        public void SetUserFieldInt64(int index, long value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else { if (value != 0 || _CustomFields != null) this.UserField.setValue(index, value); }
        }
        /// <summary>
        /// The default that is skipped here is DateTime.MinValue.
        /// </summary>
        public void SetUserFieldDateTime(int index, DateTime value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else { if (value != DateTime.MinValue || _CustomFields != null) this.UserField.setValue(index, value); }
        }
        /// <summary>
        /// The default that is skipped here is a value without HasValue.
        /// </summary>
        public void SetUserFieldDateTimeNull(int index, DateTime? value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else { if (value.HasValue || _CustomFields != null) this.UserField.setValue(index, value); }
        }
        public void SetUserFieldDouble(int index, double value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else { if (value != 0d || _CustomFields != null) this.UserField.setValue(index, value); }
        }
        /// <summary>
        /// The default that is skipped here is 0f; any other float creates the row when none
        /// exists.
        /// </summary>
        public void SetUserFieldSingle(int index, float value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else { if (value != 0f || _CustomFields != null) this.UserField.setValue(index, value); }
        }
        /// <summary>
        /// Only true creates a row when none exists.
        /// </summary>
        public void SetUserFieldBoolean(int index, bool value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else { if (value || _CustomFields != null) this.UserField.setValue(index, value); }
        }
        /// <summary>
        /// Null and empty strings both count as the default.
        /// </summary>
        public void SetUserFieldString(int index, string value)
        {
            if (userFields != null) userFields.setValue(index, value);
            else { if (!string.IsNullOrEmpty(value) || _CustomFields != null) this.UserField.setValue(index, value); }
        }
        public int UserFieldTableId()
        {
            return CLASSID;
        }
        /// <summary>
        /// Definitions are looked up by company and CLASSID, so the result depends on _CompanyId
        /// being set.
        /// </summary>
        public TableField[] UserFieldDef()
        {
            return TableFieldDataRow.GetFieldDef(_CompanyId, CLASSID);
        }
        public int GetUserFieldIndex(string Name)
        {
            return TableField.GetUserFieldIndex(_CompanyId, CLASSID, Name);
        }
        /// <summary>
        /// Unlike the typed getters, this always goes through UserField, so it creates the row even
        /// when no bytes are stored.
        /// </summary>
        public object GetUserField(string Name)
        {
            return TableField.GetUserField(_CompanyId, CLASSID, UserField, Name);
        }
        public bool SetUserField(string Name, object value)
        {
            return TableField.SetUserField(_CompanyId, CLASSID, UserField, Name, value);
        }
        /// <summary>
        /// Also goes through UserField, creating the row on demand.
        /// </summary>
        public void SetUserFieldIdx(int index, object value) { UserField[index] = value; }
        public IEnumerable<Torlatec.Script.parser.UserDefinedField> UserFields { get { return UserFieldDef(); } }
        /// <summary>
        /// Reads the user field as a string key and resolves it to the referenced record in this
        /// company. This overload resolves by table id; FieldMasterRef resolves by type.
        /// </summary>
        public Torlatec.Common.IdKey FieldUserMasterRef(int index, int TableId) { return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, TableId, GetUserFieldString(index)); }
        public Torlatec.Common.IdKey FieldMasterRef(int index, Type RefType) { return Torlatec.ClientTools.DataModel.ClientHelper.GetRefForceLoad(_CompanyId, RefType, GetUserFieldString(index)); }
        /// <summary>
        /// Replaces any unpacked row, so saveFields will pack these values instead of passing
        /// _CustomFields through.
        /// </summary>
        public void SetUserFields(object[] Values) { userFields = new TableFieldDataRow(Values); }
        /// <summary>
        /// Unpacks _CustomFields once and caches the row. loadFields replaces or clears the cached
        /// row on every load.
        /// </summary>
        public TableFieldDataRow UserField
        {
            get
            {
                return userFields ?? (userFields = new TableFieldDataRow(_CustomFields, _CompanyId, CLASSID));
            }
            set { userFields = value; }
        }
        #endregion
        /// <summary>
        /// Default constructor, used by serialization in API.
        /// <para></para>
        /// </summary>
        public Project() {}

        /// <summary>
        /// Gets or sets the primary key. Company identifier.
        /// Set only by API when entity is added to depending table <see cref="Torlatec.API.System.CrudAPI.Put"/>.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if(_CompanyId == 0) _CompanyId = value; } }
        /// <summary>
        /// Gets or sets the primary key, autoincement number key. Set only by API when the entity is added <see cref="Torlatec.API.System.CrudAPI.Put"/>
        /// </summary>
        public int RowId { get { return _RowId; } set { _RowId = value; } }
#region Custom code
void OnLoad(Project Org)
{
    this._Categories = Org._Categories;
    this._Tasks = Org._Tasks;
}

/// <summary>
/// Cache filled by LoadCategories or the setter and carried over by OnLoad.
/// </summary>
IEnumerable<ProjectCategoryClient> _Categories;
public IEnumerable<ProjectCategoryClient> Categories {
    get { return _Categories; }
    set { _Categories = value; }
}

/// <summary>
/// Non-null only while a category query is running. Callers share it, so they all wait on the same
/// query.
/// </summary>
TaskCompletionSource<IEnumerable<ProjectCategoryClient>> tcs;
public bool IsLoading() { return tcs != null; }

/// <summary>
/// A second call during a running query gets the same task back. With categories already cached, it
/// returns a completed task without querying. Otherwise it queries with this project as master and
/// stores the result on completion.
/// </summary>
public System.Threading.Tasks.Task<IEnumerable<ProjectCategoryClient>> LoadCategories(Torlatec.API.System.QueryAPI qapi)
{
    var t = tcs;
    if (t != null)
        return t.Task;
    t = new TaskCompletionSource<IEnumerable<ProjectCategoryClient>>();
    if (_Categories != null)
        t.TrySetResult(_Categories);
    else
    {
        tcs = t;
        var task = qapi.Query<ProjectCategoryClient>(this);
        task.ContinueWith(new Action<Task<ProjectCategoryClient[]>>(delegate (Task<ProjectCategoryClient[]> tk)
        {
            // A faulted or cancelled query clears tcs and passes its outcome to the returned task.
            if (tk.IsFaulted || tk.IsCanceled)
            {
                tcs = null;
                if (tk.IsFaulted)
                    t.TrySetException(tk.Exception.InnerExceptions);
                else
                    t.TrySetCanceled();
                return;
            }
            var result = tk.Result;
            // The result is cached before tcs is cleared, so later calls return it without a new
            // query.
            this._Categories = result;
            tcs = null;
            t.TrySetResult(result);
        }), TaskContinuationOptions.None);
    }
    return t.Task;
}

IEnumerable<ProjectTaskClient> _Tasks;
public IEnumerable<ProjectTaskClient> Tasks
{
    get { return _Tasks; }
    set { _Tasks = value; }
}

/// <summary>
/// Same role as tcs, for task queries.
/// </summary>
TaskCompletionSource<IEnumerable<ProjectTaskClient>> tts;
public bool IsLoadingTask() { return tts != null; }

/// <summary>
/// Synchronous lookup that blocks while it queries, through the global session, any tasks not yet
/// cached. It returns null when no company or session is available, when the cache holds something
/// other than an array of keys, or when Id is not found.
/// </summary>
public ProjectTaskClient FindTask(string Id)
{
    if (_Tasks == null)
    {
        var comp = Company.Get(_CompanyId);
        var api = Torlatec.API.Service.Session.GlobalSession;
        if (comp != null && api != null)
        {
            var templ = comp.CreateUserType<ProjectTaskClient>();
            var qapi = new Torlatec.API.System.QueryAPI(api, comp);
            var arr = qapi.QuerySync(templ, new Project[] { this }, null);
            _Tasks = arr;
            // The array is sorted with KeyStrSorter before the Find call below searches it by key.
            if (arr != null)
                Array.Sort(arr, Torlatec.Common.SQLCache.KeyStrSorter);
        }
    }
    // The Tasks setter accepts any sequence, but only an array can be searched here.
    var arr2 = _Tasks as IdKey[];
    if (arr2 != null)
    {
        int x = Torlatec.Common.SQLCacheTemplate<IdKey>.Find(Id, arr2, arr2.Length);
        if (x >= 0)
            return (ProjectTaskClient)arr2[x];
    }
    return null;
}

/// <summary>
/// Works like LoadCategories but uses tts. It queries through a user type created for the company
/// and sorts the result by key before caching it, so FindTask can search that cache.
/// </summary>
public Task<IEnumerable<ProjectTaskClient>> LoadTasks(Torlatec.API.System.QueryAPI qapi)
{
    var t = tts;
    if (t != null)
        return t.Task;
    t = new TaskCompletionSource<IEnumerable<ProjectTaskClient>>();
    if (_Tasks != null)
        t.TrySetResult(_Tasks);
    else
    {
        tts = t;
        var templ = qapi.CompanyEntity.CreateUserType<ProjectTaskClient>();
        qapi.Query<ProjectTaskClient>(templ, new Project[] { this }, null).ContinueWith(new Action<Task<ProjectTaskClient[]>>(delegate (Task<ProjectTaskClient[]> tk)
        {
            // A faulted or cancelled query clears tts and passes its outcome on to the returned
            // task, so the next call starts a fresh query.
            if (tk.IsFaulted || tk.IsCanceled)
            {
                tts = null;
                if (tk.IsFaulted)
                    t.TrySetException(tk.Exception.InnerExceptions);
                else
                    t.TrySetCanceled();
                return;
            }
            var result = tk.Result;
            if (result != null)
                Array.Sort(result, Torlatec.Common.SQLCache.KeyStrSorter);
            _Tasks = result;
            tts = null;
            t.TrySetResult(result);
        }), TaskContinuationOptions.None);
    }
    return t.Task;
}
#endregion
    }
 }
