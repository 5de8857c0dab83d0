/*
 * Links a project to a project category and holds cost and sales charges as percentages and
 * amounts. Records are streamed in sequence. The writer and the reader each keep the previous
 * record in clientParm. When a record has the same project key as the one before it, saveFields
 * writes a zero byte instead of the key, and loadFields restores the key from the previous record.
 * Records must therefore be read in the order they were written, and clientParm must be carried
 * from one call to the next.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public class ProjectCategory : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;

        public string _Project;
        public string _PrCategory;
        public double _CostPctCharge;
        public double _CostAmountCharge;
        public double _SalesPctCharge;
        public double _SalesAmountCharge;
        /// <summary>
        /// Streamed as a raw byte; no accessor reads its bits here.
        /// </summary>
        byte _Flags;

#region GetMaster, SetMaster, ParentMaster
        /// <summary>
        /// The master counts as set only when a project key is present.
        /// </summary>
        public bool MasterIsSet() { return Streaming.HasValue(_Project); }

        public Type GetMaster()
        {
            return typeof(Project);
        }

        public void SetMaster(Common.TorlatecBaseEntity MasterEntity)
        {
            // A Project master fills _Project and a PrCategory master fills _PrCategory; either
            // way the company is copied.
            _CompanyId = MasterEntity.CompanyId;
            var lmet = MasterEntity as Project;
            if (lmet != null)
              _Project = lmet._Number;
            else
            {
                var prCategory = MasterEntity as PrCategory;
                if (prCategory != null)
                  _PrCategory = prCategory._Number;
            }
        }
#endregion

#region BaseEntityType
		public Type BaseEntityType() { return typeof(ProjectCategory); }
#endregion

#region Equals && GetHashCode
        public override bool Equals(object obj)
        {
            ProjectCategory eq = obj as ProjectCategory;
            // When the other object has a project key, equality compares project and category;
            // otherwise only the same instance is equal.
            if (eq != null && eq._Project != null)
                return _Project == eq._Project && _PrCategory == eq._PrCategory;
            return (this == (object)eq);
        }

        /// <summary>
        /// Gets a unique HashCode for the dataobject
        /// </summary>
        public override int GetHashCode()
        {
            // Both parts of the hash come from the same two keys that Equals compares.
            return Util.GetHashCode(_Project) * Util.GetHashCode(_PrCategory);
        }
#endregion

#region Properties
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
#endregion

#region Write Methods
        public int Version(int ClientAPIVersion)
        {
            // Only version 1 exists, and loadFields rejects any other.
            return 1;
        }
        

        public int ClassId() { return 108; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            var prev = w.clientParm as ProjectCategory;
            // With no previous record, the key is written unless _Project is null. For two rows in
            // a row for project "P1", the second row writes only a zero byte.
            if (prev?._Project != _Project)
                Streaming.writeString(_Project, w);
            else
                w.writeByte0();
            Streaming.writeString(_PrCategory, w);
            w.write(_Flags);
            Streaming.writeMoney(_CostPctCharge, w);
            Streaming.writeMoney(_CostAmountCharge, w);
            Streaming.writeMoney(_SalesPctCharge, w);
            Streaming.writeMoney(_SalesAmountCharge, w);
            // This is set after writing so the next record is compared against this one.
            w.clientParm = this;
        }
#endregion

#region Read Methods
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            var prev = r.clientParm as ProjectCategory;
            
            // A null key is taken to mean the same project as the previous record.
            _Project = Streaming.ReadKeyStr(r, typeof(Project));
            if (_Project == null && prev != null)
              _Project = prev._Project;

            // The category key is always written and read in full.
            _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));

            _Flags = r.readByte();
            // The charges written with writeMoney are read back with readMoney32Null, so each pair
            // must stay in step.
            _CostPctCharge = Streaming.readMoney32Null(r);
            _CostAmountCharge = Streaming.readMoney32Null(r);
            _SalesPctCharge = Streaming.readMoney32Null(r);
            _SalesAmountCharge = Streaming.readMoney32Null(r);
            // Updating clientParm lets the next record inherit this project key.
            r.clientParm = this;
        }
#endregion
    }
}
