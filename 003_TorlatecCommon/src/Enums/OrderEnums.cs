namespace Torlatec.Common
{
    /// <summary>
    /// Type bytes of orders, order lines, invoices and inventory transactions (the __DCType()
    /// value). Constants rather than an enum, since the classes keep and compare them as bytes.
    /// 1 is debtor (sales), 2 creditor (purchase), 3 offer, 4 production, 6 project invoice
    /// proposal and 8 posted production.
    /// </summary>
    public static class DCType
    {
        public const byte Invoice = 0;
        public const byte Debtor = 1;
        public const byte Sales = Debtor;
        public const byte Order = Debtor;
        public const byte DebtorOrder = Debtor;
        public const byte DebtorInvoice = Debtor;
        public const byte Creditor = 2;
        public const byte Purchase = Creditor;
        public const byte CreditorOrder = Creditor;
        public const byte CreditorInvoice = Creditor;
        public const byte Offer = 3;
        public const byte DebtorOffer = Offer;
        public const byte Production = 4;
        public const byte CreditorOffer = 5;
        public const byte ProjectInvoiceProposal = 6;
        public const byte DebtorRetail = 7;
        public const byte POS = DebtorRetail;
        public const byte ProductionPosted = 8;
    }

    /// <summary>
    /// Account kind of a contact.
    /// </summary>
    public enum DCType_ : byte
    {
        Debtor = 1,
        Creditor = 2,
        Prospect = 3,
    }

    /// <summary>
    /// Account kind of a campaign member, as seen by a note.
    /// </summary>
    public enum DCTypes : byte
    {
        Debtor = 1,
        Creditor = 2,
        Lead = 3,
        Contact = 4,
    }

    /// <summary>
    /// Account kind of an inventory transaction.
    /// </summary>
    public enum InvAccountType : byte
    {
        Debtor = 1,
        Creditor = 2,
    }

    /// <summary>
    /// What a campaign member or follow up refers to. Debtor and Creditor are the DC type bytes
    /// 1 and 2; then prospect, contact and project.
    /// </summary>
    public enum CrmCampaignMemberType : byte
    {
        None = 0,
        Debtor = 1,
        Creditor = 2,
        Prospect = 3,
        Contact = 4,
        Project = 5,
    }

    /// <summary>
    /// Bits of the invoice flags. Bits 4, 16 and 32 are the order's prices incl. VAT, no item
    /// update and delivery address flags, which the invoice keeps in the same place.
    /// </summary>
    public static class ONFLAG
    {
        public const short DELETED = 1;
        public const short COSTRESTATED = 2;
        public const short ROUNDTO = 8;
        public const short NOITEMUPDATE = 16;
        public const short ATTACHMENT = 64;
        public const short CASHPAYMENT = 256;
    }

    /// <summary>
    /// Flags telling which keys follow in a statistic row (1 means a date follows instead).
    /// </summary>
    public enum StatisticEnum
    {
        HasItem = 2,
        HasAccount = 4,
    }

    /// <summary>
    /// How the quantity of a BOM line follows the quantity of the parent (two bits).
    /// </summary>
    public enum BOMQtyType : byte
    {
        Propertional,
        Fixed,
        PerUnit,
    }

    public enum BOMMoveType : byte
    {
    }

    /// <summary>
    /// Cost model of an item (two bits).
    /// </summary>
    public enum CostType : byte
    {
        FIFO = 1,
    }

    public enum CostRecognitionType : byte
    {
    }

    public enum ItemPriceCalcMethods : byte
    {
    }

    public enum DutyCalculateType : byte
    {
    }

    public enum DutyShowOnInvoice : byte
    {
    }

    /// <summary>
    /// Currency of a document; nothing means none is set.
    /// </summary>
    public enum CurrencyType : byte
    {
        nothing = 0,
    }
}
