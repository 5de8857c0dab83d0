/*
 * Links a company to one PartnerDLL row and stores its own row id and that link as two numbers,
 * which is all saveFields and loadFields move. Identity follows RowId once either side has one.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A plugin a user runs: the partner DLL (PartnerDLL) it loads.
    /// </summary>
    public class UserPlugin : TorlatecBaseEntity, IRowId
    {
        public const int CLASSID = 265;

        int _CompanyId;
        int _RowId;
        public int PartnerDLLRowId;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public Type BaseEntityType() { return typeof(UserPlugin); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public override bool Equals(object obj)
        {
            var other = obj as UserPlugin;
            // If either side has a nonzero RowId, the ids decide, so two copies with RowId 5 are
            // equal. If both are 0 (not yet stored), only the same instance is equal.
            if (other != null && (_RowId != 0 || other._RowId != 0))
                return _RowId == other._RowId;
            return (object)this == other;
        }
        /// <summary>
        /// Unsaved plugins all hash to 0, which fits Equals because they are then compared by
        /// reference.
        /// </summary>
        public override int GetHashCode() { return _RowId; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // RowId is stored first and read back first; CompanyId comes from the reader instead.
            w.writeNum(_RowId);
            w.writeNum(PartnerDLLRowId);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            PartnerDLLRowId = (int)r.readNum();
        }
    }
}
