#if __CS__
using System;
using Torlatec.Common.Utility;
using Torlatec.API.Service;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    [InlineCompanyAttribute(1, 3)]
    [TorlatecBaseAttribute("PartnerInvoice")]
    [UniqueColumnsAttribute(2)]
    public class PartnerInvoice : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        public int _Pid;
        public DateTime _Date;
        public DateTime _Send;
        public byte _Flags;
        public bool _DirectDebitActive { get { return (_Flags & 1 << 0) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 0)) | (value ? 1 << 0 : 0)); } }
        public bool _RoundTo100 { get { return (_Flags & 1 << 1) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 1)) | (value ? 1 << 1 : 0)); } }

        public int _Invoice;
        public int _Clients;
        public double _LineAmount;
        public double _DiscountPct;
        public double _VatPct;
        public CountryCode _Country;

        public override bool Equals(object obj)
        {
            var p = obj as PartnerInvoice;
            if (p != null && p._Pid != 0 && _Pid != 0)
                return (_Pid == p._Pid) && _Date == p._Date;
            return object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return Util.GetHashCode(_Pid) * Util.GetHashCode(_Date);
        }

        /// <summary>
        ///  returns the entity BaseType
        /// </summary>
        /// <returns></returns>
        public Type BaseEntityType()
        {
            return typeof(PartnerInvoice);
        }

        public double _Amount
        {
            get
            {
                if (_DiscountPct == 0)
                    return _LineAmount;
                return GLVat.Round(_LineAmount * (100 - _DiscountPct) / 100, _RoundTo100);
            }
        }

        public double _Discount
        {
            get
            {
                if (_DiscountPct == 0)
                    return 0d;
                return GLVat.Round(_LineAmount * _DiscountPct / -100, _RoundTo100);
            }
        }

        public double _VatAmount
        {
            get
            {
                return GLVat.Round(_Amount * _VatPct / 100, _RoundTo100);
            }
        }

        /// <summary>
        /// returns the latest entity version this class can handle
        /// </summary>
        /// <returns>version</returns> 
        public int Version(int ClientAPIVersion){
            if (ClientAPIVersion >= 77)
                return 3;
            else if (ClientAPIVersion >= 50)
                return 2;
            return 1;
        }

        /// <summary>
        /// returns unique identifier for this entity
        /// </summary>
        /// <returns>id</returns> 
        public int ClassId()
        {
            return 313;
        }

        /// <summary>
        /// save fields for this entity
        /// </summary>
        /// <param name="w">stream</param> 
        /// <param name="SaveVersion">version</param> 
        public void saveFields(CustomWriter w, int SaveVersion)
        {
          StreamingManager.writeNum(_Pid, w);
          Streaming.writeSmallDate(_Date, w);
          Streaming.writeNum(_Clients, w);
          Streaming.writeNum(_Invoice, w);
          w.writeByte(_Flags);
          Streaming.writeMoney(_LineAmount, w);
          Streaming.writeMoney(_DiscountPct, w);
          if (SaveVersion >= 3)
            w.writeByte((byte)_Country);
          else
              w.writeByte0();
          Streaming.writeSmallDate(_Send, w);
          if (SaveVersion >= 2)
            Streaming.writeMoney(_VatPct, w);
        }

        /// <summary>
        /// Given the companyid and reader load the basefields
        /// </summary>
        /// <param name="r">reader</param> 
        /// <param name="SavedWithVersion">version</param> 
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _Pid = (int)r.readNum();
            _Date = Streaming.readSmallDate(r);
            _Clients = (short)r.readNum();
            _Invoice = (int)r.readNum();
            _Flags = r.readByte();
            _LineAmount = Streaming.readMoney32Null(r);
            _DiscountPct = Streaming.readMoney16Null(r);
            if (SavedWithVersion >= 3)
                _Country = (CountryCode)r.readByte();
            else
                r.readNum(); // can unfortunately not be removed, because code above writes backwards compatiable, so code above depends on this statement
            _Send = Streaming.readSmallDateNull(r);
            if (SavedWithVersion >= 2)
                _VatPct = Streaming.readMoney16Null(r);
        }

        #region properties
        /// <summary>
        /// set/get _CompanyId
        /// </summary>
        public int CompanyId { 
            get { return _CompanyId; } 
            set {  if (_CompanyId == 0) _CompanyId = value; } 
        }
        #endregion
    }
}

#endif
