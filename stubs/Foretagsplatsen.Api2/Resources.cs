// Stand-in for the resource classes of the outside library Foretagsplatsen.Api2, written from
// their callers: one class a resource, each method one request below {base}/Api/v2/.
using System;
using System.Collections.Generic;
using Foretagsplatsen.Api2.Entities;
using Foretagsplatsen.Api2.Entities.Accounts;
using Foretagsplatsen.Api2.Entities.Comments;
using Foretagsplatsen.Api2.Entities.Company;
using Foretagsplatsen.Api2.Entities.Documents;
using Foretagsplatsen.Api2.Entities.KeyFigures;
using Foretagsplatsen.Api2.Entities.SieImport;
using Newtonsoft.Json.Linq;

namespace Foretagsplatsen.Api2.Resources
{
    /// <summary>
    /// The signed-in user, as the server told it.
    /// </summary>
    public class MeResource
    {
        internal MeResource(JObject me)
        {
            Me = me;
        }

        public JObject Me { get; }
    }

    public class AgencyResource
    {
        private readonly ApiClient client;

        internal AgencyResource(ApiClient client)
        {
            this.client = client;
        }

        public List<Agency> List()
        {
            return client.Send<List<Agency>>("GET", "Api/v2/Agency");
        }
    }

    public class AgencyCompanyResource
    {
        private readonly ApiClient client;
        private readonly string path;

        internal AgencyCompanyResource(ApiClient client, string agencyShortName)
        {
            this.client = client;
            path = "Api/v2/Agency/" + Uri.EscapeDataString(agencyShortName) + "/Company";
        }

        public List<CompanyInfo> List()
        {
            return client.Send<List<CompanyInfo>>("GET", path);
        }
    }

    public class SieImportResource
    {
        private readonly ApiClient client;

        internal SieImportResource(ApiClient client)
        {
            this.client = client;
        }

        /// <summary>
        /// Imports the SIE text for the agency; the server creates or updates the company and the
        /// fiscal years that the file names.
        /// </summary>
        public SieImportResult Upload(SieImportData data, string agencyShortName)
        {
            return client.Send<SieImportResult>("POST", "Api/v2/SieImport/" + Uri.EscapeDataString(agencyShortName), data);
        }
    }

    /// <summary>
    /// A resource below {base}/Api/v2/Company/{companyId}/.
    /// </summary>
    public abstract class CompanyResource
    {
        protected readonly ApiClient Client;
        protected readonly string Path;

        protected CompanyResource(ApiClient client, string companyId, string name)
        {
            Client = client;
            Path = "Api/v2/Company/" + Uri.EscapeDataString(companyId) + "/" + name;
        }

        protected string PathOf(string id)
        {
            return Path + "/" + Uri.EscapeDataString(id);
        }
    }

    public class CompanyChartOfAccountsResource : CompanyResource
    {
        internal CompanyChartOfAccountsResource(ApiClient client, string companyId) : base(client, companyId, "ChartOfAccounts")
        {
        }

        public ChartOfAccounts Update(ChartOfAccounts chartOfAccounts)
        {
            return Client.Send<ChartOfAccounts>("PUT", PathOf(chartOfAccounts.id), chartOfAccounts);
        }

        public ChartOfAccounts Create(ChartOfAccounts chartOfAccounts)
        {
            return Client.Send<ChartOfAccounts>("POST", Path, chartOfAccounts);
        }
    }

    public class CompanyFiscalYearResource : CompanyResource
    {
        internal CompanyFiscalYearResource(ApiClient client, string companyId) : base(client, companyId, "FiscalYear")
        {
        }

        public List<FiscalYear> List()
        {
            return Client.Send<List<FiscalYear>>("GET", Path);
        }

        public FiscalYear Update(FiscalYear fiscalYear)
        {
            return Client.Send<FiscalYear>("PUT", PathOf(fiscalYear.id), fiscalYear);
        }
    }

    public class CompanyKeyFigureDataResource : CompanyResource
    {
        internal CompanyKeyFigureDataResource(ApiClient client, string companyId) : base(client, companyId, "FiscalYear")
        {
        }

        /// <summary>
        /// Replaces the key-figure data of the fiscal year.
        /// </summary>
        public List<KeyFigureData> Update(string fiscalYearId, List<KeyFigureData> keyFigureData)
        {
            return Client.Send<List<KeyFigureData>>("PUT", PathOf(fiscalYearId) + "/KeyFigureData", keyFigureData);
        }
    }

    public class CompanyKeyFigurePresetResource : CompanyResource
    {
        internal CompanyKeyFigurePresetResource(ApiClient client, string companyId) : base(client, companyId, "KeyFigurePreset")
        {
        }

        public KeyFigurePreset Get(string id)
        {
            return Client.Send<KeyFigurePreset>("GET", PathOf(id));
        }

        public KeyFigurePreset Update(KeyFigurePreset preset)
        {
            return Client.Send<KeyFigurePreset>("PUT", PathOf(preset.id), preset);
        }

        public KeyFigurePreset Create(KeyFigurePreset preset)
        {
            return Client.Send<KeyFigurePreset>("POST", Path, preset);
        }

        public void Delete(string id)
        {
            Client.Send<object>("DELETE", PathOf(id));
        }
    }

    public class CompanyCommentResource : CompanyResource
    {
        internal CompanyCommentResource(ApiClient client, string companyId) : base(client, companyId, "Comment")
        {
        }

        /// <summary>
        /// Deletes the comment with this id, or every comment of a type when given its type name.
        /// </summary>
        public void Delete(string id)
        {
            Client.Send<object>("DELETE", PathOf(id));
        }

        public Comment Create(Comment comment)
        {
            return Client.Send<Comment>("POST", Path, comment);
        }
    }

    public class CompanyDocumentResource : CompanyResource
    {
        internal CompanyDocumentResource(ApiClient client, string companyId) : base(client, companyId, "Document")
        {
        }

        /// <summary>
        /// The root folder with the whole tree below it.
        /// </summary>
        public DocumentFolder Get()
        {
            return Client.Send<DocumentFolder>("GET", Path);
        }

        public Document Create(Document document)
        {
            return Client.Send<Document>("POST", Path, document);
        }

        public Document Update(Document document)
        {
            return Client.Send<Document>("PUT", PathOf(document.id), document);
        }
    }
}
