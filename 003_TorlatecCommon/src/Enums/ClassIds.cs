namespace Torlatec.Common
{
    /// <summary>
    /// Class ids of the open and posted debtor and creditor transactions.
    /// </summary>
    public enum CompanyEntityType
    {
        DebtorTransHist = 500,
        CreditorTransHist = 501,
        DebtorTransOpen = 502,
        CreditorTransOpen = 503,
    }

    /// <summary>
    /// Class ids of the invoice classes; each invoice type binds to one of them.
    /// </summary>
    public enum CLBinding
    {
        Debtor = 510,
        Creditor = 511,
        DebtorRetail = 512,
    }

    /// <summary>
    /// Class ids of the entities shared by all companies.
    /// </summary>
    public enum UCEntities
    {
        ProdCompany = 600,
        ProdSupplier,
        ProdItemGroup,
        ProdCatalog,
        ProdDiscountGroup,
        ProdItem,
        ProdPrice,
        IndustryCode,
        EEException,
        ScanEmailRejected,
    }

    /// <summary>
    /// Class ids of the company level records kept in the caches. CompanyShareMemo is the base
    /// of the share records, which add their CompanyShareTypes value to it.
    /// </summary>
    public enum CacheObjType
    {
        CompanyLog = 700,
        CompanyMainMenu,
        CompanyParameter,
        CompanySetup,
        DocumentApproveAwait,
        DocumentFolder,
        ExchangeRateCompany,
        CompanyShareMemo = 720,
    }

    /// <summary>
    /// Kind of a company share; added to CacheObjType.CompanyShareMemo to give its class id.
    /// </summary>
    public enum CompanyShareTypes : byte
    {
        TableHeader = 1,
        PartnerDLL = 2,
    }

    /// <summary>
    /// Partner kinds. A partner's class id is 303 plus its type (Reseller 305, Distributor 306).
    /// </summary>
    public enum PartnerTypes : byte
    {
        Reseller = 2,
        Distributor = 3,
    }

    /// <summary>
    /// Class ids a note or document can be attached to.
    /// </summary>
    public enum CompanyLayout
    {
        Company = 1,
        DebtorLead = 50,
        Creditor = 51,
        CRMContacts = 60,
        TableData = 61,
        TableHeader = 64,
        CRMCampaignMember = 187,
        TableTrans = 400,
    }

    /// <summary>
    /// Kind of a company setup record.
    /// </summary>
    public enum CompanySetupType : byte
    {
        DebtorEmail,
        DebtorMessages,
        PaymentSetup,
    }
}
