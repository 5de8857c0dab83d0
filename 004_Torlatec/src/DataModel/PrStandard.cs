/*
 * Describes a keyed record, addressed by a short row number, that holds a name, a comment, a
 * price-calculation method and a flag byte. saveFields writes these in a fixed order and
 * loadFields reads them back in that order. Before the string reads, loadFields looks up any
 * cached copy of the same row and passes that copy's name and comment to them. Its category rows
 * are fetched on demand by LoadCategories, which keeps one query in flight, stores the result in
 * Categories and reports progress through IsLoading.
 */
using System;
using System.Collections.Generic;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools;
using System.Threading.Tasks;
using Torlatec.API.System;
using Torlatec.Common.Utility;

#nullable enable
namespace Torlatec.DataModel
{
    public class PrStandard : TorlatecBaseEntity, TorlatecStreamableEntity, IdKey, IRowId, IdKeyName
    {
        int _CompanyId;
        short _RowNo;
        public string _Name;
        public string _Comment;
        public ItemPriceCalcMethods _ItemPriceCalculation;
        byte _Flags;
        IEnumerable<PrStandardCategoryClient>? _Categories;
        /// <summary>
        /// Non-null only while a category query is pending; concurrent callers of LoadCategories
        /// share it, and its continuation clears it.
        /// </summary>
        TaskCompletionSource<IEnumerable<PrStandardCategoryClient>>? tcs;

        /// <summary>
        /// Row numbers are stored as a short, so the int assigned here must fit in 16 bits to
        /// round-trip.
        /// </summary>
        public int RowId { get { return _RowNo; } set { _RowNo = (short)value; } }

        public string KeyStr { get { return _Name; } set { _Name = value; } }

        public string KeyName { get { return _Comment; } }

        public string PropertyOfKeyStr { get { return "Name"; } }

        public DateTime UpdatedAt { get; set; }
        public bool HasNotes { get { return false; } set { } }
        public bool HasDocs { get { return false; } set { } }
        public object? Attachment { get; set; }

        public Type BaseEntityType() { return typeof(PrStandard); }

        /// <summary>
        /// A nonzero row number on either side decides equality by row number alone. Two unsaved
        /// records (both row 0) are equal only if they are the same instance, which keeps this
        /// consistent with the row-number hash.
        /// </summary>
        public override bool Equals(object? obj)
        {
            var other = obj as PrStandard;
            if (other != null && (other._RowNo != 0 || _RowNo != 0))
                return _RowNo == other._RowNo;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return _RowNo; }

        public int Version(int ClientAPIVersion) { return 1; }
        public int ClassId() { return 96; }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            StreamingManager.writeShortId(_RowNo, w);
            Streaming.writeString(_Name, w);
            Streaming.writeString(_Comment, w);
            w.write(_Flags);
            w.write((byte)_ItemPriceCalculation);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 1)
                VersionException.Exit(this, SavedWithVersion);
            _CompanyId = r.CompanyId;
            _RowNo = StreamingManager.readShortId(r);
            var cached = (PrStandard)Company.GetRecordFromCache(_CompanyId, typeof(PrStandard), _RowNo) ?? this;
            _Name = Streaming.readString(r, cached._Name, 30);
            _Comment = Streaming.readString(r, cached._Comment, 100);
            _Flags = r.readByte();
            _ItemPriceCalculation = (ItemPriceCalcMethods)r.readByte();
        }

        /// <summary>
        /// Once a nonzero company id is set, later assignments through this property are ignored.
        /// </summary>
        public int CompanyId { get { return _CompanyId; } set { if (_CompanyId == 0) _CompanyId = value; } }

        public IEnumerable<PrStandardCategoryClient>? Categories { get { return _Categories; } set { _Categories = value; } }

        public bool IsLoading() { return tcs != null; }

        public Task<IEnumerable<PrStandardCategoryClient>> LoadCategories(QueryAPI qapi)
        {
            // While a query is pending its task is returned, so repeated calls during loading
            // share one query.
            var pending = this.tcs;
            if (pending != null)
                return pending.Task;

            var source = new TaskCompletionSource<IEnumerable<PrStandardCategoryClient>>();
            // Categories that are already loaded come back as a completed task without a new
            // query.
            if (_Categories != null)
                source.TrySetResult(_Categories);
            else
            {
                this.tcs = source;
                // If the query faults or is cancelled, tcs is cleared and the returned task carries
                // that outcome, so a later call can issue the query again.
                qapi.Query<PrStandardCategoryClient>(this).ContinueWith(t =>
                {
                    if (t.IsFaulted) { this.tcs = null; source.TrySetException(t.Exception!.InnerExceptions); return; }
                    if (t.IsCanceled) { this.tcs = null; source.TrySetCanceled(); return; }
                    var categories = t.Result;
                    // The cache is filled before tcs is cleared, so IsLoading turns false only
                    // after Categories holds the result.
                    _Categories = categories;
                    this.tcs = null;
                    source.TrySetResult(categories);
                });
            }
            return source.Task;
        }
    }
}
