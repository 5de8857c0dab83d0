/*
 * Records how often and when one user has been shown one web page, linking a Webpage row to a user
 * with a login id and a name. SetMaster fills in the page from a Webpage, or the user from a User
 * or CompanyUserAccess. Streaming is delta-coded: saveFields compares each record with the
 * previous one left in the writer's clientParm and writes the page number or the user group only
 * when they differ. loadFields copies omitted values from the previous record in the reader's
 * clientParm, so records must be read back in the order they were written.
 */
using System;
using Torlatec.Common;
using System.ComponentModel.DataAnnotations;

namespace Torlatec.DataModel
{
    public class WebpageUser : TorlatecChildEntity, TorlatecStreamableEntity
    {
        #region Variables
#pragma warning disable 169
        int _CompanyId;
        public int _Uid;
        public int _Webpage;
        public int _NumberOfShow;
        public string _UserName;
        public string _LoginId;
        public DateTime _FirstShow;
        public DateTime _LastShow;
        byte _Flags;
#pragma warning restore 169
        #endregion
        /// <summary>
        /// Attachment is judged by the page number alone, through Streaming.HasValue.
        /// </summary>
        public bool MasterIsSet()
        {
            return Streaming.HasValue(_Webpage);
        }

        public Type GetMaster()
        {
            return typeof(Webpage);
        }

        /// <summary>
        /// The company comes from any master. A Webpage sets the page, a User or CompanyUserAccess
        /// sets the id, login and name, and any other master sets only the company.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            Webpage w = MasterEntity as Webpage;
            if (w != null)
            {
                _Webpage = w.RowId;
                return;
            }
            User u = MasterEntity as User;
            if (u != null)
            {
                _Uid = u.Uid;
                _LoginId = u._LoginId;
                _UserName = u._Name;
                return;
            }
            CompanyUserAccess cu = MasterEntity as CompanyUserAccess;
            if (cu != null)
            {
                _Uid = cu._Uid;
                _LoginId = cu._LoginId;
                _UserName = cu._Name;
            }
        }
        public Type BaseEntityType()
        {
            return typeof(WebpageUser);
        } 

        #region Equals
        override public Boolean Equals(Object obj)
        {
            WebpageUser other = obj as WebpageUser;
            if (other != null)
            {
                // When either record has a user id, both the user and the page must match;
                // otherwise only the same instance is equal.
                if (other._Uid != 0 || _Uid != 0)
                    return _Uid == other._Uid && _Webpage == other._Webpage;
            }
            return this == other;
        }
        public override int GetHashCode()
        {
            // Adding one keeps a zero id from zeroing the hash; for example user 4 on page 2 gives
            // 5 * 3 = 15.
            return ((_Uid + 1) * (_Webpage + 1));
        }
        #endregion

        #region Read Write
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 361;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            // Bit 1 marks the page number and bit 2 the user id with its login and name. For
            // example, if the previous record had user 7 on page 3 and this one has user 7 on page
            // 4, the mask is 1 and only the page is written.
            int whatFieldToSave = 0;
            WebpageUser masterWebpageUser = w.clientParm as WebpageUser;
            if (masterWebpageUser != null)
            {
                if (_Webpage != masterWebpageUser._Webpage)
                    whatFieldToSave |= 1;
                // Only the user id is compared, so the login and name are assumed to follow the id
                // and are left to be copied from the previous record when the ids match.
                if (_Uid != masterWebpageUser._Uid)
                    whatFieldToSave |= 2;
            }
            else
                whatFieldToSave = 3;

            w.writeByte((byte)whatFieldToSave);
            w.writeByte(_Flags);
            w.writeNum(_NumberOfShow);
            Streaming.writeSmallDate(_FirstShow, w);
            Streaming.writeSmallDate(_LastShow, w);
            if ((whatFieldToSave & 1) != 0)
                w.writeNum(_Webpage);
            if ((whatFieldToSave & 2) != 0)
            {
                w.writeNum(_Uid);
                Streaming.writeString(_LoginId, w);
                Streaming.writeString(_UserName, w);
            }
            // Leaving this record in clientParm makes it the reference for the next record
            // written.
            w.clientParm = this;
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            var masterWebpageUser = r.clientParm as WebpageUser;
            var whatFieldToRead = r.readByte();
            _Flags = r.readByte();
            // The count is narrowed to short, so only values from -32768 to 32767 survive the
            // round trip.
            _NumberOfShow = (int)(short)r.readNum();
            _FirstShow = Streaming.readSmallDate(r);
            _LastShow = Streaming.readSmallDate(r);
            // A clear bit means the value was omitted, so masterWebpageUser must be the record
            // loaded just before, held in the reader's clientParm.
            if ((whatFieldToRead & 1) != 0)
                _Webpage = (int)r.readNum();
            else
                _Webpage = masterWebpageUser._Webpage;
            if ((whatFieldToRead & 2) != 0)
            {
                _Uid = (int)r.readNum();
                _LoginId = r.readString();
                _UserName = r.readString();
            }
            else
            {
                _Uid = masterWebpageUser._Uid;
                _LoginId = masterWebpageUser._LoginId;
                _UserName = masterWebpageUser._UserName;

            }
            // This stores the record as the reference for the next load, mirroring saveFields.
            r.clientParm = this;
        }
        #endregion

        /// <summary>
        /// The setter only fills a company that is still 0.
        /// </summary>
        [Key]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
    }
}
