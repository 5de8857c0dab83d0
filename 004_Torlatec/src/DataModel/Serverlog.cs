/*
 * Serializes one server log record, a company id, account, text, value, time, flag and count, as
 * class 185 at stream version 1. saveFields and loadFields must keep the same field order, and
 * loading accepts only records saved at version 1.
 */
using System;
using Torlatec.Common;
using Streaming = Torlatec.DataModel.Streaming;

namespace Torlatec.DataModel
{
    public class Serverlog : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public int _CompanyId;
        public DateTime _Time;
        public int _Account;
        public string _Text;
        public int _Cnt;
        public long _Value;
        public bool _OpenExtra;

        public Type BaseEntityType()
        {
            return typeof(Serverlog);
        }
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        public int ClassId()
        {
            return 185;
        }

        /// <summary>
        /// The setter throws the value away, so CompanyId can only change through loadFields or a
        /// direct write to _CompanyId.
        /// </summary>
        public int CompanyId
        {
            get { return _CompanyId; }
            set {}
        }

        /// <summary>
        /// SaveVersion is not used, so every record is written in the version 1 layout. Any change
        /// to this order must be made in loadFields too, or fields will be read from the wrong
        /// bytes.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum((long)_CompanyId, w);
            StreamingManager.writeNum((long)_Account, w);
            Streaming.writeString(_Text, w);
            StreamingManager.writeNum(_Value, w);
            StreamingManager.writeSmallDateTime(_Time, w);
            w.write(_OpenExtra);
            StreamingManager.writeNum((long)_Cnt, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any version other than 1 is handed to VersionException.Exit before a single field is
            // read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            // The narrowing casts drop the high bits if a stored number is larger than an int.
            _CompanyId = (int)StreamingManager.readNum(r);
            _Account = (int)StreamingManager.readNum(r);
            _Text = r.readString();
            _Value = StreamingManager.readNum(r);
            _Time = StreamingManager.readSmallDateTime(r);
            _OpenExtra = r.readBoolean();
            _Cnt = (int)StreamingManager.readNum(r);
        }
    }
}
