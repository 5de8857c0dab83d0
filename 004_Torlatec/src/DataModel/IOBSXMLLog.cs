/*
 * Holds one logged XML exchange and streams it as version 1: row id, transaction date as ticks,
 * direction, session id and the raw message bytes, read back in the same order. Equality and
 * hashing go by row id once either side has one, and by instance otherwise.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// One XML message exchanged with an Icelandic bank (IOBS), logged with its direction and session.
    /// </summary>
    public class IOBSXMLLog : TorlatecBaseEntity, IRowId
    {
        public const int CLASSID = 268;

        int _CompanyId;
        int _RowId;
        public DateTime _TransactionDate;
        public string _Direction;
        public string _SessionId;
        /// <summary>
        /// The message body as raw bytes, streamed with writeBytes and readBytes; any text encoding
        /// is up to the code that fills it.
        /// </summary>
        public byte[] _Data;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        public Type BaseEntityType() { return typeof(IOBSXMLLog); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public override bool Equals(object obj)
        {
            var other = obj as IOBSXMLLog;
            // Ids decide once either row has one; two rows without ids are equal only when they
            // are the same instance.
            if (other != null && (_RowId != 0 || other._RowId != 0))
                return _RowId == other._RowId;
            return (object)this == other;
        }
        public override int GetHashCode() { return _RowId; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            w.write(_TransactionDate.Ticks);
            w.write(_Direction);
            w.write(_SessionId);
            w.writeBytes(_Data);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 1 is known; any other version exits before a field is read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            // Rebuilds the date from the saved ticks, with Kind Unspecified.
            _TransactionDate = new DateTime(r.readInt64());
            _Direction = r.readString();
            _SessionId = r.readString();
            _Data = r.readBytes();
        }
    }
}
