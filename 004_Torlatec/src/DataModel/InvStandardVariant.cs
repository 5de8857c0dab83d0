/*
 * Describes a standard variant set, keyed by RowId, with a code and name, a flag byte, a variant
 * count and up to five variant names. It streams in formats 1 to 3, chosen by Version. loadFields
 * passes string values from a cached record with the same RowId when one exists. Combinations are
 * loaded on demand by LoadCombinations, which runs one query at a time, sorts the result and
 * caches it in _Combinations for later calls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common.Utility;
using Torlatec.Common;
using Torlatec.API.System;
using System;

namespace Torlatec.DataModel
{
    public class InvStandardVariant : TorlatecBaseEntity, IdKey, IRowId, IdKeyName
    {
        int _RowId;
        [Key]
        public int RowId { get { return _RowId; } set { _RowId = value; } }

        int _CompanyId;
        [Browsable(false)]
        public int CompanyId { get => _CompanyId; set { if (_CompanyId == 0) _CompanyId = value; } }

        public string _Code;
        [SetColumnInfo]
        public string KeyStr { get { return _Code; } set { _Code = value; } }
        public string _Name;
        [Display(Name = "KeyName", ResourceType = typeof(InvBaseText))]
        [SetColumnInfo()]
        public string KeyName { get { return _Name; } }

        public byte _Flags;

        /// <summary>
        /// Bit 0 of _Flags. Setting it leaves the other bits alone: _Flags 6 set to true becomes 7,
        /// and set back to false returns to 6.
        /// </summary>
        [Display(Name = "AllowAllCombinations", ResourceType = typeof(InvBaseText))]
        public bool _AllowAllCombinations
        {
            get { return !((_Flags & 1) == 0); }
            set { _Flags = (byte)((_Flags & ~(1)) | (value ? 1 : 0)); }
        }

        /// <summary>
        /// Variant count, streamed from version 2 on together with the five name slots.
        /// </summary>
        public byte _Nvariants;
        public string _Variant1Name;
        public string _Variant2Name;
        public string _Variant3Name;
        public string _Variant4Name;
        public string _Variant5Name;

        #region IdKey Members
        /// <summary>
        /// The key property is always reported as Code.
        /// </summary>
        [Display(Name = "PropertyOfKeyStr", ResourceType = typeof(Torlatec.ClientTools.Localization))]
        [SetColumnInfo()]
        public string PropertyOfKeyStr { get { return "Code"; } }

        [SetColumnInfo()]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Always false, and assignments are ignored.
        /// </summary>
        [SetColumnInfo()]
        public bool HasNotes { get { return false; } set { } }

        /// <summary>
        /// Like HasNotes, always false and ignores assignments.
        /// </summary>
        [SetColumnInfo()]
        public bool HasDocs { get { return false; } set { } }

        [SetColumnInfo()]
        public object Attachment { get; set; }

        #endregion


        public System.Type BaseEntityType() { return typeof(InvStandardVariant); }
        /// <summary>
        /// When either side has a non-zero RowId, the RowIds decide. Two records both with RowId 0
        /// are equal only if they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            InvStandardVariant o = obj as InvStandardVariant;
            if (o != null && (o._RowId != 0 || _RowId != 0))
                return _RowId == o._RowId;
            else
                return (object)this == o;
        }
        /// <summary>
        /// Returns the RowId itself, which matches Equals for records with non-zero ids.
        /// </summary>
        public override int GetHashCode()
        {
            return _RowId;
        }
        /// <summary>
        /// 86 and above gives 3, 77 to 85 gives 2, and lower gives 1. loadFields accepts 1 to 3 and
        /// throws VersionException otherwise.
        /// </summary>
        public int Version(int ClientAPIVersion) { return ClientAPIVersion >= 86 ? 3 : (ClientAPIVersion >= 77 ? 2 : 1); }
        public int ClassId() { return 138; }
        public void saveFields(Torlatec.Common.CustomWriter w, int SaveVersion)
        {
            // Version 3 writes the RowId as a number. Older versions cast it to short and write it
            // through writeShortId.
            if (SaveVersion >= 3)
                w.writeNum(_RowId);
            else
                StreamingManager.writeShortId((short)_RowId, w);

            Streaming.writeString(_Code, w);
            Streaming.writeString(_Name, w);
            Streaming.writeNum(_Flags, w);
            // The variant count and names exist only from version 2 on.
            if (SaveVersion >= 2)
            {
                Streaming.writeNum(_Nvariants, w);
                Streaming.writeString(_Variant1Name, w);
                Streaming.writeString(_Variant2Name, w);
                Streaming.writeString(_Variant3Name, w);
                Streaming.writeString(_Variant4Name, w);
                Streaming.writeString(_Variant5Name, w);
            }
        }
        public void loadFields(Torlatec.Common.CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion < 1 || SavedWithVersion > 3)
                throw new Torlatec.Common.VersionException(this, SavedWithVersion);

            _CompanyId = r.CompanyId;
            if (SavedWithVersion >= 3)
                _RowId = (int)r.readNum();
            else
                _RowId = StreamingManager.readShortId(r);

            // Looks up a cached record with this RowId and passes its strings to readString,
            // falling back to this instance's own values when nothing is cached. Code and variant
            // names are limited to 20 and the name to 40.
            var Record = (InvStandardVariant)Company.GetRecordFromCache(_CompanyId, typeof(InvStandardVariant), _RowId) ?? this;

            _Code = Streaming.readString(r, Record._Code, 20);
            _Name = Streaming.readString(r, Record._Name, 40);
            _Flags = Streaming.readByteNull(r);
            // Version 1 streams stop after the flags, leaving the variant fields unchanged.
            if (SavedWithVersion >= 2)
            {
                _Nvariants = Streaming.readByteNull(r);
                _Variant1Name = Streaming.readString(r, Record._Variant1Name, 20);
                _Variant2Name = Streaming.readString(r, Record._Variant2Name, 20);
                _Variant3Name = Streaming.readString(r, Record._Variant3Name, 20);
                _Variant4Name = Streaming.readString(r, Record._Variant4Name, 20);
                _Variant5Name = Streaming.readString(r, Record._Variant5Name, 20);
            }
        }


        [NoSQL]
        public IEnumerable<InvStandardVariantCombiClient> Combinations { get { return _Combinations; } set { _Combinations = value; } }

        /// <summary>
        /// Cached combinations, filled by a successful LoadCombinations or by the setter.
        /// </summary>
        IEnumerable<InvStandardVariantCombiClient> _Combinations;
        /// <summary>
        /// Pending load, non-null only while a query is running. IsLoading reports this.
        /// </summary>
        TaskCompletionSource<IEnumerable<InvStandardVariantCombiClient>> tcs;

        public bool IsLoading()
        {
            return tcs != null;
        }

        /// <summary>
        /// Calls made while a query runs get the same task. If combinations are already cached, a
        /// new completed task is returned and no query is made. Otherwise the query's continuation
        /// either caches and sorts the result, or on fault or cancellation passes that on without
        /// caching, so a later call queries again.
        /// </summary>
        public Task<IEnumerable<InvStandardVariantCombiClient>> LoadCombinations(QueryAPI qapi)
        {
            // The continuation completes this local copy, so clearing the field does not affect
            // callers already awaiting it.
            var tcs = this.tcs;
            if (tcs != null)
                return tcs.Task;
            tcs = new TaskCompletionSource<IEnumerable<InvStandardVariantCombiClient>>();

            if (_Combinations != null)
                tcs.TrySetResult(_Combinations);
            else
            {
                this.tcs = tcs;
                var t = qapi.Query<InvStandardVariantCombiClient>(this);
                t.ContinueWith((r) =>
                {
                    if (r.IsFaulted || r.IsCanceled)
                    {
                        this.tcs = null;
                        if (r.IsFaulted)
                            tcs.TrySetException(r.Exception.InnerExceptions);
                        else
                            tcs.TrySetCanceled();
                        return;
                    }
                    var records = r.Result;
                    _Combinations = records;
                    if (records != null)
                    {
                        // Sorts the returned array in place with InvStandardVariantCombiSort.
                        // Because _Combinations holds the same array, the cached value is sorted
                        // too.
                        var arr = (InvStandardVariantCombi[])records;
                        Array.Sort(arr, new InvStandardVariantCombiSort());
                    }
                    // The field is cleared before the result is set, so code continuing from the
                    // task sees IsLoading as false, and a repeat call returns the cache.
                    this.tcs = null;
                    tcs.TrySetResult(records);
                }, TaskContinuationOptions.None);
            }
            return tcs.Task;
        }
    }
}
