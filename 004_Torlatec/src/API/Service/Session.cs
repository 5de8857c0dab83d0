/*
 * Keeps one client's login state with the service and builds the requests it sends. A static
 * cookie map, usable only after Init runs, lets other code find a Session by a GUID string. Each
 * call starts in InitCall, which can throttle and writes a shared header, and is then sent through
 * ServiceConnection. Most replies longer than one byte are decrypted by unpack with the
 * DecryptionKey that LoginAsync derives, while one-byte replies carry an error code. LoginAsync
 * must succeed before GetCompany, OpenCompany and the other calls can work, and OpenCompany
 * records companies in the openCompanies array that GetOpenCompany and GetRights search.
 */
namespace Torlatec.API.Service;

using global::System;
using global::System.Collections;
using global::System.Collections.Concurrent;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Net.Http;
using global::System.Net.Http.Headers;
using global::System.Threading;
using global::System.Threading.Tasks;
using Torlatec.ClientTools;
using Torlatec.ClientTools.DataModel;
using Torlatec.Common;
using Torlatec.Common.User;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.Service;

public delegate void NotificationHandler(Torlatec.Common.User.UserNotificationType Notification);
public class Session
{
    /// <summary>
    /// Maps cookie strings from GetCookie to their sessions across the process. It is null until
    /// Init runs, and every access locks on it, so GetCookie, GetSessionFromCookie or DeleteCookie
    /// called before Init throw on the null lock.
    /// </summary>
    static Dictionary<string, Session> userSessions;
    string ThisCookie;
    /// <summary>
    /// Stamped with UtcNow each time GetSessionFromCookie finds this session.
    /// </summary>
    DateTime lastSessionRequestedOn;
    /// <summary>
    /// Snapshot array of companies opened through OpenCompany. Readers copy the reference and
    /// search it, and OpenCompany publishes a new array instead of growing the one a reader may
    /// hold. It starts empty and is never null.
    /// </summary>
    CompanyInfo[] openCompanies;
    Company _DefaultCompany, _LastCompany;
    internal const byte DefaultVersion = 1;

    /// <summary>
    /// Creates the cookie lazily and registers this session under it. The TryGetValue check stops a
    /// repeat call from throwing on a duplicate key, and a cookie removed from the map is added
    /// back. After DeleteCookie, the next call makes a new GUID.
    /// </summary>
    public string GetCookie()
    {
        if (ThisCookie == null)
            ThisCookie = Guid.NewGuid().ToString();

        lock(userSessions)
        {
            if (!userSessions.TryGetValue(ThisCookie, out var _tmp))
                userSessions.Add(ThisCookie, this);
        }
        return ThisCookie;
    }

    /// <summary>
    /// Returns null for an unknown cookie. A found session has its last-request time refreshed
    /// under the same lock.
    /// </summary>
    public static Session GetSessionFromCookie(string Cookie)
    {
        lock (userSessions)
        {
            if (userSessions.TryGetValue(Cookie, out var session))
            {
                session.lastSessionRequestedOn = DateTime.UtcNow;
                return session;
            }
        }
        return null;
    }

    /// <summary>
    /// Clears the field before removing the entry, so a later GetCookie issues a fresh GUID.
    /// Nothing is removed when no cookie was ever issued.
    /// </summary>
    public void DeleteCookie()
    {
        var Cook = ThisCookie;
        ThisCookie = null;
        if (Cook != null)
            lock(userSessions)
            {
                userSessions.Remove(Cook);
            }
    }

    public Company DefaultCompany
    {
        get { return _DefaultCompany;}
        // The setter accepts only an instance that is open in this session and was fully loaded by
        // GetCompany. Any other non-null value is ignored and the old default stays; null clears
        // it.
        set 
        {
            if (value != null)
            {
                // check so it is not a fake Company
                var comp = GetOpenCompany(value.RowId);
                if (comp != null && comp.LoadedInGetCompany && comp.IdKey == 123)
                    _DefaultCompany = comp;
            }
            else
                _DefaultCompany = null;
        }
    }

    /// <summary>
    /// Linear search of the open-company snapshot by id. On a match it returns the shared instance
    /// from Company.Get rather than the stored CompanyInfo, and it returns null when the company
    /// was never opened.
    /// </summary>
    public Company GetOpenCompany(int CompanyId)
    {
        var companies = openCompanies;
        for (int i = 0, cnt = companies.Length; i < cnt; i++)
        {
            var comp = companies[i];
            if (comp.CompanyId == CompanyId)
                return Company.Get(CompanyId);
        }
        return null;
    }

    /// <summary>
    /// Same search, but by exact, case-sensitive name.
    /// </summary>
    public Company GetOpenCompany(string Name)
    {
        var companies = openCompanies;
        for (int i = 0, cnt = companies.Length; i < cnt; i++)
        {
            var comp = companies[i];
            if (comp.Name == Name)
                return Company.Get(comp.CompanyId);
        }
        return null;
    }

    /// <summary>
    /// Returns rights for an open company
    /// </summary>
    /// <param name="Comp"></param>
    /// <returns>long. 0 if no access</returns>
    public long GetRights(Company Comp)
    {
        if (Comp != null)
        {
            var CompanyId = Comp.RowId;
            var companies = openCompanies;
            for (int i = 0, cnt = companies.Length; i < cnt; i++)
            {
                var comp = companies[i];
                if (comp.CompanyId == CompanyId)
                    return comp.Rights;
            }
        }
        return 0;
    }

    /// <summary>
    /// Internal method to open a company for a user. Only "opened" companies will allow for the user to execute API calls.
    /// </summary>
    /// <param name="CompanyId"></param>
    /// <param name="SetAsDefault"></param>
    /// <returns>Task</returns>
    public Task<Company> OpenCompany(int CompanyId, bool SetAsDefault = true, Company Comp = null)
    {
        // RunContinuationsAsynchronously keeps callers' continuations off the thread that
        // completes the service call.
        var tcs = new TaskCompletionSource<Company>(TaskCreationOptions.RunContinuationsAsynchronously);
        GetCompany(CompanyId, null, Comp, true).ContinueWith(e =>
        {
            if (e.IsFaulted)
                tcs.TrySetException(e.Exception);
            else
            {
                Comp = e.Result;
                if (Comp != null && Comp.RowId != 0)
                {
                    // Only the field is set here, so the DefaultCompany setter's checks are
                    // bypassed.
                    if (SetAsDefault)
                        _DefaultCompany = Comp;
                    // Found before the snapshot is taken; the branch below either appends a new
                    // entry or refreshes the rights on the existing one.
                    var existing = GetOpenCompany(CompanyId);
                    var companies = openCompanies;
                    if (existing == null)
                    {
                        // an array will resize the next time the set the value. One should consider a .net List instead
                        int Max = companies.Length;
                        // Array.Resize copies into a new array, and only the assignment to
                        // openCompanies makes the new entry visible, so concurrent readers keep
                        // iterating their old array.
                        Array.Resize(ref companies, Max + 1);
                        companies[Max] = new CompanyInfo() { CompanyId = CompanyId, Rights = Comp.Rights, Name = Comp._Name };
                        openCompanies = companies;
                    }
                    else
                    {
                        for (int i = 0; i < companies.Length; i++)
                        {
                            if (companies[i].CompanyId == CompanyId)
                            {
                                // This updates the stored entry in place; CompanyInfo is a
                                // class, so the open list sees the new rights at once.
                                companies[i].Rights = Comp.Rights;
                                break;
                            }
                        }
                    }
                }
                // Reached both on success and with a null company, so callers must test the
                // result.
                tcs.TrySetResult(Comp);
            }
        }, TaskContinuationOptions.None);
        return tcs.Task;
    }

    /// <summary>
    /// Must run once before any cookie method. A second call returns at once because the session
    /// map already exists. It also fills the static method GUIDs used by the calls below.
    /// </summary>
    internal static void Init()
    {
        if (userSessions != null)
            return;
        ClientTools.Localization.SetLocalizationStrings(null);
        var decompress = new Decompress();
        userSessions = new Dictionary<string, Session>();
        GetCompaniesGuid = new Guid(0xB5DF2709, 0xED88, 0x466B, 0xA7, 0xCC, 0x6A, 0xEF, 0xDC, 0xAF, 0x20, 0xB6);
        GetCompanyGuid = new Guid(0xDFF0430F, 0xDFF2, 0x4522, 0x83, 0xED, 0xF3, 0x3A, 0xD3, 0x54, 0x7D, 0x4E);
        ChangepasswordGuid = new Guid("6193a7d3-5bf8-4073-b6c0-2a7b01bd4a47");
        RequestCompanyAccessGuid = new Guid("3491cb08-aa7f-49a0-9a82-537880705463");
        ExceptionGuid = new Guid("eb855ec6-f994-436e-becc-74f598d6d591");
        LoggedInGuid = new Guid("99827a08-6b37-4829-9d54-5ef4a0b7348b");
        ServerVersionGuid = new Guid("2cdbd65f-a68f-40c1-84d0-6a9b53ce2f5c");
        ExchangeRateGuid = new Guid("ad3bf363-6f65-4472-ad6f-33d8d4a0e32a");
    }

    /// <summary>
    /// Method identifiers that InitCall writes first in each request header. They stay Guid.Empty
    /// until Init runs.
    /// </summary>
    private static Guid
        GetCompaniesGuid,
        GetCompanyGuid,
        ChangepasswordGuid,
        RequestCompanyAccessGuid,
        ExceptionGuid,
        LoggedInGuid,
        ServerVersionGuid,
        ExchangeRateGuid;

    public static Session GlobalSession;
    /// <summary>
    /// Set when a global connection exists at construction. A restricted session drops MessageUrl,
    /// company menus, control access lists and user labels from replies, and treats AD as
    /// validated.
    /// </summary>
    internal readonly bool restricted;
    public readonly TorlatecConnection Connection;
    internal readonly Torlatec.Service.ITorlatecService ServiceConnection;

    /// <summary>
    /// The 16-byte login token copied into every request header. Null means not logged in and makes
    /// InitCall write 16 empty bytes instead.
    /// </summary>
    private byte[] LoggedInCookie;
    /// <summary>
    /// Cool-down in seconds that InitCall applies before each request; zero means no delay.
    /// </summary>
    internal byte takecare;
    public bool AdValidated;

    /// <summary>
    /// Starts with an empty open-company array so the searches never meet null. ServiceConnection
    /// is taken from the passed connection.
    /// </summary>
    public Session(TorlatecConnection Connection)
    {
        openCompanies = Array.Empty<CompanyInfo>();
        if (TorlatecConnection.GlobalConnection != null)
        {
            Connection = TorlatecConnection.GlobalConnection;
            restricted = true;
        }
        this.Connection = Connection;
        ServiceConnection = Connection.ServiceConnection;
    }
    /// <summary>
    /// Decrypts a reply with the key fixed at login or restored by FromArray.
    /// </summary>
    private byte[] unpack(byte[] buf)
    {
        return Encryption.Decrypt(buf, DecryptionKey);
    }

    private ErrorCodes __LastError;
    /// <summary>
    /// A value equal to the current one is ignored. LoginRequired is stored as NotLoggedIn and also
    /// sets a one-second cool-down. NotLoggedIn then clears the login through TestForNotLoggedin
    /// and raises LoggedOut.
    /// </summary>
    internal ErrorCodes _LastError
    {
        get { return __LastError; }
        set
        {
            if (__LastError == value)
                return;
            if (value == ErrorCodes.LoginRequired)
            {
                takecare = 1;
                __LastError = ErrorCodes.NotLoggedIn;
                TestForNotLoggedin(ErrorCodes.NotLoggedIn);
                return;
            }
            __LastError = value;
            TestForNotLoggedin(value);
        }
    }

    public ErrorCodes LastError
    {
        get { return __LastError; }
    }

    protected internal bool _checkWarning;
    UserPreference _Preference;
    bool _useCompression;
    internal bool _LoggendIn;

    public readonly DateTime BuildTime;
    public DateTime ServerBuildTime;
    public int ServerVersion;
    public int ProgramVersion;
    public bool NeedToUpdate;
    /// <summary>
    /// Escalating cool-down used after failed live logins; CallLogin raises it.
    /// </summary>
    byte needCheck;
    public bool NoCheck;
    public string MessageUrl;
    int MessageNumber;
    /// <summary>
    /// Key passed to Encryption.Decrypt for every reply. LoginAsync derives it and FromArray
    /// restores it.
    /// </summary>
    internal int DecryptionKey;
    internal User user;

    /// <summary>
    /// Serializes the state needed to resume this session elsewhere, and FromArray must read the
    /// same fields in the same order. The login block is written only while logged in: the 16-byte
    /// cookie, the user, the server build time and versions, and the cool-down.
    /// </summary>
    public byte[] ToArray()
    {
        var cs = StreamingManagerReuse.Create();
        StreamingManager.writeNum(MessageNumber, cs);
        StreamingManager.writeNum(DecryptionKey, cs);
        cs.writeByte(_useCompression ? (byte)1 : (byte)0);
        cs.writeByte(_LoggendIn ? (byte)1 : (byte)0);
        if (_LoggendIn)
        {
            cs.write(LoggedInCookie, 0, 16);
            cs.ToStream(user);
            StreamingManager.writeSmallDateTime(ServerBuildTime, cs);
            StreamingManager.writeNum(ServerVersion, cs);
            StreamingManager.writeNum(ProgramVersion, cs);
            cs.writeByte(takecare);
        }
        return cs.ToByteArrayAndExit();
    }

    /// <summary>
    /// Reverses ToArray field by field. When the stored session was not logged in, it only clears
    /// the cookie and keeps any user already held. The stream is released at the end.
    /// </summary>
    public void FromArray(byte[] buf)
    {
        var cs = StreamingManagerReuse.Create(buf);
        MessageNumber = (int)StreamingManager.readNum(cs);
        DecryptionKey = (int)StreamingManager.readNum(cs);
        _useCompression = cs.readByte() != 0;
        _LoggendIn = cs.readByte() != 0;
        if (_LoggendIn)
        {
            LoggedInCookie = cs.readBytes(16);
            user = new User();
            cs.ToObject(user);
            ServerBuildTime = StreamingManager.readSmallDateTime(cs);
            ServerVersion = (int)StreamingManager.readNum(cs);
            ProgramVersion = (int)StreamingManager.readNum(cs);
            takecare = cs.readByte();
        }
        else
            LoggedInCookie = null;
        cs.Release();
    }

    /// <summary>
    /// Writes the backing field directly, so it never re-enters the _LastError setter. For
    /// NotLoggedIn it drops the login flag and cookie, then raises LoggedOut to subscribers.
    /// </summary>
    internal void TestForNotLoggedin(ErrorCodes err)
    {
        __LastError = err;
        if (err == ErrorCodes.NotLoggedIn)
        {
            _LoggendIn = false;
            LoggedInCookie = null;
            RaiseNotification(Torlatec.Common.User.UserNotificationType.LoggedOut);
        }
    }

    public Guid LogoutCookie
    {
        get
        {
            // Builds the Guid from the stored 16 bytes. When not logged in the cookie is null and
            // the Guid constructor throws.
            return new Guid(LoggedInCookie);
        }
    }

    public event NotificationHandler NotificationRaised;
    public void RaiseNotification(Torlatec.Common.User.UserNotificationType Notification)
    {
        // Handlers run synchronously on the calling thread, which is often a task continuation
        // thread because _LastError is set inside continuations.
        NotificationRaised?.Invoke(Notification);
    }

    private class CompanySort : IComparer<Company>
    {
        /// <summary>
        /// Orders by name using the current culture, ignoring case. GetCompanies uses it, so both
        /// fresh and cached lists come back sorted.
        /// </summary>
        public int Compare(Company x, Company y)
        {
            return string.Compare(x._Name, y._Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
    static CompanySort Compsort;

    #region public properties

    public UserPreference Preference
    {
        get { return _Preference; }
    }

    public bool UseCompression
    {
        get { return _useCompression; }
    }

    public bool LoggedIn { get { return _LoggendIn; } }

    public void SetInternalCall()
    {
        DecryptionKey = 0;
    }

    /// <summary>
    /// Throws when no user has been loaded, because user stays null until a login or FromArray
    /// fills it.
    /// </summary>
    public int Uid { get { return user.Uid; } }
    public string LoginId { get { return user._LoginId; } }
    public User User { get { return user; } }
    #endregion

    /// <summary>
    /// Is set if user is taking care of a few performance issues
    /// </summary>
    public bool Takecare { get { return takecare != 0; } }

    /// <summary>
    /// Tick time before which the next throttled request may go. Each throttled request pushes it
    /// forward by the cool-down.
    /// </summary>
    ulong NextCall;

    /// <summary>
    /// Builds the header every call here uses: the 16-byte method id, then either the 16-byte login
    /// cookie with a new message number or 16 empty bytes with no number, then the company id and
    /// method version. Callers append their own arguments after it.
    /// </summary>
    internal StreamingManagerReuse InitCall(Guid MethodId, int CompanyId, byte ApiMethodVersion)
    {
        // one has over used the API
        if (takecare != 0)
        {
            // Example: takecare 2 gives a wait of 2000 ms. At tick 5000 with NextCall 0 the target
            // becomes 7000, and a second call at tick 5100 queues behind it at 9000, so requests
            // are spaced by the cool-down. The loop polls every 100 ms and blocks the calling
            // thread.
            var wait = 1000 * (uint)takecare;
            var now = (ulong)(uint)Environment.TickCount;
            now = (now > NextCall) ? now + wait : NextCall + wait;
            NextCall = now;
            while (now > (uint)Environment.TickCount)
                Thread.Sleep(100);
        }

        var cs = StreamingManagerReuse.Create(CompanyId);
        cs.write(MethodId.ToByteArray(), 0, 16);
        var _LoggedInCookie = LoggedInCookie;
        if (_LoggedInCookie != null)
        {
            cs.write(_LoggedInCookie, 0, 16);
            // Interlocked keeps numbers unique when several calls build headers at once. The
            // number is also stored on the stream.
            var msgNo = Interlocked.Increment(ref MessageNumber);
            cs.writeNum(msgNo);
            cs.MessageNumber = msgNo;
        }
        else
            cs.FillEmpty(16);
        cs.writeNum(CompanyId);
        cs.writeByte(ApiMethodVersion);
        return cs;
    }

    #region logOut
    /// <summary>
    /// The logout request is built before LoggedInCookie is cleared, so it still carries the
    /// cookie. Local state and caches are reset before the server answers. When not logged in it
    /// returns null instead of a task, so callers must check before awaiting.
    /// </summary>
    public Task LogOut()
    {
        if (_LoggendIn)
        {
            _LoggendIn = false;
            __LastError = 0;
            DeleteCookie();
            var cs = InitCall(new Guid("01E4A552-2FA1-4D9F-9E06-346993E76524"), 0, 1);
            LoggedInCookie = null;
            Company.LastCompany = null;
            _DefaultCompany = null;
            _lastLoaded = null;
            return ServiceConnection.CallErrorCode(this, cs);
        }
        return null;
    }
    #endregion

    #region Login
    /// <summary>
    /// Skips the round trip when the same login id is already logged in without error; the password
    /// is not compared in that case. Otherwise it resets the session, sends the login parameters
    /// and a fresh per-login key, and lets CallLogin complete the returned task.
    /// </summary>
    public Task<ErrorCodes> LoginAsync(string LoginId, string Password, Torlatec.Common.User.LoginType loginProfile, Guid AccessIdent, Language DefaultLanguage = default(Language), string OSUser = null)
    {
        if (_LoggendIn && _LastError == ErrorCodes.NoError && LoggedInCookie != null)
        {
            if (user?._LoginId == LoginId)/// same user, no need to login again
                return BaseAPI.RetErr(ErrorCodes.NoError);
        }

        DeleteCookie();
        _useCompression = Decompress.Implemented;
        // The user sent is the current process's user name and domain joined by a slash, such as
        // "user/DOMAIN".
        OSUser = Environment.UserName + "/" + Environment.UserDomainName;

        var Par = new LoginCommon();
        Par.LoginId = LoginId;
        Par.password = Password;
        Par.isEncrypted = true;
        Par.loginProfile = loginProfile;
        Par.DefaultLanguage = DefaultLanguage;
        Par.compression = _useCompression;
        Par.ClientAPIVersion = 88;
        Par.AccessIdent = AccessIdent;
        // Copied before the cookie is cleared below, so the server receives the previous token or
        // null.
        Par.LoggedInCookie = LoggedInCookie;

        // Cleared before InitCall, so the login header carries 16 empty bytes and no message
        // number.
        LoggedInCookie = null;
        _LoggendIn = false;

        var MethodId = new Guid(0xE8C46C66, 0xECB0, 0x43B9, 181, 0xF, 172, 97, 161, 49, 215, 86);
        var cs = InitCall(MethodId, 0, 1);
        cs.ToStream(Par);
        var keyBytes = Guid.NewGuid().ToByteArray();
        // Folds a fresh random GUID into a 64-bit key. Byte i is shifted left by 4*i bits and
        // XORed into a start value of 15, from the last byte down to the first. DecryptionKey then
        // XORs the high and low 32-bit halves; for k = 0x0000000100000010 it is 0x11.
        long k = 15;
        for (int i = keyBytes.Length; --i >= 0; )
        {
            var m = (long)keyBytes[i] << (i << 2);
            if (m != 0)
                k ^= m;
        }
        DecryptionKey = (int)(k ^ (k >> 32));
        cs.writeNum(DecryptionKey);
        // The full 64-bit key is sent along with the folded one. CallLogin treats a reply that
        // does not echo it as a failed login.
        cs.write(k);
        // The counter advances here because the cookie-less header carried no message number.
        cs.writeNum(++MessageNumber);
        cs.write(OSUser);
        cs.writeByte0();
        var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
        CallLogin(cs, tcs, k);
        return tcs.Task;
    }

    /// <summary>
    /// Runs the login call and parses the reply in its continuation. A reply longer than four bytes
    /// is a full login record read in fixed order. A shorter reply carries an error code in its
    /// first byte, and a null reply counts as NoSucceded.
    /// </summary>
    private void CallLogin(StreamingManagerReuse cs, TaskCompletionSource<ErrorCodes> tcs, long callKey)
    {
        ServiceConnection.Call(this, cs).ContinueWith(e =>
        {
            _LoggendIn = false;
            if (e.IsFaulted)
                tcs.TrySetException(e.Exception);
            else
            {
                ErrorCodes err;
                var ResultBytes = e.Result;
                if (ResultBytes != null)
                {
                    if (ResultBytes.Length > 4)
                    {
                        // Reset before parsing so a successful login lifts any earlier cool-down.
                        // On the live target it is then replaced by the server's cool-down byte.
                        takecare = 0;
                        var rcs = StreamingManagerReuse.Create(unpack(ResultBytes));
                        user = new User();
                        rcs.ToObject(user);
                        LoggedInCookie = rcs.readBytes(16);
                        ServerBuildTime = StreamingManager.readSmallDateTime(rcs);
                        ServerVersion = (int)rcs.readNum();
                        ProgramVersion = (int)rcs.readNum();
                        NeedToUpdate = rcs.readBoolean();
                        var cool = rcs.readByte(); // Cool Down
                        if (Connection.Target == APITarget.Live)
                            takecare = cool;

                        var recvCallKey = rcs.readInt64();

                        // A reply that does not echo the call key is reported as InvalidPassword.
                        // A matching echo succeeds only if a cookie was read.
                        if (recvCallKey != callKey)
                            err = ErrorCodes.InvalidPassword;
                        else
                            err = (LoggedInCookie != null) ? ErrorCodes.NoError : ErrorCodes.NoSucceded;

                        var flags = rcs.readNum();
                        _Preference = new UserPreference();
                        _Preference.Flags = flags;
                        // The flags always arrive; the full preference object follows only when
                        // the boolean is true.
                        if (rcs.readBoolean())
                            rcs.ToObject(_Preference);
                        MessageUrl = rcs.readString();
                        if (restricted)
                            MessageUrl = null;
                        _LoggendIn = true;
                        _lastLoaded = null;
                        rcs.Release();
                    }
                    else
                    {
                        err = (ErrorCodes)ResultBytes[0];
                        // These account and licence failures jump the escalation counter to at
                        // least 30.
                        if (err == ErrorCodes.Uninitialized || err == ErrorCodes.LicenseExpired || err == ErrorCodes.UserIsLocked || err == ErrorCodes.AccountExpired)
                            needCheck = Math.Max(needCheck, (byte)30);
                    }
                }
                else
                    err = ErrorCodes.NoSucceded;
                // Goes through the setter, so a NotLoggedIn result also raises the LoggedOut
                // notification.
                _LastError = err;
                // Each failed live login takes the current counter as its cool-down and then
                // raises the counter, up to 100. Example: needCheck 0 gives no delay and becomes
                // 1, so the next failure makes each request wait 1 second. After a locked account
                // the wait is 30 seconds.
                if (err != ErrorCodes.NoError && Connection.Target == APITarget.Live)
                {
                    takecare = needCheck;
                    if (needCheck < 100)
                        needCheck++;
                }
                tcs.TrySetResult(err);
            }
        }, TaskContinuationOptions.None);
    }

    #endregion

    public Task<StandardError[]> GetErrors()
    {
        return GetErrors(__LastError);
    }

    /// <summary>
    /// For NoError it returns an empty array without a call. A faulted call yields null rather than
    /// an exception, and a one-byte reply yields an empty array. Otherwise the decrypted reply is
    /// read as a StandardError array.
    /// </summary>
    public Task<StandardError[]> GetErrors(ErrorCodes lastError)
    {
        // not needed to read Standard errors if no error exists
        if (lastError == ErrorCodes.NoError)
        {
            var t = new TaskCompletionSource<StandardError[]>();
            t.TrySetResult(Array.Empty<StandardError>());
            return t.Task;
        }

        var MethodId = new Guid(0x75BCA852, 0xE972, 0x4936, 144, 104, 118, 81, 0x46, 40, 169, 44);
        var cs = InitCall(MethodId, 0, 1);
        var tcs = new TaskCompletionSource<StandardError[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        ServiceConnection.Call(this, cs).ContinueWith(e =>
        {
            if (e.IsFaulted)
                tcs.TrySetResult(null);
            else if (e.Result != null && e.Result.Length == 1)
                // A one-byte reply is an error code and carries no errors.
                tcs.TrySetResult(Array.Empty<StandardError>());
            else
                tcs.TrySetResult((StandardError[])StreamingManager.ToArray(typeof(StandardError), unpack(e.Result), 88));
        }, TaskContinuationOptions.None);
        return tcs.Task;
    }

    #region ExecuteCommand
    /// <summary>
    /// Returns NotLoggedIn at once when the local flag is false. The continuation clears the flag
    /// only on a NotLoggedIn answer, and raises no LoggedOut notification. Because the original
    /// task is returned, callers may see the result before the flag is cleared.
    /// </summary>
    public Task<ErrorCodes> IsLoggedIn()
    {
        if (!_LoggendIn)
            return BaseAPI.RetErr(ErrorCodes.NotLoggedIn);
        var cs = InitCall(LoggedInGuid, 0, 1);
        var res = ServiceConnection.CallErrorCode(this, cs);
        res.ContinueWith(e =>
        {
            if (!e.IsFaulted && e.Result == ErrorCodes.NotLoggedIn)
                _LoggendIn = false;
        }, TaskContinuationOptions.None);
        return res;
    }

    /// <summary>
    /// The reply packs two values into one long. The low 32 bits are the server build time in
    /// SmallDateTime form and the high 32 bits are the version, so a value of 0x00000007 followed
    /// by any time gives version 7. Both are cached on the session.
    /// </summary>
    public Task<int> GetServerVersion()
    {
        var tcs = new TaskCompletionSource<int>();
        var cs = InitCall(ServerVersionGuid, 0, 1);
        ServiceConnection.CallLong(this, cs).ContinueWith(e =>
        {
            if (e.IsFaulted)
                tcs.TrySetException(e.Exception);
            else
            {
                var data = e.Result;
                ServerBuildTime = SmallDateTime.Unpack((uint)data);
                ServerVersion = (int)(data >> 32);
                tcs.TrySetResult(ServerVersion);
            }
        }, TaskContinuationOptions.None);
        return tcs.Task;
    }

    /// <summary>
    /// The company id goes in the request body; the header is sent with company 0.
    /// </summary>
    public Task<long> LastActiveMS(int CompanyId)
    {
        var cs = InitCall(new Guid("7A221F37-7E63-476D-85D5-D9FF17225E46"), 0, 1);
        cs.writeNum(CompanyId);
        return ServiceConnection.CallLong(this, cs);
    }

    /// <summary>
    /// Both passwords are written as strings followed by a zero byte, and the result is only the
    /// error code.
    /// </summary>
    public Task<ErrorCodes> ChangePassword(string OldPsw, string NewPsw)
    {
        var cs = InitCall(ChangepasswordGuid, 0, 1);
        cs.write(OldPsw);
        cs.write(NewPsw);
        cs.writeByte0();
        return ServiceConnection.CallErrorCode(this, cs);
    }

    public Task<ErrorCodes> RecoverPassword(string LoginId)
    {
        var cs = InitCall(new Guid("70e44b9e-33fd-4177-81ab-678a0ce2a9cd"), 0, 1);
        cs.write(LoginId);
        return ServiceConnection.CallErrorCode(this, cs);
    }

    /// <summary>
    /// Comp must not be null, because its CompanyId goes into the header.
    /// </summary>
    public Task<ErrorCodes> ValidateToken(string token, Company Comp)
    {
        var cs = InitCall(new Guid("449AC770-21BA-4A53-BAA0-9FECBAA47890"), Comp.CompanyId, 1);
        cs.write(token);
        return ServiceConnection.CallErrorCode(this, cs);
    }

    public Task<ErrorCodes> MessageRecieved(int MessageNumber, int CompanyId)
    {
        var cs = InitCall(new Guid("74B9D8F5-1263-4F45-893F-79B41BB9DD26"), CompanyId, 1);
        cs.writeNum(MessageNumber);
        return ServiceConnection.CallErrorCode(this, cs);
    }

    /// <summary>
    /// The local user record changes before the call is sent, whatever the server answers, since
    /// CallVoid returns nothing.
    /// </summary>
    public void SetDefaultCompany(int CompanyId)
    {
        var cs = InitCall(new Guid("0ABFAAEB-0B87-43DF-9DC3-6313597727F7"), 0, 1);
        user._DefaultCompany = CompanyId;
        cs.writeNum(CompanyId);
        ServiceConnection.CallVoid(this, cs);
    }

    /// <summary>
    /// Sends nothing unless the preference exists and is marked Updated. The flag is cleared before
    /// sending, so a failed call is not retried. The preference is serialized into its own buffer
    /// and sent after the flags.
    /// </summary>
    public void UpdateUserPreference()
    {
        if (Preference == null || !_Preference.Updated)
            return;

        var ws = StreamingManagerReuse.Create();
        ws.ToStream(_Preference);
        var data = ws.ToByteArrayAndExit();

        var cs = InitCall(new Guid("5E41CAE9-21C8-4747-9DA1-BEE5044BEBFC"), 0, 1);
        _Preference.Updated = false;
        cs.writeNum(_Preference.Flags);
        StreamingManager.writeBytes(data, cs);
        ServiceConnection.CallVoid(this, cs);
    }

    #endregion

    /// <summary>
    /// Returns a cached company unless force is set: the default or last company is reused when its
    /// id or name fits, otherwise Company.Get looks up the id. A server load reads the reply into
    /// Comp, or into the open instance or a new CompanyClient. It then reads user fields, tables,
    /// labels, AD settings, control access and menu, in that order. When not logged in it returns
    /// null and sets NotLoggedIn.
    /// </summary>
    private Task<Company> GetCompany(int CompanyId, string Name, Company Comp, bool force = false)
    {
        if (!_LoggendIn)
        {
            _LastError = ErrorCodes.NotLoggedIn;
            var tcs = new TaskCompletionSource<Company>();
            tcs.TrySetResult(null);
            return tcs.Task;
        }
        // get company from cache (try to do it fast)
        var comp = _DefaultCompany ?? Company.LastCompany;
        if (CompanyId != 0)
        {
            // A by-id lookup can still come back null from Company.Get, which sends the request to
            // the server below.
            if (comp == null || comp.CompanyId != CompanyId)
                comp = Company.Get(CompanyId);
        }
        else
        {
            // By name, the cached company is kept only if its name matches ignoring case. There is
            // no other by-name cache lookup.
            if (comp != null && string.Compare(comp._Name, Name, StringComparison.OrdinalIgnoreCase) != 0)
                comp = null;
        }

        if (comp != null && !force)
        {
            // Set directly, so a cache hit clears the error without running the setter's logout
            // check.
            __LastError = 0;
            var tcs = new TaskCompletionSource<Company>();
            tcs.TrySetResult(comp);
            return tcs.Task;
        }

        // reuse the param comp if exists, manydifferent Session-functions . 
        // This to fix a problem. Cause by user has opened a company, now he wants to ensure that the data is uptodate, then the session would create a new instant of Company
        // and the first instant of comp would stay stale and work on its own.
        if (Comp == null)
            Comp = comp;

        var cs = InitCall(GetCompanyGuid, CompanyId, 1);
        cs.write(Name);
        var tcs1 = new TaskCompletionSource<Company>(TaskCreationOptions.RunContinuationsAsynchronously);
        ServiceConnection.Call(this, cs).ContinueWith(e =>
        {
            if (e.IsFaulted)
            {
                _LastError = ErrorCodes.UnknownError;
                tcs1.TrySetException(e.Exception);
            }
            else
            {
                var data = e.Result;
                if (data != null && data.Length > 1)
                {
                    // The stream starts with the requested id and is given the loaded RowId once
                    // the company is read, since a by-name request arrives with id 0.
                    var rc = StreamingManagerReuse.Create(CompanyId, 0, unpack(data));
                    if (Comp == null)
                    {
                        if (force)
                            Comp = GetOpenCompany(CompanyId);
                        if (Comp == null)
                            Comp = new CompanyClient();
                    }
                    rc.ToObject(Comp);
                    rc.CompanyId = Comp.RowId;

                    Dictionary<int, TableField[]> MyUserFields = null;
                    int UfNo, CntUserFields = 0;
                    // User fields arrive as groups keyed by a nonzero table number and end with a
                    // zero. CntUserFields totals the fields across all groups.
                    while ((UfNo = (int)rc.readNum()) != 0)
                    {
                        var uf = (TableField[])rc.ToArray(typeof(TableField));
                        if (MyUserFields == null)
                            MyUserFields = new Dictionary<Int32, TableField[]>();
                        CntUserFields += uf.Length;
                        MyUserFields.Add(UfNo, uf);
                    }

                    List<TableHeader> MyUserTables = null;
                    // Each table header is preceded by a nonzero byte and a zero byte ends the
                    // list, so a reply with no tables leaves MyUserTables null.
                    while (rc.readByte() != 0)
                    {
                        var oh = new TableHeaderClient();
                        rc.ToObject(oh);
                        if (MyUserTables == null)
                            MyUserTables = new List<TableHeader>();
                        MyUserTables.Add(oh);
                    }

                    // A reply without user tables counts as zero tables.
                    var changeUserFields = Comp.UserTables == null || (MyUserTables?.Count ?? 0) != Comp.UserTables.Count || CntUserFields != Comp.CountUserFields;

                    // Labels come as a count, then for each label a language byte and two strings.
                    // The localization is looked up again only when the language differs from the
                    // previous label. Label ids count down from cnt to 1, so 3 labels get 3, 2 and
                    // 1.
                    int cnt = (int)rc.readNum();
                    if (cnt > 0)
                    {
                        int oldLang = -1;
                        Localization MyLoc = null;
                        while (--cnt >= 0)
                        {
                            byte LanNo = rc.readByte();
                            if (LanNo != oldLang)
                            {
                                oldLang = LanNo;
                                MyLoc = ClientTools.Localization.GetLocalization((Language)oldLang);
                            }
                            if (!restricted)
                                MyLoc.AddUserLabel(rc.readString(), rc.readString(), cnt + 1); // number must not be different from zero, so add +1
                            else
                            {
                                // Restricted sessions still read past both strings so the fields
                                // after them stay aligned.
                                rc.SkipString();
                                rc.SkipString();
                            }
                        }
                    }

                    // Without AD control the session counts as validated.
                    if (rc.readBoolean())
                    {
                        Comp._HasADControl = true;
                        Comp._ADClientId = rc.GetGuid();
                        Comp._ADTenantId = rc.GetGuid();
                        AdValidated = rc.readBoolean();
                    }
                    else
                        AdValidated = true;

                    // Read only when the outer byte is nonzero. Each group starts with a nonzero
                    // byte and ends its id list with zero. An add-all group starts from every
                    // known control id and removes the listed ids; other groups add them. Example:
                    // an add-all group with ids 5 and 7 and no ControlIdMap leaves 1 to 599
                    // without 5 and 7, which is 597 ids. The groups are merged, sorted and
                    // trimmed.
                    List<int> AccessList = null;
                    if (rc.readByte() != 0)
                    {
                        List<int> AddIds = null;
                        while (rc.readByte() != 0)
                        {
                            if (AddIds == null)
                                AddIds = new List<int>();
                            bool addAll = rc.readByte() != 0;
                            if (addAll)
                            {
                                if (UserControlPropertiesBase.ControlIdMap != null)
                                    AddIds.AddRange(UserControlPropertiesBase.ControlIdMap.Keys);
                                else
                                {
                                    if (AddIds.Capacity < 600)
                                        AddIds.Capacity = 600;
                                    for (int i = 1; i < 600; i++)
                                        AddIds.Add(i);
                                }
                            }
                            int ControlId;
                            while ((ControlId = (int)rc.readNum()) != 0)
                            {
                                if (addAll)
                                    AddIds.Remove(ControlId);
                                else
                                    AddIds.Add(ControlId);
                            }
                            if (AddIds.Count > 0)
                            {
                                if (AccessList == null)
                                {
                                    AccessList = AddIds;
                                    AddIds = null;
                                }
                                else
                                {
                                    AccessList.AddRange(AddIds);
                                    AddIds.Clear();
                                }
                            }
                        }
                        if (AccessList != null && AccessList.Count > 0)
                        {
                            AccessList.Sort();
                            AccessList.Capacity = AccessList.Count;
                        }
                    }
                    // The list is null when the section is absent or every group came out empty.
                    Comp.ControlAccessList = AccessList;
                    if (rc.readByte() != 0)
                    {
                        Comp.XmlMenu = rc.readString();
                        Comp.menuFlags = (int)rc.readNum();
                    }
                    else
                    {
                        Comp.XmlMenu = null;
                        Comp.menuFlags = 0;
                    }
                    rc.Release();

                    // add round-trip company if it does not exist
                    Company.AddCompany(Comp);

                    // User types are rebuilt only when the company had no tables or the table
                    // count or total field count differs. For example, a reply of 2 tables with 10
                    // fields against a held 2 and 10 rebuilds nothing.
                    if (changeUserFields)
                    {
                        Comp.SetUserField(MyUserFields);
                        Comp.UserTables = MyUserTables;
                        Comp.GenerateUserType();
                    }

                    // Say company is fully loaded
                    Comp.LoadedInGetCompany = true;
                    // Applied after the company is registered, so menu and access data are
                    // stripped from the shared instance for restricted sessions.
                    if (restricted)
                    {
                        Comp.XmlMenu = null;
                        Comp.menuFlags = 0;
                        Comp.ControlAccessList = null;
                        AdValidated = true;
                    }
                    _LastError = ErrorCodes.NoError;
                }
                else
                {
                    // A null reply leaves the last error unchanged; a one-byte reply stores its
                    // code.
                    Comp = null;
                    if (data != null && data.Length == 1)
                        _LastError = (ErrorCodes)data[0];
                }
                tcs1.TrySetResult(Comp);
            }
        }, TaskContinuationOptions.None);
        return tcs1.Task;
    }

    public Task<Company> GetCompany(int CompanyId)
    {
        return GetCompany(CompanyId, null, null);
    }

    public Task<Company> GetCompany(int CompanyId, Company Comp)
    {
        return GetCompany(CompanyId, null, Comp);
    }

    /// <summary>
    /// ForceLoad skips the cache and reloads into Comp.
    /// </summary>
    public Task<Company> GetCompany(int CompanyId, Company Comp, bool ForceLoad)
    {
        return GetCompany(CompanyId, null, Comp, ForceLoad);
    }

    public Task<Company> GetCompany(string Name)
    {
        return GetCompany(0, Name, null);
    }

    public Task<Company> GetCompany(string Name, Company Comp)
    {
        return GetCompany(0, Name, Comp);
    }

    /// <summary>
    /// Only the company list cache is dropped; open companies and the default company stay.
    /// </summary>
    public void ClearCompaniesCache()
    {
        _lastLoaded = null;
    }

    /// <summary>
    /// Only the plain list, with all arguments zero, is cached, and a cached list is returned with
    /// NoError and no call. Other requests always go to the server. Results are deserialized as
    /// CompanyType and sorted by name. A one-byte reply is its error code, and a null reply gives
    /// NoSucceded with a null array.
    /// </summary>
    internal Task<Company[]> GetCompanies(byte Standard, CountryCode Code, int Uid, Type CompanyType)
    {
        var tcs = new TaskCompletionSource<Company[]>(TaskCreationOptions.RunContinuationsAsynchronously);
        if (Standard == 0 && Uid == 0 && Code == 0 && _lastLoaded != null)
        {
            _LastError = ErrorCodes.NoError;
            tcs.TrySetResult(_lastLoaded);
        }
        else
        {
            var cs = InitCall(GetCompaniesGuid, 0, 1);
            cs.writeByte(Standard);
            cs.writeByte((byte)Code);
            cs.writeNum(Uid);
            ServiceConnection.Call(this, cs).ContinueWith(e =>
            {
                if (e.IsFaulted)
                {
                    _LastError = ErrorCodes.UnknownError;
                    tcs.TrySetException(e.Exception);
                }
                else
                {
                    var err = ErrorCodes.NoSucceded;
                    Company[] Results = null;
                    var data = e.Result;
                    if (data != null)
                    {
                        if (data.Length > 1)
                        {
                            Results = (Company[])StreamingManager.ToArray(CompanyType, unpack(data), 88);
                            if (Results != null)
                            {
                                if (Compsort == null)
                                    Compsort = new CompanySort();
                                Array.Sort(Results, Compsort);
                                err = ErrorCodes.NoError;
                                if (Standard == 0 && Uid == 0 && Code == 0)
                                    _lastLoaded = Results;
                            }
                        }
                        else
                            err = (ErrorCodes)data[0];
                    }
                    _LastError = err;
                    tcs.TrySetResult(Results);
                }
            }, TaskContinuationOptions.None);
        }
        return tcs.Task;
    }

    /// <summary>
    /// Returns all companies that a user has access to
    /// </summary>
    /// <returns>An array of Companies or if the user is a Read-Only user, it returns an array containing one copy of all Readonly Companies</returns>
    public Task<Company[]> GetCompanies()
    {
        return GetCompanies(0, 0, 0, typeof(Company));
    }

    /// <summary>
    /// The runtime type of the passed instance, not Company, is used to build the result elements.
    /// </summary>
    public Task<Company[]> GetCompanies(Company CompanyType)
    {
        return GetCompanies(0, 0, 0, CompanyType.GetType());
    }

    /// <summary>
    /// Returns all standard companies that a user has access to.
    /// </summary>
    /// <returns>An array of Companies or a empty array</returns>
    public Task<Company[]> GetStandardCompanies(CountryCode Code)
    {
        // Selector 1; this request is never cached.
        return GetCompanies(1, Code, 0, typeof(Company));
    }

    /// <summary>
    /// If the user is restricted to one or more companies, then this will return an array of those companies. If no set of companies are configured an empty array is returned
    /// </summary>
    /// <returns>An array of Companies or a empty array</returns>
    public Task<Company[]> GetReadonlyCompanies(CountryCode Code)
    {
        // Selector 2; this request is never cached.
        return GetCompanies(2, Code, 0, typeof(Company));
    }

    /// <summary>
    /// This method request access to a given company. Ether based on the name of the company must be matching the one already set up in the database or the company Id for the company account.
    /// </summary>
    /// <returns>Task with ErrorCodes</returns>
    public Task<ErrorCodes> RequestCompanyAccess(string CompanyName, int CompanyId = 0)
    {
        // Both name and id are always sent; the id is 0 when only a name is given.
        var cs = InitCall(RequestCompanyAccessGuid, 0, 1);
        cs.write(CompanyName);
        cs.writeNum(CompanyId);
        return ServiceConnection.CallErrorCode(this, cs);
    }

    #region CreateCompany
    public Task<ErrorCodes> CreateCompany(Company Comp)
    {
        return CreateCompany(Comp, null);
    }

    /// <summary>
    /// The server's reply is read back into the same Comp instance, which is then marked fully
    /// loaded, and the cached company list is dropped. With no user, a single zero byte is written
    /// in place of the user id.
    /// </summary>
    public Task<ErrorCodes> CreateCompany(Company Comp, User usr)
    {
        var cs = InitCall(new Guid("aa47ab6e-7f33-461c-bb13-e8fad31555df"), 0, 1);
        cs.ToStream(Comp);
        if (usr != null)
            cs.writeNum(usr.Uid);
        else
            cs.writeByte0();
        var tcs = new TaskCompletionSource<ErrorCodes>(TaskCreationOptions.RunContinuationsAsynchronously);
        ServiceConnection.Call(this, cs).ContinueWith(e =>
        {
            if (e.IsFaulted)
            {
                _LastError = ErrorCodes.UnknownError;
                tcs.TrySetException(e.Exception);
            }
            else
            {
                ErrorCodes err;
                var ResultBytes = e.Result;
                if (ResultBytes != null)
                {
                    if (ResultBytes.Length > 1)
                    {
                        var recCs = StreamingManagerReuse.Create(unpack(ResultBytes));
                        recCs.ToObject(Comp);
                        recCs.Release();
                        Comp.LoadedInGetCompany = true;
                        _lastLoaded = null;
                        err = ErrorCodes.NoError;
                    }
                    else
                        err = (ErrorCodes)ResultBytes[0];
                }
                else
                    err = ErrorCodes.NoSucceded;
                _LastError = err;
                tcs.TrySetResult(err);
            }
        }, TaskContinuationOptions.None);
        return tcs.Task;
    }
    #endregion

    /// <summary>
    /// Cached result of the plain GetCompanies call. It is cleared on login, logout, company
    /// creation and ClearCompaniesCache.
    /// </summary>
    Company[] _lastLoaded;

    #region Client Only Calls

    /// <summary>
    /// Never throws, because any failure while reporting is swallowed. Some exceptions are dropped
    /// by type or message, and repeats of the last message or stack trace and over-long texts are
    /// skipped. The first frame's file and line are appended to Comment. When the user-level
    /// TorlatecLogs variable is set the report goes to that log path; otherwise at most five
    /// reports per session go to the server.
    /// </summary>
    public void ReportException(Exception ex, string Comment, int CompanyId)
    {
        try
        {
            string ExceptionStackTrace = null, ExceptionMessage = null;
            if (ex != null)
            {
                if (ex is TorlatecException)
                    return;
                ExceptionStackTrace = ex.StackTrace;
                ExceptionMessage = ex.Message;
                if (ExceptionMessage == "En Hwnd på nul er ikke gyldig.")
                    return;
                if (ex.InnerException != null)
                    ExceptionMessage += " " + ex.InnerException?.ToString();
                if ((ExceptionMessage == lastExMessage) || (ExceptionStackTrace == lastExStackTrace))
                    return;
                if (ExceptionStackTrace.Length > 20000 || ExceptionMessage.Length > 20000)
                    return;
                if (ExceptionMessage.Contains("MellezaWCFService") || ExceptionMessage.Contains("Socket"))
                    return;
                if (ExceptionMessage.Contains("Plugin"))
                    return;
                // Remembered so the next report with the same message or stack trace is skipped.
                lastExMessage = ExceptionMessage;
                lastExStackTrace = ExceptionStackTrace;
                var st = new global::System.Diagnostics.StackTrace(ex, true);
                var fr = st.GetFrame(0);
                if (fr != null)
                {
                    var file = fr.GetFileName();
                    var lineNumber = fr.GetFileLineNumber();
                    Comment = String.Format("{0} in file '{1}' at linenumber '{2}'", Comment, file, NumberConvert.ToString(lineNumber));
                }
            }
            // Falls back to the default company when no id is given.
            if (CompanyId == 0 && _DefaultCompany != null)
                CompanyId = _DefaultCompany.RowId;

            var ExceptionUrl = Environment.GetEnvironmentVariable("TorlatecLogs", EnvironmentVariableTarget.User);
            if (ExceptionUrl != null)
            {
                // The path is given a trailing slash when it lacks one.
                ClientExceptionLog.LogPath = ExceptionUrl.EndsWith("/") ? ExceptionUrl : ExceptionUrl + "/";
                ClientExceptionLog.log(Comment, ExceptionMessage, ExceptionStackTrace, LoginId, 0, CompanyId, ServerVersion);
            }
            else
            {
                // Counted before sending, so the sixth and later reports in this session are
                // dropped.
                if (++ExceptionCnt > 5)
                    return;

                var cs = InitCall(ExceptionGuid, CompanyId, 1);
                // Comment is cut to 500 characters; message and stack trace were already limited
                // to 20000 above.
                if ((Comment != null) && (Comment.Length > 500))
                    Comment = Comment.Substring(0, 500);
                cs.write(Comment);
                if (ex != null)
                {
                    cs.write(ExceptionMessage);
                    cs.write(ExceptionStackTrace);
                }
                else
                {
                    // Two zero bytes are written in place of message and stack trace when no
                    // exception is given.
                    cs.writeByte0();
                    cs.writeByte0();
                }
                ServiceConnection.CallVoid(this, cs);
            }
        }
        catch (Exception)
        {
            // We ignore exceptions when sending the error messages
        }
    }

    string lastExMessage;
    string lastExStackTrace;
    int ExceptionCnt;

    /// <summary>
    /// A fault yields a rate of 0 rather than an exception. The server's long is divided by 10^10,
    /// so 74500000000 becomes 7.45.
    /// </summary>
    public Task<double> ExchangeRate(Currencies from, Currencies to, DateTime Time, Company Cmp)
    {
        var tcs = new TaskCompletionSource<double>(TaskCreationOptions.RunContinuationsAsynchronously);
        // A null company sends company id 0.
        var cs = InitCall(ExchangeRateGuid, Cmp != null ? Cmp.RowId : 0, 1);
        Streaming.writeSmallDate(Time, cs);
        cs.writeByte((byte)from);
        cs.writeByte((byte)to);
        cs.writeByte(1); // cachedOnly

        ServiceConnection.CallLong(this, cs).ContinueWith(e =>
        {
            if (e.IsFaulted)
                tcs.TrySetResult(0d);
            else
                tcs.TrySetResult(e.Result / 10000000000d);
        }, TaskContinuationOptions.None);
        return tcs.Task;
    }
    #endregion

    /// <summary>
    /// Returns null rather than throwing when no type of that name is found. Type.GetType with a
    /// name that is not assembly-qualified searches only the calling assembly and the core library,
    /// so "X" looks for Torlatec.DataModel.X there.
    /// </summary>
    public static Type GetBaseTableType(string Name)
    {
        return Type.GetType("Torlatec.DataModel." + Name, false);
    }
}
