/*
 * Splits one payment file into pieces according to the first letter of its file name. A V file is
 * kept whole under the number found on the line after its KREDITOR marker, a T file is excluded,
 * and a D file is cut line by line into DirectDebitSplitFile groups keyed by an id read from fixed
 * character positions. AnalyzeFile recreates dictFile on each call, the readers fill it and copy
 * its values into lstFile, and AnalyzeFile hands lstFile out. Any exception while parsing, such as
 * a line too short for a fixed-position Substring, becomes an Error result with a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Torlatec.DirectDebitPayment.NETS.LS
{
    public class LSAnalyzeFile : IAnalyzeFile
    {
        #region file type    
        private const string FILETYPE_V = "V";
        private const string FILETYPE_T = "T";
        private const string FILETYPE_D = "D";

        #endregion

        #region When get Account from V file
        /// <summary>
        /// Text markers searched for anywhere in a V-file line. CVR-NUMMER starts the supplier
        /// number, and KREDITOR means the next line holds the id.
        /// </summary>
        private const string NetsLS_CVRNUMMER = "CVR-NUMMER";
        private const string NetsLS_KREDITOR = "KREDITOR";
        #endregion

        #region find out the correct Account no
        /// <summary>
        /// Lines that start with this prefix carry their record type at offsets 2 to 4 instead of 0
        /// to 2.
        /// </summary>
        private const string NetsLS = "LS";
        #endregion

        #region record Type

        private const string RECORDTYPE_001 = "001";
        private const string RECORDTYPE_002 = "002";
        private const string RECORDTYPE_510 = "510";
        private const string RECORDTYPE_540 = "540";
        private const string RECORDTYPE_500 = "500";
        private const string RECORDTYPE_992 = "992";
        private const string RECORDTYPE_999 = "999";
        private const string RECORDTYPE_580 = "580";
        private const string RECORDTYPE_585 = "585";
        private const string RECORDTYPE_595 = "595";
        private const string RECORDTYPE_000 = "000";
        private const string RECORDTYPE_042 = "042";
        #endregion

        #region delivery Type

        private const string DELIVERYTYPE_0690 = "0690";
        private const string DELIVERYTYPE_0602 = "0602";
        private const string DELIVERYTYPE_30 = "30";
        #endregion

        #region transaction code

        private const string TRANSACTIONCODE_0900 = "0900";
        private const string TRANSACTIONCODE_0910 = "0910";
        private const string TRANSACTIONCODE_0920 = "0920";
        private const string TRANSACTIONCODE_0930 = "0930";

        private const string TRANSACTIONCODE_0500 = "0500";

        private const string TRANSACTIONCODE_0580 = "0580";
        private const string TRANSACTIONCODE_0585 = "0585";
        private const string TRANSACTIONCODE_0530 = "0530";
        private const string TRANSACTIONCODE_0540 = "0540";
        private const string TRANSACTIONCODE_0555 = "0555";
        #endregion

        /// <summary>
        /// Result of the last ReadVfile or ReadDfile run, which AnalyzeFile returns through its out
        /// parameter.
        /// </summary>
        private List<DirectDebitSplitFile> lstFile;
        /// <summary>
        /// Split files keyed by directDebitId, recreated at the start of each AnalyzeFile call.
        /// </summary>
        private Dictionary<string, DirectDebitSplitFile> dictFile;

        public DirectDebitFileResult AnalyzeFile(string fileName, string fileContent, out List<DirectDebitSplitFile> lstDirectDebitSplitFile)
        {
            lstDirectDebitSplitFile = null;
            dictFile = new Dictionary<string, DirectDebitSplitFile>();
            try
            {
                // A null or empty file name throws here and is reported as Error by the catch
                // below.
                string fileType = fileName.Substring(0, 1);
                DirectDebitFileResult result;
                switch (fileType)
                {
                    case FILETYPE_V: result = ReadVfile(fileContent);
                        break;
                    case FILETYPE_T: result = DirectDebitFileResult.Exclude;
                        break;
                    case FILETYPE_D: result = ReadDfile(fileContent);
                        break;
                    default: result = DirectDebitFileResult.Unknown;
                        break;
                }
                lstDirectDebitSplitFile = lstFile;
                return result;
            }
            catch (System.Exception)
            {
                return DirectDebitFileResult.Error;
            }
        }

        private DirectDebitFileResult ReadVfile(string fileContent)
        {
            string dataSupplierNo = string.Empty;
            string directDebitId = string.Empty;
            int findFieldIndex;
            bool isFound = false;
            // Splits on either line ending and drops blank lines, so the loop sees only non-empty
            // lines.
            string[] lines = fileContent.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                // Takes everything from the marker to the end of the line and keeps only the
                // digits, so "CVR-NUMMER: 12 34 56 78" gives 12345678. A later marker line
                // overwrites the earlier result.
                findFieldIndex = line.IndexOf(NetsLS_CVRNUMMER);
                if (findFieldIndex != -1)
                {
                    int length = line.Length;
                    dataSupplierNo = line.Substring(findFieldIndex, (length - findFieldIndex));
                    dataSupplierNo = Regex.Replace(dataSupplierNo, "[^0-9]", string.Empty);
                }
                // This runs before the KREDITOR test, so the id is read from the line after the
                // marker rather than the marker line itself. The line's first 13 characters are
                // stripped to digits, and a shorter line throws and ends as Error.
                if (isFound)
                {
                    directDebitId = line.Substring(0, 13);
                    directDebitId = Regex.Replace(directDebitId, "[^0-9]", string.Empty);
                    isFound = false;
                }
                findFieldIndex = line.IndexOf(NetsLS_KREDITOR);
                if (findFieldIndex != -1)
                {
                    isFound = true;
                }
            }
            // The whole V-file content stays in one split file. Both numbers must have been found,
            // otherwise the method returns Error and adds nothing.
            DirectDebitSplitFile file = new DirectDebitSplitFile();
            if (string.IsNullOrEmpty(dataSupplierNo) || string.IsNullOrEmpty(directDebitId))
            {
                return DirectDebitFileResult.Error;
            }
            file.dataSupplierNo = dataSupplierNo;
            file.directDebitId = directDebitId;
            file.sbFileContent.Append(fileContent);
            dictFile.Add(directDebitId, file);
            lstFile = dictFile.Values.ToList();
            return DirectDebitFileResult.Success;
        }


        private DirectDebitFileResult ReadDfile(string fileContent)
        {
            string recordType;
            DirectDebitSplitFile file;
            string[] lines = fileContent.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string deliveryType = string.Empty;
            string dataSupplierNo = string.Empty;
            string directDebitId = string.Empty;
            string firstRecord = string.Empty;

            int lineNo = 0;
            // isNonLs starts true and changes only on an 001 record (to true) or an unrecognized
            // record type (to false). Other header and trailer types leave it as it was, so the
            // flag carries over from earlier lines.
            bool isNonLs = true;
            foreach (string line in lines)
            {
                lineNo++;
                // Lines starting with LS take their record type from offset 2, other lines from
                // offset 0, so "LS002..." and "002..." both yield 002. All later Substring offsets
                // still count from the start of the line.
                string identification = line.Substring(0, 2);
                if (identification == NetsLS)
                {
                    recordType = line.Substring(2, 3);
                }
                else
                {
                    recordType = line.Substring(0, 3);
                }
                switch (recordType)
                {
                    // A 000 header supplies a two-character delivery type at offset 36 and an
                    // eight-character supplier number at offset 62, and is remembered as
                    // firstRecord.
                    case RECORDTYPE_000: deliveryType = line.Substring(36, 2);
                        dataSupplierNo = line.Substring(62, 8);
                        firstRecord = line;
                        break;
                    // An 001 record sets the id from offset 3 and marks the group it starts as one
                    // that gets firstRecord prepended.
                    case RECORDTYPE_001: directDebitId = line.Substring(3, 5);
                        isNonLs = true;
                        break;
                    // 002 and 992 headers give a four-character delivery type at offset 16, which
                    // decides how later unrecognized lines are read.
                    case RECORDTYPE_002: dataSupplierNo = line.Substring(5, 8);
                        deliveryType = line.Substring(16, 4);
                        firstRecord = line;
                        break;
                    case RECORDTYPE_992: dataSupplierNo = line.Substring(5, 8);
                        deliveryType = line.Substring(16, 4);
                        firstRecord = line;
                        break;
                    case RECORDTYPE_999: directDebitId = line.Substring(3, 5);
                        break;
                    default: isNonLs = false;
                        break;
                }
                string transactionCode = string.Empty;
                // Lines of an unrecognized type, and lines after one with no 001 in between, are
                // read by delivery type. Transaction codes not listed leave directDebitId
                // unchanged, so such a line joins the group of the previous id.
                if (!isNonLs)
                {
                    // In 0690 and 0602 deliveries the transaction code is four characters at
                    // offset 13 and the id is five characters at offset 8.
                    if (deliveryType == DELIVERYTYPE_0690)
                    {
                        transactionCode = line.Substring(13, 4);
                        switch (transactionCode)
                        {
                            case TRANSACTIONCODE_0900: directDebitId = line.Substring(8, 5);
                                break;
                            case TRANSACTIONCODE_0910: directDebitId = line.Substring(8, 5);
                                break;
                            case TRANSACTIONCODE_0920: directDebitId = line.Substring(8, 5);
                                break;
                            case TRANSACTIONCODE_0930: directDebitId = line.Substring(8, 5);
                                break;
                        }
                    }
                    else if (deliveryType == DELIVERYTYPE_0602)
                    {
                        transactionCode = line.Substring(13, 4);
                        switch (transactionCode)
                        {
                            case TRANSACTIONCODE_0500: directDebitId = line.Substring(8, 5);
                                break;
                            case TRANSACTIONCODE_0580:
                            case TRANSACTIONCODE_0585:
                            case TRANSACTIONCODE_0530:
                            case TRANSACTIONCODE_0540:
                            case TRANSACTIONCODE_0555: directDebitId = line.Substring(8, 5);
                                break;
                        }
                    }
                    else if (deliveryType == DELIVERYTYPE_30)
                    {
                        // Delivery type 30 is set only by a 000 header. Here the line's own first
                        // three characters pick the record, and 510, 540 and 500 take the id from
                        // offset 3.
                        switch (line.Substring(0, 3))
                        {
                            case RECORDTYPE_001: directDebitId = line.Substring(3, 5);
                                dataSupplierNo = line.Substring(23, 13);
                                break;
                            case RECORDTYPE_510:
                            case RECORDTYPE_540:
                            case RECORDTYPE_500: directDebitId = line.Substring(3, 5);
                                break;
                        }
                    }
                    else
                    {
                        // Any other delivery type, including the empty value left when no header
                        // line has been seen yet, stops the scan at once with Unknown, before
                        // lstFile is assigned.
                        return DirectDebitFileResult.Unknown;
                    }
                }
                // Lines read before any id is set, such as a leading header, are not stored, and
                // such a header reaches the output only as firstRecord copied into new groups.
                // Once an id is set, every later line, headers included, is appended to the
                // current id's group.
                if (directDebitId != string.Empty)
                {
                    if (dictFile.TryGetValue(directDebitId, out file))
                    {
                        // Each stored line gets Environment.NewLine appended, so output line
                        // endings follow the platform rather than the input.
                        file.sbFileContent.Append(line).Append(Environment.NewLine);
                    }
                    else
                    {
                        file = new DirectDebitSplitFile();
                        file.dataSupplierNo = dataSupplierNo;
                        file.directDebitId = directDebitId;
                        // A group started while isNonLs is true gets the latest header line first.
                        // For example, a 000 header followed by 001 with id 12345 yields a group
                        // holding the header and then the 001 line. A group keeps the
                        // dataSupplierNo current at its creation.
                        if (isNonLs)
                        {
                            file.sbFileContent.Append(firstRecord).Append(Environment.NewLine);
                        }
                        file.sbFileContent.Append(line).Append(Environment.NewLine);
                        dictFile.Add(directDebitId, file);
                    }
                }
            }
            lstFile = dictFile.Values.ToList();
            return DirectDebitFileResult.Success;
        }
    }
}
