using System;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Table <c>ProdCompany</c> Is used when importing a <see cref="ProdCatalog"/> catalog. When a catalog is set up it usually has no companyId 
    /// associated with it. As soon as it is imported into a company a companyId is attached to the Product
    /// Can be considered as an entity that connects a product and to a company (holds the <see cref="ProdCompany.CompanyId"/> and <see cref="ProdCompany._ProdId"/>)
    /// </summary>
    public class ProdCompany : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Unisave generated code

        public int _CompanyId;
        public int _ProdId;

        public Boolean MasterIsSet() { return (_ProdId != 0); }
        public Type GetMaster() { return typeof(Torlatec.DataModel.ProdCatalog); }
        /// <summary>
        /// The company is taken from any master. The product id is copied only when the master is a
        /// ProdCatalog.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var MyMaster = MasterEntity as Torlatec.DataModel.ProdCatalog;
            if (MyMaster != null)
                _ProdId = MyMaster.RowId;
        }
        public Type BaseEntityType() { return typeof(ProdCompany); }
        /// <summary>
        /// Two records are equal when both product and company ids match, provided the argument has
        /// a nonzero product id. Otherwise only the same instance is equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as ProdCompany;
            if (U != null && U._ProdId != 0)
                return _ProdId == U._ProdId && _CompanyId == U._CompanyId;
            return (this == U);
        }
        public override int GetHashCode()
        {
            return _ProdId * _CompanyId;
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.ProdCompany;  }
        /// <summary>
        /// Unlike the sibling records, the company id is written to the stream and read back from
        /// it rather than taken from the reader.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_CompanyId);
            w.writeNum(_ProdId);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = (int)r.readNum();
            _ProdId = (int)r.readNum();
        }

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        #endregion
    }
}
