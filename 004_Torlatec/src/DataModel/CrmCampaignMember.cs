/*
 * Holds one link between a campaign and a member, together with a snapshot of the member's contact
 * and address details. The member is an account of some kind, a prospect or a contact. SetMaster
 * is called with either side: a campaign fills _Campaign, and any of the member types fills
 * _DCRowId and _DCType. saveFields and loadFields must keep the same order, and the version from
 * Version adds fields at levels 2 and 3.
 */
using System;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;
using Torlatec.Common.User;
using static Torlatec.ClientTools.Localization;

namespace Torlatec.DataModel
{
    public class CrmCampaignMember : TorlatecChildEntity, TorlatecBaseEntity, TorlatecStreamableEntity
    {
        public const int CLASS_ID = 187;
        public string _Account;
        public string _Name;
        public string _ContactEmail;
        public string _Phone;
        public string _Address1;
        public string _Address2;
        public string _Address3;
        public string _City;
        public string _ZipCode;
        public string _ContactPerson;

        private int _CompanyId;
        public int _DCRowId;
        public int _Campaign;
        public CrmCampaignMemberType _DCType;
        public CountryCode _Country;

        /// <summary>
        /// Counts as attached once a campaign row id has been set through SetMaster or loadFields.
        /// </summary>
        public bool MasterIsSet() { return _Campaign != 0; }

        public Type GetMaster()
        {
            return typeof(CrmCampaign);
        }

        /// <summary>
        /// A master of any other type only copies the company id.
        /// </summary>
        public void SetMaster(TorlatecBaseEntity MasterEntity)
        {
            _CompanyId = MasterEntity.CompanyId;
            if (MasterEntity is DCAccount dc)
            {
                _DCRowId = dc.RowId;
                // The member type comes from the account's __DCType, cast to
                // CrmCampaignMemberType.
                _DCType = (CrmCampaignMemberType)dc.__DCType();
            }
            else if (MasterEntity is CrmProspect prospect)
            {
                _DCRowId = prospect.RowId;
                _DCType = CrmCampaignMemberType.Prospect;
            }
            else if (MasterEntity is Contact contact)
            {
                _DCRowId = contact.RowId;
                _DCType = CrmCampaignMemberType.Contact;
            }
            else if (MasterEntity is CrmCampaign campaign)
            {
                _Campaign = campaign.RowId;
            }
        }

        /// <summary>
        /// If either record has a nonzero member row id, equality needs the same row id, type and
        /// campaign; the same contact 7 in campaigns 3 and 4 gives two unequal records. Otherwise
        /// only the same instance is equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rec = obj as CrmCampaignMember;
            if (rec != null)
            {
                if (rec._DCRowId != 0 || _DCRowId != 0)
                    return (_DCRowId == rec._DCRowId && _DCType == rec._DCType && _Campaign == rec._Campaign);
            }
            return ReferenceEquals(this, rec);
        }
        /// <summary>
        /// Uses only the member row id, so records that Equals matches always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _DCRowId;
        }
        #region dataentity implementation

        public Type BaseEntityType()
        {
            return typeof(CrmCampaignMember);
        }

        /// <summary>
        /// Client API below 50 gets version 1, 50 to 71 gets version 2, and 72 and above gets
        /// version 3.
        /// </summary>
        public int Version(int ClientAPIVersion)
        {
            if (ClientAPIVersion < 72)
                return (ClientAPIVersion < 50) ? 1 : 2;
            else
                return 3;
        }

        public int ClassId()
        {
            return CLASS_ID;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_Campaign, w);
            StreamingManager.writeNum(_DCRowId, w);
            w.write((byte)_DCType);
            // Version 1 carries only the campaign, member id and type.
            if (SaveVersion < 2)
                return;
            Streaming.writeString(_Account, w);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_ContactEmail, w);
            Streaming.writeString(_Phone, w);
            Streaming.writeString(_Address1, w);
            Streaming.writeString(_Address2, w);
            Streaming.writeString(_Address3, w);
            Streaming.writeString(_City, w);
            Streaming.writeString(_ZipCode, w);
            w.write((byte)_Country);
            // The contact person exists only from version 3.
            if (SaveVersion >= 3)
                Streaming.writeString(_ContactPerson, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            // Only versions 1 to 3 are accepted.
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _Campaign = (int)r.readNum();
            _DCRowId = (int)r.readNum();
            _DCType = (CrmCampaignMemberType)r.readByte();
            // Fields absent from an older stream keep their previous values.
            if (SavedWithVersion >= 2)
            {
                _Account = r.readString();
                _Name = r.readString();
                _ContactEmail = r.readString();
                _Phone = r.readString();
                _Address1 = r.readString();
                _Address2 = r.readString();
                _Address3 = r.readString();
                _City = r.readString();
                _ZipCode = r.readString();
                _Country = (CountryCode)r.readByte();
                if (SavedWithVersion >= 3)
                    _ContactPerson = r.readString();
            }
        }
        #endregion dataentity implementation

        /// <summary>
        /// Assignable only while the id is still 0; SetMaster and loadFields write the field
        /// directly.
        /// </summary>
        public int CompanyId
        {
            get { return _CompanyId; }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
    }

}
