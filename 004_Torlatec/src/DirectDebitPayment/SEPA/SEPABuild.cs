/*
 * Turns a group header and a list of payment batches into one ISO 20022 customer direct debit
 * initiation XML string. GenerateFile is the entry point: it builds the group header from GrpHdr,
 * then GeneratePmtInftList turns each PmtInf into a payment instruction, and
 * GenerateDrctDbtTxInfList turns each of that batch's transactions into a transaction entry. The
 * Generate helpers build the nested serializable objects and are composed bottom-up. The three
 * fields are set once by the constructor and only read afterwards, so GenerateFile can be called
 * repeatedly with the same input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Torlatec.DirectDebitPayment.SEPA
{
    internal class SEPABuild
    {
        private GrpHdr GrpHdr;
        private List<PmtInf> PmtInfList;
        private System.Text.Encoding EncodingFormat;

        /// <summary>
        /// Stores the references it is given without copying them, so later changes to the list or
        /// header objects show up in the next GenerateFile call.
        /// </summary>
        public SEPABuild(GrpHdr _Header, List<PmtInf> _PmtInfList, System.Text.Encoding _EncodingFormat)
        {
            this.GrpHdr = _Header;
            PmtInfList = _PmtInfList;
            EncodingFormat = _EncodingFormat;
        }

        /// <summary>
        /// Builds the whole object tree first and serializes it only at the end, so no partial XML
        /// can result from an exception thrown while the tree is being built.
        /// </summary>
        public string GenerateFile()
        {
            var des = new Document_EPC();

            var xmldoc = new CustomerDirectDebitInitiationV02();
            des.CstmrDrctDbtInitn = xmldoc;
            xmldoc.GrpHdr = GenerateHeader();
            var paym = GeneratePmtInftList();
            xmldoc.PmtInf = paym.ToArray();
            var ser = new XmlSerializer(des.GetType());

            // The writer is built with EncodingFormat, so the encoding it reports comes from the
            // caller rather than being fixed here. The result is still a .NET string, so the bytes
            // are only produced when the caller writes it out.
            using(var sww = new Utf8StringWriter(EncodingFormat))
            {
                using (XmlWriter writer = XmlWriter.Create(sww))
                {
                    ser.Serialize(sww, des);
                }
                // Read before the using block disposes the writer, after Serialize has written the
                // complete document into it.
                return sww.ToString();
            }
        }


        /// <summary>
        /// Produces one payment instruction per PmtInf, in list order. An empty PmtInfList gives an
        /// empty PmtInf array.
        /// </summary>
        public List<PaymentInstructionInformation4> GeneratePmtInftList()
        {
            List<PaymentInstructionInformation4> _PaymentIInstructionInformation4List = new List<PaymentInstructionInformation4>();
            
            foreach (var _PmtInf in PmtInfList)
            {
                // The transactions are built first and turned into an array, because the array
                // feeds both DrctDbtTxInf and the NbOfTxs count below.
                var DirectDebitTransactionInformation = GenerateDrctDbtTxInfList(_PmtInf).ToArray();

                // The charge bearer is fixed to SLEV, and its Specified flag is forced true, so it
                // is always written. CtrlSum is copied as given and is not recomputed from the
                // transaction amounts. NbOfTxs is counted from the transactions actually built, so
                // three DrctDbtTxInf entries give "3". When NbOfTxsSpecified is false it is left
                // null, and XmlSerializer leaves the element out.
                var PaymentInstructionInformation = new PaymentInstructionInformation4()
                {
                    BtchBookg = _PmtInf.BtchBookg,
                    BtchBookgSpecified = _PmtInf.BtchBookgSpecified,
                    Cdtr = GenerateCdtr(_PmtInf),
                    CdtrAcct = GenerateCdtrAcct(_PmtInf),
                    CdtrAgt = GenerateCdtrAgt(_PmtInf.CdtrAgtBIC, _PmtInf.PmtInfId),
                    CdtrSchmeId = GenerateCdtrSchmeId(_PmtInf),
                    ChrgBr = ChargeBearerType1Code.SLEV,
                    ChrgBrSpecified = true,
                    CtrlSum = _PmtInf.CtrlSum,
                    CtrlSumSpecified = _PmtInf.CtrlSumSpecified,
                    DrctDbtTxInf = DirectDebitTransactionInformation,
                    NbOfTxs = _PmtInf.NbOfTxsSpecified ? DirectDebitTransactionInformation.Length.ToString() : null,
                    PmtInfId = _PmtInf.PmtInfId,
                    PmtMtd = _PmtInf.PmtMtd,
                    PmtTpInf = GeneratePmtTpInf(_PmtInf),
                    ReqdColltnDt = _PmtInf.ReqdColltnDt,
                };
                _PaymentIInstructionInformation4List.Add(PaymentInstructionInformation);
            }
            return _PaymentIInstructionInformation4List;
        }

        /// <summary>
        /// Builds one transaction entry per DrctDbtTxInf, in order. An empty list gives an empty
        /// array and a count of "0". A null list throws when the foreach starts.
        /// </summary>
        public List<DirectDebitTransactionInformation9> GenerateDrctDbtTxInfList(PmtInf pmtInf)
        {
            List<DirectDebitTransactionInformation9> _DirectDebitTransactionInformation9List = new List<DirectDebitTransactionInformation9>();
            foreach (var _DrctDbtTxInf in pmtInf.DrctDbtTxInfList)
            {

                var DirectDebitTransactionInformation = new DirectDebitTransactionInformation9()
                {
                    Dbtr = GenerateDbtr(_DrctDbtTxInf),
                    DbtrAcct = GenerateDbtrAcct(_DrctDbtTxInf),
                    DbtrAgt = GenerateDbtrAgt(_DrctDbtTxInf.BIC, ""),
                    DrctDbtTx = GenerateDrctDbtTx(_DrctDbtTxInf),
                    InstdAmt = GenerateInstdAmt(_DrctDbtTxInf),
                    PmtId = GeneratePmtId(_DrctDbtTxInf),
                    RmtInf = GenerateRmtInf(_DrctDbtTxInf)
                };
                _DirectDebitTransactionInformation9List.Add(DirectDebitTransactionInformation);
            } 
            return _DirectDebitTransactionInformation9List;
        }

        /// <summary>
        /// Wraps only the mandate information; no other DirectDebitTransaction6 members are set.
        /// </summary>
        public DirectDebitTransaction6 GenerateDrctDbtTx(DrctDbtTxInf txInf)
        {
            var DirectDebitTransaction = new DirectDebitTransaction6()
            {
                MndtRltdInf = GenerateMndtRltdInf(txInf)
            };
            return DirectDebitTransaction;
        }

        /// <summary>
        /// DtOfSgntrSpecified is forced true, so the signature date is written whatever value txInf
        /// carries.
        /// </summary>
        public MandateRelatedInformation6 GenerateMndtRltdInf(DrctDbtTxInf txInf)
            {
                var MandateRelatedInformation = new MandateRelatedInformation6()
                {
                    DtOfSgntr = txInf.DtOfSgntr,
                    DtOfSgntrSpecified = true,
                    MndtId = txInf.MndtId
                };
                return MandateRelatedInformation;
            }

        /// <summary>
        /// Combines the three Orgnl helpers into a single amendment details object.
        /// </summary>
        public AmendmentInformationDetails6 GenerateAmdmntInfDtls()
            {
                var AmendmentInformationDetails = new AmendmentInformationDetails6()
                {
                    OrgnlCdtrSchmeId = GenerateOrgnlCdtrSchmeId(),
                    OrgnlDbtrAcct = GenerateOrgnlDbtrAcct(),
                    OrgnlDbtrAgt = GenerateOrgnlDbtrAgtt("", ""),
                    OrgnlMndtId = "",
                };

                return AmendmentInformationDetails;
            }

        public PartyIdentification32 GenerateOrgnlCdtrSchmeId()
            {
                var OrgnlCdtrSchmeId = new PartyIdentification32()
                {
                };
                return OrgnlCdtrSchmeId;
            }

        public CashAccount16 GenerateOrgnlDbtrAcct()
            {
                var OrgnlDbtrAcct = new CashAccount16()
                {
                    Ccy = "",
                    Id = GenerateAccountIdentification(""),
                };
                return OrgnlDbtrAcct;
            }

        public BranchAndFinancialInstitutionIdentification4 GenerateOrgnlDbtrAgtt(string BIC, string ID)
            {
                var OrgnlDbtrAgtt = new BranchAndFinancialInstitutionIdentification4()
                {
                    FinInstnId = GenerateFinInstnId(BIC, ID),
                };
                return OrgnlDbtrAgtt;
            }

        /// <summary>
        /// SeqTpSpecified is forced true, so the sequence type from pmtInf is always written.
        /// </summary>
        public PaymentTypeInformation20 GeneratePmtTpInf(PmtInf pmtInf)
        {
            var PmtTpInf = new PaymentTypeInformation20()
            {
                LclInstrm = GenerateLclInstrm(pmtInf),
                SeqTp = pmtInf.SeqTp,
                SeqTpSpecified = true,
                SvcLvl = GenerateSvcLvl(pmtInf)
            };
            return PmtTpInf;
        }
        
        /// <summary>
        /// ItemElementName selects Prtry as the element the choice serializes under.
        /// </summary>
        public CategoryPurpose1Choice GenerateCtgyPurp()
            {
                var CtgyPurp = new CategoryPurpose1Choice()
                {
                    Item = "",
                    ItemElementName = ItemChoiceType2.Prtry

                };
                return CtgyPurp;
            }

        /// <summary>
        /// The choice is filled directly from LclInstrmCD. No element-name selector is set here,
        /// unlike in GenerateCtgyPurp.
        /// </summary>
        public LocalInstrument2Choice GenerateLclInstrm(PmtInf pmtInf)
        {
            var LclInstrm = new LocalInstrument2Choice()
            {
                Item = pmtInf.LclInstrmCD
            };
            return LclInstrm;
        }
        /// <summary>
        /// The choice is filled directly from SvcLvlCD, in the same way as the local instrument.
        /// </summary>
        public ServiceLevel8Choice GenerateSvcLvl(PmtInf pmtInf)
        {
            var SvcLvl = new ServiceLevel8Choice()
            {
                Item = pmtInf.SvcLvlCD
            };
            return SvcLvl;
        }

        /// <summary>
        /// Currency and amount are copied unchanged, with no rounding or range check.
        /// </summary>
        public ActiveOrHistoricCurrencyAndAmount GenerateInstdAmt(DrctDbtTxInf txInf)
        {
            var InstdAmt = new ActiveOrHistoricCurrencyAndAmount()
            {
                Ccy = txInf.Ccy,
                Value = txInf.InstdAmt
            };
            return InstdAmt;
        }

        /// <summary>
        /// Only the end-to-end identifier is set.
        /// </summary>
        public PaymentIdentification1 GeneratePmtId(DrctDbtTxInf inf)
        {
            var PmtId = new PaymentIdentification1()
            {
                EndToEndId = inf.EndToEndId,
            };
            return PmtId;
        }
        public Purpose2Choice GeneratePurp()
        {
            var Purp = new Purpose2Choice()
            {
                Item = ""
            };
            return Purp;
        }

        /// <summary>
        /// The unstructured remittance text is passed through as stored on the transaction.
        /// </summary>
        public RemittanceInformation5 GenerateRmtInf(DrctDbtTxInf txInf)
            {
                var RmtInf = new RemittanceInformation5()
                {
                    Ustrd = txInf.Ustrd
                };
                return RmtInf;
            }

        /// <summary>
        /// GenerateFinInstnId only uses the BIC, so the ID argument (the PmtInfId at the call site)
        /// does not reach the output.
        /// </summary>
        public BranchAndFinancialInstitutionIdentification4 GenerateCdtrAgt(string BIC, string ID)
            {
                var CdtrAgt = new BranchAndFinancialInstitutionIdentification4()
                {
                    FinInstnId = GenerateFinInstnId(BIC, ID),
                };
                return CdtrAgt;
            }

        /// <summary>
        /// Builds the same structure as GenerateCdtrAgt, so here too only the BIC appears in the
        /// output.
        /// </summary>
        public BranchAndFinancialInstitutionIdentification4 GenerateDbtrAgt(string BIC, string ID)
            {
                var DbtrAgt = new BranchAndFinancialInstitutionIdentification4()
                {
                    FinInstnId = GenerateFinInstnId(BIC, ID),
                };
                return DbtrAgt;
            }

        /// <summary>
        /// Only the BIC is written into the institution identification.
        /// </summary>
        public  FinancialInstitutionIdentification7 GenerateFinInstnId(string BIC, string ID)
        {
            var FinInstnId = new FinancialInstitutionIdentification7()
            {
                BIC = BIC
            };
            return FinInstnId;
        }

        /// <summary>
        /// Wraps a single identifier string in a generic financial identification.
        /// </summary>
        public GenericFinancialIdentification1 GenerateOthr(string id)
        {
            var Othr = new GenericFinancialIdentification1()
            {
                Id = id
            };
            return Othr;
        }
        /// <summary>
        /// Only the account identifier is set, taken from CdtrAcctIBAN. No account currency is
        /// written.
        /// </summary>
        public CashAccount16 GenerateCdtrAcct(PmtInf _pmtInf)
        {
            var CdtrAcct = new CashAccount16()
            {
                Id = GenerateAccountIdentification(_pmtInf.CdtrAcctIBAN)
            };
            return CdtrAcct;
        }

        /// <summary>
        /// Only the account identifier is set, taken from DbtrAcctIBAN.
        /// </summary>
        public CashAccount16 GenerateDbtrAcct(DrctDbtTxInf txInf)
            {
                var DbtrAcct = new CashAccount16()
                {
                    Id = GenerateAccountIdentification(txInf.DbtrAcctIBAN),
                };
                return DbtrAcct;
            }

        /// <summary>
        /// Shared by the creditor, debtor and original-debtor account builders. It puts the string
        /// straight into the choice's Item.
        /// </summary>
        public  AccountIdentification4Choice GenerateAccountIdentification(string item )
        {
            var Id = new AccountIdentification4Choice()
            {
                Item = item,
            };
            return Id;
        }

        /// <summary>
        /// Fields are copied from the GrpHdr input. NbOfTxs and CtrlSum are taken as given, unlike
        /// the per-batch NbOfTxs, which is counted.
        /// </summary>
        public GroupHeader39 GenerateHeader()
        {
            GroupHeader39 header = new GroupHeader39();
            {
                header.CreDtTm = this.GrpHdr.CreDtTm;
                header.CtrlSum = this.GrpHdr.CtrlSum;
                header.CtrlSumSpecified = this.GrpHdr.CtrlSumSpecified;
                header.InitgPty = GenerateInitgPty();
                header.MsgId = this.GrpHdr.MsgId;
                header.NbOfTxs = this.GrpHdr.NbOfTxs;
            };
            return header;
        }

        /// <summary>
        /// The initiating party always gets its name. An address is added only when both AdrLine
        /// and Ctry are non-null, and an identification only when both SchmeNmCd and OthrId are
        /// non-null.
        /// </summary>
        public PartyIdentification32 GenerateInitgPty()
        {
            var Party = new PartyIdentification32();
            Party.Nm = this.GrpHdr.Nm;
            if (this.GrpHdr.AdrLine != null && this.GrpHdr.Ctry != null)
            {
                Party.PstlAdr = GeneratePostalAddress(this.GrpHdr.AdrLine, this.GrpHdr.Ctry);
            }
            if (this.GrpHdr.SchmeNmCd != null && this.GrpHdr.OthrId != null)
            {
                Party.Id = GenerateHeaderId();
            }
            return Party;
        }

        /// <summary>
        /// Unlike GenerateInitgPty, the address is omitted only when both parts are null. If
        /// CdtrAdrLine is null but CdtrCtry is set, PstlAdr is still created, carrying only the
        /// country.
        /// </summary>
        public PartyIdentification32 GenerateCdtr(PmtInf _pmtInf)
        {
            PartyIdentification32 Party = null;
            if (_pmtInf.CdtrAdrLine == null && _pmtInf.CdtrCtry == null)
            {
                Party = new PartyIdentification32()
                {
                    Nm = _pmtInf.CdtrNm,
                };
            } else
            {
                Party = new PartyIdentification32()
                {
                    Nm = _pmtInf.CdtrNm,
                    PstlAdr = GeneratePostalAddress(_pmtInf.CdtrAdrLine, _pmtInf.CdtrCtry),
                };
            }
            return Party;
        }

        public PartyIdentification32 GenerateCdtrSchmeId(PmtInf pmtInf)
        {
            var Party = new PartyIdentification32()
            {
                Id = GenerateId(pmtInf),
            };
            return Party;
        }

        public PartyIdentification32 GenerateUltmtCdtr()
        {
            var Party = new PartyIdentification32()
            {

            };
            return Party;
        }

        public PartyIdentification32 GenerateUltmtDbtr()
        {
            var Party = new PartyIdentification32()
            {

            };
            return Party;
        }

        /// <summary>
        /// Follows the same rule as GenerateCdtr: the address is left out only when both
        /// DbtrAdrLine and DbtrCtry are null, otherwise PstlAdr is built with whichever parts
        /// exist.
        /// </summary>
        public  PartyIdentification32 GenerateDbtr(DrctDbtTxInf txInf)
        {
            PartyIdentification32 Party = null;
            if (txInf.DbtrAdrLine == null && txInf.DbtrCtry == null)
            {
                Party = new PartyIdentification32()
                {
                    Nm = txInf.DbtrNm,
                };
            }
            else
            {
                Party = new PartyIdentification32()
                {
                    Nm = txInf.DbtrNm,
                    PstlAdr = GeneratePostalAddress(txInf.DbtrAdrLine, txInf.DbtrCtry),
                };
            }
            return Party;
        }

        /// <summary>
        /// The address-line array reference is assigned as is, so the PostalAddress6 and the
        /// caller's input share the same array instance.
        /// </summary>
        public PostalAddress6 GeneratePostalAddress(string[] AddressLines, string Ctry)
        {
            var PstlAdr = new PostalAddress6()
            {
                AdrLine = AddressLines,
                Ctry = Ctry,
            };
            return PstlAdr;
        }

        /// <summary>
        /// Builds an organisation identification with exactly one Othr entry, taken from SchmeNmCd
        /// and OthrId. GenerateInitgPty calls it only when both are non-null. No ItemElementName is
        /// set on the scheme name here, unlike in GenerateId.
        /// </summary>
        public Party6Choice GenerateHeaderId()
        {
            var OrganisationIdentification = new OrganisationIdentification4();
            var othrList = new List<GenericOrganisationIdentification1>();
            {
                var Othr = new GenericOrganisationIdentification1();
                {
                    var SchmeNm = new OrganisationIdentificationSchemeName1Choice();
                    SchmeNm.Item = this.GrpHdr.SchmeNmCd;
                    Othr.SchmeNm = SchmeNm;
                    Othr.Id = this.GrpHdr.OthrId;
                };
                othrList.Add(Othr);
            }
            OrganisationIdentification.Othr = othrList.ToArray();
            var InitgPty = new Party6Choice()
            {
                Item = OrganisationIdentification
            };

            return InitgPty;
        }

        /// <summary>
        /// Represents the creditor scheme identifier as a person identification with exactly one
        /// Othr entry. Its scheme name is marked Prtry through ItemElementName and is filled from
        /// CdtrSchmeIdPrtry. Neither value is null-checked here.
        /// </summary>
        public Party6Choice GenerateId(PmtInf pmtInf)
        {
            var PersonIdentification = new PersonIdentification5();
            var othrList = new List<GenericPersonIdentification1>();
            {
                var Othr = new GenericPersonIdentification1();
                {
                    var SchmeNm = new PersonIdentificationSchemeName1Choice();
                    SchmeNm.Item = pmtInf.CdtrSchmeIdPrtry;
                    SchmeNm.ItemElementName = ItemChoiceType1.Prtry;
                    Othr.SchmeNm = SchmeNm;
                    Othr.Id = pmtInf.CdtrSchmeId;
                };
                othrList.Add(Othr);
            }
            PersonIdentification.Othr = othrList.ToArray();
            var Cdtr = new Party6Choice()
            {
                Item = PersonIdentification
            };

            return Cdtr;
        }

    }
}
