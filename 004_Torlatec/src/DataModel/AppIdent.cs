#if __CS__
using System;
using System.ComponentModel;
using Torlatec.Common.Utility;
using Torlatec.API.Service;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    [TorlatecBase("AppIdent")]
    [UniKeyAlias("Id")]
    public class AppIdent : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        private int _Pid;
        public int _Uid;

        private int _RowId;
        private Guid _AccessId;
        public byte _Flags; // the fields below is kept in Flags
        public bool _Blocked { get { return (_Flags & 1 << 0) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 0)) | (value ? 1 << 0 : 0)); } }
        public bool _NeedRights { get { return (_Flags & 1 << 1) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 1)) | (value ? 1 << 1 : 0)); } }
        public bool _IgnoreLog { get { return (_Flags & 1 << 2) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 2)) | (value ? 1 << 2 : 0)); } }
        public bool _PublicSolution { get { return (_Flags & 1 << 3) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 3)) | (value ? 1 << 3 : 0)); } }
        public bool _ServerApp { get { return (_Flags & 1 << 4) == 0; } set { _Flags = (byte)((_Flags & ~(1 << 4)) | (value ? 0 : 1 << 4)); } }
        public bool _ClientApp { get { return (_Flags & 1 << 5) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 5)) | (value ? 1 << 5 : 0)); } }
        public bool _Delay { get { return (_Flags & 1 << 6) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 6)) | (value ? 1 << 6 : 0)); } }
        public bool _Trusted { get { return (_Flags & 1 << 7) != 0; } set { _Flags = (byte)((_Flags & ~(1 << 7)) | (value ? 1 << 7 : 0)); } }
        public byte _Country;
        public string _Comment;
        public string _Comment2;

        /// <summary>
        ///  returns the entity BaseType
        /// </summary>
        /// <returns></returns>
        public Type BaseEntityType() 
        {
            return typeof(AppIdent);
        }

      

        /// <summary>
        /// returns the latest entity version this class can handle
        /// </summary>
        /// <returns>version</returns> 
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 59)
                return 1;
            return 2;
        }

        /// <summary>
        /// returns unique identifier for this entity
        /// </summary>
        /// <returns>id</returns> 
        public int ClassId()
        {
            return 315;
        }

        /// <summary>
        /// save fields for this entity
        /// </summary>
        /// <param name="w">stream</param> 
        /// <param name="SaveVersion">version</param> 
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            w.write(_AccessId.ToByteArray(), 0, 16);
            StreamingManager.writeNum(_Uid, w);
            StreamingManager.writeNum(_Pid, w);
            w.write(_Flags);
            Streaming.writeString(_Comment, w);
            if (SaveVersion >= 2) {
                Streaming.writeString(_Comment2, w);
                Streaming.writeNum(_Country, w);
            }
        }

        /// <summary>
        /// Given the companyid and reader load the basefields
        /// </summary>
        /// <param name="r">reader</param> 
        /// <param name="SavedWithVersion">version</param> 
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            _RowId = (int)r.readNum();
            _CompanyId = r.CompanyId;

            var m = this;

            _AccessId = r.GetGuid();
            _Uid = (int)r.readNum();
            _Pid = (int)r.readNum();
            _Flags = r.readByte();
            _Comment = Streaming.readString(r, m._Comment, 50);
            if (SavedWithVersion >= 2)
            {
                _Comment2 = Streaming.readString(r, m._Comment2, 50);
                _Country = Streaming.readByteNull(r);
            }
        }

        #region properties
        /// <summary>
        /// set/get _CompanyId
        /// </summary>
        public int CompanyId { 
            get { return _CompanyId; } 
            set {  if (_CompanyId == 0) _CompanyId = value; } 
        }
        public int Pid {
            get { return _Pid; }
        }

        public int RowId
        {
            get { return _RowId; }
            set { _RowId = value;  }
        }

        [Browsable(false), ReadOnly(true)]
        public Guid _AccessKey
        {
            get { return _AccessId; }
        }
        #endregion
    }
}

#endif
