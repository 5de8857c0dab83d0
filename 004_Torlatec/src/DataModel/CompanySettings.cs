/*
 * Holds one company's settings as an entity that streams itself to and from a versioned binary
 * format. Version maps a client API version to a save version. saveFields and loadFields must then
 * write and read the fields in the same order, each behind the same version threshold. Seven
 * boolean options are packed into the _Flags byte and two 4-bit rounding values into _TMRounding,
 * through helper properties. Equality and hashing go by the company id, which loadFields takes
 * from the reader and the CompanyId setter fills only once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Linq;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    [Label("Company settings")]
    public class CompanySettings : TorlatecBaseEntity, TorlatecStreamableEntity
   {
        public int _SalesOrder;
        public int _PurchaceOrder;
        public int _SalesOffer;
        public int _SalesInvoice;
        public int _PackNote;
        public int _ProductionOrder;
        [Key]
        [Browsable(false)]
        int _CompanyId = 0;
        public string _DebtorVoucherSerie;
        public string _CreditorVoucherSerie;
        public string _TMJournalVoucherSerie;
        public string _ProjectOrderVoucherSerie;
        public string _ZeroInvoiceItem;
        public string _ApproveSMTP;
        public double _EEInfAMinValue;
        public double _EEInfBMinValue;
        public double _MaxPennyDif;
        public string _GDPRjoinDebtor;
        public string _GDPRjoinCreditor;
        public int _OrgNumber;
        /// <summary>
        /// Bit field behind the boolean helper properties, which use bits 0x01 through 0x40.
        /// </summary>
        public byte _Flags;
        public byte _QueryBackGlobal;
        public byte _QueryBackLocal;
        public byte _GDPRYears;
        [Browsable(false)]
        byte _TMRounding;
        #region helper properties
       public void SetCompanyId(Company Comp) { _CompanyId = Comp.RowId; }
       [Label("Use voucher as invoice")]
       public bool _UseVoucherAsInvoice { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & (~0x01)) | (value ? 0x01 : 0x00)); } }
       [Label("Cash based calculations")]
       public bool _EEIsCashBasedCalculations { get { return (_Flags & 0x02) != 0; } set { _Flags = (byte)((_Flags & (~0x02)) | (value ? 0x02 : 0x00)); } }
       [Label("Declaration type")]
       public bool _EEDeclarationType { get { return (_Flags & 0x04) != 0; } set { _Flags = (byte)((_Flags & (~0x04)) | (value ? 0x04 : 0x00)); } }
       [Label("Block edit voucher serie batch")]
       public bool _BlockEditSerieBatch { get { return (_Flags & 0x08) != 0; } set { _Flags = (byte)((_Flags & (~0x08)) | (value ? 0x08 : 0x00)); } }
       [Label("Use same voucher for all Task journals")]
       public bool _OneVoucherForAllTM { get { return (_Flags & 0x10) == 0; } set { _Flags = (byte)((_Flags & (~0x10)) | (value ? 0x00 : 0x10)); } }
       [Label("Tasks inherits dimensions from Project")]
        public bool _ProjectDimFromTrans { get { return (_Flags & 0x20) == 0; } set { _Flags = (byte)((_Flags & (~0x20)) | (value ? 0x00 : 0x20)); } }
       [Label("Automatically pseudonymise employee text")]
       public bool _AutoGDPR { get { return (_Flags & 0x40) != 0; } set { _Flags = (byte)((_Flags & (~0x40)) | (value ? 0x40 : 0x00)); } }
       [Label("TM-Rounding Start")]
       public int _RoundingStart { get { return (_TMRounding & 0xF); } set { _TMRounding = (byte)((_TMRounding & 0xF0) | value); } }
       [Label("TM-Rounding Stop")]
       public int _RoundingStop { get { return (_TMRounding >> 4); } set { _TMRounding = (byte)((_TMRounding & 0x0F) | (value << 4)); } }

        #endregion
        #region Equals
        /// <summary>
        /// Ids are compared only when the other object has a nonzero id; otherwise reference
        /// equality decides, so two unsaved settings are equal only if they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            var csett = obj as CompanySettings;
            if (csett != null && csett._CompanyId != 0)
               return _CompanyId == csett._CompanyId;
            return this == csett;
        }

        public override int GetHashCode()
        {
            // Objects that are equal by id share this hash.
            return _CompanyId;
        }
        #endregion
            

        #region Entity Info

        public Type BaseEntityType()
        {
            return typeof(CompanySettings);
        }

        /// <summary>
        /// Returns the newest save version the client can read; e.g. client 85 fails the 88 and 87
        /// checks, passes &gt;= 84 and gets 10, so saveFields then omits the version 11 and 12
        /// fields. Any client below 68 gets 2.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion >= 88) return 12;
            if (ClientAPIVersion >= 87) return 11;
            if (ClientAPIVersion >= 84) return 10;
            if (ClientAPIVersion >= 83) return 9;
            if (ClientAPIVersion >= 82) return 8;
            if (ClientAPIVersion >= 80) return 7;
            if (ClientAPIVersion >= 77) return 6;
            if (ClientAPIVersion >= 76) return 5;
            if (ClientAPIVersion >= 74) return 4;
            if (ClientAPIVersion >= 68) return 3;
            return 2;
        }

        public int ClassId()
        {
            return 9;
        }

        #endregion
        #region Row operations
        /// <summary>
        /// The write order must match loadFields step for step, with the same version thresholds at
        /// the same places.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            if (SaveVersion >= 6) Streaming.writeMoney(_MaxPennyDif, w);

            Streaming.writeString(_DebtorVoucherSerie, w);
            Streaming.writeString(_CreditorVoucherSerie, w);
            if (SaveVersion >= 8)
                Streaming.writeString(_TMJournalVoucherSerie, w);
            // The version 12 fields sit in the middle of the stream, between the voucher series
            // and the zero-invoice item, and loadFields reads them at that same spot.
            if (SaveVersion >= 12)
            {
                Streaming.writeString(_ProjectOrderVoucherSerie, w);
                w.write(_GDPRjoinDebtor);
                w.write(_GDPRjoinCreditor);
                w.writeByte(_GDPRYears);
            }
            if (SaveVersion >= 9)
                Streaming.writeString(_ZeroInvoiceItem, w);
            if (SaveVersion >= 10)
                Streaming.writeString(_ApproveSMTP, w);
            // Each counter is written through writeMaxVal with int.MaxValue as the bound;
            // loadFields reads it back with readNum and an int cast.
            Streaming.writeMaxVal(_SalesOrder, int.MaxValue, w);
            Streaming.writeMaxVal(_PurchaceOrder, int.MaxValue, w);
            Streaming.writeMaxVal(_SalesOffer, int.MaxValue, w);
            Streaming.writeMaxVal(_SalesInvoice, int.MaxValue, w);
            Streaming.writeMaxVal(_PackNote, int.MaxValue, w);
            Streaming.writeMaxVal(_ProductionOrder, int.MaxValue, w);

            w.writeByte(_Flags);
            // Before version 5, three zero bytes fill the place of the two money values;
            // loadFields consumes these slots with three SkipString calls.
            if (SaveVersion < 5)
            {
                w.writeByte0();
                w.writeByte0();
                w.writeByte0();
            }
            else
            {
                Streaming.writeMoney(_EEInfAMinValue, w);
                Streaming.writeMoney(_EEInfBMinValue, w);
            }

            if (SaveVersion >= 4)
                Streaming.writeNum(_OrgNumber, w);

            if (SaveVersion >= 7)
            {
                Streaming.writeNum(_QueryBackGlobal, w);
                Streaming.writeNum(_QueryBackLocal, w);
            }

            // _TMRounding is written as a number here and read back with readByteNull.
            if (SaveVersion >= 11)
               Streaming.writeNum(_TMRounding, w);
        }

        /// <summary>
        /// Any field behind a version threshold the stream doesn't reach is not assigned, so it
        /// keeps the value the object already held.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // loadFields will be called with version logic as it was on that version
            if (SavedWithVersion < 1 || SavedWithVersion > 12)
                VersionException.Exit(this, SavedWithVersion);
            // The company id comes from the reader, not from the stream, so saveFields never
            // writes it.
            _CompanyId = r.CompanyId;
            if (SavedWithVersion >= 6)
                _MaxPennyDif = Streaming.readMoney(r);

            _DebtorVoucherSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            _CreditorVoucherSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            if (SavedWithVersion >= 8)
                _TMJournalVoucherSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
            if (SavedWithVersion >= 12)
            {
                _ProjectOrderVoucherSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
                _GDPRjoinDebtor = Streaming.ReadKeyStr(r, typeof(Debtor));
                _GDPRjoinCreditor = Streaming.ReadKeyStr(r, typeof(Creditor));
                _GDPRYears = Streaming.readByteNull(r);
            }
            if (SavedWithVersion >= 9)
                _ZeroInvoiceItem = Streaming.ReadKeyStr(r, typeof(InvItem));
            if (SavedWithVersion >= 10)
                _ApproveSMTP = Streaming.ReadKeyStr(r, typeof(CompanySMTP));

            _SalesOrder = (int)r.readNum();
            _PurchaceOrder = (int)r.readNum();
            _SalesOffer = (int)r.readNum();
            _SalesInvoice = (int)r.readNum();
            _PackNote = (int)r.readNum();
            _ProductionOrder = (int)r.readNum();

            _Flags = r.readByte();
            if (SavedWithVersion < 5)
            {
                r.SkipString();
                r.SkipString();
                r.SkipString();
            }
            else
            {
                _EEInfAMinValue = Streaming.readMoney32Null(r);
                _EEInfBMinValue = Streaming.readMoney32Null(r);
            }

            if (SavedWithVersion >= 4)
                _OrgNumber = Streaming.readNum32Null(r);

            if (SavedWithVersion >= 7)
            {
                _QueryBackGlobal = Streaming.readByteNull(r);
                _QueryBackLocal = Streaming.readByteNull(r);
            }

            if (SavedWithVersion >= 11)
                _TMRounding = Streaming.readByteNull(r);
        }

        /// If someone created a new CompanySettings (from memory) then this value will be zero. Therefore we set it's correct value when we save it.
        [Browsable(false)]
        public int CompanyId
        {
            get { return _CompanyId; }
            // Only assigns while the id is still 0; once it is set, later writes are ignored, so
            // the key can't change after load or after the first assignment.
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
        #endregion
    }
}
