/*
 * COM contract for the web service client. A session starts either with InitNew from a user name
 * and password, or with InitReuse from an access token, which reports an InitReuseResultEnum. Most
 * company calls take an agencyId and a businessIdentityCode pair, but SieImport takes only the
 * agency id. Several upload and delete calls report through a string result, while the chart, key
 * figure, URL and language setters return bool.
 */
using System;
using System.Runtime.InteropServices;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Enum;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Model.Enum;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces
{
    /// <summary>
    /// The COM interface of CommunicatorClass: sign-in, SIE import and the uploads to the web API.
    /// </summary>
    [ComVisible(true)]
    [Guid("9435ae30-bb26-4ac8-9c8b-40f7087a7230")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommunicator
    {
        string InitNew(string username, string password);

        InitReuseResultEnum InitReuse(string accessToken);

        /// <summary>
        /// Sends a chart built through IChartOfAccounts; ConnectChartsOfAccounts then links a chart
        /// to the company by its chartOfAccountsId.
        /// </summary>
        bool SetChartsOfAccounts(string agencyId, string businessIdentityCode, IChartOfAccounts chartOfAccounts);

        bool ConnectChartsOfAccounts(string agencyId, string businessIdentityCode, string chartOfAccountsId, string currencyCulture, ConnectChartsOfAccountsEnum action);

        string GetLoginUrl();

        string GetCompanyLoginUrl(string businessIdentityCode);

        string GetCompanyServiceLoginUrl(string businessIdentityCode, string service);

        IImportSieResult SieImport(string agencyId, IImportData importData, string path);

        /// <summary>
        /// The key figure data is passed as object, not as a typed array, for the COM boundary.
        /// </summary>
        bool SetKeyFigureData(string agencyId, string businessIdentityCode, string yearId, object keyFigureDataObject);

        string GetFiscalYearId(string agencyId, string businessIdentityCode, DateTime startDate, DateTime endDate);

        string CreateDocumentDirectories(string agencyId, string businessIdentityCode, string dirPath);

        /// <summary>
        /// Uploads a file named by path, where UploadDocumentStream takes the bytes directly; both
        /// take the same overwriteExisting flag.
        /// </summary>
        string UploadDocumentPath(string agencyId, string businessIdentityCode, string path, string file, bool overwriteExisting);

        string UploadDocumentStream(string agencyId, string businessIdentityCode, string path, byte[] data, bool overwriteExisting);

        /// <summary>
        /// RemovePreset takes the same id to remove the preset again.
        /// </summary>
        string UploadPreset(string agencyId, string businessIdentityCode, string id, string name, object keyFigureDataIdList, string description);

        string RemovePreset(string agencyId, string businessIdentityCode, string id);

        string UploadKeyFigureComments(string agencyId, string businessIdentityCode, object keyFigureDataIdList);

        bool SetServiceUrl(string url);

        IAgencies GetAgencies();

        /// <summary>
        /// Gives the service id of the company for the agencyId and businessIdentityCode pair.
        /// </summary>
        string GetCompanyId(string agencyId, string businessIdentityCode);

        bool SetLanguage(string Language);
    }
}
