/*
 * Holds the three entities of the profile-based rights model: the profile itself, the rights it
 * grants per control, and the users assigned to it. They are linked through the profile key string
 * _Profile rather than by row id. Each entity writes its fields in a fixed order, reads them back
 * in the same order and accepts only version 1. CompanyId is taken from the reader on load and can
 * otherwise be set only once. Only UserProfile has a RowId and identity based on it.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    /// <summary>
    /// A named set of control rights that users can be given.
    /// </summary>
    public class UserProfile : TorlatecBaseEntity, IdKey, IRowId
    {
        public const int CLASSID = 262;

        int _CompanyId;
        int _RowId;
        public string _Profile;
        public string _Name;
        public bool _ExcludeList;
        public bool _Disable;

        /// <summary>
        /// The first nonzero company sticks, and later sets are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        /// <summary>
        /// The key string is the _Profile code that UserProfileControl and UserProfileUser carry to
        /// point at this profile, so changing it here does not update those rows.
        /// </summary>
        public string KeyStr { get { return _Profile; } set { _Profile = value; } }
        /// <summary>
        /// KeyName is read-only through this interface; the name is changed through _Name.
        /// </summary>
        public string KeyName { get { return _Name; } }
        public Type BaseEntityType() { return typeof(UserProfile); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public override bool Equals(object obj)
        {
            var other = obj as UserProfile;
            // A nonzero RowId on either side makes the ids decide. Two unsaved profiles (both
            // RowId 0) are equal only if they are the same object.
            if (other != null && (_RowId != 0 || other._RowId != 0))
                return _RowId == other._RowId;
            return (object)this == other;
        }
        /// <summary>
        /// Matches Equals: every unsaved profile hashes to 0 and falls back to reference
        /// comparison.
        /// </summary>
        public override int GetHashCode() { return _RowId; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The order here is RowId, Profile, Name, ExcludeList, Disable, and loadFields must
            // read in exactly this order.
            w.writeNum(_RowId);
            w.write(_Profile);
            w.write(_Name);
            w.write(_ExcludeList);
            w.write(_Disable);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Any other saved version goes to VersionException.Exit before the fields are read.
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowId = (int)r.readNum();
            _Profile = r.readString();
            _Name = r.readString();
            _ExcludeList = r.readBoolean();
            _Disable = r.readBoolean();
        }
    }

    /// <summary>
    /// The rights one profile gives on one control; Profile and Controlid form the key.
    /// </summary>
    public class UserProfileControl : TorlatecBaseEntity
    {
        public const int CLASSID = 263;

        int _CompanyId;
        /// <summary>
        /// With _Controlid, this names the profile whose rights this row sets; the two together
        /// form the key.
        /// </summary>
        public string _Profile;
        public int _Controlid;
        /// <summary>
        /// The rights are stored as one byte per profile and control.
        /// </summary>
        public byte _Rights;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(UserProfileControl); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // The profile string is written before the control id, and loadFields reads them in
            // the same order.
            w.write(_Profile);
            w.writeNum(_Controlid);
            w.write(_Rights);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Profile = r.readString();
            _Controlid = (int)r.readNum();
            _Rights = r.readByte();
        }
    }

    /// <summary>
    /// A user that has been given a profile.
    /// </summary>
    public class UserProfileUser : TorlatecBaseEntity
    {
        public const int CLASSID = 264;

        int _CompanyId;
        /// <summary>
        /// The profile code of the assignment; together with _Uid it ties a user to a UserProfile
        /// by its KeyStr.
        /// </summary>
        public string _Profile;
        public int _Uid;

        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public Type BaseEntityType() { return typeof(UserProfileUser); }
        public int ClassId() { return CLASSID; }
        public int Version(int ClientAPIVersion) { return 1; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_Profile);
            // The user id is written with writeNum and read back with readNum cast to int.
            w.writeNum(_Uid);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _Profile = r.readString();
            _Uid = (int)r.readNum();
        }
    }
}
