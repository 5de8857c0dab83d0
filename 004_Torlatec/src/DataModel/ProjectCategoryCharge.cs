/*
 * Holds one charge of a project category and streams it as version 1. saveFields and loadFields
 * share the order row id, project, category, name, value, charge type. Rows with a row id are
 * equal by that id alone.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A charge on a project category of a project: a value charged the way ChargeType says.
    /// </summary>
    public class ProjectCategoryCharge : TorlatecBaseEntity, IRowId
    {
        public const int CLASSID = 270;

        int _CompanyId;
        /// <summary>
        /// Protected, unlike the company id, so a derived class can read and set it directly;
        /// Equals and GetHashCode rely on it.
        /// </summary>
        protected int _RowId;
        public string _Project;
        public string _PrCategory;
        public string _Name;
        public double _Value;
        public PrCategoryChargeType _ChargeType;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public Type BaseEntityType() { return typeof(ProjectCategoryCharge); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public override bool Equals(object obj)
        {
            var other = obj as ProjectCategoryCharge;
            // Rows with ids 7 and 7 are equal even with different values; when both ids are 0,
            // only the same instance is equal.
            if (other != null && (_RowId != 0 || other._RowId != 0))
                return _RowId == other._RowId;
            return (object)this == other;
        }
        public override int GetHashCode() { return _RowId; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write(_Project);
            w.write(_PrCategory);
            w.write(_Name);
            w.write(_Value);
            // The charge type goes out as one byte and comes back by a cast, so any byte loads
            // even if the enum names no such member.
            w.write((byte)_ChargeType);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is known; any other version exits before a field is read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Project = r.readString();
            _PrCategory = r.readString();
            _Name = r.readString();
            _Value = r.readDouble();
            _ChargeType = (PrCategoryChargeType)r.readByte();
        }
    }
}
