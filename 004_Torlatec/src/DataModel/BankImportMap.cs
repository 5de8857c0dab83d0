/*
 * Maps bank statement text to a ledger, debtor or creditor account and to its offset, as a child
 * row of a BankImportFormat. SetMaster binds the row to a format and starts it as a new row. Given
 * a BankStatement instead, SetMaster takes that statement's import format id. The streamed layout
 * is the same for versions 1 to 3, and Version only picks the number to report from the client API
 * version. One flag byte packs the map type into its low two bits and three text-match options
 * into bits 4 to 6.
 */
using System;
using Torlatec.Common;
using Torlatec.API.System;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class BankImportMap : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _BankImportId;
        int _RowId;
        int _CompanyId;
        public string _Text;
        public string _Account;
        public string _OffsetAccount;
        public GLJournalAccountType _AccountType;
        public GLJournalAccountType _OffsetAccountType;

        byte _Flags;

        public bool MasterIsSet()
        {
            return _BankImportId != 0;
        }

        public Type GetMaster()
        {
            return typeof(BankImportFormat);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            // A master company id of -1 is stored as 0, so the CompanyId setter can still assign a
            // real id later.
            if (_CompanyId == -1)
                _CompanyId = 0;
            var frm = MasterEntity as BankImportFormat;
            if (frm != null)
            {
                _BankImportId = frm.RowId;
                _RowId = 0; // this is a new record
            }
            else
            {
                // From a BankStatement only the import format id is taken; _RowId keeps its
                // current value.
                var stm = MasterEntity as BankStatement;
                if (stm != null)
                    _BankImportId = stm._BankImportId;
            }
        }

        public Type BaseEntityType()
        {
            return typeof(BankImportMap);
        }

        public override bool Equals(object obj)
        {
            var other = obj as BankImportMap;
            // Row ids decide equality once either side has one; two unsaved rows, both with id
            // zero, compare by reference.
            if (other != null && (other._RowId != 0 || this._RowId != 0))
                return this._RowId == other._RowId;
            return Object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }

        public int Version(int ClientAPIVersion)
        {
            // For example, client API 55 gives 1, 56 or 57 gives 2, and 58 and above gives 3.
            if (ClientAPIVersion < 56)
                return 1;
            return (ClientAPIVersion < 58) ? 2 : 3;
        }

        public int ClassId() { return 89; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.writeNum(_BankImportId);
            w.write(_Text);
            w.write((byte)_AccountType);
            w.write(_Account);
            w.write((byte)_OffsetAccountType);
            w.write(_OffsetAccount);
            w.writeByte(_Flags);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Versions 1 to 3 share one layout, so the same fields are read in the same order for
            // each of them.
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _BankImportId = (int)r.readNum();
            _Text = Streaming.readStringClientOrg(r, _Text, 40);
            _AccountType = (GLJournalAccountType)r.readByte();
            // The key's entity type follows the account type just read: LedgerAccount gives
            // GLAccount, Debtor gives Debtor, and any other value is read as a Creditor key. The
            // type byte must therefore be read before the key.
            _Account = Streaming.ReadKeyStr(r, (_AccountType == GLJournalAccountType.LedgerAccount) ? typeof(GLAccount) : ((_AccountType == GLJournalAccountType.Debtor) ? typeof(Debtor) : typeof(Creditor)));
            _OffsetAccountType = (GLJournalAccountType)r.readByte();
            _OffsetAccount = Streaming.ReadKeyStr(r, (_OffsetAccountType == GLJournalAccountType.LedgerAccount) ? typeof(GLAccount) : ((_OffsetAccountType == GLJournalAccountType.Debtor) ? typeof(Debtor) : typeof(Creditor)));
            _Flags = r.readByte();
        }

        public int BankImportId { get { return _BankImportId; } }

        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        /// <summary>
        /// These three flags are stored inverted, so a clear bit reads as true and a fresh record
        /// with _Flags 0 has all three on. Setting _Equal to false sets bit 0x10.
        /// </summary>
        public bool _Equal { get { return (_Flags & 0x10) == 0; } set { _Flags = (byte)((_Flags & ~0x10) | (value ? 0 : 0x10)); } }
        public bool _StartsWith { get { return (_Flags & 0x20) == 0; } set { _Flags = (byte)((_Flags & ~0x20) | (value ? 0 : 0x20)); } }
        public bool _Contains { get { return (_Flags & 0x40) == 0; } set { _Flags = (byte)((_Flags & ~0x40) | (value ? 0 : 0x40)); } }
        /// <summary>
        /// The low two bits hold the map type and higher bits of the value are masked off, so 5
        /// would be stored as 1.
        /// </summary>
        public MapTypeEnum _MapType { get { return (MapTypeEnum)(_Flags & 0x3); } set { _Flags = (byte)((_Flags & ~0x3) | ((byte)value & 0x3)); } }

    }
}
