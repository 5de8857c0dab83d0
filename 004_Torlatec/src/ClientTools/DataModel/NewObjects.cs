/*
 * Client-side records for general-ledger split allocations, with three comparers that order
 * GLTransClient rows. GLSplitLineClient and GLSplitTemplateClient wrap the base table fields in
 * properties that raise PropertyChanged after each store. A split line finds its template by
 * force-loading a GLSplitTemplate through ClientHelper, using the line's CompanyId or the global
 * company id when that is 0. Model and Accrual both read and write the same _Accrual flag, so they
 * are two views of one value. Each comparer casts both arguments to GLTransClient and compares
 * date, posting and voucher keys in a fixed priority, with the account string as the final
 * tie-breaker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    [ClientTable(LabelKey = "SplitLines")]
    public class GLSplitLineClient : GLSplitLine, INotifyPropertyChanged
    {
        /// <summary>
        /// Primary Iterator key
        /// </summary>
        /// <returns> The RowId of GLSplitLine</returns>
        [Key, NoSQL]
        public int PrimaryKey1Id { get { return SplitRowId; } }

        /// <summary>
        /// RowId of GLSplitLine
        /// </summary>
        /// <returns> The RowId of GLSplitLine</returns>
        [Display(Name = "RowId", ResourceType = typeof(VouchersClientText))]
        [Key]
        public int PrimaryKey2Id
        {
            get
            {
                return RowId;
            }
            set
            {
                this.RowId = value;
                // The event is raised under the name "PrimaryKey2Id", so bindings that watch RowId
                // directly are not told of the change.
                NotifyPropertyChanged("PrimaryKey2Id");
            }
        }

        /// <summary>
        ///  Tag of the GLSplitTemplete.
        /// </summary>
        /// <returns> The Key-String of the tag</returns>
        [Display(Name = "Allocation", ResourceType = typeof(GLSplitAccountText))]
        public string Allocation
        {
            get
            {
                // A SplitRowId of 0 means no template is linked, and the getter then returns null
                // without any lookup.
                if (SplitRowId != 0)
                {
                    // Reading the property can write CompanyId: a 0 is replaced by the global
                    // company id before the template lookup, and that value stays on the record.
                    if (CompanyId == 0) CompanyId = Company.GetGlobalCompanyId();
                    // we force load of tag, as it can be big performance hit otherwise 
                    var a = (GLSplitTemplate)ClientHelper.GetRefForceLoad(CompanyId, typeof(GLSplitTemplate), SplitRowId);
                    if (a != null)
                        return a.KeyStr;
                    // If the template cannot be loaded, the id is shown as text, for example
                    // SplitRowId 17 gives "17". The setter's numeric fallback can read that text
                    // back.
                    return NumberConvert.ToString(SplitRowId);
                }
                return null;
            }
            set
            {
                if (CompanyId == 0) CompanyId = Company.GetGlobalCompanyId();
                // The setter resolves the typed text as a template key string, under the same
                // CompanyId rule as the getter.
                var split = (GLSplitTemplate)ClientHelper.GetRefForceLoad(CompanyId, typeof(GLSplitTemplate), value);
                if (split != null)
                {
                    // SplitRowId is kept from before SetMaster, so Allocation is announced only
                    // when the link really changes. Picking the template that is already linked
                    // raises no event.
                    var prev = SplitRowId;
                    SetMaster(split);
                    if (prev != SplitRowId)
                        NotifyPropertyChanged("Allocation");
                }
                else
                {
                    // When no template matches, a null leaves the line unchanged.
                    if (value == null)
                        return;
                    // Unmatched text is tried as a number, so "17" sets SplitRowId to 17, while a
                    // result of 0 keeps the old link. This path raises no PropertyChanged.
                    int i = (int)NumberConvert.ToInt(value);
                    if (i != 0)
                        this.SplitRowId = i;
                }
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "AllocAccount", ResourceType = typeof(GLSplitAccountText))]
        public string AllocAccount
        {
            get { return _AllocAccount; }
            set
            {
                _AllocAccount = value;
                NotifyPropertyChanged("AllocAccount");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLAccount))]
        [Display(Name = "OffsetAccount", ResourceType = typeof(GLSplitAccountText))]
        public string OffsetAccount
        {
            get { return _OffsetAccount; }
            set
            {
                _OffsetAccount = value;
                NotifyPropertyChanged("OffsetAccount");
            }
        }

        [Display(Name = "Pct", ResourceType = typeof(GLSplitAccountText))]
        public double Pct
        {
            get { return _Pct; }
            set
            {
                this._Pct = value;
                NotifyPropertyChanged("Pct");
            }
        }

        [Display(Name = "Amount", ResourceType = typeof(GLSplitAccountText))]
        public double Amount
        {
            get { return _Amount; }
            set
            {
                _Amount = value;
                NotifyPropertyChanged("Amount");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLTransType))]
        [Display(Name = "TransType", ResourceType = typeof(GLDailyJournalText))]
        public string TransType
        {
            get { return _TransType; }
            set
            {
                _TransType = value;
                NotifyPropertyChanged("TransType");
            }
        }

        [Display(Name = "Accrual", ResourceType = typeof(GLSplitAccountText))]
        public bool Accrual
        {
            get { return _Accrual; }
            set
            {
                _Accrual = value;
                NotifyPropertyChanged("Accrual");
            }
        }

        [AppEnum(EnumName = "SplitType"), Display(Name = "Model", ResourceType = typeof(GLSplitAccountText))]
        public string Model
        {
            // The enum text is picked by position: index 1 when _Accrual is true and index 0
            // otherwise. Setting Accrual therefore also changes what Model shows.
            get { return AppEnums.SplitType.ToString(_Accrual ? 1 : 0); }
            set
            {
                if (value == null)
                    return;
                // Only text at index 1 of SplitType turns accrual on. Any other text, including
                // text not in the enum, turns it off. Only "Model" is announced, even though
                // Accrual changes as well.
                var vt = (AppEnums.SplitType.IndexOf(value) == 1) ? true : false;
                if (vt != _Accrual)
                {
                    _Accrual = vt;
                    NotifyPropertyChanged("Model");
                }
            }
        }

        [Display(Name = "NumberOfAccruals", ResourceType = typeof(GLSplitAccountText))]
        public int Periods
        {
            get { return _Periods; }
            set
            {
                // The value passes through a byte cast, so only 0 to 255 are kept as given.
                _Periods = (byte)value;
                NotifyPropertyChanged("Periods");
            }
        }

        [AppEnum(EnumName = "AccrualInterval"), Display(Name = "EveryNthMonth", ResourceType = typeof(GLSplitAccountText))]
        public string EneryNthMonth
        {
            // The stored byte is the position of the interval in AppEnums.AccrualInterval, and the
            // getter turns that position back into its text.
            get { return AppEnums.AccrualInterval.ToString(_EneryNthMonth); }
            set
            {
                // A null leaves the interval unchanged. Any other text is stored as its IndexOf
                // position and announced under "EneryNthMonth".
                if (value == null)
                    return;
                _EneryNthMonth = (byte)AppEnums.AccrualInterval.IndexOf(value);
                NotifyPropertyChanged("EneryNthMonth");
            }
        }

        [Display(Name = "FirstDayInMonth", ResourceType = typeof(GLSplitAccountText))]
        public bool FirstDayInMonth
        {
            get { return _FirstDayInMonth; }
            set
            {
                _FirstDayInMonth = value;
                NotifyPropertyChanged("FirstDayInMonth");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType1))]
        public string AllocDimension1
        {
            get { return _AllocDim1; }
            set
            {
                this._AllocDim1 = value;
                NotifyPropertyChanged("AllocDimension1");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType2))]
        public string AllocDimension2
        {
            get { return _AllocDim2; }
            set
            {
                this._AllocDim2 = value;
                NotifyPropertyChanged("AllocDimension2");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType3))]
        public string AllocDimension3
        {
            get { return _AllocDim3; }
            set
            {
                this._AllocDim3 = value;
                NotifyPropertyChanged("AllocDimension3");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType4))]
        public string AllocDimension4
        {
            get { return _AllocDim4; }
            set
            {
                this._AllocDim4 = value;
                NotifyPropertyChanged("AllocDimension4");
            }
        }

        [ForeignKey(ForeignKeyTable = typeof(GLDimType5))]
        public string AllocDimension5
        {
            get { return _AllocDim5; }
            set
            {
                this._AllocDim5 = value;
                NotifyPropertyChanged("AllocDimension5");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each setter in the class stores its value first and then calls this method, so a handler
        /// always reads the new value. Nothing is raised when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [ClientTable(LabelKey = "Allocation")]
    public class GLSplitTemplateClient : GLSplitTemplate, INotifyPropertyChanged
    {
        [StringLength(40), Display(Name = "Name", ResourceType = typeof(GLReportTemplateText)), Key]
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Lines is a plain auto-property and raises no PropertyChanged, so a new collection set
        /// here is not announced to bindings.
        /// </summary>
        public IEnumerable<GLSplitLineClient> Lines { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Sorting class for use when checking for duplicate transactions.
    /// </summary>
    public class GLTransClientSort : System.Collections.IComparer
    {
        /// <summary>
        /// The order is ascending date, then first-in-year rows, then posting id, voucher, voucher
        /// line and account. Rows that match on every key compare as 0.
        /// </summary>
        public int Compare(Object _x, Object _y)
        {
            GLTransClient x = (GLTransClient)_x;
            GLTransClient y = (GLTransClient)_y;
            int res;

            /// Order by Date
            res = DateTime.Compare(x._Date, y._Date);
            if (res != 0)
                return res;
            /// Last In year to first, because if it has _BalanceVoucher
            /// we don't want to be able to add voucher before or same day
            /// and could result to delete true, but empty balance voucher
            if (x._FirstInYear != y._FirstInYear)
            {
                if (!x._FirstInYear)
                    return 1;
                else
                    return -1;
            }
            // order by PostedId
            res = (int)(x._JournalPostedId - y._JournalPostedId);
            if (res != 0)
                return res;
            // order by Voucher
            res = (int)(x._Voucher - y._Voucher);
            if (res != 0)
                return res;
            /// Order by Voucherline
            res = (int)(x._VoucherLine - y._VoucherLine);
            if (res != 0)
                return res;

            // The last tie-breaker is a culture-sensitive string comparison of account numbers, in
            // which a null account sorts before any non-null one.
            return string.Compare(x._Account, y._Account);
        }
    }

    public class GLTransPostedSort : System.Collections.IComparer
    {
        /// <summary>
        /// Rows are grouped by posting first: posted id, voucher and voucher line take priority.
        /// Date and account only break ties, and _FirstInYear is not considered.
        /// </summary>
        public int Compare(Object _x, Object _y)
        {
            GLTransClient x = (GLTransClient)_x;
            GLTransClient y = (GLTransClient)_y;
            int res;

            // order by PostedId
            res = (int)(x._JournalPostedId - y._JournalPostedId);
            if (res != 0)
                return res;
            // order by Voucher
            res = (int)(x._Voucher - y._Voucher);
            if (res != 0)
                return res;
            /// Order by Voucherline
            res = (int)(x._VoucherLine - y._VoucherLine);
            if (res != 0)
                return res;
            /// Order by Date
            res = DateTime.Compare(x._Date, y._Date);
            if (res != 0)
                return res;

            return string.Compare(x._Account, y._Account);
        }
    }

    public class GLTransDateSort : System.Collections.IComparer
    {
        /// <summary>
        /// The order is by date first, then posted id, voucher, voucher line and account. Unlike
        /// GLTransClientSort, it does not move first-in-year rows ahead on a shared date.
        /// </summary>
        public int Compare(Object _x, Object _y)
        {
            GLTransClient x = (GLTransClient)_x;
            GLTransClient y = (GLTransClient)_y;
            int res;

            /// Order by Date
            res = DateTime.Compare(x._Date, y._Date);
            if (res != 0)
                return res;

            // order by PostedId
            res = (int)(x._JournalPostedId - y._JournalPostedId);
            if (res != 0)
                return res;
            // order by Voucher
            res = (int)(x._Voucher - y._Voucher);
            if (res != 0)
                return res;
            /// Order by Voucherline
            res = (int)(x._VoucherLine - y._VoucherLine);
            if (res != 0)
                return res;


            // The comparison ends with account, the same culture-sensitive string comparison as in
            // the other two comparers, so all three break their final ties in one way.
            return string.Compare(x._Account, y._Account);
        }

    }
}
