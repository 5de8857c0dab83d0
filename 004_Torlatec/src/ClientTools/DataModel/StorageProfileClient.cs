/*
 * Exposes the first ten entries of the profile's _Amount array as fixed properties Amount0 to
 * Amount9. Each entry is divided by 10000 and returned as a double.
 */
using System.ComponentModel.DataAnnotations;
using Torlatec.DataModel;

namespace Torlatec.ClientTools.DataModel
{
    public class StorageProfileClient : InvStorageProfile
    {
        /// <summary>
        /// An entry past the array's end reads as 0 instead of throwing. With a three-element
        /// array, Amount3 to Amount9 return 0, and a stored 25000 reads as 2.5.
        /// </summary>
        public double Amount0 { get { return _Amount.Length == 0 ? 0d : _Amount[0] / 10000d; } }
        public double Amount1 { get { return _Amount.Length <= 1 ? 0d : _Amount[1] / 10000d; } }
        public double Amount2 { get { return _Amount.Length <= 2 ? 0d : _Amount[2] / 10000d; } }
        public double Amount3 { get { return _Amount.Length <= 3 ? 0d : _Amount[3] / 10000d; } }
        public double Amount4 { get { return _Amount.Length <= 4 ? 0d : _Amount[4] / 10000d; } }
        public double Amount5 { get { return _Amount.Length <= 5 ? 0d : _Amount[5] / 10000d; } }
        public double Amount6 { get { return _Amount.Length <= 6 ? 0d : _Amount[6] / 10000d; } }
        public double Amount7 { get { return _Amount.Length <= 7 ? 0d : _Amount[7] / 10000d; } }
        public double Amount8 { get { return _Amount.Length <= 8 ? 0d : _Amount[8] / 10000d; } }
        /// <summary>
        /// No property exposes entries beyond index 9.
        /// </summary>
        public double Amount9 { get { return _Amount.Length <= 9 ? 0d : _Amount[9] / 10000d; } }
    }
}
