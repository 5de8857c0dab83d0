namespace Torlatec.API.System
{
    using ClientTools;
    using ClientTools.Util;
    using Common;
    using DataModel;
    using Service;
    using global::System;
    using global::System.Threading;
    using global::System.Threading.Tasks;

    /// <summary>
    /// Lookup a cvr number in government central register and retrieve company name and address
    /// </summary>
    public class UtilityAPI : BaseAPI
    {
        /// <summary>
        /// Initialize the class
        /// </summary>
        public UtilityAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public UtilityAPI(BaseAPI api) : base(api) { }
        /// <summary>
        /// Lookup a CVR number as Danish or German CVR numbers in the world wide web company registers
        /// Lookup a UID number as VAT Id numbers in the world wide web VAT ID registers
        /// </summary>
        /// <param name="CVR">The Danish CVR number or German count representing the company</param>
        /// <param name="Country">Must be 2 (Denmark) or 4 (Germany) for CVR lookup and any other 50 countries for UID lookup </param>
        /// <returns>An CompanyInfo object with the information found in central register (returns null if not found or network error. You can verify _LastError for the type of error)</returns>
        public Task<Torlatec.ClientTools.CompanyInfo> LookupCVR(string CVR, CountryCode Country)
        {
            var writer = InitCall(new Guid("45A2ACAC-548F-4E99-8334-517187A1CBA8"));
            // Country is sent as one byte, so only codes up to 255 survive the cast.
            writer.write((byte)Country);
            // Streaming.writeString is used here instead of writer.write, so the server must read
            // this field in that encoding.
            Torlatec.DataModel.Streaming.writeString(CVR, writer);
            var tcs = new TaskCompletionSource<Torlatec.ClientTools.CompanyInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
            var task = Call(writer);
            task.ContinueWith(r =>
            {
                if (r.IsFaulted)
                {
                    _LastError = ErrorCodes.OperationFailedDueToNetwork;
                    // Null covers both network fault and not found; _LastError separates them.
                    tcs.TrySetResult(null);
                }
                else
                {
                    var data = unpack(r.Result);
                    ClientTools.CompanyInfo res;
                    if (data != null)
                    {
                        var reader = StreamingManagerReuse.Create(CompanyId, 0, data);
                        res = new Torlatec.ClientTools.CompanyInfo();
                        reader.ToObject(res);
                        reader.Release();
                    }
                    else
                        res = null;
                    tcs.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Lookup up a city for a given postal number
        /// </summary>
        /// <param name="Country">The country</param>
        /// <returns>The city for the given country and postal code</returns>
        public Task<string> LookupCity(CountryCode Country, string ZipCode)
        {
            var writer = InitCall(new Guid("667F8641-6511-4315-8BF5-7026846D0D17"));
            writer.write((byte)Country);
            // The zip code uses the same string encoding as LookupCVR and must match what the
            // server reads.
            Torlatec.DataModel.Streaming.writeString(ZipCode, writer);
            var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var task = Call(writer);
            task.ContinueWith(r =>
            {
                if (r.IsFaulted)
                {
                    _LastError = ErrorCodes.OperationFailedDueToNetwork;
                    tcs.TrySetResult(null);
                }
                else
                {
                    var data = unpack(r.Result);
                    string res;
                    if (data != null)
                    {
                        var reader = StreamingManagerReuse.Create(CompanyId, 0, data);
                        res = Torlatec.DataModel.Streaming.readString(reader);
                        reader.Release();
                    }
                    else
                        res = null;
                    tcs.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }

        /// <summary>
        /// Lookup up a city and address for a given postal number and house number
        /// </summary>
        /// <returns>The results found in the array of strings. str[0] = city, str[1] = address (Only street), str[2] = Only number </returns> 
        public Task<string[]> LookupCityAndAddress(CountryCode Country, string ZipCode, string HouseNumber)
        {
            // Same function id as LookupCity; the extra house number string tells the server to
            // return address parts too.
            var writer = InitCall(new Guid("667F8641-6511-4315-8BF5-7026846D0D17"));
            writer.write((byte)Country);
            Torlatec.DataModel.Streaming.writeString(ZipCode, writer);
            Torlatec.DataModel.Streaming.writeString(HouseNumber, writer);
            var tcs = new TaskCompletionSource<string[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            var task = Call(writer);
            task.ContinueWith(r =>
            {
                if (r.IsFaulted)
                {
                    _LastError = ErrorCodes.OperationFailedDueToNetwork;
                    tcs.TrySetResult(null);
                }
                else
                {
                    var data = unpack(r.Result);
                    // A result always has three entries: city, street and house number in that
                    // order.
                    string[] res = new string[3];
                    if (data != null)
                    {
                        var reader = StreamingManagerReuse.Create(CompanyId, 0, data);
                        res[0] = Torlatec.DataModel.Streaming.readString(reader);
                        res[1] = Torlatec.DataModel.Streaming.readString(reader);
                        res[2] = Torlatec.DataModel.Streaming.readString(reader);
                        reader.Release();
                    }
                    else
                        res = null;
                    tcs.TrySetResult(res);
                }
            }, TaskContinuationOptions.None);
            return tcs.Task;
        }
    }
}
