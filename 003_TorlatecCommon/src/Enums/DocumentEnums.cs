namespace Torlatec.Common
{
    /// <summary>
    /// File type of a document or attachment; stored in one byte. Undefinedfiles (0) is an
    /// unknown type.
    /// </summary>
    public enum FileextensionsTypes : byte
    {
        Undefinedfiles = 0,
        PDF,
        TXT,
        CSV,
        XML,
        HTM,
        HTML,
        MHT,
        RTF,
        DOC,
        DOCX,
        ODT,
        XLS,
        XLSX,
        Excel,
        ODS,
        BMP,
        GIF,
        IEF,
        JIFF,
        JPEG,
        PNG,
        SVG,
        TIF,
        TIFF,
        EPUB,
        MSG,
        EML,
        ZIP,
        Vcard,
        Employee,
        OIOUBL,
    }

    /// <summary>
    /// What a document contains.
    /// </summary>
    public enum ContentTypes : byte
    {
        PurchaseInvoice,
    }

    public enum CompanyDocumentUse : byte
    {
    }

    public enum DCDocStatus : byte
    {
    }

    public enum Layouts : byte
    {
    }
}
