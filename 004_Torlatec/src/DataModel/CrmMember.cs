/*
 * Shared base for small named records identified by a one-byte row number, with static helpers
 * that turn a semicolon list of names into a 64-bit mask and back. A record with row number n owns
 * bit n-1 of the mask. Subclasses only choose the group type. That fixes the class id and which
 * cached type loadFields consults for the prior name.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Torlatec.API.Service;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Newtonsoft.Json;

namespace Torlatec.DataModel
{
    public abstract class CrmMember : INotifyPropertyChanged
    {
        private const byte _GrpType = 0;
        int _CompanyId;
        /// <summary>
        /// The setter truncates to a byte, so 300 is stored as 44.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (byte)value; } }
        byte _RowNo;
        public string _Name;

        public string KeyStr { get { return _Name; } set { _Name = value; } }
        public string KeyName { get { return string.Empty; } }
        public string PropertyOfKeyStr { get { return "Name"; } }

        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Always false; assignments are discarded.
        /// </summary>
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object Attachment { get; set; }

        /// <summary>
        /// Returns 0 for a null or empty list or a missing cache. Names are trimmed and matched
        /// with StringNoCaseCompare's comparer, and unknown names are ignored. Example: "Red;
        /// Blue", with Red at row 1 and Blue at row 3, gives 1 | 4 = 5.
        /// </summary>
        public static long SetMemberMask(string Members, SQLCache MemberCache)
        {
            if (Members == null || Members == string.Empty || MemberCache == null)
                return 0L;

            var arr = Members.Split(IdObject.SemicolonArr);
            for (int i = arr.Length; (--i) >= 0;)
                arr[i] = arr[i].Trim();

            long newMask = 0L;
            var allMembers = MemberCache.GetKeyStrRecords;
            if (allMembers != null)
            {
                var cnt = MemberCache.Count;
                while ((--cnt) >= 0)
                {
                    if (arr.Contains(allMembers[cnt].KeyStr, StringNoCaseCompare.GetCompare()))
                        newMask |= 1L << (((IRowId)allMembers[cnt]).RowId - 1);
                }
            }
            return newMask;
        }

        /// <summary>
        /// Walks the cached records in array order, skipping nulls, and joins the names of set bits
        /// with ';'. Mask 5 in the example above gives "Red;Blue". A single match is returned
        /// without a builder, and no match returns null.
        /// </summary>
        public static string GetMemberMask(long MemberMask, SQLCache MemberCache)
        {
            string result = null;
            StringBuilderReuse sb = null;
            var allMembers = MemberCache.GetKeyStrRecords;
            if (allMembers == null)
                return null;

            for (int n = allMembers.Length, i = 0; i < n; i++)
            {
                var r = allMembers[i];
                if (r != null && (MemberMask & (1L << (((IRowId)r).RowId - 1))) != 0L)
                {
                    if (result == null)
                        result = r.KeyStr;
                    else
                    {
                        if (sb == null)
                            sb = StringBuilderReuse.Create(result);
                        sb.Append(';').Append(r.KeyStr);
                    }
                }
            }

            if (sb != null)
                return sb.ToStringAndRelease();

            return result;
        }

        public virtual byte __GrpType() { return _GrpType; }

        public override bool Equals(object obj)
        {
            var from = obj as CrmMember;
            if (from != null && (from._RowNo != 0 || _RowNo != 0))
                return _RowNo == from._RowNo;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return _RowNo;
        }

        public int Version(int ClientAPIVersion)
        {
            return 1;
        }
        /// <summary>
        /// Base group 0 gives 190, CrmInterest gives 191 and CrmProduct 192.
        /// </summary>
        public int ClassId()
        {
            return (190 + __GrpType());
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            w.write(_RowNo);
            Streaming.writeString(_Name, w);
        }
        /// <summary>
        /// The row number is read first so the cached record of the same group can supply the prior
        /// name to readString; without a cached record, this instance's own name is used.
        /// </summary>
        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            _RowNo = r.readByte();
            var crudeRow = (CrmMember)Company.GetRecordFromCache(_CompanyId, __GrpType() == 1 ? typeof(Torlatec.DataModel.CrmInterest) : typeof(Torlatec.DataModel.CrmProduct), (int)_RowNo)
                ?? this;
            _Name = Streaming.readString(r, crudeRow._Name, 40);
        }

        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return ClientTools.DataModel.Global.CompanyRef(CompanyId); } }

        /// <summary>
        /// Returns null when the company has no cache for t.
        /// </summary>
        public static string GetMemberMask(int CompanyId, long mask, Type t)
        {
            var cache = Company.GetCache(CompanyId, t);
            if (cache != null)
                return CrmMember.GetMemberMask(mask, cache);
            return null;
        }

        /// <summary>
        /// Returns 0 when the company has no cache for t.
        /// </summary>
        public static long SetMemberMask(int CompanyId, string mask, Type t)
        {
            var cache = Company.GetCache(CompanyId, t);
            if (cache != null)
                return CrmMember.SetMemberMask(mask, cache);
            return 0L;
        }

        /// <summary>
        /// Only the first non-zero assignment takes effect.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
