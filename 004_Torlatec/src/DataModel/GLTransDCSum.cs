/*
 * Holds one debit/credit total keyed by account, VAT code and VAT operation. It rebuilds a run of
 * such totals from a stream in which each record stores only the key fields that differ from the
 * record read before it. loadFields keeps the last record in the reader's clientParm, so the next
 * call can copy unchanged keys from it. The two amounts are read for every record.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class GLTransDCSum : TorlatecBaseEntity, TorlatecStreamableEntity 
    {
        protected int _CompanyId;
        public int CompanyId {
            get {
                return _CompanyId;
            }
            set {
                // loadFields assigns _CompanyId directly, so records read from a stream are not
                // bound by this rule.
                if (_CompanyId == 0) // set once
                    _CompanyId = value;
            }
        }
        public byte _DCType;
        public double _Amount;
        public double _AmountVat;
        public string _DCAccount;
        public string _Vat;
        public string _VatOperation;

        /// <summary>
        /// Two totals are equal when account, VAT code and VAT operation match; DC type and amounts
        /// are ignored. A null or non-GLTransDCSum argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var summ = obj as GLTransDCSum;
            if (summ!=null)
            {
                return _DCAccount == summ._DCAccount &&
                    _Vat == summ._Vat &&
                    _VatOperation == summ._VatOperation;
            }
            else 
                return ReferenceEquals(this, summ);
        }
        public override int GetHashCode()
        {
            return Util.GetHashCode(_DCAccount) * Util.GetHashCode(_Vat) * Util.GetHashCode(_VatOperation);
        }

        #region TorlatecChildEntity Members

        public Type BaseEntityType()
        {
            return typeof(GLTransDCSum);
        }

        #endregion

        #region TorlatecStreamableEntity Members

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 250;
        }

        public void saveFields(CustomWriter w, int SaveVersion) 
        {
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            var cachedParm = r.clientParm as GLTransDCSum;
            _CompanyId = r.CompanyId;
            // Bit 1 carries the DC type, 2 the account, 4 the VAT code with its operation, and 8 a
            // VAT operation on its own, which replaces any set under bit 4. A clear bit copies the
            // value from the previous record.
            var fieldsSaved = StreamingManager.readShortId(r);
            if ((fieldsSaved & 2) != 0)
                _DCAccount = r.readString();
            else
                _DCAccount = cachedParm._DCAccount;
            if ((fieldsSaved & 4) != 0)
            {
                _Vat = Streaming.ReadKeyStr(r, typeof(GLVat));
                _VatOperation = r.readString();
            }
            else
            {
                _Vat = cachedParm._Vat;
                _VatOperation = cachedParm._VatOperation;
            }
            if ((fieldsSaved & 8) != 0)
                _VatOperation = r.readString();
            if ((fieldsSaved & 1) != 0)
                _DCType = r.readByte();
            else
                _DCType = cachedParm._DCType;

            _Amount = Streaming.readMoney(r);
            _AmountVat = Streaming.readMoney(r);

            r.clientParm = this;
        }


        #endregion
    }
}
