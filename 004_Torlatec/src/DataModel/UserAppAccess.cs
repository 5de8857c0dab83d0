/*
 * Grants a user access to an app, with the user's login id and name. The app is the master, but
 * SetMaster also accepts a User to fill in the user id.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class UserAppAccess : TorlatecChildEntity
    {
        private int _Uid;
        private int _AppId;
        public string _UserName;
        public string _LoginId;

        public bool MasterIsSet()
        {
            // Only the app id is checked; the user id may still be zero.
            return _AppId != 0;
        }

        public Type GetMaster()
        {
            return typeof(AppIdent);
        }

        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            // An AppIdent sets only the app id and returns. Otherwise a User sets the user id, and
            // any other type changes nothing.
            var app = MasterEntity as AppIdent;
            if (app != null)
            {
                _AppId = app.RowId;
                return;
            }
            var user = MasterEntity as User;
            if (user != null)
                _Uid = user.Uid;
        }

        /// <summary>
        /// The company id is always 1, and assignments are ignored.
        /// </summary>
        public int CompanyId { get { return 1; } set { } }

        public Type BaseEntityType()
        {
            return typeof(UserAppAccess);
        }

        public override bool Equals(object obj)
        {
            var instance = obj as UserAppAccess;
            // If either side has an app id, equality needs the same app and user; otherwise the
            // comparison falls back to ==.
            if (instance != null && ((instance._AppId != 0) || (_AppId != 0)))
                return _AppId == instance._AppId && _Uid == instance._Uid;
            return this == instance;
        }

        public override int GetHashCode()
        {
            // Hashing on the app id alone stays consistent with Equals, because equal records
            // share their app id.
            return _AppId;
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 316;
        }

        /// <summary>
        /// loadFields reads the fields back in the same order: app, user, login, name.
        /// </summary>
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_AppId);
            w.writeNum(_Uid);
            w.writeString(_LoginId);
            w.writeString(_UserName);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _AppId = (int)r.readNum();
            _Uid = (int)r.readNum();
            _LoginId = r.readString();
            _UserName = r.readString();
        }

        public int Uid { get { return _Uid; } }
        public int AppId { get { return _AppId; } }
    }
}
