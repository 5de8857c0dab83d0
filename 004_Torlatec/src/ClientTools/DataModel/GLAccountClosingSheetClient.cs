/*
 * Holds closing-sheet amounts for an account as whole hundredths in long fields and shows them as
 * doubles divided by 100. A reconciled flag is derived by comparing the inherited _Reconciled date
 * with ReconciledDate, and clearing the flag can restore the date it replaced. The setters return
 * early when the value is unchanged and raise change notifications only after a real change.
 * StandardGLAccountClient exposes a standard account's key, name and type text as read-only
 * properties.
 */
using System;
using Torlatec.Common;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class GLAccountClosingSheetClient : GLAccountClient
    {
        /// <summary>
        /// Amounts are stored as hundredths, so _Change = 12345 reads as 123.45 through Change.
        /// </summary>
        public long _TmpChange, _Change, _NewBalance, _OrgBalance, _LastPeriod;
        public DateTime ReconciledDate;
        public DateTime oldReconciledDate;

        public IEnumerable<GLClosingSheetLineClient> Lines { get; set; }
        /// <summary>
        /// _NewBalance and _TmpChange are not checked, so a row counts as empty whenever change,
        /// opening balance and last period are all zero.
        /// </summary>
        public bool IsEmpty { get { return _Change == 0 && _OrgBalance == 0 && _LastPeriod == 0; } }

        [Display(Name = "ThisYear", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public double OrgBalance { get { return (double)_OrgBalance / 100; } }

        [Display(Name = "Change", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public double Change { get { return (double)_Change / 100; } }

        [Display(Name = "NewBalance", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public double NewBalance { get { return (double)_NewBalance / 100; } }

        [Display(Name = "LastPeriod", ResourceType = typeof(GLTableText))]
        [NoSQL]
        public double LastPeriod { get { return (double)_LastPeriod / 100; } }

        /// <summary>
        /// Keeps the balance derived from change plus opening balance, e.g. _OrgBalance 10000 and
        /// val 2500 give _NewBalance 12500, shown as 125.00. The early return also skips that
        /// recalculation, even if _OrgBalance changed since the last call.
        /// </summary>
        public void setChangeAndNewBalance(long val)
        {
            if (_Change == val)
                return;
            _Change = val;
            _NewBalance = val + _OrgBalance;
            NotifyPropertyChanged("Change");
            NotifyPropertyChanged("NewBalance");
        }

        /// <summary>
        /// Unlike setChangeAndNewBalance, this leaves _NewBalance as it is, so the caller must keep
        /// the two consistent.
        /// </summary>
        public void setChange(long val)
        {
            if (_Change == val)
                return;
            _Change = val;
            NotifyPropertyChanged("Change");
        }

        public void setNewBalance(long val)
        {
            if (_NewBalance == val)
                return;
            _NewBalance = val;
            NotifyPropertyChanged("NewBalance");
        }

        [Display(Name = "IsReconciled", ResourceType = typeof(GLTableText))]
        public bool IsReconciled
        {
            // Any stored date on or after ReconciledDate counts as reconciled, not only an exact
            // match.
            get { return _Reconciled >= ReconciledDate; }
            set
            {
                // Setting true remembers the date being replaced in oldReconciledDate, so a later
                // false can put it back.
                if (value)
                {
                    if (_Reconciled != ReconciledDate)
                    {
                        oldReconciledDate = _Reconciled;
                        _Reconciled = ReconciledDate;
                    }
                }
                else
                {
                    // Clearing only acts when the stored date equals ReconciledDate. A later date
                    // is left as is, and IsReconciled then still reads true.
                    if (_Reconciled == ReconciledDate)
                    {
                        // If nothing different was remembered, the date falls back to new
                        // DateTime(0), which equals DateTime.MinValue.
                        if (_Reconciled != oldReconciledDate)
                            _Reconciled = oldReconciledDate;
                        else
                            _Reconciled = new DateTime(0);
                    }
                }

                // Raised on every set, including when no field changed.
                NotifyPropertyChanged("IsReconciled");
            }
        }
    }

    public class StandardGLAccountClient : Torlatec.API.GeneralLedger.StandardGLAccount
    {
        [StringLength(20), Display(Name = "Account", ResourceType = typeof(GLTableText)), Key]
        public string Account { get { return _Account; } }
        [StringLength(50), Display(Name = "Name", ResourceType = typeof(GLTableText))]
        public string Name { get { return _Name; } }
        [AppEnum(EnumName = "GLAccountTypes"), Display(Name = "AccountType", ResourceType = typeof(GLTableText)), Required]
        public string AccountType { get { return AppEnums.GLAccountTypes.ToString((int)_AccountType); } }
    }
}
