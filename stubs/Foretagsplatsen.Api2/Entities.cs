// Stand-in for the entities of the outside library Foretagsplatsen.Api2, written from their
// callers: the members that Cyvevia.Utils.Foretagsplatsen.Communication reads and writes, under
// the names that go into the JSON.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foretagsplatsen.Api2.Entities
{
    public class Agency
    {
        public string shortName { get; set; }

        public string name { get; set; }
    }

    public class FiscalYear
    {
        public string id { get; set; }

        public DateTime start { get; set; }

        public DateTime end { get; set; }

        public string chartOfAccountsId { get; set; }

        public string currency { get; set; }
    }

    public class Period
    {
        public DateTime start { get; set; }

        public DateTime end { get; set; }
    }
}

namespace Foretagsplatsen.Api2.Entities.Company
{
    public class CompanyInfo
    {
        public string id { get; set; }

        public string name { get; set; }

        public string businessIdentityCode { get; set; }
    }
}

namespace Foretagsplatsen.Api2.Entities.SieImport
{
    public class SieImportData
    {
        /// <summary>
        /// The text of the SIE file.
        /// </summary>
        public string data { get; set; }

        public string currency { get; set; }

        public string[] dimensionObjects { get; set; }

        public string chartOfAccountsId { get; set; }

        public DateTime? lastLedgerDate { get; set; }

        public DateTime? fiscalYearStart { get; set; }

        public DateTime? fiscalYearEnd { get; set; }
    }

    public class SieImportInfo
    {
        public string lineNo { get; set; }

        public string linePos { get; set; }

        public string label { get; set; }

        public string line { get; set; }

        public string explanation { get; set; }
    }

    public class SieImportResult
    {
        public bool success { get; set; }

        public List<SieImportInfo> errors { get; set; } = new List<SieImportInfo>();

        public List<SieImportInfo> warnings { get; set; } = new List<SieImportInfo>();

        public bool hasErrors => errors != null && errors.Any();

        public bool hasWarnings => warnings != null && warnings.Any();
    }
}

namespace Foretagsplatsen.Api2.Entities.KeyFigures
{
    public class KeyFigureData
    {
        public string keyFigureInfoId { get; set; }

        public decimal value { get; set; }

        public Period period { get; set; }
    }

    public class KeyFigurePreset
    {
        public string id { get; set; }

        public string name { get; set; }

        public string description { get; set; }

        public List<string> keyFigureTypes { get; set; }
    }
}

namespace Foretagsplatsen.Api2.Entities.Comments
{
    public abstract class Comment
    {
        public string id { get; set; }

        public string message { get; set; }

        public string author { get; set; }

        public DateTime created { get; set; }

        public DateTime lastModified { get; set; }

        public abstract string type { get; }
    }

    public class KeyFigureComment : Comment
    {
        public string keyFigureType { get; set; }

        public Period period { get; set; }

        public override string type => "KeyFigureComment";
    }
}

namespace Foretagsplatsen.Api2.Entities.Documents
{
    public abstract class Document
    {
        public string id { get; set; }

        public string path { get; set; }

        public DateTime created { get; set; }

        public abstract string type { get; }
    }

    public class DocumentFile : Document
    {
        /// <summary>
        /// The file's bytes in base64.
        /// </summary>
        public string data { get; set; }

        public override string type => "File";
    }

    public class DocumentFolder : Document
    {
        public List<Document> children { get; set; } = new List<Document>();

        public override string type => "Folder";
    }
}
