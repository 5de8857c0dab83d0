/*
 * Holds a general-ledger total for one account and up to five dimensions, with debit, credit and
 * date. saveFields and loadFields write and read it as a delta against the previous record on the
 * same stream, each keeping the last record in clientParm. A flag byte marks which key strings
 * differ and are therefore present, so writer and reader must walk the records in the same order
 * from the same starting cache. Equality and hashing use the key fields only, which lets totals be
 * grouped by account and dimensions.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class GLTransSum : TorlatecBaseEntity, TorlatecStreamableEntity 
    {
        public string _Dimension1;
        public string _Dimension2;
        public string _Dimension3;
        public string _Dimension4;
        public string _Dimension5;
        internal int _CompanyId;
        public DateTime _Date;
        public string _Account;
        public long _Debit;
        public long _Credit;

        #region TorlatecChildEntity Members

        public Type BaseEntityType()
        {
            return typeof(GLTransSum);
        }

        #endregion

        /// <summary>
        /// The argument must be a GLTransSum, since the cast throws for any other type. Debit,
        /// credit and date don't take part.
        /// </summary>
        public override bool Equals(object obj)
        {
            var v = (GLTransSum)obj;
            return _Account == v._Account &&
                _Dimension1 == v._Dimension1 &&
                _Dimension2 == v._Dimension2 &&
                _Dimension3 == v._Dimension3 &&
                _Dimension4 == v._Dimension4 &&
                _Dimension5 == v._Dimension5;
               
        }

        public override int GetHashCode()
        {
            return Util.GetHashCode(_Account) *
                Util.GetHashCode(_Dimension1) *
                Util.GetHashCode(_Dimension2) *
                Util.GetHashCode(_Dimension3) *
                Util.GetHashCode(_Dimension4) *
                Util.GetHashCode(_Dimension5);
        }

        #region TorlatecStreamableEntity Members

        public int Version(int ClientAPIVersion)
        {
            return 2;
        }

        public int ClassId()
        {
            return 127;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Bits 0x1 to 0x10 mark Dimension1 to Dimension5 and 0x20 the account. Example: if the
            // previous record had the same dimensions but another account, fieldsSaved is 0x20 and
            // only the account string follows the amounts and date.
            byte fieldsSaved;
            var cachedParent = w.clientParm as GLTransSum;
            if (cachedParent != null)
            {
                fieldsSaved = 0;
                if (_Dimension1 != cachedParent._Dimension1) fieldsSaved |= 0x1;
                if (_Dimension2 != cachedParent._Dimension2) fieldsSaved |= 0x2;
                if (_Dimension3 != cachedParent._Dimension3) fieldsSaved |= 0x4;
                if (_Dimension4 != cachedParent._Dimension4) fieldsSaved |= 0x8;
                if (_Dimension5 != cachedParent._Dimension5) fieldsSaved |= 0x10;
                if (_Account != cachedParent._Account) fieldsSaved |= 0x20;
            }
            else
                fieldsSaved = (byte) 0x3F; // 3f = all fields changed compared to Cached parent

            // Debit, credit and date are written for every record, ahead of the key strings, in
            // the order loadFields reads them.
            w.write(fieldsSaved);

            StreamingManager.writeNum(_Debit, w);
            StreamingManager.writeNum(_Credit, w);
            Streaming.writeSmallDate(_Date, w);

            if ((fieldsSaved & 0x20) != 0)
                Streaming.writeString(_Account, w);
            if ((fieldsSaved & 0x1) != 0)
                Streaming.writeString(_Dimension1, w);
            if ((fieldsSaved & 0x2) != 0)
                Streaming.writeString(_Dimension2, w);
            if ((fieldsSaved & 0x4) != 0)
                Streaming.writeString(_Dimension3, w);
            if ((fieldsSaved & 0x8) != 0)
                Streaming.writeString(_Dimension4, w);
            if ((fieldsSaved & 0x10) != 0)
                Streaming.writeString(_Dimension5, w);
            w.clientParm = this; // cache last object written
        }
        /// <summary>
        /// Mirrors saveFields: flag byte, debit, credit, date, then the account and Dimension1 to
        /// Dimension5, each only where its bit is set.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 2)
                VersionException.Exit(this, SavedWithVersion);
            var cachedParent = r.clientParm as GLTransSum;
            byte fieldsSaved = r.readByte();
            _CompanyId = r.CompanyId;
            _Debit = r.readNum();
            _Credit = r.readNum();
            _Date = Streaming.readSmallDate(r);

            // A clear bit copies from the record cached in clientParm, so one must be there
            // whenever any bit is clear.
            if ((fieldsSaved & 0x20) != 0)
                _Account = Streaming.ReadKeyStr(r, typeof(GLAccount));
            else
                _Account = cachedParent._Account;
            if ((fieldsSaved & 0x1) != 0)
                _Dimension1 = Streaming.ReadKeyStr(r, typeof(GLDimType1));
            else
                _Dimension1 = cachedParent._Dimension1;

            if ((fieldsSaved & 0x2) != 0)
                _Dimension2 = Streaming.ReadKeyStr(r, typeof(GLDimType2));
            else
                _Dimension2 = cachedParent._Dimension2;

            if ((fieldsSaved & 0x4) != 0)
                _Dimension3 = Streaming.ReadKeyStr(r, typeof(GLDimType3));
            else
                _Dimension3 = cachedParent._Dimension3;

            if ((fieldsSaved & 0x8) != 0)
                _Dimension4 = Streaming.ReadKeyStr(r, typeof(GLDimType4));
            else
                _Dimension4 = cachedParent._Dimension4;

            if ((fieldsSaved & 0x10) != 0)
                _Dimension5 = Streaming.ReadKeyStr(r, typeof(GLDimType5));
            else
                _Dimension5 = cachedParent._Dimension5;
            r.clientParm = this; // cache last object read
        }

        #endregion

        /// <summary>
        /// loadFields sets the backing field straight from the reader, so streamed records are not
        /// held to the set-once rule below.
        /// </summary>
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                if (_CompanyId == 0) // set once
                    _CompanyId = value;
            }
        }
    }
}
