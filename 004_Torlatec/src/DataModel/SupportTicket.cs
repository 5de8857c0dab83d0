/*
 * Describes a support ticket: its title, type, language, creator's user id, creation time and a
 * flag byte, keyed by company and row id. SupportLine records point at a ticket through its RowId.
 * Once a row id is assigned, Equals and GetHashCode use it. saveFields and loadFields stream the
 * fields in one matching order for version 1, and the company is taken from the reader rather than
 * from the stream.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    [Flags]
    public enum SupportFlags { none = 0, Closed = 1, Viewed = 2, NoSLA = 4 }
    /// <summary>
    /// saveFields stores these values as a single byte, so any added member must stay within
    /// 0..255.
    /// </summary>
    public enum SupportType
    {
        None = 0,
        Question = 1,
        Issue = 2,
        BugReport = 3,
        Upgrade = 4,
        FeatureRequest = 5,
        OrderSubscription = 6,
        CreditingOrCancelSubscription = 7,
        Practic = 8
    }

    public class SupportTicket : TorlatecBaseEntity, TorlatecStreamableEntity, IRowId
    {
        #region Variables
        #pragma warning disable 169
        int _CompanyId;
        int _RowId;
        int _Uid;
        /// <summary>
        /// This company number is streamed, unlike _CompanyId, which comes from the reader.
        /// </summary>
        public int _InCompanyId;
        public string _Title;
        public DateTime _Created;
        public byte _Language;
        public byte _Flags;
        public SupportType _TicketType;
    #pragma warning restore 169
        #endregion

        /// <summary>
        /// Closed and Viewed are exposed as bool, while NoSLA has no property and is reached only
        /// through _Flags. Each setter clears its bit and sets it again only for true, so the other
        /// bits survive.
        /// </summary>
        public bool _Closed { get { return (_Flags & (byte)SupportFlags.Closed) != 0; } set { _Flags &= 255 - (byte)SupportFlags.Closed; _Flags |= value ? (byte)SupportFlags.Closed : (byte)0; } }
        public bool _Viewed { get { return (_Flags & (byte)SupportFlags.Viewed) != 0; } set { _Flags &= 255 - (byte)SupportFlags.Viewed; _Flags |= value ? (byte)SupportFlags.Viewed : (byte)0; } }

        #region Equals
        public override Boolean Equals(Object obj)
        {
            SupportTicket other = obj as SupportTicket;
            if (other != null)
            {
                // Once either ticket has a row id, only the ids are compared; without one,
                // equality falls back to the same instance.
                if (other._RowId != 0 || _RowId != 0)
                    return _RowId == other._RowId;
            }
            return this == other;
        }
        public override int GetHashCode()
        {
            // Tickets without a row id all hash to 0. Equals also ignores the company, so hashing
            // the row id alone agrees with it.
            return _RowId;
        }
        #endregion
        public Type BaseEntityType()
        {
            return typeof(SupportTicket);
        }

        #region Read Write
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 301;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeNum(_RowId, w);
            StreamingManager.writeNum(_Uid, w);
            StreamingManager.writeNum(_InCompanyId, w);
            StreamingManager.writeSmallDateTime(_Created, w);
            w.write(_Flags);
            w.write(_Language);
            // The ticket type is narrowed to one byte here and restored by a cast in loadFields.
            w.write((byte)_TicketType);
            Streaming.writeString(_Title, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                throw new VersionException(this, SavedWithVersion);
            _RowId = (int)r.readNum();
            _Uid = (int)r.readNum();
            _InCompanyId = (int)r.readNum();
            _Created = StreamingManager.readSmallDateTime(r);
            _Flags = r.readByte();
            _Language = r.readByte();
            // The company comes from the reader and consumes no bytes, so its place between the
            // language and type reads does not shift the stream.
            _CompanyId = r.CompanyId;
            _TicketType = (SupportType)r.readByte();
            _Title = r.readString(100);
        }
        #endregion

        [Key]
        [AutoRefresh]
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        [Key]
        [AutoRefresh]
        public int RowId { get { return _RowId; } set { _RowId = value; } }
        [AutoRefresh]
        public int Uid { get { return _Uid; } }
    }
}
