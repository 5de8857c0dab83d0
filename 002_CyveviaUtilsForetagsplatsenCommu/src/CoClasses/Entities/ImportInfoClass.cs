/*
 * Wraps one SieImportInfo so COM clients can read and change a single import message, with each
 * property forwarding to the matching field of ImportInfo. ImportSieResultClass builds these
 * wrappers around the API objects in its lists and unwraps them through ImportInfo when lists are
 * assigned.
 */
using System.Runtime.InteropServices;
using Foretagsplatsen.Api2.Entities.SieImport;
using Cyvevia.Utils.Foretagsplatsen.Communication.Source.Interfaces.Entities;

namespace Cyvevia.Utils.Foretagsplatsen.Communication.Source.CoClasses.Entities
{
    [ComVisible(true)]
    [Guid("611dbd80-798c-4090-bd78-75098d14eccb")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ImportInfoClass : IImportInfo
    {
        internal SieImportInfo ImportInfo { get; set; }

        public ImportInfoClass(SieImportInfo importInfo)
        {
            ImportInfo = importInfo;
        }

        public ImportInfoClass()
        {
            ImportInfo = new SieImportInfo();
        }

        /// <summary>
        /// Line number and position are kept as strings, as the API object stores them; nothing
        /// here parses them.
        /// </summary>
        public string LineNo
        {
            get { return ImportInfo.lineNo; }
            set { ImportInfo.lineNo = value; }
        }

        public string LinePos
        {
            get { return ImportInfo.linePos; }
            set { ImportInfo.linePos = value; }
        }

        public string Label
        {
            get { return ImportInfo.label; }
            set { ImportInfo.label = value; }
        }

        public string Line
        {
            get { return ImportInfo.line; }
            set { ImportInfo.line = value; }
        }

        public string Explanation
        {
            get { return ImportInfo.explanation; }
            set { ImportInfo.explanation = value; }
        }
    }
}
