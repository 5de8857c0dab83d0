/*
 * Holds a project budget total of quantity, sales and cost, both planned and completed. It is
 * keyed by project, category, category type, employee, payroll category, date and anchor flag, and
 * streams in one of three layouts picked by client API version. SetMaster fills the project or
 * category key from a parent entity. Equality and hashing use the key fields only.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public abstract class ProjectBudgetSum : TorlatecStreamableEntity {
        public int _CompanyId;
        public double _Qty;
        public double _Sales;
        public double _Cost;
        public double _QtyCompleted;
        public double _SalesCompleted;
        public double _CostCompleted;
        public string _Project;
        public string _PrCategory;
        public string _Employee;
        public string _PayrollCategory;
        public CategoryType _CatType;
        public bool _AnchorBudget;
        public DateTime _Date;

        public override bool Equals(object obj)
        {
            var s = (ProjectBudgetSum)obj;
            return _CatType == s._CatType && _Date == s._Date && _Project == s._Project && _PrCategory == s._PrCategory && _Employee == s._Employee && _PayrollCategory == s._PayrollCategory && _AnchorBudget == s._AnchorBudget;
        }

        public override int GetHashCode()
        {
            // The +1 and the 1-or-2 factor keep a zero category type or a false flag from zeroing
            // the product.
            return Util.GetHashCode(_Date) * Util.GetHashCode(_Project) * Util.GetHashCode(_PrCategory) * ((byte)_CatType + 1) * Util.GetHashCode(_Employee) * Util.GetHashCode(_PayrollCategory) * (_AnchorBudget ? 1 : 2);
        }

        #region TorlatecParentEntity members
        public bool MasterIsSet() {
            return Streaming.HasValue(_Project);
        }
        public Type GetMaster() {
            return typeof(Project);
        }

        /// <summary>
        /// The company id is copied from any master. Only a Project or a PrCategory also sets a
        /// key, and a Project match returns before the category test.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            var prj = MasterEntity as Project;
            if (prj != null) {
                this._Project = prj._Number;
                return;
            }
            var preCat = MasterEntity as PrCategory;
            if (preCat != null) {
                this._PrCategory = preCat._Number;
                return;
            }
        }
        #endregion

        #region TorlatecStreamableEntity Members

        /// <summary>
        /// Below API 60 gives version 1, below 84 version 2, otherwise 3. saveFields writes
        /// versions 1 and 2 the same way.
        /// </summary>
        public int Version(int ClientAPIVersion) {
            if (ClientAPIVersion < 60)
                return 1;
            if (ClientAPIVersion < 84)
                return 2;
            return 3;
        }

        public int ClassId() {
            return 125;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // 0x7F sets every field bit plus bit 16 for the anchor flag. 0x6F is the same without
            // bit 16, so the reader sees all fields present either way.
            if (SaveVersion >= 3)
                w.write((byte)(_AnchorBudget ? 0x7F : 0x6f));

            StreamingManager.writeMoney(_Qty, w);
            StreamingManager.writeMoney(_Sales, w);
            StreamingManager.writeMoney(_Cost, w);
            StreamingManager.writeMoney(_QtyCompleted, w);
            StreamingManager.writeMoney(_SalesCompleted, w);
            StreamingManager.writeMoney(_CostCompleted, w);
            Streaming.writeString(_Project, w);
            Streaming.writeString(_PrCategory, w);
            w.write((byte)_CatType);
            // Employee, payroll category and date exist only from version 3, matching bits 0x8,
            // 0x20 and 0x40 on load.
            if (SaveVersion >= 3) {
                Streaming.writeString(_Employee, w);
                Streaming.writeString(_PayrollCategory, w);
                Streaming.writeSmallDate(_Date, w);
            }
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            this._CompanyId = r.CompanyId;
            var cachedParent = r.clientParm as ProjectBudgetSum;
            byte fieldsSaved;

            // Version 3 records start with the flag byte. Older ones have none and are read as if
            // bits 0x1, 0x2 and 0x4 were set.
            if (SavedWithVersion >= 3) {
                fieldsSaved = r.readByte();
                // This is set before the remaining fields are read, which is harmless because
                // cachedParent already holds the previous record.
                r.clientParm = this; // cache last object read
            }
            else
                fieldsSaved = 0x7; // all 3 bits set

            // Bit 16 is the anchor flag rather than a field marker, so it is false for every
            // record older than version 3.
            _AnchorBudget = (fieldsSaved & 16) != 0;

            _Qty = StreamingManager.readMoney(r);
            _Sales = StreamingManager.readMoney(r);
            _Cost = StreamingManager.readMoney(r);
            _QtyCompleted = StreamingManager.readMoney(r);
            _SalesCompleted = StreamingManager.readMoney(r);
            _CostCompleted = StreamingManager.readMoney(r);

            // A clear bit takes the value from the cached record if there is one, otherwise null.
            // Category type and date keep their current value instead.
            if ((fieldsSaved & 0x1) != 0)
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
            else
                _Project = cachedParent != null ? cachedParent._Project : null;
            if ((fieldsSaved & 0x2) != 0)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else
                _PrCategory = cachedParent != null ? cachedParent._PrCategory : null;
            if ((fieldsSaved & 0x4) != 0)
                _CatType = (CategoryType)r.readByte();
            else if (cachedParent != null)
                _CatType = cachedParent._CatType;
            if ((fieldsSaved & 0x8) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = cachedParent != null ? cachedParent._Employee : null;
            if ((fieldsSaved & 0x20) != 0)
                _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory));
            else
                _PayrollCategory = cachedParent != null ? cachedParent._PayrollCategory : null;

            if ((fieldsSaved & 0x40) != 0)
                _Date = Streaming.readSmallDate(r);
            else if (cachedParent != null)
                _Date = cachedParent._Date;
        }

        /// <summary>
        /// loadFields and SetMaster write _CompanyId directly, so only outside callers of this
        /// setter meet the set-once rule.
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
        #endregion
    }
}
