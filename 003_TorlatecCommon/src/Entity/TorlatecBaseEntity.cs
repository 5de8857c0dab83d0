using System;

namespace Torlatec.Common
{
    /// <summary>
    /// A record of a company table. CompanyId is 0 until the record is loaded from the server or
    /// bound to a company.
    /// </summary>
    public interface TorlatecBaseEntity : TorlatecStreamableEntity
    {
        int CompanyId { get; }
        /// <summary>
        /// The table type, which a derived client class shares with its base entity.
        /// </summary>
        Type BaseEntityType();
    }

    /// <summary>
    /// A record that belongs to a master record, such as an order line to its order.
    /// </summary>
    public interface TorlatecChildEntity : TorlatecBaseEntity
    {
        void SetMaster(TorlatecBaseEntity MasterEntity);
        Type GetMaster();
        bool MasterIsSet();
    }

    /// <summary>
    /// A record with a unique key text, which the caches look it up by.
    /// </summary>
    public interface IdKey : TorlatecBaseEntity
    {
        string KeyStr { get; }
        string KeyName { get; }
        int RowId { get; }
    }

    /// <summary>
    /// An IdKey record whose key is shown together with a name.
    /// </summary>
    public interface IdKeyName : IdKey
    {
    }

    public interface IRowId
    {
        int RowId { get; }
    }
}
