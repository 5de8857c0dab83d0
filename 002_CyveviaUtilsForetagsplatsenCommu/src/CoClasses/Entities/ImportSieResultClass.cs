/*
 * Presents an SIE import result to COM. Success, HasErrors and HasWarnings forward to the wrapped
 * SieImportResult. Errors and Warnings convert between its SieImportInfo lists and arrays of
 * ImportInfoClass wrappers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Foretagsplatsen.Api2.Entities.SieImport;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    [ComVisible(true)]
    [Guid("698bd019-2734-4c3a-8a78-bf2292dcf495")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ImportSieResultClass : IImportSieResult
    {
        internal SieImportResult SieImportResult { get; set; }

        public ImportSieResultClass()
        {
            SieImportResult = new SieImportResult();
        }

        // ReSharper disable once InconsistentNaming
        public ImportSieResultClass(SieImportResult SieImportResult)
        {
            this.SieImportResult = SieImportResult;
        }

        public bool Success
        {
            get { return SieImportResult.success; }
            set { SieImportResult.success = value; }
        }

        public bool HasErrors
        {
            get { return SieImportResult.hasErrors; }
        }

        /// <summary>
        /// Each read builds a new array of new wrappers, so replacing array elements changes
        /// nothing. Setting a wrapper's properties does write through to the SieImportInfo in the
        /// result's list.
        /// </summary>
        public IImportInfo[] Errors
        {
            get
            {
                IImportInfo[] result =
                    SieImportResult.errors.Select(x => new ImportInfoClass(x)).ToArray<IImportInfo>();

                return result;
            }
            // Unwraps each element through ImportInfoClass.ImportInfo into a new list, so every
            // element must be an ImportInfoClass. hasErrors is not touched, so HasErrors keeps its
            // earlier value.
            set
            {
                var coClassList = value.Select(x => x as ImportInfoClass).Select(x => x.ImportInfo);
                SieImportResult.errors = new List<SieImportInfo>(coClassList);
            }
        }

        public bool HasWarnings
        {
            get { return SieImportResult.hasWarnings; }
        }

        public IImportInfo[] Warnings
        {
            get
            {
                IImportInfo[] result =
                    SieImportResult.warnings.Select(x => new ImportInfoClass(x)).ToArray<IImportInfo>();

                return result;
            }
            // Mirrors the Errors setter for warnings, with hasWarnings likewise left as it was.
            set
            {
                var coClassList = value.Select(x => x as ImportInfoClass).Select(x => x.ImportInfo);
                SieImportResult.warnings = new List<SieImportInfo>(coClassList);
            }
        }
    }
}
