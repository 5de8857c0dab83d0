/*
 * TableChangeEvent is a streamable record that pairs a table id with a URL and an argument string.
 * From stream version 2 it adds an error flag and message. The message is written and read only
 * when the flag is set, so both methods must test _HasError at the same point. Its master is the
 * company, taken from the reader on load or copied by SetMaster.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common.Utility;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class TableChangeEvent : Torlatec.Common.TorlatecBaseEntity, Torlatec.Common.TorlatecStreamableEntity
    { 
        public bool _HasError;
        public string _ErrorMessage;
        
        int _CompanyId;
        int _RowId;

        public string _Url;
        public string _Arg;
        public int _TableId;       
        
        #region TorlatecBaseEntity interface
        public Type BaseEntityType() { return typeof(TableChangeEvent); }

        public override bool Equals(object obj)
        {
            var other = obj as TableChangeEvent;
            // Compared by _RowId when either side has one, while two unsaved events match only by
            // reference.
            return (other != null && (other._RowId != 0 || this._RowId != 0)) ? (this._RowId == other._RowId) : ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return _RowId;
        }
        #endregion
      
        #region TorlatecStreamableEntity interface
        public int Version(int ClientAPIVersion)
        {
            // A client API below 70 gets version 1, which has no error fields.
            if (ClientAPIVersion < 70) return 1;
            return 2;
        }

        public int ClassId()
        {
            return 168;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            Streaming.writeString(_Url, w);
            Streaming.writeString(_Arg, w);
            Streaming.writeNum(_TableId, w);
            if (SaveVersion >= 2)
            {
                w.write(_HasError);
                if ( _HasError )
                    Streaming.writeString(_ErrorMessage, w);
            }
        }


        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // The current field value is passed along with the maximum length, 200 for _Url and 50
            // for _Arg.
            _Url = Streaming.readStringClientOrg(r, _Url, 200);
            _Arg = Streaming.readStringClientOrg(r, _Arg, 50);
            _TableId = Streaming.readNum32Null(r);
            if (SavedWithVersion >= 2)
            {
                _HasError = r.readBoolean();
                // With the flag clear, or with a version 1 stream, _ErrorMessage keeps its
                // previous value.
                if (_HasError)
                    _ErrorMessage = r.readString();
            }
        }
        #endregion

        #region IRowIdKey interface

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } } // no update

        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public bool MasterIsSet()
        {
            return _CompanyId!=0;
        }
        public Type GetMaster()
        {
            return typeof(Company);
        }
        public void SetMaster(Common.TorlatecBaseEntity MasterEntity)
        {
            // Assigns the field directly, so unlike the CompanyId setter it also overwrites a
            // nonzero company id.
            _CompanyId = MasterEntity.CompanyId;
        }
        #endregion
    }
}
