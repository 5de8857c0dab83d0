using System;

using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class Withholding : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        #region Meta information internally used by Luma Framework
        /// <summary>
        /// The Luma Framework uses this identifier to determine the Table the entity relates to
        /// </summary>
        /// <returns></returns>
        public int ClassId() { return 131; }
        /// <summary>
        /// The Luma Framework uses the following method when determining the version of the streaming of an entity.
        /// To determine server to client compabitility.
        /// </summary>
        /// <param name="ClientAPIVersion"></param>
        /// <returns></returns>
        public int Version(int ClientAPIVersion)
        {
            // There is only one stream format, so every client API version gets version 1.
            return 1;
        }

        /// <summary>
        /// The Luma Framework uses this method to save the contents of the entities.
        /// </summary>
        /// <param name="w"></param>
        /// <param name="SaveVersion"></param>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The write order (country, row, code, name) must match loadFields, which reads
            // country and row as single bytes.
            w.write(_CountryId);
            w.write(_RowNo);
            Streaming.writeString(_Code, w);
            Streaming.writeString(_Name, w);
        }

        /// <summary>
        /// Torlatec Framework uses this method to load the contents of the entities.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="SavedWithVersion"></param>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any version other than 1 is rejected.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CountryId = r.readByte();
            _RowNo = r.readByte();
            // Code is read with a limit of 5 and name with a limit of 70, matching the field sizes
            // the reader expects.
            _Code = r.readString(5);
            _Name = r.readString(70);
        }
        #endregion

        int _CompanyId;
        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the company the entity relates to
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public byte _CountryId;

        public byte _RowNo;
        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the record within the company, could be the RowNumber or a field like AccountNumber.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }

        public string _Code;
        /// <summary>
        /// The Luma Framework uses the property value of the entity to uniquely identify the record within the company, could be the RowNumber or a field like AccountNumber.
        /// This property should not be used for long or decimal fields, strings is being used for backward compatibility with 32-bit versions that does not supports these values.
        /// </summary>
        public string KeyStr
        {
            get { return _Code; }
            set { _Code = value; }
        }

        public string _Name;
        /// <summary>
        /// Returns Account name of the KeyStr row within the company, could be the name of the account, the search name of the debtor etc.
        /// </summary>
        public string KeyName { get { return _Name; } }

        /// <summary>
        /// Returns the property name of the table that uniquely identifies the record within the company, such as "Number" or "RowNumber"
        /// </summary>
        public string PropertyOfKeyStr { get { return "Code"; } }

        #region IUpdateAndNotes implementation
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// The Luma Framework uses the property value of the entity to determine if notes exists for this entity, could be a timestamp, createdAt or a boolean
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        /// <summary>
        /// The Luma Framework uses the property value of the entity to determine if documents exists for this entity, could be a timestamp, createdAt or a boolean
        /// </summary>
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }
        #endregion

        /// <summary>
        /// used to link a cached row to its subcache.
        /// </summary>
        /// <returns>Type of the master-most entity</returns>
        public Type BaseEntityType() { return typeof(Withholding); }

        public override bool Equals(object obj)
        {
            var b = obj as Withholding;
            // Equality needs both the row number and the country to match, because row numbers
            // alone are reused across countries.
            if (b != null && (_RowNo != 0 || this._RowNo != 0)) // if both RowId is zero then we test for reference equality
                return _RowNo == b._RowNo && _CountryId == b._CountryId;
            return object.ReferenceEquals(this, b);
        }

        public override int GetHashCode()
        {
            // Country 0 always gives a hash of 0, whatever the row number. Equal records still
            // hash alike, since both values are compared in Equals.
            return _RowNo * (_CountryId << 8);
        }
    }
}
