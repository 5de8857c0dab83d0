/*
 * Holds one previous postal address of a debtor or creditor account, keyed by the account number
 * and the date of the change, and streams it in a compact binary form. The master entity supplies
 * the company, and a DCAccount master also supplies the account number and type. On load the
 * stored account type byte chooses whether the key is read as a Creditor or a Debtor. The cached
 * account record is then looked up, and each address field is read with that account's matching
 * value passed to the reader.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using System.Linq;
using System.Web.Script.Serialization;
namespace Torlatec.DataModel
{
    [Serializable]
    public class DCPreviousAddress : TorlatecChildEntity, TorlatecStreamableEntity
    {
        public const int CLASSID = 255;

        public string _Name;
        public string _Address1;
        public string _Address2;
        public string _Address3;
        public string _City;
        public string _ZipCode;

        /// <summary>
        /// Always reports the master as set, so the row needs no master before it is used.
        /// </summary>
        public bool MasterIsSet()
        {
            return true;
        }

        public Type GetMaster()
        {
            return typeof(Company);
        }

        int _CompanyId;
        /// <summary>
        /// A null master leaves the entity unchanged. A master that is not a DCAccount sets only
        /// the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            if (MasterEntity == null)
                return;
            _CompanyId = MasterEntity.CompanyId;

            var acc = MasterEntity as DCAccount;
            if (acc != null)
            {
                _DCAccount = acc._Account;
                _DCType = acc.__DCType();
            }
        }

        public Type BaseEntityType() { return typeof(DCPreviousAddress); }

        public string _DCAccount;
        public byte _DCType;
        public DateTime _DateChange;

        /// <summary>
        /// When either side has an account number, two addresses are equal only if both the account
        /// number and the change date match. Otherwise only the same instance is equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var comp = obj as DCPreviousAddress;
            if (comp != null)
            {
                if (Streaming.HasValue(comp._DCAccount) || Streaming.HasValue(_DCAccount))
                    return _DCAccount == comp._DCAccount && _DateChange == comp._DateChange;
            }

            return (object)this == (object)comp;  // to avoid recursive call
        }
        public override int GetHashCode()
        {
            return Util.GetHashCode(_DCAccount) * Util.GetHashCode(_DateChange);
        }

        public int ClassId()
        {
            return CLASSID;
        }
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        /// <summary>
        /// Writes the six address strings and then one zero byte. The loadFields overload that
        /// takes a DCAccount must read them in the same order and skip that byte.
        /// </summary>
        void saveFields(Torlatec.Common.CustomWriter w)
        {
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Address1, w);
            Streaming.writeString(_Address2, w);
            Streaming.writeString(_Address3, w);
            Streaming.writeString(_City, w);
            Streaming.writeString(_ZipCode, w);
            w.writeByte0(); // for backwards compatibility
        }

        public void loadFields(DCAccount Acc, Unistream r)
        {
            // Each read is given the cached account's matching field as its argument, or null when
            // no account was found.
            _Name = r.readString(Acc != null ? Acc._Name : null);
            _Address1 = r.readString(Acc != null ? Acc._Address1 : null);
            _Address2 = r.readString(Acc != null ? Acc._Address2 : null);
            _Address3 = r.readString(Acc != null ? Acc._Address3 : null);
            _City = r.readString(Acc != null ? Acc._City : null);
            _ZipCode = r.readString(Acc != null ? Acc._ZipCode : null);
            r.Skip(1); // for backwards compatibility
        }

        /// <summary>
        /// Stream layout is change date, account type byte, account key, then the address block.
        /// The loadFields overload that takes a CustomReader reads it back in exactly this order.
        /// </summary>
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            Streaming.writeSmallDate(_DateChange, w);
            w.write(_DCType);
            Streaming.writeString(_DCAccount, w);
            saveFields(w);
        }
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _DateChange = Streaming.readSmallDate(r);
            var DCType = r.readByte();
            if (DCType == 0)
                DCType = 1; // Backwards compatability. As the _DCType could not be saved for debtor/creditor

            // Type 2 reads the key as a Creditor. Every other value, including a 0 already turned
            // into 1, reads it as a Debtor.
            _DCAccount = (string)Streaming.ReadKeyStr(r, DCType == 2 ? typeof(Creditor) : typeof(Debtor));

            var acc = (DCAccount)Company.GetRecordFromCache(_CompanyId, DCType == 2 ? typeof(Creditor) : typeof(Debtor), _DCAccount);

            _DCType = DCType;
            loadFields(acc, r);
        }

        /// <summary>
        /// Company id can be assigned only while it is still 0, so later assignments are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
