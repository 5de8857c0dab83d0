/*
 * Presents a posted general-ledger journal as a read-only record: the ClientTable attribute
 * forbids insert, update and delete, and every mapped property has only a getter over the base
 * record's underscore fields. Stored timestamps are converted to local time on each read, and the
 * numeric reference code is turned into enum display text. Lookups through ClientHelper resolve
 * the number-series prefix for the voucher and the originating daily journal. The separate
 * comparer orders records by RowId, highest first.
 */
using Torlatec.DataModel;
using Torlatec.Common.Utility;
using Torlatec.Common;
using Torlatec.ClientTools.DataModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace Torlatec.ClientTools.DataModel
{
    /// <summary>
    /// Works on untyped collections, so both arguments are cast, and any element that is not a
    /// GLDailyJournalPosted throws InvalidCastException.
    /// </summary>
    public class GLDailyJournalPostedClientSort : IComparer
    {
        public int Compare(object x, object y)
        {
            // Subtracting x from y gives descending order: for x.RowId 5 and y.RowId 9 the result
            // is 4, so x sorts after y.
            return ((GLDailyJournalPosted)y).RowId - ((GLDailyJournalPosted)x).RowId;
        }
    }
    [ClientTable(LabelKey = "PostedJournals", CanDelete = false, CanUpdate = false, CanInsert = false)]
    public class GLDailyJournalPostedClient : GLDailyJournalPosted
    {
        [Display(Name = "PostedOn", ResourceType = typeof(GLDailyJournalText))]
        public DateTime Posted { get { return _Posted.ToLocalTime(); } }

        [Display(Name = nameof(PostedBy), ResourceType = typeof(GLDailyJournalText))]
        public string PostedBy { get { return _PostedBy; } }

        [Display(Name = nameof(Deleted), ResourceType = typeof(GLDailyJournalText))]
        public DateTime? Deleted { get { return _Deleted == DateTime.MinValue ? (DateTime?)null : _Deleted.ToLocalTime(); } }

        [Display(Name = nameof(DeletedBy), ResourceType = typeof(GLDailyJournalText))]
        public string DeletedBy { get { return _DeletedBy; } }

        [Display(Name = nameof(JournalPostedId), ResourceType = typeof(GLDailyJournalText))]
        [Key]
        public int JournalPostedId { get { return RowId; } }

        [Display(Name = nameof(Voucher), ResourceType = typeof(GLDailyJournalText))]
        public int Voucher { get { return _Voucher; } }

        [Display(Name = nameof(InvoiceNumber), ResourceType = typeof(DCInvoiceText))]
        public int InvoiceNumber { get { return _InvoiceNumber; } }
        
        [AppEnum(EnumName = "GLDailyJournalPostedReference")]
        [Display(Name = nameof(Reference), ResourceType = typeof(GLDailyJournalText))]
        public string Reference { get { return AppEnums.GLDailyJournalPostedReference.ToString((int)_Reference); } }

        [Display(Name = nameof(ReferenceName), ResourceType = typeof(GLDailyJournalText))]
        public string ReferenceName { get { return _ReferenceName; } }

        [Display(Name = nameof(ReferenceId), ResourceType = typeof(GLDailyJournalText))]
        public int ReferenceId { get { return _ReferenceId; } }

        [Display(Name = nameof(NumberSerie), ResourceType = typeof(GLDailyJournalText))]
        public string NumberSerie { get { return _NumberSerie; } }

        [Display(Name = "NumberOfLines", ResourceType = typeof(GLDailyJournalText))]
        public int Lines { get { return _Lines; } }

        [Display(Name = nameof(Comment), ResourceType = typeof(GLDailyJournalText))]
        public string Comment { get { return _Comment; } }
        [Display(Name = "FromDate", ResourceType = typeof(GLDailyJournalText))]
        public DateTime DateMin { get { return _DateMin; } }
        [Display(Name = "ToDate", ResourceType = typeof(GLDailyJournalText))]
        public DateTime DateMax { get { return _DateMax; } }

        /// <summary>
        /// Computed on each read from the number series rather than held in a field.
        /// </summary>
        [Display(Name = "VoucherPrefix", ResourceType = typeof(GLDailyJournalText))]
        [NoSQL]
        public string VoucherX
        {
            get
            {
                // Resolves the series by its key in _NumberSerie for this company; the as cast
                // yields null when nothing of type NumberSerie comes back.
                var number = ClientHelper.GetRef(CompanyId, typeof(NumberSerie), _NumberSerie) as NumberSerie;
                // With a prefix, the result is that prefix followed by the converted voucher
                // number.
                if (number != null && number._Prefix != null)
                    return number._Prefix + NumberConvert.ToString(Voucher);
                // Without a series or prefix, only the converted voucher number is returned.
                return NumberConvert.ToString(_Voucher);
            }
        }

        /// <summary>
        /// Has no backing field in the base record; stays null until a caller assigns it.
        /// </summary>
        public IEnumerable<GLTransClient> Transactions { get; set; }

        [Reporting]
        public GLDailyJournalClient JournalRef
        {
            get
            {
                // Only reference code 1 resolves to a GLDailyJournal, found by _ReferenceId; every
                // other code returns null.
                if (_Reference == 1)
                    return ClientHelper.GetRefClient<GLDailyJournalClient>(CompanyId, typeof(GLDailyJournal), _ReferenceId);
                return null;
            }
        }

        /// <summary>
        /// Returns the object itself; JsonIgnore keeps the self reference out of JSON
        /// serialization.
        /// </summary>
        [JsonIgnore]
        public object CalculatedFields { get { return this; } }

        [Reporting]
        public CompanyClient CompanyRef { get { return Global.CompanyRef(CompanyId); } }
    }
}
