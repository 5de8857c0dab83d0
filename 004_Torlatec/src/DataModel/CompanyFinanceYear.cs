/*
 * Describes one financial year of a company. It holds a date range, an opening voucher number and
 * series, two texts, a flags byte with the year's state and a current marker, and a 64-bit word
 * with a two-bit state for each of up to 24 monthly periods. Period numbers count months from
 * _FromDate, and the DateTime overloads turn a date into that number before reading or writing the
 * packed word. saveFields and loadFields stream the fields in the same order, and only version 2
 * is accepted.
 */
using System;
using Torlatec.Common;

namespace Torlatec.DataModel
{
    public class CompanyFinanceYear : TorlatecBaseEntity, TorlatecStreamableEntity
    {
        int _CompanyId;

        public DateTime _FromDate;
        public DateTime _ToDate;

        /// <summary>
        /// Bits 0–1 hold the year's FinancePeriodeState and bit 4 (0x10) the current-year marker;
        /// both setters leave all other bits unchanged.
        /// </summary>
        private byte _Flags;
        /// <summary>
        /// Uses two bits per period, with period n at bits 2n and 2n+1, so 24 periods fill the low
        /// 48 bits.
        /// </summary>
        private long _MonthStatus;
        public int _PrimoVoucher;

        public string _PrimoSerie;
        public string _BalanceText;
        public string _PLText;

        public bool _Current
        {
            get { return (_Flags & 0x10) != 0; }
            set { _Flags = (byte)((_Flags & 0xef) | (value ? 0x10 : 0)); }
        }

        public FinancePeriodeState _State
        {
            get { return (FinancePeriodeState)(_Flags & 3); }
            // Only the low two bits of the value are stored, and the mask 0xfc keeps the
            // current-year bit and any other flags.
            set { _Flags = (byte)((_Flags & 0xfc) | ((byte)value & 3)); }
        }

        /// <summary>
        /// Blocked covers state values 2 and 3, so a Closed year is also Blocked; Open is true only
        /// for value 1.
        /// </summary>
        public bool Blocked
        {
            get { return (_Flags & 3) >= 2; }
        }

        public bool Open
        {
            get { return (_Flags & 3) == 1; }
        }

        public bool Closed
        {
            get { return (_Flags & 3) == 3; }
        }

        /// <summary>
        /// For example, period 3 reads bits 6 and 7, so a status word of 0xC0 gives state 3. Period
        /// numbers of 24 or more return Closed without reading the word.
        /// </summary>
        private static FinancePeriodeState StateValue(long MonthStatus, int PeriodNo)
        {
            if (PeriodNo < 24)
                return (FinancePeriodeState)((MonthStatus >> (PeriodNo * 2)) & 3);

            return FinancePeriodeState.Closed;
        }

        public FinancePeriodeState PeriodStateGet(int PeriodNo)
        {
            return StateValue(_MonthStatus, PeriodNo);
        }

        /// <summary>
        /// Clears the period's two bits and ORs in the new state. State must be in 0–3 to stay
        /// inside its slot, and period numbers of 24 or more are ignored.
        /// </summary>
        public void PeriodStateSet(int PeriodNo, FinancePeriodeState State)
        {
            if (PeriodNo < 24)
                _MonthStatus = (_MonthStatus & ~((long)3 << (PeriodNo * 2))) | ((long)State << (PeriodNo * 2));
        }

        public void OpenAll()
        {
            SetAll(FinancePeriodeState.Open);
        }

        /// <summary>
        /// Shifts the same two-bit value in 24 times, so a state value of 1 gives 0x555555555555
        /// and leaves the top 16 bits zero.
        /// </summary>
        public void SetAll(FinancePeriodeState value)
        {
            long newstatus = 0;
            for (int i = 0; i < 24; i++)
                newstatus = ((newstatus << 2) + (int)value);
            _MonthStatus = newstatus;
        }

        public Type BaseEntityType()
        {
            return typeof(CompanyFinanceYear);
        }

        /// <summary>
        /// Two years are equal when they end on the same date, which matches GetHashCode; company
        /// and start date are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            var cf = obj as CompanyFinanceYear;
            if (cf != null)
                return _ToDate == cf._ToDate;
            return this == cf;
        }

        public override int GetHashCode()
        {
            return _ToDate.GetHashCode();
        }

        #region Unistream
        public int Version(int ClientAPIVersion)
        {
            return 2;
        }

        public int ClassId()
        {
            return 31;
        }

        public void saveFields(CustomWriter w, int SaveVersion)
        {
            Streaming.writeSmallDate(_FromDate, w);
            Streaming.writeSmallDate(_ToDate, w);
            w.write(_Flags);
            StreamingManager.writeNum(_MonthStatus, w);
            Streaming.writeNum(_PrimoVoucher, w);
            Streaming.writeString(_BalanceText, w);
            Streaming.writeString(_PLText, w);
            Streaming.writeString(_PrimoSerie, w);
        }

        public void loadFields(CustomReader r, int SavedWithVersion)
        {
            if (SavedWithVersion != 2)
                VersionException.Exit(this, SavedWithVersion);

            _CompanyId = r.CompanyId;

            // The read order mirrors saveFields exactly; changing one side alone would misalign
            // every field after it.
            _FromDate = Streaming.readSmallDate(r);
            _ToDate = Streaming.readSmallDate(r);
            _Flags = r.readByte();
            _MonthStatus = r.readNum();
            _PrimoVoucher = Streaming.readNum32Null(r);
            _BalanceText = Streaming.readString(r, _BalanceText, 40);
            _PLText = Streaming.readString(r, _PLText, 40);
            _PrimoSerie = Streaming.ReadKeyStr(r, typeof(NumberSerie));
        }
        #endregion

        public CompanyFinanceYear()
        {
        }

        #region Property Accessors
        public int CompanyId
        {
            get
            {
                return _CompanyId;
            }
            set
            {
                if (_CompanyId == 0)
                    _CompanyId = value;
            }
        }
        #endregion

        #region Periode

        public FinancePeriodeState PeriodStateGet(DateTime Date)
        {
            // Counts months from _FromDate and ignores days. A year starting in month 7 and a date
            // in month 2 of the following year give 12 + 2 − 7 = 7. Dates before the start, or 24
            // or more months after it, read as Closed.
            int PeriodNo = (Date.Year - _FromDate.Year) * 12 + Date.Month - _FromDate.Month;
            if (PeriodNo >= 0 && PeriodNo < 24)
                return PeriodStateGet(PeriodNo);
            return FinancePeriodeState.Closed;
        }

        public void PeriodStateSet(DateTime Date, FinancePeriodeState State)
        {
            int PeriodNo = (Date.Year - _FromDate.Year) * 12 + Date.Month - _FromDate.Month;
            if (PeriodNo >= 0 && PeriodNo < 24)
                PeriodStateSet(PeriodNo, State);
        }

        public DateTime PeriodeStart(int PeriodNo)
        {
            return _FromDate.AddMonths(PeriodNo);
        }

        /// <summary>
        /// The last day of period n is one day before period n+1 starts; with _FromDate on the
        /// first of a month, this is the last day of that month.
        /// </summary>
        public DateTime PeriodeEnd(int PeriodNo)
        {
            return _FromDate.AddMonths(PeriodNo + 1).AddDays(-1);
        }

        #endregion

        public int NumberOfPeriods
        {
            get
            {
                // Counts calendar months inclusively, so months 1 to 12 of one year give 0·12 + 12
                // − 1 + 1 = 12. A _ToDate that is not after _FromDate gives 0.
                if (_ToDate > _FromDate)
                    return (_ToDate.Year - _FromDate.Year) * 12 + _ToDate.Month - _FromDate.Month + 1;
                return 0;
            }
        }
    }
}
