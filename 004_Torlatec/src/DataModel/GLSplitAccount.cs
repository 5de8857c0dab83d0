/*
 * Split rule attached to a GLAccount, which acts as master through the _Account key string. It
 * holds the source, allocation and offset accounts, a transaction type, amount and percentage,
 * period settings, and two sets of five dimension codes, for source and allocation. It streams in
 * one layout, version 1. On load every account, transaction type and dimension key is read through
 * ReadKeyStr with the entity type it refers to.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// When journal on an account is Split Accounted on several accounts according to a distribution key. For example when the production cost for a product is distributed on several accounts / products.
    /// </summary>
    public partial class GLSplitAccount : TorlatecChildEntity, TorlatecBaseEntity
    {
        #region ClientPrvMembers
        private int _RowId;
        private int _CompanyId;
        /// <summary>
        /// In _Flags, bit 0 backs _Accrual and bit 1 backs _FirstDayInMonth; the other bits are not
        /// used here.
        /// </summary>
        public byte _Periods, _EneryNthMonth, _Flags;
        public string _TransType;
        public string _Account;
        public string _AllocAccount;
        public string _OffsetAccount;
        /// <summary>
        /// Both are written with writeMoney, but _Amount is read with readMoneyNull and _Pct with
        /// readMoney32Null.
        /// </summary>
        public double _Amount, _Pct;
        /// <summary>
        /// _DimN and _AllocDimN are each read as keys of GLDimTypeN, so dimension 3 resolves
        /// against GLDimType3.
        /// </summary>
        public string _Dim1, _Dim2, _Dim3, _Dim4, _Dim5, _AllocDim1, _AllocDim2, _AllocDim3, _AllocDim4, _AllocDim5;
        #endregion

        #region Relations
        public bool MasterIsSet()
        {
            // The master link is the account key string, so any non-null _Account counts as
            // attached.
            return _Account != null;
        }

        public System.Type GetMaster()
        {
            return typeof(GLAccount);
        }

        /// <summary>
        /// Any entity supplies the company, but only a GLAccount sets _Account and resets _RowId to
        /// 0; other types leave both unchanged.
        /// </summary>
        public void SetMaster(Torlatec.Common.TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var GLAccount = MasterEntity as GLAccount;
               if (GLAccount != null)
               {
                    _Account = GLAccount._Account;
                    _RowId = 0;
               }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each setter clears its own bit and adds it back for true. For example, _Accrual = true
        /// on flags 0x02 gives 0x03.
        /// </summary>
        public bool _Accrual { get { return (_Flags & 0x01) != 0; } set { _Flags = (byte)((_Flags & 0xFE) + (value == true ? 0x01 : 0)); } }
        public bool _FirstDayInMonth { get { return (_Flags & 0x02) != 0; } set { _Flags = (byte)((_Flags & 0xFD) + (value == true ? 0x02 : 0)); } }
        #endregion
        public System.Type BaseEntityType()
        {
            return typeof(GLSplitAccount);
        }

        #region Misc

        /// <summary>
        /// Rules compare by _RowId once either side has one; otherwise reference equality applies.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as GLSplitAccount;
            if (o != null && (o._RowId != 0 || this._RowId != 0))
                return (_RowId == o._RowId);
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return _RowId;
        }
        #endregion
        #region TorlatecStreamableInterfaceMembers
        
        public int Version(int ClientAPIVersion)
        {
            // Always version 1 regardless of client API; loadFields rejects any other.
            return 1;
        }

        public int ClassId()
        {
            return 11;
        }

        /// <summary>
        /// Order must match loadFields: row id, flags, the two period bytes, the two money values,
        /// the four keys, then the five source and five allocation dimensions.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeByte(_Flags);
            Streaming.writeNum(_Periods, w);
            Streaming.writeNum(_EneryNthMonth, w);
            Streaming.writeMoney(_Amount, w);
            Streaming.writeMoney(_Pct, w);
            Streaming.writeString(_Account, w);
            Streaming.writeString(_AllocAccount, w);
            Streaming.writeString(_OffsetAccount, w);
            Streaming.writeString(_TransType, w);
            Streaming.writeString(_Dim1, w);
            Streaming.writeString(_Dim2, w);
            Streaming.writeString(_Dim3, w);
            Streaming.writeString(_Dim4, w);
            Streaming.writeString(_Dim5, w);
            Streaming.writeString(_AllocDim1, w);
            Streaming.writeString(_AllocDim2, w);
            Streaming.writeString(_AllocDim3, w);
            Streaming.writeString(_AllocDim4, w);
            Streaming.writeString(_AllocDim5, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Flags = (byte)r.readByte();
            _Periods = Torlatec.DataModel.Streaming.readByteNull(r);
            _EneryNthMonth = Torlatec.DataModel.Streaming.readByteNull(r);
            _Amount = Torlatec.DataModel.Streaming.readMoneyNull(r);
            _Pct = Torlatec.DataModel.Streaming.readMoney32Null(r);
            // All three account fields resolve against GLAccount, while _TransType resolves
            // against GLTransType.
            _Account = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLAccount));
            _AllocAccount = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLAccount));
            _OffsetAccount = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLAccount));
            _TransType = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLTransType));
            _Dim1 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _Dim2 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _Dim3 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _Dim4 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _Dim5 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType5));
            _AllocDim1 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType1));
            _AllocDim2 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType2));
            _AllocDim3 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType3));
            _AllocDim4 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType4));
            _AllocDim5 = Torlatec.DataModel.Streaming.ReadKeyStr(r, typeof(GLDimType5));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Key, Unique autonumber
        /// </summary>
        public int RowId
        {
            get
            {
                return _RowId;
            }
            set
            {
                this._RowId = value;
            }
        }

        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                // Only takes effect while _CompanyId is 0, so the first non-zero company sticks.
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
        #endregion
    }
}
