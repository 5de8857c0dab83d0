using System;
using Torlatec.ClientTools.Util;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.ClientTools;

#if !SILVERLIGHT
using System.ComponentModel.DataAnnotations;
#endif
namespace Torlatec.ClientTools.DataModel
{
    public class VatReportLine
    {
        public GLAccount Account;
        public string AccountNumber;
        public string Text;
        public GLVat Vat;
        public DateTime FromDate;
        public double AmountWithVat, AmountWithout, _BaseVAT, _PostedVAT, _CalculatedVAT, _Rate;

        public int Order;
        public byte AccountIsVat, VatType;
        public bool isvatotal;
        public byte IsOffsetAccount;
        public byte _VatOperation;
        public string vatOperation;

        public string BaseVatText;
        public GLVatType VatOpr;
        public string helptext;

        public void CalcRate(bool RoundTo100)
        {
            _Rate = Vat.VatPct1(FromDate);
            var pct2 = Vat.VatPct2(FromDate);
            if (pct2 != 0)
            {
                var vatamount2 = Vat.VatAmount2(AmountWithVat, FromDate, RoundTo100, GLVatCalculationMethod.Netto);
                if (Vat._Rate2PartOfBrutto)
                {
                    _CalculatedVAT += vatamount2;
                    _Rate += pct2;
                }
                else if (Vat._Account == Vat._OffsetAccountRate2)
                {
                    _CalculatedVAT -= vatamount2;
                    _Rate -= pct2;
                }
            }
        }

        [Display(Name="AccName", ResourceType = typeof(VatReportText))]
        public string AccName
        {
            get
            {
                if (Text != null)
                    return Text;
                if (Order == -1)
                {
                    string t = (VatType == 0) ? Localization.lookup("AccountTypeSalesTaxPayable") : Localization.lookup("AccountTypeSalesTaxReceive");
                    if (AccountIsVat == 1)
                    {
                        if (IsOffsetAccount == 1)
                            return Localization.lookup("Accounts") + " : " + Localization.lookup("SalesTaxOffset") + " (" + t + ")";
                        else
                            return Localization.lookup("Accounts") + " : " + t;
                    }
                    return Localization.lookup("AccountsWithVAT") + " : " + t;
                }
                if (Order == 0)
                {
                    if (Account._Vat != null)
                        return AccountNumber + " - " + Account._Name + " (" + Account._Vat + ")";
                    else
                        return AccountNumber + " - " + Account._Name;
                }
                if (Order == 1)
                    return Localization.lookup("Total");
                return null;
            }
        }

        [Display(Name = "Accumulated", ResourceType = typeof(VatReportText))]
        public double Accumulated
        {
            get
            {
                if ((Order == 0 || Order == 1) && AmountWithVat != 0)
                    return AmountWithVat;
                return 0;
            }
        }

        [Display(Name = "WithoutVAT", ResourceType = typeof(VatReportText))]
        public double WithoutVAT
        {
            get
            {
                if ((Order == 0 || Order == 1) && AmountWithout != 0)
                    return AmountWithout;
                return 0;
            }
        }

        [Display(Name = "Vat", ResourceType = typeof(GLTableText))]
        public string VatCode
        {
            get
            {
                if (Vat == null)
                    return null;
                return Vat._Vat;
            }
        }

        [Display(Name = "VatOperation", ResourceType = typeof(VatReportText))]
        public string VatOperation
        {
            get { return vatOperation; }
        }

        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:N3}")]
        [Price(Mask = "0.0##")]
        [Display(Name = "Rate", ResourceType = typeof(GLVatText))]
        public double Rate
        {
            get { return _Rate; }
        }

        [Display(Name ="PostedVAT", ResourceType = typeof(VatReportText))]
        public double PostedVAT
        {
            get { return _PostedVAT; }
        }

        [Display(Name="CalculatedVAT", ResourceType = typeof(VatReportText))]
        public double CalculatedVAT
        {
            get
            {
                if ((AccountIsVat != 0) || (Vat == null && Order != 1))
                    return 0.0;
                return _CalculatedVAT;
            }
        }
    }
}
