/*
 * Reads one account's ledger balance row from a stream, where a leading flag byte says which
 * fields are present. Amounts arrive as whole hundredths and are exposed as doubles. A record
 * without an account number and name copies them from the previously read record held in the
 * reader's clientParm, so rows must be read in stream order. The interface members return fixed
 * defaults, and RowId is the account row id.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;

namespace Torlatec.API.GeneralLedger
{
    public class FinancialBalance : TorlatecStreamableEntity, IdKey, IRowId
    {
        public int AccountRowId;
        public int VatRowId;
        public byte VatOperation;
        public int[] Dimensions;
        public long _Debit;
        public long _Credit;
        public long _AmountBase;
        public string _AccountNumber;
        public string _Name;

        public int RowId => AccountRowId;
        public string KeyStr { get => null; set { } }
        public string KeyName => null;
        public DateTime UpdatedAt { get => DateTime.MinValue; set { } }
        public bool HasNotes { get => false; set { } }
        public bool HasDocs { get => false; set { } }
        public Object Attachment { get => null; set { } }
        public int CompanyId => 0;
        public string PropertyOfKeyStr => null;
        /// <summary>
        /// Stored in hundredths: a _Debit of 12345 reads as 123.45.
        /// </summary>
        public double Debit => _Debit / 100d;
        public double Credit => _Credit / 100d;
        public double AmountBase => _AmountBase / 100d;

        /// <summary>
        /// Nested choice: below 12 gives 1, below 70 gives 2, below 81 gives 3, otherwise 4; for
        /// example, client 75 gives 3. Only formats 3 and 4 can be loaded.
        /// </summary>
        public int Version(int ClientAPIVersion) { return ClientAPIVersion < 81 ? ClientAPIVersion < 70 ? ClientAPIVersion < 12 ? 1 : 2 : 3 : 4; }
        public int ClassId() { return 124; }
        public Type BaseEntityType() { return typeof(FinancialBalance); }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 3 || SavedWithVersion > 4) VersionException.Exit(this, SavedWithVersion);
            int flags = r.readByte();
            AccountRowId = (int)r.readNum();
            if ((flags & (1 << 3)) != 0)
            {
                // Bit 3 marks VAT data; the operation byte follows only for a nonzero VAT row id.
                VatRowId = r.readByte();
                if (VatRowId != 0)
                    VatOperation = r.readByte();
            }
            if ((flags & (1 << 0)) != 0)
                _Debit = r.readNum();
            if ((flags & (1 << 1)) != 0)
                _Credit = r.readNum();
            if ((flags & (1 << 2)) != 0)
                _AmountBase = r.readNum();
            if ((flags & (1 << 4)) != 0)
            {
                _AccountNumber = r.readString();
                _Name = r.readString();
            }
            else if (r.clientParm != null)
            {
                var prev = r.clientParm as FinancialBalance;
                _AccountNumber = prev._AccountNumber;
                _Name = prev._Name;
            }
            // Stored after the copy so that the next record in the stream can inherit this one's
            // number and name.
            r.clientParm = this;
            if ((flags & (1 << 5)) != 0)
            {
                // Always five slots; the stream's count fills the first ones and the rest stay
                // zero.
                Dimensions = new int[5];
                int noOfDims = r.readByte();
                for (int i = 0; i < noOfDims; i++)
                    Dimensions[i] = StreamingManager.readShortId(r);
            }
        }
    }
}
