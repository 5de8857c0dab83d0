namespace Torlatec.Common
{
    /// <summary>
    /// Result of a server call. A reply of one byte carries the code itself, and long replies
    /// carry it in their low 16 bits, so every value stays below 256. 0 is success; Succes,
    /// Succeeded and NoError are the names the callers use for it.
    /// </summary>
    public enum ErrorCodes
    {
        Succes = 0,
        Succeeded = Succes,
        NoError = Succes,
        NoSucceded = 1,
        UnknownError,
        GeneralFailure,
        InternalError,
        SomethingWentWrong,
        ProcessError,
        ProtocolError,
        ApiError,
        UniAPIExecution,
        ServiceFailure,
        DatabaseException,
        Cannot_GetTable,
        NoConnection,
        ConnectionError,
        ServerNotFound,
        ServerNotResponding,
        OperationFailedDueToNetwork,
        TimeOut,
        UnexpectedErrorFromServer,
        NoStreamForReturn,
        NoLogin,
        NotLoggedIn,
        LoginRequired,
        NoSessionOrContext,
        InvalidPassword,
        UserIsLocked,
        AccountExpired,
        LicenseExpired,
        Uninitialized,
        NoRecords,
        RecordNotFound,
        RecordExists,
        RecordNotInCache,
        RecordNotFromThisCompany,
        RecordSizeExceededServer,
        ReferenceIntegrity,
        InvalidAccountType,
        SettlementDoesntMatch,
        WarningNoOfRecordsNotMatchDatabase,
    }

    /// <summary>
    /// Server a connection is made to. The value indexes the server list of the connection
    /// (0..4).
    /// </summary>
    public enum APITarget
    {
        Internal = 0,
        Production = 1,
        Live = 2,
    }

    /// <summary>
    /// Scheme of the service url. Any value above http asks for a secure transport.
    /// </summary>
    public enum HttpProtocol
    {
        http = 0,
        https = 1,
    }

    /// <summary>
    /// What a crud call does to the local caches. Add, Update and Delete are 0, 1 and 2, since
    /// the count list of a mixed crud call is indexed by them.
    /// </summary>
    public enum CacheUpdateAction
    {
        Add = 0,
        Update = 1,
        Delete = 2,
        Execute = 3,
    }
}
