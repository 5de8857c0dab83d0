#if __CS__

using System;
using Torlatec.Common.Utility;
using Torlatec.API.Service;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    [TorlatecBase("TransNote")]
    public class GLTransNote : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        public int _JournalPostedId;
        public int _Voucher;
        public int _VoucherLine;
        public DateTime _Date;
        public string _Note;
        public bool MasterIsSet()  { return _JournalPostedId != 0; }
        public Type GetMaster() { return typeof(GLTrans); }
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            var rec = MasterEntity as GLTrans;
            if  (rec != null) {
                _JournalPostedId = rec._JournalPostedId;
                _Voucher = rec._Voucher;
                _VoucherLine = rec._VoucherLine;
                _Date = rec._Date;
            }
        }


        /// <summary>
        ///  returns the entity BaseType
        /// </summary>
        /// <returns></returns>
        public Type BaseEntityType()
        {
            return typeof(GLTransNote);
        }

        public override bool Equals(object obj)
        {
            var e = obj as GLTransNote;
            if (e != null && _JournalPostedId != 0)
                return _JournalPostedId == e._JournalPostedId && _Voucher == e._Voucher && _VoucherLine == e._VoucherLine;
            return object.ReferenceEquals(this, e);
        }

        public override int GetHashCode()
        {
            return _JournalPostedId*_Voucher*(_VoucherLine+1);
        }

        /// <summary>
        /// returns the latest entity version this class can handle
        /// </summary>
        /// <returns>version</returns> 
        public int Version(int ClientAPIVersion){
            return 1;
        }

        /// <summary>
        /// returns unique identifier for this entity
        /// </summary>
        /// <returns>id</returns> 
        public int ClassId()
        {
            return 170;
        }

        /// <summary>
        /// save fields for this entity
        /// </summary>
        /// <param name="w">stream</param> 
        /// <param name="SaveVersion">version</param> 
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_JournalPostedId, w);
            StreamingManager.writeNum(_Voucher, w);
            StreamingManager.writeShortId((short)_VoucherLine, w);
            Streaming.writeSmallDate(_Date, w);
            Streaming.writeString(_Note, w);
        }

        /// <summary>
        /// Given the companyid and reader load the basefields
        /// </summary>
        /// <param name="r">reader</param> 
        /// <param name="SavedWithVersion">version</param> 
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _JournalPostedId = (int)r.readNum();
            _Voucher = (int)r.readNum();
            _VoucherLine = StreamingManager.readShortId(r);
            _Date = Streaming.readSmallDate(r);
            _Note = r.readString(300);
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
