/*
 * Builds the client connection to a remote service, encodes requests for it, and supplies
 * general-ledger balance helpers. IdObject caches boxed copies of common values so that repeated
 * boxing can reuse one object; its Init must run before any get, and the connection constructor
 * calls it. Every TorlatecConnection constructor funnels into the private one, which checks
 * library versions, runs startup initialisation and, for a non-empty host, creates the remote
 * proxy. Each UserSQLDB request starts with InitCall and a fixed Guid, appends its arguments to
 * the write stream in a set order, then hands the stream to a Call helper. BalanceHeader and
 * SumField compare five-entry dimension arrays, treating a null array as all zeros.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Streaming = Torlatec.DataModel.Streaming;
using Torlatec.Service;
using Torlatec.WindowsAPI;

namespace Torlatec.API.Service {
    /// <summary>
    /// Holds pre-boxed objects for frequent values so that callers needing an object get a shared
    /// instance instead of a fresh box each time.
    /// </summary>
    public static class IdObject {
        static object BoolTrue;
        static object BoolFalse;
        /// <summary>
        /// byteIds covers every byte value from 0 to 255, while longIds only covers longs from 0 up
        /// to length minus one.
        /// </summary>
        static object[] longIds, byteIds;
        static object int0, short0, float0, double0, date0;
        public static char[] SemicolonArr;

        /// <summary>
        /// Gives 101 slots, so longs 0 through 100 are cached and get(long) boxes anything outside
        /// that range anew.
        /// </summary>
        const int length = 100 + 1;

        /// <summary>
        /// Runs only once, because SemicolonArr doubles as the "already initialised" flag; until it
        /// has run, the arrays are null and get(long) or get(byte) would fail.
        /// </summary>
        public static void Init() {
            if (SemicolonArr != null)
                return;
            SemicolonArr = new char[] { ';' };

            BoolFalse = false;
            BoolTrue = true;

            int0 = 0;
            short0 = (short)0;
            float0 = 0f;
            double0 = 0d;
            date0 = DateTime.MinValue;

            byteIds = new object[256];
            longIds = new object[length];

            // Counts down from 255 to 0, filling every byte slot and only the low 101 long slots.
            var i = 256;
            while ((i -= 1) >= 0) {
                byteIds[i] = (byte)i;

                if (i < length)
                    longIds[i] = (long)i;
            }
        }
        /// <summary>
        /// Checks the range before indexing, so a negative Id or one of 101 and above is boxed
        /// normally, e.g. get(42L) returns the cached box and get(500L) a new one.
        /// </summary>
        public static object get(long Id) { return (Id >= 0 && Id < length) ? longIds[Id] : (object)Id; }
        /// <summary>
        /// Only zero has a cached box for int, short, float, double and DateTime; any other value
        /// is boxed on each call.
        /// </summary>
        public static object get(int Id) { return Id == 0 ? int0 : (object)Id; }
        public static object get(short Id) { return Id == 0 ? short0 : (object)Id; }
        public static object get(byte Id) { return byteIds[Id]; }
        public static object get(bool Id) { return Id ? BoolTrue : BoolFalse; }
        public static object get(object x) { return x; }
        public static object get(float f) { return (f == 0f) ? float0 : (object)f; }
        public static object get(double d) { return (d == 0d) ? double0 : (object)d; }
        public static object get(DateTime d) { return (d == DateTime.MinValue) ? date0 : (object)d; }
    }
    /// <summary>
    /// Wraps the service endpoint used by the API classes. The static fields are shared by all
    /// instances, so constructing a connection affects every caller.
    /// </summary>
    public class TorlatecConnection
    {
        /// <summary>
        /// Stays null when the host string is empty, unless the constructor taking an
        /// ITorlatecService assigns it afterwards.
        /// </summary>
        internal readonly ITorlatecService ServiceConnection;
        internal static TorlatecConnection GlobalConnection;
        private readonly TorlatecRemoteService RemoteService;
        /// <summary>
        /// Static and global: the public constructor chain sets it to true, and nothing in this
        /// class sets it back.
        /// </summary>
        public static bool UpdateCacheOnQuery = false;
        APITarget target;
        public APITarget Target { get { return target; } }
        /// <summary>
        /// An environment variable, when set, overrides the host that the target's enum value picks
        /// from the servers table. The table has five entries, so a target value outside 0 to 4
        /// would throw.
        /// </summary>
        public string Server { get { return Environment.GetEnvironmentVariable("TORLATEC_SERVER") ?? servers[(int)target]; } }
        static string[] servers = new string[5] { "203.0.113.10", "erp.melleza.com", "erp.torlatec.com", "localhost:53413", "localhost:4040" };

        /// <summary>
        /// Carries out all shared startup. The version check comes first, so a mismatched common
        /// library throws before any initialisation runs.
        /// </summary>
        TorlatecConnection(string IP, bool Xamarin, bool InternalCall, HttpProtocol prot)
        {
            if (Torlatec.Common.APIVersion.GetVersion() != Torlatec.Version.APIVersion.GetVersion())
                throw new TorlatecException("Torlatec.Common.DLL does not have the same version as API. Please take both DLL's that was shipped");
            Torlatec.WindowsAPI.Startup.OnLoad();
            Session.Init();
            Torlatec.API.Service.IdObject.Init();
            if (IP != "")  {
                var url = string.Format("{0}://{1}/Services/MellezaWCFService.svc", prot.ToString(), IP);
                if (Xamarin)
                    url += "//mobile";
                // Any protocol whose numeric value is above zero is passed as true; http is 0, so
                // only https is.
                RemoteService = new TorlatecRemoteService(url, Xamarin, InternalCall, (uint)prot > 0);

                ServiceConnection = RemoteService.srv;
            }
        }
        public Task<byte[]> CertificateLoadTask
        {
            // Returns null when no remote service was created, that is when the host string was
            // empty.
            get { return RemoteService?.CertificateLoadTask; }
        }

        /// <summary>
        /// Reads the server override again at this point, because Server cannot be used before the
        /// instance exists. Only the Internal target marks the call as internal.
        /// </summary>
        public TorlatecConnection(APITarget target, bool Xamarin, HttpProtocol Protocol)
            : this(Environment.GetEnvironmentVariable("TORLATEC_SERVER") ?? servers[(int)target], Xamarin, target == APITarget.Internal, Protocol)
        {
            this.target = target;
            UpdateCacheOnQuery = true;
        }
        public TorlatecConnection(APITarget target, bool Xamarin) : this(target, Xamarin, HttpProtocol.http) {}
        public TorlatecConnection(APITarget target) : this(target, false, HttpProtocol.http) { }
        public TorlatecConnection(APITarget target, HttpProtocol Protocol) : this(target, false, Protocol) { }
        public TorlatecConnection(HttpProtocol Protocol) : this(APITarget.Live, false, Protocol) { }
        public TorlatecConnection() : this(APITarget.Live, false, HttpProtocol.http) { }
        /// <summary>
        /// Routes calls to a supplied in-process service. It still runs the normal chain for the
        /// Internal target, then replaces the proxy with ownService and publishes this instance as
        /// GlobalConnection.
        /// </summary>
        public TorlatecConnection(ITorlatecService ownService)
            : this(APITarget.Internal, false, HttpProtocol.http)
        {
            ServiceConnection = ownService;
            GlobalConnection = this;
        }
    }

    class CompanyInfo
    {
        internal int CompanyId;
        internal long Rights;
        internal string Name;
    }
    public class TorlatecException : Exception
    {
        public TorlatecException(string message) : base(message) { }
        public TorlatecException(string message, Exception ex) : base(message, ex) { }
    }
    public class UserSQLDB : Service.BaseAPI
    {
        /// <summary>
        /// Tag bytes that precede each argument on the wire, so the receiver knows how to read the
        /// value that follows.
        /// </summary>
        static class StreamingType
        {
            internal const byte Null = 0;
            internal const byte String = 1;
            internal const byte Bool = 2;
            internal const byte Long = 3;
            internal const byte Money = 4;
            internal const byte SmallDate = 5;
            internal const byte DateTime = 6;
            internal const byte Double = 7;
            internal const byte Float = 8;
            internal const byte Byte = 10;
        }

        public UserSQLDB(BaseAPI api) : base(api) { }
        public UserSQLDB(Session session, Torlatec.DataModel.Company CompanyEntity) : base(session, CompanyEntity) { }

        /// <summary>
        /// Sends the user name, then the password, in that order after the call id, and returns the
        /// server's error code.
        /// </summary>
        public Task<Torlatec.Common.ErrorCodes> GenerateDB(string UserName, string Password)
        {
            var ms = InitCall(new Guid(1142039975, 7834, 19754, 170, 151, 60, 124, 178, 209, 251, 144));
            var strm = ms.WriteStream;
            Streaming.writeString(UserName, strm);
            Streaming.writeString(Password, strm);
            return CallErrorCode(ms);
        }

        /// <summary>
        /// Identifies the table by its row id followed by the class id of its data.
        /// </summary>
        public Task<Torlatec.Common.ErrorCodes> SyncDB(Torlatec.DataModel.TableHeader tbl)
        {
            var ms = InitCall(new Guid(2065535754, 32156, 20152, 142, 218, 57, 164, 35, 125, 133, 203));
            var strm = ms.WriteStream;
            StreamingManager.writeNum(tbl.RowId, strm);
            StreamingManager.writeNum(tbl.ClassIdForTableData(), strm);
            return CallErrorCode(ms);
        }
        /// <summary>
        /// Returns the server's long result. CallSPNoResponse sends the identical payload through
        /// CallVoid, which hands back no result.
        /// </summary>
        public Task<long> CallSP(string Name, object[] args)
        {
            return CallLong(_CallSP(Name, args));
        }

        public void CallSPNoResponse(string Name, object[] args)
        {
            CallVoid(_CallSP(Name, args));
        }
        /// <summary>
        /// Infers each argument's tag from its runtime type. Int and short are widened to long, and
        /// types not listed here (decimal, for example) are sent with the Null tag and no value.
        /// </summary>
        StreamingManagerReuse _CallSP(string Name, object[] args)
        {
            var ms = InitCall(new Guid(1908609088, 28690, 20221, 144, 183, 183, 148, 70, 37, 221, 114));
            var strm = ms.WriteStream;
            Streaming.writeString(Name, strm);
            // Treats a null args array as zero arguments, so only the procedure name and a count
            // of 0 are sent.
            int count = args == null ? 0 : args.Length;
            StreamingManager.writeNum(count, strm);
            for (int i = 0; i < count; i++)
            {
                var val = args[i];
                if (val == null) strm.write(StreamingType.Null);
                else if (val is string) { strm.write(StreamingType.String); strm.write(val.ToString()); }
                else if (val is long || val is int || val is short) { strm.write(StreamingType.Long); StreamingManager.writeNum(Convert.ToInt64(val), strm); }
                else if (val is byte) { strm.write(StreamingType.Byte); strm.write((byte)val); }
                else if (val is double) { strm.write(StreamingType.Double); strm.write((double)val); }
                else if (val is DateTime) { strm.write(StreamingType.DateTime); strm.write(((DateTime)val).Ticks); }
                else if (val is bool) { strm.write(StreamingType.Bool); strm.write((bool)val); }
                else if (val is float) { strm.write(StreamingType.Float); strm.write((float)val); }
                else strm.write(StreamingType.Null);
            }
            return ms;
        }

        /// <summary>
        /// Uses the same remote call id as the untyped overload; the types array only controls how
        /// each value is converted before it is tagged.
        /// </summary>
        public Task<long> CallSP(string Name, object[] args, CustomTypeCode[] types)
        {
            return CallLong(_CallSP(Name, args, types));
        }

        public void CallSPNoResponse(string Name, object[] args, CustomTypeCode[] types)
        {
            CallVoid(_CallSP(Name, args, types));
        }
        /// <summary>
        /// Converts each non-null value to the type named in types[i]. types must be at least as
        /// long as args, since it is indexed for every non-null argument.
        /// </summary>
        StreamingManagerReuse _CallSP(string Name, object[] args, CustomTypeCode[] types)
        {
            var ms = InitCall(new Guid(1908609088, 28690, 20221, 144, 183, 183, 148, 70, 37, 221, 114));
            var strm = ms.WriteStream;
            Streaming.writeString(Name, strm);
            int count = args == null ? 0 : args.Length;
            StreamingManager.writeNum(count, strm);
            for (int i = 0; i < count; i++)
            {
                var val = args[i];
                if (val == null) 
                    strm.write(StreamingType.Null);
                else
                {
                    // Null values were handled above without reading types, so a null argument
                    // never touches its type entry.
                    var typ = (byte)types[i];
                    switch (typ)
                    {
                        case (byte)CustomTypeCode.CTString:
                        case (byte)CustomTypeCode.CTStringFixed:
                            strm.write(StreamingType.String);
                            Streaming.writeString(val.ToString(), strm);
                            break;
                        // Falls back to parsing the value's text through NumberConvert.ToInt when
                        // the value is not an integer type.
                        case (byte)CustomTypeCode.CTLong:
                        {
                            long iVal;
                            if (val is long)
                                iVal = (long)val;
                            else if (val is int)
                                iVal = (int)val;
                            else if (val is short)
                                iVal = (short)val;
                            else if (val is byte)
                                iVal = (byte)val;
                            else
                                iVal = NumberConvert.ToInt(val.ToString());
                            strm.write(StreamingType.Long);
                            StreamingManager.writeNum(iVal, strm); 
                        }
                            break;
                        case (byte)CustomTypeCode.CTByte:
                            strm.write(StreamingType.Byte);
                            strm.write(Convert.ToByte(val));
                            break;
                        // Sends CTDouble values with the Money tag through writeMoney rather than
                        // as a raw double. A NaN result, from the value itself or from parsing, is
                        // sent as Null.
                        case (byte)CustomTypeCode.CTDouble:
                        {
                            double dVal;
                            if (val is double)
                                dVal = (double)val;
                            else if (val is long)
                                dVal = (long)val;
                            else if (val is int)
                                dVal = (int)val;
                            else if (val is short)
                                dVal = (short)val;
                            else if (val is byte)
                                dVal = (byte)val;
                            else
                                dVal = NumberConvert.ToDouble(val.ToString());
                            if (!double.IsNaN(dVal))
                            {
                                strm.write(StreamingType.Money);
                                StreamingManager.writeMoney(dVal, strm);
                            }
                            else
                                strm.write(StreamingType.Null);
                        }
                            break;
                        // Parses text without thousands separators and sends the raw double, so
                        // this type does not use the Money encoding of CTDouble.
                        case (byte)CustomTypeCode.CTDouble2:
                        {
                            double dVal;
                            if (val is double)
                                dVal = (double)val;
                            else
                                dVal = NumberConvert.ToDoubleNoThousandSeperator(val.ToString());
                            if (!double.IsNaN(dVal))
                            {
                                strm.write(StreamingType.Double);
                                strm.write(dVal);
                            }
                            else
                                strm.write(StreamingType.Null);
                        }
                        break;
                        case (byte)CustomTypeCode.CTBool:
                        {
                            // Treats text as true only when it is exactly "1" or "true" in any
                            // letter case; anything else, including "yes", becomes false.
                            bool bVal;
                            if (val is bool)
                                bVal = (bool)val;
                            else
                            {
                                var str = val.ToString();
                                bVal = str == "1" || String.Compare(str, "true", StringComparison.OrdinalIgnoreCase) == 0;
                            }
                            strm.write(StreamingType.Bool); strm.write(bVal);
                        }
                            break;
                        // Accepts a DateTime, a short that SmallDate.Unpack decodes, or parseable
                        // text; text that fails to parse becomes DateTime.MinValue before it is
                        // written in small-date form.
                        case (byte)CustomTypeCode.CTDate:
                        {
                            DateTime dt;
                            if (val is DateTime)
                                dt = (DateTime)val;
                            else if (val is DateTime?)
                                dt = (DateTime?)val ?? DateTime.MinValue;
                            else if (val is short)
                                dt = SmallDate.Unpack((short)val);
                            else if (!DateTime.TryParse(val.ToString(), out dt))
                                dt = DateTime.MinValue;
                            strm.write(StreamingType.SmallDate);
                            Streaming.writeSmallDate(dt, strm);
                        }
                        break;
                        case (byte)CustomTypeCode.CTDateTime:
                        {
                            DateTime dt;
                            if (val is DateTime)
                                dt = (DateTime)val;
                            else if (val is DateTime?)
                                dt = (DateTime?)val ?? DateTime.MinValue;
                            else if (val is short)
                                dt = SmallDate.Unpack((short)val);
                            else if (!DateTime.TryParse(val.ToString(), out dt))
                                dt = DateTime.MinValue;
                            strm.write(StreamingType.DateTime);
                            // Converts values that carry a time of day to UTC ticks, while values
                            // at exactly midnight keep their ticks unchanged, so pure dates do not
                            // shift across a day boundary.
                            if (dt.TimeOfDay != TimeSpan.Zero)
                                strm.write(dt.ToUniversalTime().Ticks);
                            else
                                strm.write(dt.Ticks);
                        }
                        break;
                        // NaN, whether passed in or produced by parsing, is sent with the Null tag
                        // instead of the Float tag.
                        case (byte)CustomTypeCode.CTFloat:
                        {
                            float fval;
                            if (val is float)
                                fval = (float)val;
                            else
                                fval = NumberConvert.ToFloat(val.ToString());
                            if (!float.IsNaN(fval))
                            {
                                strm.write(StreamingType.Float);
                                strm.write(fval);
                            }
                            else
                                strm.write(StreamingType.Null);
                        }
                        break;
                        // Sends any unrecognised type code as Null with no value bytes.
                        default:
                            strm.write(StreamingType.Null);
                            break;
                    }
                }
            }
            return ms;
        }
    }
}

namespace Torlatec.API.GeneralLedger
{
    /// <summary>
    /// Pairs a GL account with its balances per dimension combination, plus an internal lookup of
    /// SumField entries.
    /// </summary>
    public class BalanceHeader
    {
        public Torlatec.DataModel.GLAccount Account;
        public List<FinancialBalance> SumOfDimensions;
        internal Dictionary<SumField, SumField> SumOfAccounts;
        /// <summary>
        /// Adds debit minus credit over all entries and returns 0 when the list is null, e.g.
        /// entries (500, 200) and (0, 100) give 300 − 100 = 200.
        /// </summary>
        public long SumAll()
        {
            long sumSum = 0;
            if (SumOfDimensions != null)
            {
                foreach (var form in SumOfDimensions)
                    sumSum += form._Debit - form._Credit;
            }
            return sumSum;
        }

        /// <summary>
        /// Compares only the dimensions whose bit is set in DimUsed, for example DimUsed 5 (binary
        /// 101) compares indexes 0 and 2. Shift binds tighter than &amp;, so each test reads
        /// DimUsed &amp; (1 &lt;&lt; i).
        /// </summary>
        public static bool DimensionsEqual(int[] x, int[] y, int DimUsed)
        {
            if (x != null && y != null)
            {
                for (int i = 0; i < 5; i++)
                {
                    if ((DimUsed & 1 << i) != 0)
                    {
                        if (x[i] != y[i])
                            return false;
                    }
                }
                return true;
            }
            else if (x == null && y == null)
                return true;
            // Exactly one array is null at this point, and the null one counts as all zeros, so
            // the pair is equal only when the other array is zero at every selected index.
            var dims = x ?? y;
            for (int i = 0; i < 5; i++)
            {
                if ((DimUsed & 1 << i) != 0)
                {
                    if (dims[i] != 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same rule as the masked overload, but all five dimensions are always compared.
        /// </summary>
        public static bool DimensionsEqual(int[] x, int[] y)
        {
            if (x != null && y != null)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (x[i] != y[i])
                        return false;
                }
                return true;
            }
            else if (x == null && y == null)
                return true;
            var dims = x ?? y;
            for (int i = 0; i < 5; i++)
            {
                if (dims[i] != 0)
                    return false;
            }
            return true;
        }
    }


    /// <summary>
    /// Serves as both key and value in SumOfAccounts, so a lookup with a new instance finds the
    /// stored entry that has the same SumId and dimensions.
    /// </summary>
    class SumField
    {
        internal int ProcessedBy;
        internal long _Debit;
        internal long _Credit;
        internal int SumId;
        internal int[] Dimensions;

        public override bool Equals(Object obj)
        {
            var that = obj as SumField;
            if (that.SumId != this.SumId)
                return false;
            return BalanceHeader.DimensionsEqual(this.Dimensions, that.Dimensions);
        }
        /// <summary>
        /// Hashes on SumId alone, which is consistent with Equals because equal instances always
        /// share a SumId; entries that differ only by dimensions land in the same bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return SumId;
        }
    }
}
