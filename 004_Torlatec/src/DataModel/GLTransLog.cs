#if __CS__

using System;
using Torlatec.Common.Utility;
using Torlatec.API.Service;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// represents a GLTransLog.
    /// </summary>
    [InlineCompany(1, 2)]
    [TorlatecBase("TransLog")]
    public class GLTransLog : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        private int _CompanyId;
        public int _JournalPostedId;
        public int _Voucher;
        public int _Invoice;
        public int _ByUser;
        public int _Journal;
        public DateTime _Time;
        public DateTime _TransDate;
        public string _Comment;
        public string _TransText;
        public string _ByUserName;
        public TransLogActions _Action;
        public GLDailyJournalPostedReference _JournalType;
        public double _Amount;

        /// <summary>
        ///  returns the entity BaseType
        /// </summary>
        /// <returns></returns>
        public Type BaseEntityType()
        {
            return typeof(GLTransLog);
        }

        public override bool Equals(object obj)
        {
            var e = obj as GLTransLog;
            if (e != null && _JournalPostedId != 0)
                return _JournalPostedId == e._JournalPostedId && _Time == e._Time;
            return object.ReferenceEquals(this, e);
        }

        public override int GetHashCode()
        {
            return _JournalPostedId * Torlatec.Common.Utility.Util.GetHashCode(_Time);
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
            return 216;
        }

        /// <summary>
        /// save fields for this entity
        /// </summary>
        /// <param name="w">stream</param> 
        /// <param name="SaveVersion">version</param> 
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int Mask = 0;
            GLTransLog m = w.clientParm as GLTransLog;
            if (m != null)
            {
                if (_ByUser != m._ByUser)
                    Mask |= 1 << 0;
                if (_Journal != m._Journal)
                    Mask |= 1 << 1;
                if (_JournalPostedId != m._JournalPostedId)
                    Mask |= 1 << 2;
            }
            else
                Mask = 7; // no master found

            w.writeByte((byte)Mask);

            StreamingManager.writeNum(_Voucher, w);
            Streaming.writeNum(_Invoice, w);
            Streaming.writeMoney(_Amount, w);
            StreamingManager.writeSmallDateTime(_Time, w);
            Streaming.writeSmallDate(_TransDate, w);
            Streaming.writeString(_TransText, w);
            Streaming.writeString(_Comment, w);
            w.writeByte((byte)_Action);
            w.writeByte((byte)_JournalType);

            if ((Mask & (1 << 0)) != 0)
            {
                StreamingManager.writeNum(_ByUser, w);
                Streaming.writeString(_ByUserName, w);
            }
            if ((Mask & (1 << 1)) != 0)
                StreamingManager.writeNum(_Journal, w);
            if ((Mask & (1 << 2)) != 0)
                StreamingManager.writeNum(_JournalPostedId, w);
            w.clientParm = this;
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
            GLTransLog m = r.clientParm as GLTransLog;
            byte mask = r.readByte();

            _Voucher = (int)r.readNum();
            _Invoice = Streaming.readNum32Null(r);
            _Amount = Streaming.readMoney(r);
            _Time = StreamingManager.readSmallDateTime(r);
            _TransDate = Streaming.readSmallDate(r);
            _TransText = r.readString();
            _Comment = r.readString();
            _Action = (TransLogActions)r.readByte();
            _JournalType = (GLDailyJournalPostedReference)r.readByte();

            if ((mask & (1 << 0)) != 0)
            {
                _ByUser = (int)r.readNum();
                _ByUserName = r.readString();
            }
            else
            {
                _ByUser = m._ByUser;
                _ByUserName = m._ByUserName;
            }
            if ((mask & (1 << 1)) != 0)
                _Journal = (int)r.readNum();
            else
                _Journal = m._Journal;
            if ((mask & (1 << 2)) != 0)
                _JournalPostedId = (int)r.readNum();
            else
                _JournalPostedId = m._JournalPostedId;
            r.clientParm = this;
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
