/*
 * Holds a client record kept by an accountant. The record is tied to a Debtor master through its
 * account key and is streamed in one fixed layout. SetMaster copies the company and, for a
 * DCAccount master, the account key. MasterIsSet reports true once that key has a value.
 * saveFields and loadFields must keep the same field order because the reader takes values back by
 * position, and load accepts only layout version 1. Equality and hashing rest on the target
 * company and the account once a target company is set.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.API.DebtorCreditor;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Inventory;
using Torlatec.API.Project;
using Torlatec.API.Service;
using Torlatec.API.System;
using Torlatec.Common.User;

namespace Torlatec.DataModel
{
    public class AccountantClientInfo : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        /// <summary>
        /// Private company id, set by SetMaster, by loadFields from the reader's context, or once
        /// through CompanyId while still zero.
        /// </summary>
        int _CompanyId;
        public int _ForCompanyId;
        public byte _CompanyType;
        public byte _TAXReturnDate;
        public byte _VatStatement;
        public byte _AccountingYear;
        public string _Responsible;
        public string _Working;
        public string _Lead;
        public string _Account;
        public string _CompanyName;
        public DateTime _CompanyCreated;
        public double _SeedCapital;
        public string _IndustryCode;
        public DateTime _Entered;
        public DateTime _Left;
        public int _MNENo;
        public string _AccountantName;
        public ContactTitle _AccountantTitle;

        /// <summary>
        /// Bit field in which bit 0 (value 1) backs _Deleted; the other bits are streamed and kept
        /// as they are.
        /// </summary>
        byte _Flags;

        public bool MasterIsSet()
        {
            return (this._Account).HasValue();
        }

        public Type GetMaster()
        {
            return typeof(Debtor);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            // Only a DCAccount master supplies an account key; any other master leaves _Account as
            // it was, so MasterIsSet can stay false.
            if (MasterEntity is DCAccount dc)
                this._Account = dc._Account;
        }

        public Type BaseEntityType()
        {
            return typeof(AccountantClientInfo);
        }

        public override bool Equals(object obj)
        {
            var other = obj as AccountantClientInfo;
            // When either side has a nonzero _ForCompanyId, records match on both _ForCompanyId
            // and _Account; two records with zero target companies fall back to reference
            // identity.
            if (other != null && (other._ForCompanyId != 0 || this._ForCompanyId != 0))
                return (this._ForCompanyId == other._ForCompanyId) && this._Account == other._Account;
            return Object.ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            // Combines the hashes of the same two fields that Equals compares, so records equal by
            // value share a hash.
            return Util.GetHashCode(this._ForCompanyId) * Util.GetHashCode(this._Account);
        }

        public bool _Deleted
        {
            get { return (_Flags & 1) != 0; }
            // Clears bit 0 and then sets it from value, leaving the other flag bits untouched; for
            // example, _Flags 6 with value true gives 7.
            set { _Flags = (byte)((_Flags & ~1) | (value ? 1 : 0)); }
        }

        public int Version(int ClientAPIVersion) { return 1; }

        public int ClassId() { return 394; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Write order must match loadFields exactly; the title goes out as a single byte.
            w.writeNum(_ForCompanyId);
            w.write(_Flags);
            w.write(_CompanyType);
            w.write(_TAXReturnDate);
            w.write(_VatStatement);
            w.write(_AccountingYear);
            Streaming.writeMoney(_SeedCapital, w);
            Streaming.writeSmallDateTime(this._CompanyCreated, w);
            Streaming.writeSmallDate(this._Entered, w);
            Streaming.writeSmallDate(this._Left, w);
            w.write(_CompanyName);
            w.write(_Account);
            w.write(_Responsible);
            w.write(_Working);
            w.write(_Lead);
            w.writeNum(_MNENo);
            w.write(_AccountantName);
            w.writeByte((byte)_AccountantTitle);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any saved version other than 1 is handed to VersionException.Exit, since the layout
            // has no per-version branches.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            // The company comes from the reader's context rather than from the stream, because
            // saveFields writes no company id.
            _CompanyId = r.CompanyId;
            _ForCompanyId = (int)r.readNum();
            _Flags = r.readByte();
            _CompanyType = r.readByte();
            _TAXReturnDate = r.readByte();
            _VatStatement = r.readByte();
            _AccountingYear = r.readByte();
            _SeedCapital = Streaming.readMoneyNull(r);
            this._CompanyCreated = Streaming.readSmallDateTimeNull(r);
            this._Entered = Streaming.readSmallDateNull(r);
            this._Left = Streaming.readSmallDateNull(r);
            _CompanyName = r.readString();
            // Key strings are read together with the entity type they refer to: the account as a
            // Debtor key and the three staff fields as Employee keys.
            _Account = Streaming.ReadKeyStr(r, typeof(Debtor));
            _Responsible = Streaming.ReadKeyStr(r, typeof(Employee));
            _Working = Streaming.ReadKeyStr(r, typeof(Employee));
            _Lead = Streaming.ReadKeyStr(r, typeof(Employee));
            _MNENo = (int)r.readNum();
            _AccountantName = r.readString();
            _AccountantTitle = (ContactTitle)r.readByte();
        }

        /// <summary>
        /// The id can be assigned only while it is zero; later writes are ignored, so a record
        /// keeps the company it was first bound to.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
