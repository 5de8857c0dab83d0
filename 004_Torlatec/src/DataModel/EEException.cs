/*
 * Holds one exception code from a server, with its description and a text form of the code, and
 * streams them in format version 1. The numeric code alone identifies a record. saveFields and
 * loadFields must keep the same order: number, description, text.
 */
using System;
using System.Linq;
using Torlatec.Common;
using Torlatec.Common.Utility;

namespace Torlatec.DataModel
{
    /// <summary>
    /// Constant <c>EEException</c> defineds Exceptions
    /// from the EE server.
    /// </summary>

    public class EEException : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Unisave generated code

        int _CompanyId;
        public int _ExceptionValue;
        public string _Description, _ExceptionValueStr;

        public Type BaseEntityType() { return typeof(EEException); }
        /// <summary>
        /// Two instances with the same nonzero code are equal. When the argument's code is 0, or
        /// the argument is not an EEException, the result comes from the == comparison instead.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var U = obj as EEException;
            if (U != null && U._ExceptionValue != 0)
                return _ExceptionValue == U._ExceptionValue;
            return (this == U);
        }
        public override int GetHashCode()
        {
            return _ExceptionValue;
        }
        public int Version(int ClientAPIVersion) { return (1); }
        public int ClassId() { return (int)UCEntities.EEException;  }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_ExceptionValue, w);
            Streaming.writeString(_Description, w);
            Streaming.writeString(_ExceptionValueStr, w);
        }
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _ExceptionValue = (int)r.readNum();
            _Description = r.readString(500);
            _ExceptionValueStr = r.readString(10);
        }

        /// <summary>
        /// The setter only takes effect while no company is set, so assigning 5 and then 9 leaves
        /// 5. loadFields writes the field directly and is not limited this way.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        #endregion
    }
}
