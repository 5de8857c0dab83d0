/*
 * Streams login records with delta encoding: each record writes a flag byte marking the fields
 * that differ from the previous record, then only those fields. The writer and the reader each
 * keep the last record in clientParm, so records must be read in the same order they were written.
 * CompanyId is not streamed and is taken from the reader.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class UserLogin : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public int _CompanyId;
        public int _Uid;
        public DateTime _Login;
        public Torlatec.Common.User.LoginType _Mode;
        public short _Origin;
        public short _ClientAPIVersion;
        public string _UserName;
        public string _PcUser;

        public Type BaseEntityType() { return typeof(UserLogin); }
        public int Version(int ClientAPIVersion) { return 2; }
        public int ClassId() { return 69; }
        public void saveFields(CustomWriter w, int SaveVersion)
        {
            int flags;
            // The previous record written on this stream; with none, all six bits are set (63) and
            // every field is written.
            var right = w.clientParm as UserLogin;
            if (right != null)
            {
                flags = 0;
                if (_Uid != right._Uid)
                    flags |= 1;
                if (_Login != right._Login)
                    flags |= 2;
                if (_Origin != right._Origin)
                    flags |= 4;
                if (_Mode != right._Mode)
                    flags |= 8;
                if (_ClientAPIVersion != right._ClientAPIVersion)
                    flags |= 16;
                if (_PcUser != right._PcUser)
                    flags |= 32;
            }
            else 
                flags = 1 + 2 + 4 + 8 + 16 + 32;

            w.write((byte)flags);
            if ((flags & 1) != 0)
            {
                w.writeNum(_Uid);
                // The user name travels only with the Uid bit, so whenever the Uid is unchanged
                // the reader copies the name from the previous record.
                w.write(_UserName);
            }
            if ((flags & 2) != 0)
                StreamingManager.writeSmallDateTime(_Login, w);
            if ((flags & 4) != 0)
                StreamingManager.writeShortId(_Origin, w);
            if ((flags & 8) != 0)
                w.write((byte)_Mode);
            if ((flags & 16) != 0)
                StreamingManager.writeShortId(_ClientAPIVersion, w);
            if ((flags & 32) != 0)
                w.write(_PcUser);

            // This record becomes the comparison base for the next record written.
            w.clientParm = this;
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only version 2 is accepted.
            if (SavedWithVersion != 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            // Fields whose bit is clear are copied from the previously loaded record held in
            // clientParm.
            var right = r.clientParm as UserLogin;
            int flag = r.readByte();
            if ((flag & 1) != 0)
            {
                _Uid = (int)r.readNum();
                _UserName = r.readString();
            }
            else
            {
                _Uid = right._Uid;
                _UserName = right._UserName;
            }
            if ((flag & 2) != 0)
                _Login = StreamingManager.readSmallDateTime(r);
            else
                _Login = right._Login;
            if ((flag & 4) != 0)
                _Origin = StreamingManager.readShortId(r);
            else
                _Origin = right._Origin;
            if ((flag & 8) != 0)
                _Mode = (Torlatec.Common.User.LoginType)r.readByte();
            else
                _Mode = right._Mode;
            if ((flag & 16) != 0)
                _ClientAPIVersion = StreamingManager.readShortId(r);
            else
                _ClientAPIVersion = right._ClientAPIVersion;
            if ((flag & 32) != 0)
                _PcUser = r.readString();
            else
                _PcUser = right._PcUser;

            // This record becomes the source for fields that the next record leaves out.
            r.clientParm = this;
        }
        public UserLogin() { }

        /// <summary>
        /// Only the first nonzero value assigned is kept; later assignments are ignored.
        /// </summary>
        public int CompanyId { set { if (_CompanyId == 0) _CompanyId = value; } get { return _CompanyId; } }
    }
}
