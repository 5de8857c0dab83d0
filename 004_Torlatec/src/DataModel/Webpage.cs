/*
 * Describes a web page shown to users within a date window. It holds a URL, a description, a
 * language, a sort number, display limits, like counts and a byte of audience and activity flags.
 * The constructor turns on the first four audience flags, and the bool properties read and write
 * single bits of that byte. saveFields and loadFields stream every field except the company in one
 * matching order for version 1.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class Webpage : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        #region Variables
#pragma warning disable 169
        int _CompanyId;
        int _RowId;
        public Language _Language;
        public float _LineNumber;
        public DateTime _StartDate;
        public DateTime _EndDate;
        public int _MaxShow;
        public int _ShowFirstMonth;
        public int _ShowLastMonth;
        public int _Likes;
        public int _NoLikes;
        public string _Description;
        public string _Url;
        byte _Flags;
#pragma warning restore 169
        #endregion
        public Type BaseEntityType()
        {
            return typeof(Webpage);
        }
        /// <summary>
        /// Bits 1, 2, 4, 8 and 16 map to Standard, Accountant, Reseller, Distributor and Active.
        /// Each setter clears its bit with 255 minus the bit before setting it again for true.
        /// </summary>
        public bool _Standard { get { return (_Flags & 1) != 0; } set { _Flags &= 255 - 1; _Flags |= value ? (byte)1 : (byte)0; } }
        public bool _Accountant { get { return (_Flags & 2) != 0; } set { _Flags &= 255 - 2; _Flags |= value ? (byte)2 : (byte)0; } }
        public bool _Reseller { get { return (_Flags & 4) != 0; } set { _Flags &= 255 - 4; _Flags |= value ? (byte)4 : (byte)0; } }
        public bool _Distributor { get { return (_Flags & 8) != 0; } set { _Flags &= 255 - 8; _Flags |= value ? (byte)8 : (byte)0; } }
        public bool _Active { get { return (_Flags & 16) != 0; } set { _Flags &= 255 - 16; _Flags |= value ? (byte)16 : (byte)0; } }
        #region Read Write
        public int Version(int ClientAPIVersion)
        {
            return 1;
        }

        public int ClassId()
        {
            return 360;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.writeNum(_RowId);
            // The sort number is written as a float and read back with readSingle.
            w.write(_LineNumber);
            w.write(_Flags);
            Streaming.writeSmallDate(_StartDate, w);
            Streaming.writeSmallDate(_EndDate, w);
            // These counts are written as full numbers, but loadFields narrows each one to short.
            // Only values from -32768 to 32767 come back unchanged; 40000, for example, reads back
            // as -25536.
            w.writeNum(_ShowFirstMonth);
            w.writeNum(_ShowLastMonth);
            w.writeNum(_MaxShow);
            w.writeNum(_Likes);
            w.writeNum(_NoLikes);
            w.write(_Url);
            w.write(_Description);
            // The language goes last in the stream, so its enum value must fit in a byte.
            w.write((byte)_Language);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _RowId = (int)r.readNum();
            _LineNumber = r.readSingle();
            _Flags = r.readByte();
            _StartDate = Streaming.readSmallDate(r);
            _EndDate = Streaming.readSmallDate(r);
            _ShowFirstMonth = (int)(short)r.readNum();
            _ShowLastMonth = (int)(short)r.readNum();
            _MaxShow = (int)(short)r.readNum();
            _Likes = (int)(short)r.readNum();
            _NoLikes = (int)(short)r.readNum();
            _Url = r.readString(255);
            _Description = r.readString(100);
            // The company is taken from the reader, not from the stream.
            _CompanyId = r.CompanyId;
            _Language = (Language)r.readByte();
        }
        #endregion
        public Webpage()
        {
            // The value 15 sets Standard, Accountant, Reseller and Distributor and leaves Active
            // off, so a new page targets all four audiences but is not active.
            _Flags = 15;
        }
        /// <summary>
        /// The setter only fills a company that is still 0.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }
        public int RowId { get { return _RowId; } set { _RowId = value; } }
    }
}
