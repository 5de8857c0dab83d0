/*
 * Links a PrTaskGroup number to a debtor account as a keyed child row with no other data.
 * SetMaster fills the two keys one master at a time, and the keys then drive Equals and
 * GetHashCode. saveFields writes the account and then the group, and loadFields reads them back in
 * that order, taking the company id from the reader.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class DebtorProjTaskGroup : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Filter Optimization classes

        int _CompanyId;

        public string _Group;

        public string _Account;

        #endregion

        public int CompanyId
        {
            get { return _CompanyId; }
            // Write-once: only the first nonzero value is kept.
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }

        #region IMaster
        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Group) && Streaming.HasValue(_Account);
        }
        public Type GetMaster() { return typeof(Debtor); }
        /// <summary>
        /// Each call copies the company id, then sets only the key that matches the master's type,
        /// so both a PrTaskGroup and a DCAccount must be passed before MasterIsSet returns true.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var DbMaster = MasterEntity as PrTaskGroup;
            if (DbMaster != null)
            {
                _Group = DbMaster._Number;
                return ;
            }
            var DbMaster2 = MasterEntity as DCAccount;
            if (DbMaster2 != null)
            {
                _Account = DbMaster2._Account;
                return ;
            }
        }
        #endregion

        #region Sorting
        public Type BaseEntityType() { return typeof(DebtorProjTaskGroup); }

        public override bool Equals(object obj)
        {
            var q = obj as DebtorProjTaskGroup;
            if (q != null)
            {
                // If either side has a group, both keys decide equality; otherwise it falls back
                // to this == q.
                if (Streaming.HasValue(q._Group) || Streaming.HasValue(_Group))             
                    return (_Group == q._Group) && (_Account == q._Account);
            }
            return this == q;
        }

        public override int GetHashCode()
        {
            // Built from the same two keys that Equals compares.
            return Util.GetHashCode(_Group) * Util.GetHashCode(_Account);
        }

        #endregion

        #region Serialization
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 397;
        }

        /// <summary>
        /// The account must come before the group here, because loadFields reads them in that
        /// order.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeString(_Account, w);
            Streaming.writeString(_Group, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is understood; any other version goes to VersionException.Exit.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = ((Unistream)r).CompanyId;
            _Account = Streaming.ReadKeyStr(r, typeof(Debtor));
            _Group = Streaming.ReadKeyStr(r, typeof(PrTaskGroup));
        }
        #endregion
    }
}
