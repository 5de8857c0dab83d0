/*
 * Exposes the fields of the claim record inherited from IOBSClaimTable as bindable public
 * properties, so a client grid or form can show and edit a claim and refresh as values change.
 * Each property reads and writes one underscore-prefixed backing field of the base class. On every
 * set it calls NotifyPropertyChanged with its own name as a string, which raises PropertyChanged
 * for any listeners. Labels come from the Display attribute on each property, either as a literal
 * string or, where ResourceType is given, through a static property of IOBSClaimTableText named by
 * nameof. No validation or conversion happens here: whatever a setter receives is stored as is.
 */
using System;

using Torlatec.Common;
using Torlatec.Common.Attributes;
using Torlatec.DataModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Torlatec.ClientTools.DataModel
{
	/// <summary>
	/// Inheriting from IOBSClaimTable supplies the backing fields, so an instance can be passed
	/// wherever the base record is expected while bound controls use these properties;
	/// INotifyPropertyChanged is what lets those controls pick up setter changes.
	/// </summary>
	public class IOBSClaimTableClient : IOBSClaimTable, INotifyPropertyChanged
	{
        /// <summary>
        /// Setters store first and notify second, so a listener reading the property inside its
        /// PropertyChanged handler already sees the new value. No setter compares old and new
        /// values, so assigning an equal value still raises the event.
        /// </summary>
        [Display(Name = "Gjalddagi")]
        public DateTime DueDate { get { return _DueDate; } set { _DueDate = value; NotifyPropertyChanged("DueDate"); } }
		/// <summary>
		/// A Display name without ResourceType is returned as the literal text, so these labels
		/// stay fixed whatever the client's language.
		/// </summary>
		[Display(Name = "Lykill")]
        public string Account { get { return _Account; } set { _Account = value; NotifyPropertyChanged("Account"); } }
        [Display(Name = "Kröfunúmer")]
        public string Claimant { get { return _Claimant; } set { _Claimant = value; NotifyPropertyChanged("Claimant"); } }
        [Display(Name = "Kenni greiðanda")]
        public string PayorId { get { return _PayorId; } set { _PayorId = value; NotifyPropertyChanged("PayorId"); } }
        [Display(Name = "Bunkanúmer")]
        public string BatchNumber { get { return _BatchNumber; } set { _BatchNumber = value; NotifyPropertyChanged("BatchNumber"); } }
        /// <summary>
        /// With ResourceType set, DisplayAttribute reads the public static property of
        /// IOBSClaimTableText whose name equals Name. Using nameof ties that key to an existing
        /// member, so renaming the member breaks the build instead of silently breaking the label
        /// lookup.
        /// </summary>
        [Display(Name = nameof(IOBSClaimTableText.CancellationDate), ResourceType = typeof(IOBSClaimTableText))]
        public DateTime CancellationDate { get { return _CancellationDate; } set { _CancellationDate = value; NotifyPropertyChanged("CancellationDate"); } }
        [Display(Name = "Kenni")]
        public string Identifier { get { return _Identifier; } set { _Identifier = value; NotifyPropertyChanged("Identifier"); } }
        /// <summary>
        /// Amounts are held as double, so sums and equality checks on them follow floating-point
        /// rounding rather than exact decimal arithmetic.
        /// </summary>
        [Display(Name = "Fjárhæð")]
        public double Amount { get { return _Amount; } set { _Amount = value; NotifyPropertyChanged("Amount"); } }
        [Display(Name = nameof(IOBSClaimTableText.Reference), ResourceType = typeof(IOBSClaimTableText))]
        public string Reference { get { return _Reference; } set { _Reference = value; NotifyPropertyChanged("Reference"); } }
        [Display(Name = "Eindagi")]
        public DateTime FinalDueDate { get { return _FinalDueDate; } set { _FinalDueDate = value; NotifyPropertyChanged("FinalDueDate"); } }
        [Display(Name = "Greiðslunúmer")]
        public string BillNumber { get { return _BillNumber; } set { _BillNumber = value; NotifyPropertyChanged("BillNumber"); } }
        [Display(Name = "Lykill viðskiptavinar")]
        public string CustomerNumber { get { return _CustomerNumber; } set { _CustomerNumber = value; NotifyPropertyChanged("CustomerNumber"); } }
        [Display(Name = "Seðilgjald (prentun)")]
        public double NoticeAndPaymentFeePrinting { get { return _NoticeAndPaymentFeePrinting; } set { _NoticeAndPaymentFeePrinting = value; NotifyPropertyChanged("NoticeAndPaymentFeePrinting"); } }
        [Display(Name = "Seðilgjald (pappírslaust)")]
        public double NoticeAndPaymentFeePaperless { get { return _NoticeAndPaymentFeePaperless; } set { _NoticeAndPaymentFeePaperless = value; NotifyPropertyChanged("NoticeAndPaymentFeePaperless"); } }
        /// <summary>
        /// The property name differs from its backing field _ReferenceDate, so searching for the
        /// field name will not find this property. The event still reports "ChargesReferenceDate",
        /// which is the name bindings use.
        /// </summary>
        [Display(Name = "Tilvísunardagur gjalda")]
        public DateTime ChargesReferenceDate { get { return this._ReferenceDate; } set { this._ReferenceDate = value; NotifyPropertyChanged("ChargesReferenceDate"); } }
        /// <summary>
        /// Day counts are short and amounts are double. The first and second default-charge pairs
        /// are separate fields, and nothing here enforces a range or an order between them, so a
        /// negative or out-of-sequence value is stored unchanged.
        /// </summary>
        [Display(Name = "Fyrra vanskilagjald dagar")]
        public short DefaultChargeFirstDays { get { return _DefaultChargeFirstDays; } set { _DefaultChargeFirstDays = value; NotifyPropertyChanged("DefaultChargeFirstDays"); } }
        [Display(Name = "Fyrra vanskilagjald fjárhæð")]
        public double DefaultChargeFirstAmount { get { return _DefaultChargeFirstAmount; } set { _DefaultChargeFirstAmount = value; NotifyPropertyChanged("DefaultChargeFirstAmount"); } }
        [Display(Name = "Seinna vanskilagjald dagar")]
        public short DefaultChargeSecondDays { get { return _DefaultChargeSecondDays; } set { _DefaultChargeSecondDays = value; NotifyPropertyChanged("DefaultChargeSecondDays"); } }
        [Display(Name = "Seinna vanskilagjald fjárhæð")]
        public double DefaultChargeSecondAmount { get { return _DefaultChargeSecondAmount; } set { _DefaultChargeSecondAmount = value; NotifyPropertyChanged("DefaultChargeSecondAmount"); } }
        [Display(Name = "Annar kostnaður")]
        public double OtherCost { get { return _OtherCost; } set { _OtherCost = value; NotifyPropertyChanged("OtherCost"); } }
        [Display(Name = "Annar kostnaður")]
        public double OtherDefaultCosts { get { return _OtherDefaultCosts; } set { _OtherDefaultCosts = value; NotifyPropertyChanged("OtherDefaultCosts"); } }
        /// <summary>
        /// The interest rule and the special code are free strings at this level, and their values
        /// are not checked when set.
        /// </summary>
        [Display(Name = "Dráttarvaxtaregla")]
        public string DefaultInterestRule { get { return _DefaultInterestRule; } set { _DefaultInterestRule = value; NotifyPropertyChanged("DefaultInterestRule"); } }
        [Display(Name = "Dráttarvaxtaprósenta")]
        public double DefaultInterestPercentage4 { get { return _DefaultInterestPercentage4; } set { _DefaultInterestPercentage4 = value; NotifyPropertyChanged("DefaultInterestPercentage4"); } }
        [Display(Name = nameof(IOBSClaimTableText.DefaultInterestSpecialCode), ResourceType = typeof(IOBSClaimTableText))]
        public string DefaultInterestSpecialCode { get { return _DefaultInterestSpecialCode; } set { _DefaultInterestSpecialCode = value; NotifyPropertyChanged("DefaultInterestSpecialCode"); } }
        /// <summary>
        /// All three currency fields are strings, including both rates. Any parsing into numbers
        /// happens outside these properties, and text that is not a valid rate is accepted here.
        /// </summary>
        [Display(Name = nameof(IOBSClaimTableText.CurrencyInfoReferenceRate), ResourceType = typeof(IOBSClaimTableText))]
        public string CurrencyInfoReferenceRate { get { return _CurrencyInfoReferenceRate; } set { _CurrencyInfoReferenceRate = value; NotifyPropertyChanged("CurrencyInfoReferenceRate"); } }
        [Display(Name = nameof(IOBSClaimTableText.CurrencyInfoCurrency), ResourceType = typeof(IOBSClaimTableText))]
        public string CurrencyInfoCurrency { get { return _CurrencyInfoCurrency; } set { _CurrencyInfoCurrency = value; NotifyPropertyChanged("CurrencyInfoCurrency"); } }
        [Display(Name = nameof(IOBSClaimTableText.CurrencyInfoPaymentRate), ResourceType = typeof(IOBSClaimTableText))]
        public string CurrencyInfoPaymentRate { get { return _CurrencyInfoPaymentRate; } set { _CurrencyInfoPaymentRate = value; NotifyPropertyChanged("CurrencyInfoPaymentRate"); } }
        [Display(Name = nameof(IOBSClaimTableText.DiscountReferenceDate), ResourceType = typeof(IOBSClaimTableText))]
        public DateTime DiscountReferenceDate { get { return _DiscountReferenceDate; } set { _DiscountReferenceDate = value; NotifyPropertyChanged("DiscountReferenceDate"); } }
        /// <summary>
        /// The two discount steps mirror the two default-charge steps: each is a short day count
        /// plus a double amount, again with no ordering enforced between first and second.
        /// </summary>
        [Display(Name = "Fyrri afsláttur dagar")]
        public short DiscountFirstDays { get { return _DiscountFirstDays; } set { _DiscountFirstDays = value; NotifyPropertyChanged("DiscountFirstDays"); } }
        [Display(Name = "Fyrri afsláttur fjárhæð")]
        public double DiscountFirstAmount { get { return _DiscountFirstAmount; } set { _DiscountFirstAmount = value; NotifyPropertyChanged("DiscountFirstAmount"); } }
        [Display(Name = "Seinni afsláttur dagar")]
        public short DiscountSecondDays { get { return _DiscountSecondDays; } set { _DiscountSecondDays = value; NotifyPropertyChanged("DiscountSecondDays"); } }
        [Display(Name = "Seinni afsláttur fjárhæð")]
        public double DiscountSecondAmount { get { return _DiscountSecondAmount; } set { _DiscountSecondAmount = value; NotifyPropertyChanged("DiscountSecondAmount"); } }
        /// <summary>
        /// Stored as a byte, so only values 0 to 255 fit. The parameters string is kept beside it,
        /// and no link between the two is checked.
        /// </summary>
        [Display(Name = nameof(IOBSClaimTableText.BillPresentmentSystemType), ResourceType = typeof(IOBSClaimTableText))]
        public byte BillPresentmentSystemType { get { return _BillPresentmentSystemType; } set { _BillPresentmentSystemType = value; NotifyPropertyChanged("BillPresentmentSystemType"); } }
        [Display(Name = nameof(IOBSClaimTableText.BillPresentmentSystemParameters), ResourceType = typeof(IOBSClaimTableText))]
        public string BillPresentmentSystemParameters { get { return _BillPresentmentSystemParameters; } set { _BillPresentmentSystemParameters = value; NotifyPropertyChanged("BillPresentmentSystemParameters"); } }
        /// <summary>
        /// The printing fields form two parallel address blocks, prefixed CA and PA. Each block has
        /// a name, two address lines, postal code, city, region and country, all labelled through
        /// IOBSClaimTableText.
        /// </summary>
        [Display(Name = nameof(IOBSClaimTableText.PrintingCAName), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCAName { get { return _PrintingCAName; } set { _PrintingCAName = value; NotifyPropertyChanged("PrintingCAName"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCAAddress1), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCAAddress1 { get { return _PrintingCAAddress1; } set { _PrintingCAAddress1 = value; NotifyPropertyChanged("PrintingCAAddress1"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCAAddress2), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCAAddress2 { get { return _PrintingCAAddress2; } set { _PrintingCAAddress2 = value; NotifyPropertyChanged("PrintingCAAddress2"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCAPostalCode), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCAPostalCode { get { return _PrintingCAPostalCode; } set { _PrintingCAPostalCode = value; NotifyPropertyChanged("PrintingCAPostalCode"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCACity), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCACity { get { return _PrintingCACity; } set { _PrintingCACity = value; NotifyPropertyChanged("PrintingCACity"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCARegion), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCARegion { get { return _PrintingCARegion; } set { _PrintingCARegion = value; NotifyPropertyChanged("PrintingCARegion"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCACountry), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCACountry { get { return _PrintingCACountry; } set { _PrintingCACountry = value; NotifyPropertyChanged("PrintingCACountry"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingPAName), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingPAName { get { return _PrintingPAName; } set { _PrintingPAName = value; NotifyPropertyChanged("PrintingPAName"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingPAAddress1), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingPAAddress1 { get { return _PrintingPAAddress1; } set { _PrintingPAAddress1 = value; NotifyPropertyChanged("PrintingPAAddress1"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingPAAddress2), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingPAAddress2 { get { return _PrintingPAAddress2; } set { _PrintingPAAddress2 = value; NotifyPropertyChanged("PrintingPAAddress2"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingPAPostalCode), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingPAPostalCode { get { return _PrintingPAPostalCode; } set { _PrintingPAPostalCode = value; NotifyPropertyChanged("PrintingPAPostalCode"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingPACity), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingPACity { get { return _PrintingPACity; } set { _PrintingPACity = value; NotifyPropertyChanged("PrintingPACity"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingPARegion), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingPARegion { get { return _PrintingPARegion; } set { _PrintingPARegion = value; NotifyPropertyChanged("PrintingPARegion"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingPACountry), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingPACountry { get { return _PrintingPACountry; } set { _PrintingPACountry = value; NotifyPropertyChanged("PrintingPACountry"); } }
        /// <summary>
        /// IR texts and amounts pair up by their number suffix, 1 with 1 and 2 with 2. Each half is
        /// set and notified separately, so between two sets a listener can see a text without its
        /// matching amount.
        /// </summary>
        [Display(Name = nameof(IOBSClaimTableText.PrintingIRText1), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingIRText1 { get { return _PrintingIRText1; } set { _PrintingIRText1 = value; NotifyPropertyChanged("PrintingIRText1"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingIRAmount1), ResourceType = typeof(IOBSClaimTableText))]
        public double PrintingIRAmount1 { get { return _PrintingIRAmount1; } set { _PrintingIRAmount1 = value; NotifyPropertyChanged("PrintingIRAmount1"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingIRText2), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingIRText2 { get { return _PrintingIRText2; } set { _PrintingIRText2 = value; NotifyPropertyChanged("PrintingIRText2"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingIRAmount2), ResourceType = typeof(IOBSClaimTableText))]
        public double PrintingIRAmount2 { get { return _PrintingIRAmount2; } set { _PrintingIRAmount2 = value; NotifyPropertyChanged("PrintingIRAmount2"); } }
        /// <summary>
        /// The five COM comment lines are independent strings; an empty or null entry is stored as
        /// given.
        /// </summary>
        [Display(Name = nameof(IOBSClaimTableText.PrintingCOMComment1), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCOMComment1 { get { return _PrintingCOMComment1; } set { _PrintingCOMComment1 = value; NotifyPropertyChanged("PrintingCOMComment1"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCOMComment2), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCOMComment2 { get { return _PrintingCOMComment2; } set { _PrintingCOMComment2 = value; NotifyPropertyChanged("PrintingCOMComment2"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCOMComment3), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCOMComment3 { get { return _PrintingCOMComment3; } set { _PrintingCOMComment3 = value; NotifyPropertyChanged("PrintingCOMComment3"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCOMComment4), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCOMComment4 { get { return _PrintingCOMComment4; } set { _PrintingCOMComment4 = value; NotifyPropertyChanged("PrintingCOMComment4"); } }
        [Display(Name = nameof(IOBSClaimTableText.PrintingCOMComment5), ResourceType = typeof(IOBSClaimTableText))]
        public string PrintingCOMComment5 { get { return _PrintingCOMComment5; } set { _PrintingCOMComment5 = value; NotifyPropertyChanged("PrintingCOMComment5"); } }
        /// <summary>
        /// Each flag is a plain bool, so it can never be null and a bound checkbox has no third
        /// state.
        /// </summary>
        [Display(Name = "Afsláttur framyfir tilvísunardag")]
        public bool DiscountIsPostRefDate { get { return _DiscountIsPostRefDate; } set { _DiscountIsPostRefDate = value; NotifyPropertyChanged("DiscountIsPostRefDate"); } }
        [Display(Name = "Innborganir heimilar")]
        public bool IsPartialPaymentAllowed { get { return _IsPartialPaymentAllowed; } set { _IsPartialPaymentAllowed = value; NotifyPropertyChanged("IsPartialPaymentAllowed"); } }
        [Display(Name = "Greiða alla gjalddaga")]
        public bool PermitOutOfSequencePayment { get { return _PermitOutOfSequencePayment; } set { _PermitOutOfSequencePayment = value; NotifyPropertyChanged("PermitOutOfSequencePayment"); } }
        /// <summary>
        /// This is null until a listener subscribes. Data-binding frameworks attach here through
        /// the INotifyPropertyChanged interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This is public, so code outside the setters can raise the event for a given name, for
        /// example a subclass after writing a base field directly. The name must match a property
        /// exactly for a binding to refresh, and the setters pass literal strings rather than
        /// nameof, so renaming a property means updating its string too.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            // Skipping the call when nobody has subscribed keeps setters usable on objects that
            // are never bound, where invoking a null delegate would throw NullReferenceException.
            if (PropertyChanged != null)
            {
                // The sender is this instance and the arguments carry only the property name, so
                // handlers must read the new value back from the property.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
