/*
 * Exposes to COM clients a session with a remote accounting API through the Foretagsplatsen.Api2
 * client, for logging in, looking up companies and sending charts of accounts, fiscal-year
 * settings, SIE imports, key figures, presets, comments and documents. InitNew or InitReuse must
 * run first, because they store the ApiClient in CurrentApiClient.Client, which the API-calling
 * methods read. Companies are addressed by agency short name plus business identity code.
 * GetCompanyId resolves these through the agency list that GetAgencies loads once and keeps in the
 * agencies field until an SIE import clears it. Most write methods catch errors and report them as
 * a bool, or as a localized message from GetText where an empty string means success. SieImport,
 * SetKeyFigureData, GetAgencies, GetCompanyId and the login-URL methods let exceptions reach the
 * caller.
 */
using System;
using System.Threading;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net;
using System.Runtime.InteropServices;

using DevDefined.OAuth.Storage.Basic;

using Foretagsplatsen.Api2;
using Foretagsplatsen.Api2.Entities;
using Foretagsplatsen.Api2.Entities.Accounts;
using Foretagsplatsen.Api2.Entities.Company;
using Foretagsplatsen.Api2.Entities.Comments;
using Foretagsplatsen.Api2.Entities.Documents;
using Foretagsplatsen.Api2.Entities.KeyFigures;
using Foretagsplatsen.Api2.Exceptions;
using Foretagsplatsen.Api2.Resources;

using Cyvevia.Utils.Foretagsplatsen.Communication.Properties;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Implementations.Services;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Enum;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities.Accounts;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Model.Enum;


namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses
{
    /// <summary>
    /// ClassInterfaceType.None gives COM clients only the members of ICommunicator, and the Guid is
    /// the class's fixed CLSID, so changing it breaks clients registered against the old value.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("57B497DF-8CD5-401e-86CB-9C033778C4A3")]
    [ComVisible(true)]
    public class CommunicatorClass : ICommunicator
    {
        /// <summary>
        /// Thrown only by GetCompanyId when no company matches. Because it is private, only this
        /// class can catch it by type; several methods turn it into a message or false, while
        /// SetKeyFigureData lets it reach the caller as an ordinary exception.
        /// </summary>
        private class CompanyNotFoundException : Exception
        {
            public CompanyNotFoundException (string Message):base(Message)
            {
            }
        }

        /// <summary>
        /// Static, so a language chosen through SetLanguage applies to every instance in the
        /// process; when it is empty, GetText falls back to the current thread's culture.
        /// </summary>
        static private string language = string.Empty;
        /// <summary>
        /// Cache filled lazily by GetAgencies and read by GetCompanyId; null means it must be
        /// reloaded, which SieImport forces after each upload.
        /// </summary>
        private IAgencies agencies;

        public CommunicatorClass()
        {
            // SecurityProtocol is process-wide, and this assignment replaces the whole set of
            // allowed protocols with TLS 1.2 alone, for every connection in the process and not
            // only for this class's requests.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Looks up a localized resource string by prefixing the key with a language code. After
        /// SetLanguage("en"), GetText("NoAgencyFound") first tries "en_NoAgencyFound". With no
        /// language set and a specific culture such as sv-SE, the prefix is the text after the
        /// first hyphen, giving "SE_NoAgencyFound". A neutral culture uses the bare key.
        /// </summary>
        static public string GetText(string name)
        {
            //See if there is an language set in the code
            string temp= name;
            if (!String.IsNullOrEmpty(language))
            {
                temp = language + "_" + name;
            }
            else if (!Thread.CurrentThread.CurrentCulture.IsNeutralCulture)
            {
                temp = Thread.CurrentThread.CurrentCulture.Name;
                // Keeps everything after the first hyphen, so a culture name with a script part
                // such as sr-Latn-RS yields the prefix "Latn-RS".
                temp = temp.Substring(temp.IndexOf("-") + 1) + "_" + name;
            }

            // The bare name is the fallback when the prefixed key is missing or the lookup throws.
            try
            {
                // If neither the prefixed key nor the bare key exists, GetString returns null and
                // so does this method.
                return Resources.ResourceManager.GetString(temp) ?? Resources.ResourceManager.GetString(name);
            }
            catch
            {
                return Resources.ResourceManager.GetString(name);
            }
        }

        /// <summary>
        /// Logs in with user name and password, stores a new ApiClient in CurrentApiClient.Client
        /// and returns the token as a storage string that InitReuse can parse later. OAuth consumer
        /// or authorization failures return null and leave the current client untouched; any other
        /// exception propagates.
        /// </summary>
        public string InitNew(string username, string password)
        {
  OAuthCredentials credentials;
            try
            {
                OAuthService oAuthService = new OAuthService(
                    "YOUR_CONSUMER_KEY",
                    "YOUR_CONSUMER_SECRET",
                    Constants.BaseUrl,
                    string.Empty);

                credentials = oAuthService.GetCredentials(username, password);
            }
            catch (OAuthConsumerException)
            {
                return null;
            }
            catch (OAuthAuthorizationException)
            {
                return null;
            }
            OAuthRestClient oAuthRestClient = new OAuthRestClient(credentials, Constants.BaseUrl);
            CurrentApiClient.Client = new ApiClient(oAuthRestClient);

            return TokenParser.BuildStorageString(credentials.Token);
        }


        /// <summary>
        /// Try to initialize from a stored access token.
        /// </summary>
        /// <param name="accessToken">The AccessToken from a previous init or init reuse. Will be null if no previous accesstoken was available.</param>
        public InitReuseResultEnum InitReuse(string accessToken)
        {
  // Rebuilds the client from a stored token and checks it with a single GetMeResource call;
  // Success is returned only when that call does not throw. If the parser gives null, the result
  // is UnknownError and the current client is left as it was.
  AccessToken accessTokenObject = TokenParser.ParseStorageString(
                accessToken);
            if (accessTokenObject != null)
            {
                OAuthRestClient oAuthRestClient = new OAuthRestClient(
                    new OAuthCredentials("YOUR_CONSUMER_KEY", "YOUR_CONSUMER_SECRET")
                    {
                        Token = accessTokenObject
                    },
                    Constants.BaseUrl);
                // The new client is stored before it is checked. On AuthorizationFailed or an
                // ApiException it stays in place; only the catch-all branch below resets it to
                // null.
                CurrentApiClient.Client = new ApiClient(oAuthRestClient);

                try
                {
                    //Differentiate exceptions while authenticating to determine what has gone wrong
                    try
                    {
                        // Serves only to prove that the token is accepted; the returned resource
                        // is discarded.
                        CurrentApiClient.Client.GetMeResource();
                    }
                    catch (OAuthAuthorizationException)
                    {
                        //Credentials are not valid
                        return InitReuseResultEnum.AuthorizationFailed;
                    }
                    catch (ApiException ex)
                    {
                        //Error while retrieving data from Foreatagsplatsen API
                        if (ex.TypeOfError=="Forbidden")
                        {
                            // A Forbidden API error counts as rejected credentials, the same as an
                            // OAuth authorization failure; every other API error type becomes
                            // UnknownError.
                            return InitReuseResultEnum.AuthorizationFailed;
                        }
                        else
                        {
                            return InitReuseResultEnum.UnknownError;
                        }
                    }
                    catch
                    {
                        //Remove client if token is rejected.
                        CurrentApiClient.Client = null;
                        return InitReuseResultEnum.UnknownError;
                    }
                }
                catch (Exception)
                {
                    return InitReuseResultEnum.UnknownError;
                }
            }
            else
                return InitReuseResultEnum.UnknownError;

            return InitReuseResultEnum.Success;
        }

        /// <summary>
        /// Sends a chart of accounts to the company given by agency and business identity code.
        /// Only ChartOfAccountsClass instances are accepted, because the API object is read from
        /// them; any other implementation returns false. Interval groups are first converted to
        /// account-list groups. Then Update is tried, and Create is used if Update throws for any
        /// reason. Every failure, including an unknown company, returns false.
        /// </summary>
        public bool SetChartsOfAccounts(string agencyId, string businessIdentityCode, IChartOfAccounts chartOfAccounts)
        {
            CoClasses.Entities.Accounts.ChartOfAccountsClass chartOfAccountsClass =
                chartOfAccounts as CoClasses.Entities.Accounts.ChartOfAccountsClass;
            if (chartOfAccountsClass == null)
                return false;

            var converter = new ChartOfAccountsConverter();

            try
            {
                CompanyChartOfAccountsResource coar = CurrentApiClient.Client.GetCompanyChartOfAccountResource(
                    GetCompanyId(agencyId, businessIdentityCode));

                ChartOfAccounts newChartOfAccounts = converter.ReplaceAccountIntervalGroupWithAccountListGroup(
                    chartOfAccountsClass.ApiChartOfAccounts);

                try
                {
                    coar.Update(newChartOfAccounts);
                }
                catch
                {
                    coar.Create(newChartOfAccounts);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Assigns a chart of accounts and a currency to the company's fiscal years. None returns
        /// true without making any request. Years are sorted newest end date first. AllYears
        /// updates each year, while LastYear updates only the first one and stops; with three
        /// years, AllYears makes three Update calls and LastYear makes one. The result is false
        /// when no year was updated, for example when the company has none, or when any call
        /// throws. With AllYears, years updated before a failure stay updated.
        /// </summary>
        public bool ConnectChartsOfAccounts(string agencyId, string businessIdentityCode, string chartOfAccountsId, string currencyCulture, ConnectChartsOfAccountsEnum action)
        {
            if (action == ConnectChartsOfAccountsEnum.None)
                return true;

            try
            {
                bool updateDone = false;

                CompanyFiscalYearResource fyr = CurrentApiClient.Client.GetCompanyFiscalYearResource(
                    GetCompanyId(agencyId, businessIdentityCode));

                // Sort the year in descending order
                List<FiscalYear> resultlist = fyr.List().OrderByDescending(x=>x.end).ToList<FiscalYear>();

                foreach (FiscalYear fy in resultlist)
                {
                    //Connect to all fiscal years in the resultlist unless action is LastYear and it is not the latest accounting year
                    if (action == ConnectChartsOfAccountsEnum.AllYears ||
                        (action == ConnectChartsOfAccountsEnum.LastYear && resultlist.First().id == fy.id))
                    {
                        updateDone = true;

                        fy.chartOfAccountsId = chartOfAccountsId;
                        fy.currency = currencyCulture;

                        fyr.Update(fy);

                        if (action == ConnectChartsOfAccountsEnum.LastYear)
                            break;
                    }
                }
                return updateDone;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetLoginUrl()
        {
            return GetCompanyLoginUrl(null);
        }

        public string GetCompanyLoginUrl(string businessIdentityCode)
        {
            return GetCompanyServiceLoginUrl(businessIdentityCode, "");
        }

        /// <summary>
        /// All login-URL methods end here. GetLoginUrl passes a null company, and
        /// GetCompanyLoginUrl passes an empty service. Only the absolute address of the built login
        /// request is returned. A client set by InitNew or InitReuse is required.
        /// </summary>
        public string GetCompanyServiceLoginUrl(string businessIdentityCode, string service)
        {
            return CurrentApiClient.Client
                .GetLoginRequest(LoginParameters.CreateOAuthLoginParameters(businessIdentityCode, service))
                .Address
                .AbsoluteUri;
        }


        /// <summary>
        /// Uploads an SIE file through the import resource and returns the wrapped result.
        /// importData must be an ImportDataClass, whose ImportData receives the file text. The file
        /// read and the cast happen outside the try, so their exceptions reach the caller
        /// unchanged; inside the try, only ApiException is handled.
        /// </summary>
        public IImportSieResult SieImport(string agencyId, IImportData importData, string path)
        {
            SieImportResource sieImportResource = CurrentApiClient.Client.GetSieImportResource();
            
            // The file is always decoded with code page 437, whatever its actual encoding.
            string data = File.ReadAllText(path, Encoding.GetEncoding("ibm437")); // CD437 = OEM437 = ibm437

            // These replacements apply to every occurrence in the decoded text, so a ¥ or ¢ that
            // was meant literally is changed as well.
            data = data.Replace('¥', 'Ø');
            data = data.Replace('¢', 'ø');

            ((CoClasses.Entities.ImportDataClass)importData).ImportData.data=data;
            
            try
            {
                //If user has not selected an agency, choose the first in the list (For users with no agency set in profile page, or for agencies without agency structure).
                if (String.IsNullOrEmpty(agencyId))
                {
                    // An empty agencyId falls back to the first agency that GetAgencies returns.
                    // With no agencies, a localized plain Exception is thrown, which the
                    // ApiException handler below does not catch.
                    IAgencies agenciesList = GetAgencies();
                    if (agenciesList.Count == 0)
                        throw new Exception(GetText("NoAgencyFound"));

                    agencyId = agenciesList[0].Id;
                }

                CoClasses.Entities.ImportSieResultClass result = new CoClasses.Entities.ImportSieResultClass(
                    sieImportResource.Upload(((CoClasses.Entities.ImportDataClass)importData).ImportData, agencyId));
                // Clear agencies, since a new company may have been created
                agencies = null;
                return result;
            }
            catch (ApiException ex)
            {
                // Forbidden becomes a localized plain Exception; every other ApiException is
                // rethrown with its original stack trace.
                if (ex.TypeOfError == "Forbidden")
                {
                    throw new Exception(GetText("SieImport_Unauthorized"));
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Converts the COM array into KeyFigureData and replaces the data of fiscal year yearId
        /// with one Update call. keyFigureDataObject must be an Array whose elements implement
        /// IKeyFigureData; otherwise the cast or the property reads throw. There is no try, so
        /// conversion errors, an unknown company and API errors all reach the caller, and true only
        /// means that Update did not throw.
        /// </summary>
        public bool SetKeyFigureData(string agencyId, string businessIdentityCode, string yearId, Object keyFigureDataObject)
        {
            Array keyFigureDataArray = (Array)keyFigureDataObject;
            List<KeyFigureData> keyFigureDataList = new List<KeyFigureData>();

            foreach(Object item in keyFigureDataArray)
            {
                IKeyFigureData actKeyFigureData = item as IKeyFigureData;
                KeyFigureData keyFigureData = new KeyFigureData
                {
                    keyFigureInfoId = actKeyFigureData.Id,
                    value = actKeyFigureData.Value,
                    period = new Period
                    {
                        end = actKeyFigureData.End,
                        start = actKeyFigureData.Start
                    }
                };

                keyFigureDataList.Add(keyFigureData);
            }

            CompanyKeyFigureDataResource ckfdr = CurrentApiClient.Client.GetCompanyKeyFigureDataResource(
                GetCompanyId(agencyId, businessIdentityCode));

            ckfdr.Update(yearId, keyFigureDataList);

            return true;
        }

        /// <summary>
        /// Finds the id of the fiscal year whose start and end dates equal the given ones, ignoring
        /// time of day. Single throws when no year or more than one year matches, so "" stands for
        /// not found, ambiguous, unknown company or any API error alike.
        /// </summary>
        public string GetFiscalYearId(string agencyId, string businessIdentityCode, DateTime startDate, DateTime endDate)
        {
            try
            {
                CompanyFiscalYearResource fyr = CurrentApiClient.Client.GetCompanyFiscalYearResource(
                    GetCompanyId(agencyId, businessIdentityCode));

                List<FiscalYear> fyList = fyr.List();

                String fyId = fyList.Single(x => x.end.Date == endDate.Date && x.start.Date == startDate.Date).id;

                return fyId;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Depth-first search below doc for a folder whose path, minus its first four characters,
        /// equals searchDir; files are skipped and the first match ends the search. The comparison
        /// is ordinal and case-sensitive, and a folder path shorter than four characters makes
        /// Substring throw.
        /// </summary>
        private bool DirectoryExist(DocumentFolder doc, string searchDir)
        {
            if (doc.path.Substring(4).Equals(searchDir))
            {
                return true;
            }

            bool retVal = false;

            foreach (Document item in doc.children)
            {
                if (item is DocumentFolder)
                {
                    retVal = DirectoryExist(item as DocumentFolder, searchDir);
                }

                if (retVal)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates the folders listed in dirPath, separated by semicolons; entries are trimmed and
        /// empty ones skipped. Returns "" on success, or a localized message for the first failure,
        /// after which the remaining entries are not processed while folders already created
        /// remain. For example, " /Reports/ ;Archive" creates "/Reports/" and "/Archive/", each
        /// only if no existing folder matches "/Reports" or "/Archive".
        /// </summary>
        public string CreateDocumentDirectories(string agencyId, string businessIdentityCode, string dirPath)
        {
            string folderPath="";

            try
            {
                string[] pathArray = dirPath.Split(';').Select(x => x.Trim()).ToArray();
                bool isok;


                CompanyDocumentResource cdr = CurrentApiClient.Client.GetCompanyDocumentResource(
                    GetCompanyId(agencyId, businessIdentityCode));

                // The tree is fetched once, so folders created inside this loop are not seen by
                // later existence checks, and a repeated entry is sent to Create again.
                DocumentFolder rootFolder = cdr.Get();

                foreach (string actstring in pathArray)
                {
                    if (!String.IsNullOrEmpty(actstring))
                    {
                        isok = true;

                        DocumentFolder folderToCreate = new DocumentFolder();
                        // The folder sent to the API gets both a leading and a trailing slash.
                        // folderPath, used for the existence check and the Conflict message, gets
                        // only the leading one.
                        folderToCreate.path = "/" + actstring.TrimStart('/').TrimEnd('/') + "/";

                        folderPath = "/" + actstring.TrimStart('/').TrimEnd('/');
                        folderToCreate.created = DateTime.Now;

                        foreach (Document item in rootFolder.children)
                        {
                            if (item is DocumentFolder)
                            {
                                if (DirectoryExist(item as DocumentFolder, folderPath))
                                {
                                    isok = false;
                                    break;
                                }
                            }
                        }
                        if (isok)
                        {
                            cdr.Create(folderToCreate);
                        }
                    }
                }
            }
            catch (ApiException ex)
            {
                switch (ex.TypeOfError)
                {
                    case "Conflict":
                        // folderPath still holds the entry that was being processed when the API
                        // raised Conflict, so the message names that folder.
                        return String.Format(GetText("CreateDocumentDirectories_DirectoryExists"), folderPath);
                    case "NotFound":
                        return GetText("UploadDocumentStream_CompanyNotFound");
                    case "Forbidden":
                        return GetText("UploadDocumentStream_Unauthorized");
                    default:
                        return ex.Message;
                }
            }
            catch (CompanyNotFoundException ex)
            {
                // An unknown company carries its localized message from GetCompanyId.
                return ex.Message;
            }
            catch (Exception)
            {
                return GetText("UploadDocumentStream_UnknownError");
            }

            return "";
        }

        /// <summary>
        /// Validates the arguments, reads the whole file into memory and passes it to
        /// UploadDocumentStream. The path check runs before the file checks, and an empty file is
        /// refused before any request is made.
        /// </summary>
        public string UploadDocumentPath(string agencyId, string businessIdentityCode, string path, string file, bool overwriteExisting)
        {
            if (String.IsNullOrEmpty(path))
            {
                return GetText("UploadDocumentPath_PathNotFound");
            }

            if (!File.Exists(file))
            {
                return GetText("UploadDocumentPath_FileNotFound");
            }

            byte[] data = File.ReadAllBytes(file);

            if (data.Length < 1)
            {
                return GetText("UploadDocumentPath_EmptyFile");
            }

            return UploadDocumentStream(agencyId, businessIdentityCode, path, data, overwriteExisting);
        }

        /// <summary>
        /// Returns "" on success, otherwise a localized message. When overwriting is allowed, a
        /// file with the same path anywhere in the tree is updated; otherwise the file is created
        /// and may conflict.
        /// </summary>
        public string UploadDocumentStream(string agencyId, string businessIdentityCode, string path, byte[] data, bool overwriteExisting)
        {
            if (String.IsNullOrEmpty(path))
            {
                return GetText("UploadDocumentStream_PathNotFound");
            }

            try
            {
                // The target path always starts with exactly one slash: "docs/a.pdf" and
                // "//docs/a.pdf" both become "/docs/a.pdf". The content is sent as Base64.
                DocumentFile df = new DocumentFile
                {
                    path = "/" + path.TrimStart('/'),
                    data = Convert.ToBase64String(data)
                };

                CompanyDocumentResource cdr = CurrentApiClient.Client.GetCompanyDocumentResource(
                    GetCompanyId(agencyId, businessIdentityCode));

                bool fileExists = false;

                // Only when overwriting is allowed is the tree fetched and searched. Otherwise
                // Create is always used, and an existing file surfaces as a Conflict.
                if (overwriteExisting)
                {
                    DocumentFolder rootFolder = cdr.Get();

                    // Lists.FindRecursive receives each folder's children as the next level and an
                    // empty list for files. A file matches when its path minus the first four
                    // characters equals df.path, and the first match supplies the id used for
                    // Update.
                    foreach (Document item in Lists.FindRecursive<Document>(rootFolder.children,
                        x => x is DocumentFolder folder ? folder.children : new List<Document>()))
                    {
                        if (item is DocumentFile && item.path.Substring(4).Equals(df.path))
                        {
                            df.id = item.id;
                            fileExists = true;
                            break;
                        }
                    }
                }

                if (fileExists)
                {
                    cdr.Update(df);
                }
                else
                {
                    cdr.Create(df);
                }
            }
            catch (ApiException ex)
            {
                switch (ex.TypeOfError)
                {
                    case "Conflict":
                        // Only the file name is shown, so "docs/a.pdf" is reported as "a.pdf".
                        return String.Format(GetText("UploadDocumentStream_FileExists"), Path.GetFileName(path));
                    case "NotFound":
                        return GetText("UploadDocumentStream_CompanyNotFound");
                    case "Forbidden":
                        return GetText("UploadDocumentStream_Unauthorized");
                    default:
                        return ex.Message;
                }
            }
            catch (CompanyNotFoundException)
            {
                return GetText("UploadDocumentStream_CompanyNotFound");
            }
            catch (Exception)
            {
                return GetText("UploadDocumentStream_UnknownError");
            }

            return "";
        }

        /// <summary>
        /// Creates or updates the key figure preset with the given id. The COM array is expected to
        /// hold strings; an element of another type is added as null. A Get probe decides the call:
        /// success leads to Update, NotFound leads to Create, and any other API error goes to the
        /// outer handler.
        /// </summary>
        public string UploadPreset(string agencyId, string businessIdentityCode, string id, string name, Object keyFigureDataIdList, string description)
        {
            try
            {
                Array keyFigureDataIdArray = (Array)keyFigureDataIdList;
                List<String> keyFigureDataIds = new List<String>();
                foreach(Object item in keyFigureDataIdArray)
                {
                    String actItem = item as String;
                    keyFigureDataIds.Add(actItem);
                }
                CompanyKeyFigurePresetResource ckfpr = CurrentApiClient.Client.GetCompanyKeyFigurePresetResource(GetCompanyId(agencyId, businessIdentityCode));

                KeyFigurePreset preset = new KeyFigurePreset();
                preset.id = id;
                preset.name = name;
                preset.keyFigureTypes = keyFigureDataIds;

                preset.description = description;

                bool updateExisting = true;

                try
                {
                    ckfpr.Get(id);
                }
                catch (ApiException ex)
                {
                    if (ex.TypeOfError == "NotFound")
                        updateExisting = false;
                    else
                        throw;
                }

                if (updateExisting)
                    ckfpr.Update(preset);
                else
                    ckfpr.Create(preset);
            }
            catch (ApiException ex)
            {
                // NotFound here can come from Create or Update as well, and it is always reported
                // with the company-not-found text.
                switch (ex.TypeOfError)
                {
                    case "NotFound":
                        return GetText("UploadPreset_CompanyNotFound");
                    case "Forbidden":
                        return GetText("UploadPreset_Unauthorized");
                    default:
                        return ex.Message;
                }
            }
            catch (Exception)
            {
                // An unknown company from GetCompanyId is not an ApiException, so it ends here
                // with the unknown-error text.
                return GetText("UploadPreset_UnknownError");
            }

            return "";
        }

        /// <summary>
        /// Deletes the preset if Get returns it. A NotFound from Get or Delete gives the localized
        /// not-found text, other API errors give their own message, and anything else, including an
        /// unknown company, gives the unknown-error text.
        /// </summary>
        public string RemovePreset(string agencyId, string businessIdentityCode, string id)
        {
            try 
            {
                CompanyKeyFigurePresetResource keyFigurePresetResource = CurrentApiClient.Client.GetCompanyKeyFigurePresetResource(GetCompanyId(agencyId, businessIdentityCode));
                KeyFigurePreset result = keyFigurePresetResource.Get(id);

                //Delete if resource exists
                if (result!=null)
                {
                keyFigurePresetResource.Delete(id);
                }
            }
            catch (ApiException ex)
            {
                if (ex.TypeOfError == "NotFound")
                {
                    return GetText("RemovePreset_NotFound");
                }
                else
                {
                    return ex.Message;
                }
            }
            catch (Exception)
            {
                return GetText("RemovePreset_UnknownError");
            }

            return "";
        }

        /// <summary>
        /// Replaces the company's key figure comments. Delete is called with "KeyFigureComment"
        /// before any create, so a failure partway leaves the old comments deleted and only the
        /// earlier new ones created. Each element must be a KeyFigureCommentClass; any other type
        /// yields null and ends in the unknown-error text.
        /// </summary>
        public string UploadKeyFigureComments(string agencyId, string businessIdentityCode, Object keyFigureDataIdList)
        {
            try
            {
                CompanyCommentResource ccr = CurrentApiClient.Client.GetCompanyCommentResource(GetCompanyId(agencyId, businessIdentityCode));

                //Remove old keyFigures comments
                ccr.Delete("KeyFigureComment");

                Array commentArray = (Array)keyFigureDataIdList;

                foreach (Object item in commentArray)
                {
                    CoClasses.Entities.KeyFigureCommentClass comment = item as CoClasses.Entities.KeyFigureCommentClass;
                    if (String.IsNullOrEmpty(comment.Id))
                    {
                        // A comment whose Id is null or empty gets a new GUID string before its
                        // KeyFigureComment is created.
                        comment.Id = Guid.NewGuid().ToString();
                    }

                    // Create the new ones
                    ccr.Create(comment.KeyFigureComment);
                }

            }
            catch (ApiException ex)
            {
                switch (ex.TypeOfError)
                {
                    case "NotFound":
                        return GetText("UploadKeyFigureComments_NotFound");
                    case "Forbidden":
                        return GetText("UploadKeyFigureComments_Unauthorized");
                    default:
                        return ex.Message;
                }
            }
            catch (Exception)
            {
                return GetText("UploadKeyFigureComments_UnknownError");
            }

            return "";
        }

        /// <summary>
        /// Stores the URL without any validation and always returns true.
        /// </summary>
        public bool SetServiceUrl(string url)
        {
            Constants.baseUrl = url;

            return true;
        }

        /// <summary>
        /// Loads all agencies and their companies on first use and returns the cached result
        /// afterwards, at the cost of one request for the agency list plus one per agency. The
        /// field is assigned only after every request succeeds, so a failure leaves the cache null
        /// and the next call starts over. Id holds the agency's short name, which GetCompanyId
        /// compares against agencyId.
        /// </summary>
        public IAgencies GetAgencies()
        {
            if (agencies == null)
            {
                var newAgencies = new CoClasses.Entities.AgenciesClass();

                AgencyResource agencyResource = CurrentApiClient.Client.GetAgencyResource();

                foreach (Agency agency in agencyResource.List())
                {
                    IAgency Agency = newAgencies.Add();

                    Agency.Name = agency.name;
                    Agency.Id = agency.shortName;
                    AgencyCompanyResource agencyCompanyResource = CurrentApiClient.Client.GetAgencyCompanyResource(agency);
                    foreach (CompanyInfo company in agencyCompanyResource.List())
                    {
                        ICompany Company = ((CoClasses.Entities.AgencyClass) Agency).Add();

                        Company.Id = company.id;
                        Company.BusinessIdentityCode = company.businessIdentityCode;
                        Company.Name = company.name;
                    }
                }
                agencies = newAgencies;
            }
            return agencies;
        }

        /// <summary>
        /// Resolves an agency short name and a business identity code to the API company id. A null
        /// or empty agencyId searches every agency, and the first match in agency order wins;
        /// comparisons are ordinal and case-sensitive. For example, a code found in agencies A and
        /// B with agencyId "" returns A's company. No match throws CompanyNotFoundException with a
        /// localized message.
        /// </summary>
        public string GetCompanyId(string agencyId, string businessIdentityCode)
        {
            IAgencies agenciesInfo = GetAgencies();

            foreach (IAgency agency in (CoClasses.Entities.AgenciesClass) agenciesInfo)
            {
                // If agency shortname is set choose the corresponding agency
                if (String.IsNullOrEmpty(agencyId) ||  agency.Id.Equals(agencyId))
                {
                    foreach (ICompany company in (CoClasses.Entities.AgencyClass) agency)
                    {
                        if (company.BusinessIdentityCode.Equals(businessIdentityCode))
                        {
                            return company.Id;
                        }
                    }
                }
            }
            throw new CompanyNotFoundException(GetText ("CompanyIdNotFound"));
        }
        /// <summary>
        /// Sets the static GetText prefix for every instance; null or empty restores the
        /// culture-based prefix.
        /// </summary>
        public bool SetLanguage(string Language)
        {
            language = Language;
            return true;
        }
    }
}
