/*
 * Abstract base for a project transaction total of quantity, purchase, cost and sales, keyed by
 * project, category, category type, item, employee, payroll category and date. saveFields writes
 * every field behind an all-set flag byte, and loadFields reads them back by those flags. The
 * writer's and reader's clientParm decide whether a SumVersion number sits in front of the
 * amounts. SetMaster fills the project or category key from a parent entity.
 */
using System;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    public abstract class ProjectTransSum : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 126;
        public int _CompanyId;
        public double _Qty;
        public double _Cost;
        public double _Purchase;
        public double _Sales;
        public string _Project;
        public string _PrCategory;
        public string _Item;
        public string _Employee;
        public string _PayrollCategory;
        public CategoryType _CatType;
        public DateTime _Date;

        #region TorlatecParentEntity members
        /// <summary>
        /// The company id is copied from any master. Only a Project or a PrCategory also sets a
        /// key.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            this._CompanyId = MasterEntity.CompanyId;
            var prj = MasterEntity as Project;
            if (prj != null)
            {
                this._Project = prj._Number;
                return;
            }
            var preCat = MasterEntity as PrCategory;
            if (preCat != null)
            {
                this._PrCategory = preCat._Number;
                return;
            }
        }
        #endregion

        #region TorlatecStreamableEntity Members

        public Type BaseEntityType()
        {
            return typeof(ProjectTransSum);
        }

        /// <summary>
        /// Below API 84 gives version 2, otherwise 3. Version 1 is never produced, and loadFields
        /// rejects it.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 84)
                return 2;
          
            return 3;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        /// <summary>
        /// Date and amounts don't take part. The argument must be a ProjectTransSum, or the cast
        /// throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            var s = (ProjectTransSum)obj;
            return _Project == s._Project && _PrCategory == s._PrCategory && _CatType == s._CatType && _Item == s._Item && _Employee == s._Employee && _PayrollCategory == s._PayrollCategory;
        }

        public override int GetHashCode()
        {
            return Util.GetHashCode(_Project) * Util.GetHashCode(_PrCategory) * Util.GetHashCode(_Item) * Util.GetHashCode(_Employee) * ((byte)_CatType + 1) * Util.GetHashCode(_PayrollCategory);
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            var cachedParent = w.clientParm as ProjectTransSum;
            // 0x7F sets all seven field bits, so every key field and the date are always written.
            w.write((byte)0x7F);
            // SumVersion is written only when no record is cached. loadFields reads it back under
            // the same test, so both sides must start from the same cache state.
            if (cachedParent == null)
                w.writeNum(SumVersion);
            StreamingManager.writeMoney(_Qty, w);
            StreamingManager.writeMoney(_Purchase, w);
            StreamingManager.writeMoney(_Cost, w);
            StreamingManager.writeMoney(_Sales, w);
            Streaming.writeString(_Project, w);
            Streaming.writeString(_PrCategory, w);
            w.write((byte)_CatType);
            Streaming.writeString(_Employee, w);
            Streaming.writeString(_Item, w);
            Streaming.writeString(_PayrollCategory, w);
            Streaming.writeSmallDate(_Date, w);
            // The cache advances only for version 3. In version 2 streams, every record carries
            // SumVersion when clientParm starts out empty.
            if (SaveVersion >= 3)
                w.clientParm = this; // cache last object written
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 2 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);
            var cachedParent = r.clientParm as ProjectTransSum;
            _CompanyId = r.CompanyId;
            var fieldsSaved = r.readByte();
            // The value is read and dropped; it only has to be consumed to stay aligned with the
            // writer.
            if (cachedParent == null) // SumVersion
                r.readNum();

            _Qty = StreamingManager.readMoney(r);
            _Purchase = StreamingManager.readMoney(r);
            _Cost = StreamingManager.readMoney(r);
            _Sales = StreamingManager.readMoney(r);

            if ((fieldsSaved & 0x1) != 0)
                _Project = Streaming.ReadKeyStr(r, typeof(Project));
            else
                _Project = cachedParent != null ? cachedParent._Project : null;
            if ((fieldsSaved & 0x2) != 0)
                _PrCategory = Streaming.ReadKeyStr(r, typeof(PrCategory));
            else
                _PrCategory = cachedParent != null ? cachedParent._PrCategory : null;
            // When nothing is cached, a clear bit keeps the current category type and date. The
            // string keys become null instead.
            if ((fieldsSaved & 0x4) != 0)
                _CatType = (CategoryType)r.readByte();
            else if (cachedParent != null)
                _CatType = cachedParent._CatType;
            if ((fieldsSaved & 0x8) != 0)
                _Employee = Streaming.ReadKeyStr(r, typeof(Employee));
            else
                _Employee = cachedParent != null ? cachedParent._Employee : null;
            if ((fieldsSaved & 0x10) != 0)
                _Item = Streaming.ReadKeyStr(r, typeof(InvItem));
            else
                _Item = cachedParent != null ? cachedParent._Item : null;
            if ((fieldsSaved & 0x20) != 0)
                _PayrollCategory = Streaming.ReadKeyStr(r, typeof(EmpPayrollCategory));
            else
                _PayrollCategory = cachedParent != null ? cachedParent._PayrollCategory : null;

            if ((fieldsSaved & 0x40) != 0)
                _Date = Streaming.readSmallDate(r);
            else if (cachedParent != null)
                _Date = cachedParent._Date;
            if (SavedWithVersion >= 3)
                r.clientParm = this; // cache last object read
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

        /// <summary>
        /// Subclasses can override it to change the number written ahead of the first record.
        /// </summary>
        public virtual int SumVersion
        {
            get { return 1; }
        }
        #endregion
    }

}
