// Stand-in for the ERP server: answers the operations of IMellezaWCFService. Each request is read
// with the project's StreamingManagerReuse (header: method Guid, cookie or 16 zero bytes, message
// number when logged in, company id, version byte; then the payload of the calling API method) and
// each reply is written with it and scrambled with the key the client chose at login (Encryption).
// Login, log out, companies and rows are kept in memory; every other method gets the plain answer
// of its call form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.DataModel;
using Torlatec.WindowsAPI.TorlatecService;

namespace TorlatecServer
{
    /// <summary>
    /// The reply a call form expects: C1 bytes, C2 long, C3 and C5 ErrorCodes, C4 nothing.
    /// </summary>
    enum Form { Bytes, Long, ErrorCode, Void }

    /// <summary>
    /// A logged in client: its reply key, whether it reads query results with a compression
    /// prefix, and the companies it has opened.
    /// </summary>
    class Login
    {
        public int Key;
        public bool Compression;
        public readonly HashSet<int> Open = new HashSet<int>();
    }

    /// <summary>
    /// One request being answered.
    /// </summary>
    class Call
    {
        public StreamingManagerReuse r;
        public Login login;
        public int CompanyId;
        public Form form;
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MellezaService : IMellezaWCFService
    {
        const int Uid = 1;

        static readonly Guid LoginGuid = new Guid("E8C46C66-ECB0-43B9-B50F-AC61A131D756");
        static readonly Guid LogOutGuid = new Guid("01E4A552-2FA1-4D9F-9E06-346993E76524");
        static readonly Guid RecoverPasswordGuid = new Guid("70E44B9E-33FD-4177-81AB-678A0CE2A9CD");
        static readonly Guid ServerVersionGuid = new Guid("2CDBD65F-A68F-40C1-84D0-6A9B53CE2F5C");
        static readonly Guid GetCompaniesGuid = new Guid("B5DF2709-ED88-466B-A7CC-6AEFDCAF20B6");
        static readonly Guid GetCompanyGuid = new Guid("DFF0430F-DFF2-4522-83ED-F33AD3547D4E");
        static readonly Guid CreateCompanyGuid = new Guid("AA47AB6E-7F33-461C-BB13-E8FAD31555DF");

        readonly string user, password;
        readonly object sync = new object();
        readonly Dictionary<Guid, Login> logins = new Dictionary<Guid, Login>();
        readonly List<Company> companies = new List<Company>();
        readonly Dictionary<int, Rows> rows = new Dictionary<int, Rows>();
        readonly Dictionary<Guid, Func<Call, object>> methods;

        public MellezaService(string user, string password)
        {
            this.user = user;
            this.password = password;
            methods = new Dictionary<Guid, Func<Call, object>>
            {
                { LoginGuid, LogIn },
                { LogOutGuid, LogOut },
                { GetCompaniesGuid, GetCompanies },
                { GetCompanyGuid, GetCompany },
                { CreateCompanyGuid, CreateCompany },
                { new Guid("57143CDD-BB58-45CF-830C-E05851CD5836"), c => Data(c, d => d.Insert(c.r)) },
                { new Guid("32EAD3C4-827E-474C-9305-8821C9C7CBBE"), c => Data(c, d => d.Update(c.r, true)) },
                { new Guid("BA7F3D00-B0CF-44F7-8DF1-0CAB6C80BB3B"), c => Data(c, d => d.Update(c.r, false)) },
                { new Guid("A52D95B7-7AE7-48A5-8FC4-4720AB29D139"), c => Data(c, d => d.Delete(c.r)) },
                { new Guid("420F8CE2-3E73-482B-8CFD-FFC428660096"), c => Data(c, d => d.Read(c.r)) },
                { new Guid("D4175E1C-44FB-42C1-84C6-B71E8E986568"), c => Data(c, d => d.MultiCrud(c.r)) },
                { new Guid("19E8A654-EB75-48C0-BF31-F508AC8DB792"), c => Data(c, d => d.Query(c.r, c.login.Compression)) },
                { new Guid("29705B6E-444F-45D5-B67D-F83E348A110D"), c => Data(c, d => d.QueryMasterDetail(c.r, c.login.Compression)) },
            };
        }

        /// <summary>
        /// Reads the header, finds the client's login and runs the method. A method returns an
        /// ErrorCodes value or the bytes of its reply.
        /// </summary>
        object Run(byte[] Y, Form form)
        {
            lock (sync)
            {
                var c = new Call { r = StreamingManagerReuse.Create(Y), form = form };
                try
                {
                    var method = c.r.GetGuid();
                    var cookie = c.r.readBytes(16);
                    if (cookie.Any(b => b != 0))
                    {
                        c.r.readNum(); // message number
                        logins.TryGetValue(new Guid(cookie), out c.login);
                    }
                    c.CompanyId = (int)c.r.readNum();
                    c.r.readByte(); // version of the API method
                    c.r.CompanyId = c.CompanyId;

                    object res;
                    if (c.login == null && method != LoginGuid && method != RecoverPasswordGuid && method != ServerVersionGuid)
                        res = ErrorCodes.NotLoggedIn;
                    else if (methods.TryGetValue(method, out var m))
                        res = m(c);
                    else
                        res = ErrorCodes.Succeeded;
                    return Answer(c, res);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    throw;
                }
                finally
                {
                    c.r.Release();
                }
            }
        }

        static object Answer(Call c, object res)
        {
            if (res is byte[] data)
            {
                if (c.form == Form.Bytes)
                    return Encryption.Encrypt(data, c.login.Key);
                res = ErrorCodes.Succeeded;
            }
            var err = (ErrorCodes)res;
            switch (c.form)
            {
                case Form.Bytes: return new byte[] { (byte)err };
                case Form.Long: return (long)err;
                case Form.ErrorCode: return err;
                default: return null;
            }
        }

        #region session
        /// <summary>
        /// Payload: LoginCommon, the reply key, the 64-bit call key, message number, OS user, 0.
        /// The reply is read by Session.CallLogin in this order.
        /// </summary>
        object LogIn(Call c)
        {
            var par = new LoginCommon();
            c.r.ToObject(par);
            var key = (int)c.r.readNum();
            var callKey = c.r.readInt64();
            if (par.LoginId != user || par.password != password)
                return ErrorCodes.InvalidPassword;

            var cookie = Guid.NewGuid();
            c.login = new Login { Key = key, Compression = par.compression };
            logins.Add(cookie, c.login);

            var usr = new User { _LoginId = user, _Name = user, _Created = DateTime.Today };
            Rows.SetField(usr, "_Uid", Uid);
            var w = StreamingManagerReuse.Create();
            w.ToStream(usr);
            w.write(cookie.ToByteArray(), 0, 16);
            w.writeSmallDateTime(DateTime.Now);
            w.writeNum(APIVersion.CurrentVersion); // server version
            w.writeNum(APIVersion.CurrentVersion); // program version
            w.write(false); // need to update
            w.writeByte0(); // cool down
            w.write(callKey);
            w.writeNum(0); // preference flags
            w.write(false); // no saved preferences
            w.write((string)null); // message url
            return w.ToByteArrayAndExit();
        }

        object LogOut(Call c)
        {
            foreach (var p in logins.Where(p => p.Value == c.login).ToList())
                logins.Remove(p.Key);
            return ErrorCodes.Succeeded;
        }
        #endregion

        #region companies
        /// <summary>
        /// Payload: byte standard (0 all, 1 standard, 2 read-only), byte country, num uid. This
        /// server keeps no standard or read-only companies.
        /// </summary>
        object GetCompanies(Call c)
        {
            var standard = c.r.readByte();
            if (standard != 0 || companies.Count == 0)
                return ErrorCodes.NoRecords;
            var w = StreamingManagerReuse.Create();
            w.ToStream(companies);
            return w.ToByteArrayAndExit();
        }

        /// <summary>
        /// The company of the header id, or by name when the id is 0. It is opened for the client,
        /// and sent with no user fields, user tables, labels, AD, access list or menu.
        /// </summary>
        object GetCompany(Call c)
        {
            var name = c.r.readString();
            var comp = c.CompanyId != 0 ? companies.Find(x => x.RowId == c.CompanyId) : companies.Find(x => string.Equals(x._Name, name, StringComparison.OrdinalIgnoreCase));
            if (comp == null)
                return ErrorCodes.RecordNotFound;
            c.login.Open.Add(comp.RowId);

            var w = StreamingManagerReuse.Create(comp.RowId);
            w.ToStream(comp);
            w.writeNum(0); // user fields
            w.writeByte0(); // user tables
            w.writeNum(0); // labels
            w.write(false); // AD control
            w.writeByte0(); // access list
            w.writeByte0(); // menu
            return w.ToByteArrayAndExit();
        }

        /// <summary>
        /// Payload: the company and the owner's uid (or 0). The company gets the next id.
        /// </summary>
        object CreateCompany(Call c)
        {
            var comp = new Company();
            c.r.ToObject(comp);
            comp.RowId = companies.Count == 0 ? 1001 : companies.Max(x => x.RowId) + 1;
            Rows.SetField(comp, "_OwnerUid", Uid);
            companies.Add(comp);
            rows.Add(comp.RowId, new Rows(comp.RowId));

            var w = StreamingManagerReuse.Create(comp.RowId);
            w.ToStream(comp);
            return w.ToByteArrayAndExit();
        }
        #endregion

        /// <summary>
        /// Runs a row method on the company of the header, which the client must have opened.
        /// </summary>
        object Data(Call c, Func<Rows, object> f)
        {
            if (!c.login.Open.Contains(c.CompanyId))
                return ErrorCodes.NoSessionOrContext;
            return f(rows[c.CompanyId]);
        }

        #region IMellezaWCFService
        public byte[] C1(byte[] Y) { return (byte[])Run(Y, Form.Bytes); }
        public long C2(byte[] Y) { return (long)Run(Y, Form.Long); }
        public ErrorCodes C3(byte[] Y) { return (ErrorCodes)Run(Y, Form.ErrorCode); }
        public void C4(byte[] Y) { Run(Y, Form.Void); }
        public ErrorCodes C5(byte[] Y) { return (ErrorCodes)Run(Y, Form.ErrorCode); }
        public Task<byte[]> C1Async(byte[] Y) { return Task.FromResult(C1(Y)); }
        public Task<long> C2Async(byte[] Y) { return Task.FromResult(C2(Y)); }
        public Task<ErrorCodes> C3Async(byte[] Y) { return Task.FromResult(C3(Y)); }
        public Task C4Async(byte[] Y) { C4(Y); return Task.FromResult(0); }
        public Task<ErrorCodes> C5Async(byte[] Y) { return Task.FromResult(C5(Y)); }

        // The X, W and Q forms are answered like C1..C5 with the request Y.
        public byte[] X1(byte[] Y) { return C1(Y); }
        public long X2(byte[] Y) { return C2(Y); }
        public ErrorCodes X3(byte[] Y) { return C3(Y); }
        public void X4(byte[] Y) { C4(Y); }
        public ErrorCodes X5(byte[] Y) { return C5(Y); }
        public Task<byte[]> X1Async(byte[] Y) { return C1Async(Y); }
        public Task<long> X2Async(byte[] Y) { return C2Async(Y); }
        public Task<ErrorCodes> X3Async(byte[] Y) { return C3Async(Y); }
        public Task X4Async(byte[] Y) { return C4Async(Y); }
        public Task<ErrorCodes> X5Async(byte[] Y) { return C5Async(Y); }
        public byte[] W1(byte[] Y, byte[] X) { return C1(Y); }
        public long W2(byte[] Y, byte[] X) { return C2(Y); }
        public ErrorCodes W3(byte[] Y, byte[] X) { return C3(Y); }
        public void W4(byte[] Y, byte[] X) { C4(Y); }
        public ErrorCodes W5(byte[] Y, byte[] X) { return C5(Y); }
        public Task<byte[]> W1Async(byte[] Y, byte[] X) { return C1Async(Y); }
        public Task<long> W2Async(byte[] Y, byte[] X) { return C2Async(Y); }
        public Task<ErrorCodes> W3Async(byte[] Y, byte[] X) { return C3Async(Y); }
        public Task W4Async(byte[] Y, byte[] X) { return C4Async(Y); }
        public Task<ErrorCodes> W5Async(byte[] Y, byte[] X) { return C5Async(Y); }
        public byte[] Q1(byte[] Y, byte[] X) { return C1(Y); }
        public long Q2(byte[] Y, byte[] X) { return C2(Y); }
        public ErrorCodes Q3(byte[] Y, byte[] X) { return C3(Y); }
        public void Q4(byte[] Y, byte[] X) { C4(Y); }
        public Task<byte[]> Q1Async(byte[] Y, byte[] X) { return C1Async(Y); }
        public Task<long> Q2Async(byte[] Y, byte[] X) { return C2Async(Y); }
        public Task<ErrorCodes> Q3Async(byte[] Y, byte[] X) { return C3Async(Y); }
        public Task Q4Async(byte[] Y, byte[] X) { return C4Async(Y); }
        #endregion
    }
}
