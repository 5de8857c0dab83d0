#if __CS__
using System;
using Torlatec.Common.Utility;
using Torlatec.API.Service;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Summarize count of all data in a company
    /// </summary>
    [InlineCompany(1, 4)]
    [TorlatecBase("CompanyDataCount", true)]
    public abstract class CompanyDataCount : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public int _CompanyId;
        public DateTime _Date;
        public DateTime _LastPosting;
        public int _MaxJournal;
        public int _GLTrans;
        public int _DCAccount;
        public int _DCTrans;
        public int _Invoices;
        public int _Inventory;
        public int _InvTrans;
        public int _Storage;

        public override bool Equals(object obj)
        {
            CompanyDataCount cdata = obj as CompanyDataCount;
            if (cdata != null && cdata._Date != DateTime.MinValue)
                return _Date == cdata._Date && _CompanyId == cdata._CompanyId;
            return ReferenceEquals(this, cdata);
        }

        public override int GetHashCode()
        {
            return (_CompanyId * _Date.GetHashCode());
        }

        /// <summary>
        ///  returns the entity BaseType
        /// </summary>
        /// <returns></returns>
        public Type BaseEntityType()
        {
            return typeof(CompanyDataCount);
        }

        /// <summary>
        /// returns the latest entity version this class can handle
        /// </summary>
        /// <returns>version</returns> 
        public int Version(int ClientAPIVersion){
            return 2;
        }

        /// <summary>
        /// returns unique identifier for this entity
        /// </summary>
        /// <returns>id</returns> 
        public int ClassId()
        {
            return 312;
        }

        /// <summary>
        /// save fields for this entity
        /// </summary>
        /// <param name="w">stream</param> 
        /// <param name="SaveVersion">version</param> 
        public void saveFields(CustomWriter w, int SaveVersion)
        {
          StreamingManager.writeNum(_CompanyId, w);
          StreamingManager.writeSmallDateTime(_Date, w);
          StreamingManager.writeSmallDateNull(_LastPosting, w);
          Streaming.writeNum(_MaxJournal, w);
          Streaming.writeNum(_GLTrans, w);
          Streaming.writeNum(_DCAccount, w);
          Streaming.writeNum(_DCTrans, w);
          Streaming.writeNum(_Inventory, w);
          Streaming.writeNum(_InvTrans, w);
          Streaming.writeNum(_Storage, w);
          Streaming.writeNum(_Invoices, w);
        }

        /// <summary>
        /// Given the companyid and reader load the basefields
        /// </summary>
        /// <param name="r">reader</param> 
        /// <param name="SavedWithVersion">version</param> 
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = (int)r.readNum();
            _Date = StreamingManager.readSmallDateTime(r);
            _LastPosting = StreamingManager.readSmallDate(r);
            _MaxJournal = Streaming.readNum32Null(r);
            _GLTrans = Streaming.readNum32Null(r);
            _DCAccount = Streaming.readNum32Null(r);
            _DCTrans = Streaming.readNum32Null(r);
            _Inventory = Streaming.readNum32Null(r);
            _InvTrans = Streaming.readNum32Null(r);
            _Storage = Streaming.readNum32Null(r);
            _Invoices = Streaming.readNum32Null(r);
        }

        #region properties
        /// <summary>
        /// set/get _CompanyId
        /// </summary>
        public int CompanyId { 
            get { return _CompanyId; } 
            set {  if (_CompanyId == 0) _CompanyId = value; } 
        }
        #endregion
    }
}

#endif
