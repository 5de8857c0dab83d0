namespace Torlatec.API.System
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Threading.Tasks;
    using Service;
    using Torlatec.Common;
    using Torlatec.DataModel;
    using Torlatec.ClientTools.Util;

    /// <summary>
    /// Get next number in the given number series on the company.
    /// </summary>
    public class NumberSerieAPI : BaseAPI
    {
        /// <summary>
        /// Initialize the class
        /// </summary>
        public NumberSerieAPI(Session session, Company CompanyEntity) : base(session, CompanyEntity) { }
        public NumberSerieAPI(BaseAPI api) : base(api) { }
        /// <summary>
        /// Gets the next number in the serie givin, and updates the serie, such that next call will get a new number. 
        /// </summary>
        /// <param name="Serie">The serie to retrieve the number from.</param>
        public Task<long> GetNewNumber(string Serie)
        {
            // The trailing byte selects the mode: 0 takes and advances the number, 1 only views
            // it.
            var writer = InitCall(new Guid("0F481660-CBE6-481D-898D-6A32CD4A0170"));
            writer.write(Serie);
            writer.writeByte0(); // only one byte
            return CallLong(writer);
        }

        /// <summary>
        /// The API returns the next number in the serie givin, but does NOT update the serie, such that subsequent GetNewNumbers returns the same number
        /// </summary>
        public Task<long> ViewNextNumber(string Serie)
        {
            var writer = InitCall(new Guid("0F481660-CBE6-481D-898D-6A32CD4A0170"));
            writer.write(Serie);
            // Mode 1 leaves the series unchanged, so the next GetNewNumber returns this same
            // number.
            writer.write((byte)1);
            return CallLong(writer);
        }

        /// <summary>
        /// Sets next number for the serie givin.
        /// </summary>
        public void SetNumber(string Serie, int Number)
        {
            // True makes the server set the series to Number instead of cancelling it.
            cancel(Serie, Number, true);
        }

        /// <summary>
        /// Calls the server to cancel number if not used. 
        /// Really cancel if last number in series is the same as given number
        /// Otherwise the number is marked for cancelling but can inside queue for getting reused.
        /// The value is a column in a bit-array inside a string field in serialnummer table. 16bit-array are flushed into a string specified by a equal number of unicode characters
        /// code to mark is basically _Data[i/16] |= 1 << (i%16) - read is similar to ((_Data[i/16] >> (i%16)) & 1) != 0
        /// </summary>
        public void CancelNumber(string Serie, int Number)
        {
            cancel(Serie, Number, false);
        }

        /// <summary>
        /// The bool decides between setting the next number and cancelling one; both are fire and
        /// forget, with no error returned.
        /// </summary>
        void cancel(string Serie, int Number, bool setNewVal)
        {
            var writer = InitCall(new Guid("4426A010-4918-4F27-8E47-94E8C5EC41E5"));
            writer.write(Serie);
            writer.writeNum(Number);
            writer.write(setNewVal);
            CallVoid(writer);
        }
    }
}
