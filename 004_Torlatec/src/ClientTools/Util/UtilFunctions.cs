/*
 * Collects static helpers for the client tools. They detect a text file's encoding and open
 * readers over it, load file bytes, and format server errors and file-dialog filters. They also
 * pick languages and cultures and use reflection to list an entity type's display, input and
 * dimension properties. Dimension helpers share one rule: dimension properties are counted in
 * groups of five, and each group keeps only the first NumberOfDimensions entries that the company
 * has named. The two CheckDebtorKeyWords overloads replace "{Type.Property[.format]}" placeholders
 * in an e-mail body, calling GetSubStrings, GetFormat and FormatValueAsPerType in that order.
 * GetCalculatedFieldValue evaluates a user-defined calculated field and keeps its last result on
 * the field definition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Torlatec.API.GeneralLedger;
using Torlatec.API.Service;
using Torlatec.API.DebtorCreditor;
using Torlatec.Common;
using Torlatec.Common.Utility;
using Torlatec.DataModel;
using Torlatec.ClientTools.DataModel;
using Torlatec.ClientTools.Controls;
using Torlatec.API.System;
using Torlatec.Script;


namespace Torlatec.ClientTools.Util
{
    /// <summary>
    /// Holds no state of its own. LoadFile, FindEncoding and CreateStreamReader borrow buffers from
    /// ReuseBuffer and either hand them back or pass them on. GetCalculatedFieldValue writes its
    /// cached result into the TableProperty it is given.
    /// </summary>
    public static class UtilFunctions
    {
        /// <summary>
        /// Samples up to the first 512 KiB of the stream and tests it with ANSICodePage, first for
        /// UTF-16 and then for UTF-8, falling back to Encoding.Default otherwise. The stream must
        /// be seekable, because it is rewound to the start before returning.
        /// </summary>
        public static Encoding FindEncoding(Stream fileStream)
        {
            Encoding MyEncoding;
            // A pooled buffer is tried first; when the pool yields null, a fresh array of the same
            // size is allocated instead.
            var buf = ReuseBuffer.Get(512 * 1024, 1) ?? new byte[512 * 1024];
            var read = fileStream.Read(buf, 0, 512 * 1024);
            // UTF-16 is tested before UTF-8, so a sample that passes both tests is reported as
            // Encoding.Unicode.
            if (ANSICodePage.IsUnicode(buf, 0, read))
                MyEncoding = Encoding.Unicode;
            else if (ANSICodePage.IsUTF8(buf, 0, read))
                MyEncoding = Encoding.UTF8;
            else
                MyEncoding = Encoding.Default;
            ReuseBuffer.ReleaseConditionel(buf);
            // Without this rewind, whoever reads the stream next would miss the bytes already
            // sampled.
            fileStream.Seek(0, SeekOrigin.Begin);
            return MyEncoding;
        }
        public static StreamReader CreateStreamReader(Stream fileStream)
        {
            return CreateStreamReader(fileStream, null);
        }
        /// <summary>
        /// Reads up to 10 MiB in a single call and detects the encoding as FindEncoding does,
        /// except that forUnknown replaces Encoding.Default when neither test matches. When the
        /// whole content fits in the buffer, the original stream is disposed and the reader works
        /// over the in-memory copy. Otherwise the buffer goes back to the pool and the reader wraps
        /// the rewound original stream. Either way, the caller ends up owning only the returned
        /// reader.
        /// </summary>
        public static StreamReader CreateStreamReader(Stream fileStream, Encoding forUnknown)
        {
            Encoding MyEncoding;
            var buf = ReuseBuffer.Get(10 * 1024 * 1024, 1) ?? new byte[10 * 1024 * 1024];
            // read is the number of bytes this one Read call actually obtained. For an empty
            // stream it is 0, so detection runs on no bytes and the in-memory branch below is
            // taken.
            var read = fileStream.Read(buf, 0, buf.Length);
            if (ANSICodePage.IsUnicode(buf, 0, read))
                MyEncoding = Encoding.Unicode;
            else if (ANSICodePage.IsUTF8(buf, 0, read))
                MyEncoding = Encoding.UTF8;
            else
                MyEncoding = forUnknown ?? Encoding.Default;
            // A read shorter than the buffer is taken to mean the whole content was read. Example:
            // a 3000-byte file gives read = 3000, which is less than 10 485 760, so the caller
            // gets a reader over those 3000 bytes and the file handle is closed at once.
            if (read < buf.Length)
            {
                // The caller's stream is disposed here, so it must not be used again once this
                // branch returns a reader.
                fileStream.Dispose();
                // In this branch the buffer is not released to ReuseBuffer; it is handed to
                // UnistreamDisposable. setLength limits the readable content to the bytes actually
                // read rather than the full buffer.
                var unib = new UnistreamDisposable(buf);
                unib.setLength(read);
                return new StreamReader(unib, MyEncoding);
            }
            else
            {
                ReuseBuffer.ReleaseConditionel(buf);
                fileStream.Seek(0, SeekOrigin.Begin);
                // The third argument lets StreamReader override the chosen encoding when the
                // stream begins with a byte order mark.
                return new StreamReader(fileStream, MyEncoding, true);
            }
        }

        /// <summary>
        /// Returns null when no file exists at the path. Otherwise it opens the file for reading
        /// while letting others read too, copies it chunk by chunk into a UnistreamReuse, and
        /// returns the collected bytes as an array. Reads use ConfigureAwait(false), so
        /// continuations are not tied to the caller's synchronization context.
        /// </summary>
        public static async Task<byte[]> LoadFile(string Url)
        {
            var fileExists = File.Exists(Url);
            if (!fileExists)
                return null;
            using (var f = File.Open(Url, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int bufSize = 85000; // avoid large object heap
                var v = UnistreamReuse.Create();
                // When ReuseBuffer has nothing, a fallback array 3000 bytes larger than bufSize is
                // made. The loop works from buf.Length, not bufSize, so either buffer size is
                // handled.
                var buf = ReuseBuffer.Get(bufSize, 1) ?? new byte[bufSize + 3000];
                int read;
                do
                {
                    // Each chunk is appended as it arrives; a zero-byte read appends nothing.
                    read = await f.ReadAsync(buf, 0, buf.Length).ConfigureAwait(false);
                    v.write(buf, 0, read);
                } while (read == buf.Length);
                ReuseBuffer.Release(buf);
                // ToArrayAndRelease produces the result; v is not touched after this call.
                return v.ToArrayAndRelease();
            }
        }


        /// <summary>
        /// A null argument returns null instead of reaching String.Intern, which does not accept
        /// null. Any other string is added to the runtime intern pool, and the pooled instance is
        /// returned.
        /// </summary>
        public static string Intern(string text)
        {
            if (text == null)
                return null;
            return String.Intern(text);
        }

        /// <summary>
        /// Returns the pooled instance when an equal string is already interned, and otherwise the
        /// argument itself. Unlike Intern, it never adds anything to the pool. A null argument
        /// returns null.
        /// </summary>
        public static string IsInterned(string text)
        {
            if (text == null)
                return null;
            return String.IsInterned(text) ?? text;
        }

        /// <summary>
        /// Builds a three-line localized message naming the error code, the failing function and
        /// the source message. A message that starts with "Property;" must hold at least four
        /// ';'-separated parts. For example, "Property;Name;X;Required" becomes
        /// lookup("Name")=lookup("X"), lookup("Required"); fewer parts make the indexing throw.
        /// </summary>
        public static string FormatError(ErrorCodes errorCode, StandardError stndError)
        {
            string message = stndError.message;
            // The test compares exactly the first 9 characters, the length of "Property;", so a
            // shorter message simply fails it.
            if (message != null && string.Compare(message, 0, "Property;", 0, 9) == 0)
            {
                var splitMessage = stndError.message.Split(';');
                message = string.Format("{0}={1}, {2}", Localization.lookup(splitMessage[1]), Localization.lookup(splitMessage[2]), Localization.lookup(splitMessage[3]));
            }

            var property = stndError.inProperty;

            // The property name is appended on a line of its own only for ReferenceIntegrity
            // errors, and only when both the message and the property are present.
            if (message != null && property != null)
            {
                if (errorCode == ErrorCodes.ReferenceIntegrity)
                    message = string.Format("{0}\r\n{1}: {2}", message, Localization.lookup("RefInProperty"), stndError.inProperty);
            }

            // The result has the shape "Error: <code>\r\nFunction: <function>\r\nSource:
            // <message>", with each label passed through Localization.lookup. A null message
            // leaves the last value empty.
            return string.Format("{0}: {1}\r\n{2}: {3}\r\n{4}: {5}",
                Localization.lookup("Error"), Localization.lookup(errorCode.ToString()),
                Localization.lookup("Function"), stndError.inFunction,
                Localization.lookup("Source"), message);
        }

        /// <summary>
        /// Maps a document type to a file-dialog filter made of "description|pattern" pairs, where
        /// several patterns inside one pair are separated by ';'. HTM yields two pairs, and any
        /// value not listed falls through to the all-files filter.
        /// </summary>
        public static string GetFilteredExtensions(FileextensionsTypes docType)
        {
            string filter;
            switch (docType)
            {
                case FileextensionsTypes.BMP:
                    filter = "Bitmap Image (.bmp)|*.bmp";
                    break;
                case FileextensionsTypes.GIF:
                    filter = "Gif Image (.gif)|*.gif";
                    break;
                case FileextensionsTypes.IEF:
                    filter = "Image File (.ief)|*ief";
                    break;
                case FileextensionsTypes.JIFF:
                    filter = "JPEG Image (.jiff)|*.jiff";
                    break;
                case FileextensionsTypes.JPEG:
                    filter = "JPEG Image |*.jpg; *.jpeg; *.jpe";
                    break;
                case FileextensionsTypes.PNG:
                    filter = "PNG Image (.png)|*.png";
                    break;
                case FileextensionsTypes.SVG:
                    filter = "SVG Image (.svg)|*.svg";
                    break;
                case FileextensionsTypes.TIF:
                    filter = "TIF Image |*.tif; *.tiff";
                    break;
                case FileextensionsTypes.TXT:
                    filter = "Text Files (.txt)|*.txt";
                    break;
                case FileextensionsTypes.PDF:
                    filter = "PDF Files (.pdf)|*.pdf";
                    break;
                case FileextensionsTypes.DOC:
                    filter = "MS-Word (.doc)|*.doc";
                    break;
                case FileextensionsTypes.DOCX:
                    filter = "MS-Word (.docx)|*.docx";
                    break;
                case FileextensionsTypes.XLS:
                    filter = "MS-Excel (.xls)|*.xls";
                    break;
                case FileextensionsTypes.XLSX:
                    filter = "MS-Excel (.xlsx)|*.xlsx";
                    break;
                case FileextensionsTypes.HTM:
                    filter = "HTML Webpage(.htm)|*.htm|HTML Complete(.html)|*.html";
                    break;
                case FileextensionsTypes.MHT:
                    filter = "Web Archive,Single File(.mht)|*.mht";
                    break;
                case FileextensionsTypes.ODT:
                    filter = "Open Document Text (.odt)|*.odt";
                    break;
                case FileextensionsTypes.XML:
                    filter = "Word XML Document (.xml)|*.xml";
                    break;
                case FileextensionsTypes.EPUB:
                    filter = "Electronic Publication (.epub)|*.epub";
                    break;
                case FileextensionsTypes.CSV:
                    filter = "Comma Sepearated Values (.csv)|*.csv";
                    break;
                case FileextensionsTypes.MSG:
                    filter = "Microsoft Outlook (.msg)|*.msg";
                    break;
                case FileextensionsTypes.EML:
                    filter = "Email Files (.eml)|*.eml";
                    break;
                case FileextensionsTypes.ODS:
                    filter = "Open Document Spreadsheet (.ods)|*.ods";
                    break;
                default:
                    filter = "All Files (.*)|*.*";
                    break;
            }
            return filter;
        }

        /// <summary>
        /// Resolves a language by falling through a chain: the account's own language, then the
        /// language of the account's country, then the country of the company. That company is the
        /// one passed in or, if none is passed, the account's company fetched by CompanyId. With a
        /// null debtor only Comp is consulted; with neither, Language.Undefined is returned.
        /// </summary>
        public static Language GetLanguage(DCAccount debtor, Company Comp = null)
        {
            if (debtor != null)
            {
                if (debtor._Language != Language.Undefined)
                    return debtor._Language;
                // A country value of 0 counts as unset, so the search moves on to the company.
                if (debtor._Country != 0)
                    return Torlatec.Common.Enums.Country2Language.Convert(debtor._Country);
                if (Comp == null)
                    Comp = Company.Get(debtor.CompanyId);
            }
            if (Comp != null)
                return Torlatec.Common.Enums.Country2Language.Convert((CountryCode)Comp._Country);
            return Language.Undefined;
        }

        /// <summary>
        /// Returns null for CountryCode.None, or when AppEnums.Countries has no name for the value.
        /// Otherwise the name is localized. When Localization.lookup returns the very same string
        /// instance, the name is treated as untranslated and PascalToSpace splits the enum name at
        /// its capitals instead.
        /// </summary>
        public static string CountryName(CountryCode Country)
        {
            if (Country == CountryCode.None)
                return null;
            var Name = AppEnums.Countries.ToString((int)Country);
            if (Name == null)
                return null;
            var name = Localization.lookup(Name);
            // Reference equality, not string equality, detects "no translation", so a separate
            // instance that happens to hold the same text still counts as translated.
            if (object.ReferenceEquals(name, Name))
                return PascalToSpace(Name);
            return name;
        }

        /// <summary>
        /// Parses a country name case-insensitively after removing its spaces, so a spaced name
        /// like those PascalToSpace produces can be read back. A null or unparseable value returns
        /// OrgValue. Enum.TryParse also accepts numeric strings, so a number parses even when no
        /// CountryCode member has that value.
        /// </summary>
        public static CountryCode SetCountry(string value, CountryCode OrgValue)
        {
            if (value == null)
                return OrgValue;
            CountryCode res;
            if (Enum.TryParse<CountryCode>(value.Replace(" ", ""), true, out res))
                return res;
            return OrgValue;
        }

        #region CultureInfoHelpers
        /// <summary>
        /// Builds the culture for a language from GetCultureNameFromLanguage. Language.Undefined,
        /// or any culture name the CultureInfo constructor rejects, falls back to the thread's
        /// current culture.
        /// </summary>
        public static CultureInfo GetCultureInfo(Language language)
        {
            try
            {
                return language != Language.Undefined ? new CultureInfo(GetCultureNameFromLanguage(language)) : CultureInfo.CurrentCulture;
            }
            catch
            {
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Works like GetCultureInfo, except that the fallback is the current UI culture.
        /// </summary>
        public static CultureInfo GetUICultureInfo(Language language)
        {
            try
            {
                return language != Language.Undefined ? new CultureInfo(GetCultureNameFromLanguage(language)) : CultureInfo.CurrentUICulture;
            }
            catch
            {
                return CultureInfo.CurrentUICulture;
            }
        }

        /// <summary>
        /// Starts from the enum name in lower case and appends a region only for the languages
        /// listed below. Traced through the code, Slovenian gives "slovenian-001" and ChineseSimple
        /// gives "chinesesimple-CN". Every language not listed returns its lower-case name alone.
        /// </summary>
        private static string GetCultureNameFromLanguage(Language language)
        {
            var langCode = language.ToString().ToLower();
            string countryCode = null;
            switch (language)
            {
                case Language.Slovenian:
                    countryCode = "001";
                    break;
                case Language.ChineseSimple:
                    countryCode = CountryISOCode.CN.ToString();
                    break;
                case Language.French_Belgium:
                case Language.German_Switzerland:
                case Language.German_Austria:
                case Language.English_Canada:
                    {
                        // For the underscore names, the part before '_' becomes the language and
                        // the part after it is parsed, ignoring case, as a CountryISOCode name.
                        // When that parse fails, no region is appended and only the language part
                        // is returned.
                        var upperSplit = new StringSplit('_');
                        var langSplit = upperSplit.Split(langCode);
                        langCode = langSplit[0];
                        if (Enum.TryParse(langSplit[1], true, out CountryISOCode isoCountryCode))
                            countryCode = isoCountryCode.ToString();
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(countryCode))
                return string.Format("{0}-{1}", langCode, countryCode);//"de-CH" "en-CA" 
            return langCode;
        }
        #endregion

        /// <summary>
        /// Inserts a space before every capital letter after the first character and turns '_' into
        /// a space. For example, "AddressLine" becomes "Address Line" and "ABC" becomes "A B C".
        /// When no space was inserted, the original string is returned unchanged, and null or
        /// strings of length 0 or 1 pass straight through.
        /// </summary>
        public static unsafe string PascalToSpace(string str)
        {
            if (str == null || str.Length <= 1)
                return str;

            // Twice the input length is always enough. At most one space is added per character
            // after the first, so the output never exceeds 2·Length−1 characters. Position 0 is
            // filled only at the end.
            var charArray = stackalloc char[str.Length * 2];
            var carry = 0;
            for (int i = 1; i < str.Length; i++)
            {
                var c = str[i];
                if (c >= 'A' && c <= 'Z')
                {
                    // Looks at the character written just before this one. With the default
                    // zero-initialized stackalloc, this reads '\0' at i = 1, so a capital in
                    // second place still gets a space. A preceding '_' that was already turned
                    // into ' ' prevents a second space.
                    if (charArray[i + carry - 1] != ' ') // no double spacing
                    {
                        charArray[i + carry] = ' ';
                        // carry counts the spaces inserted so far and shifts every later character
                        // right by that many places.
                        carry++;
                    }
                }
                else if (c == '_')
                {
                    c = ' ';
                }

                charArray[i + carry] = c;
            }

            // carry is 0 when no capital followed the first character. In that case the original
            // instance is returned and the buffer is discarded.
            if (carry == 0)
                return str;

            charArray[0] = str[0];
            return new String(charArray, 0, str.Length + carry);
        }

        /// <summary>
        /// Localizes both strings and formats the parameter into the text. Null text gives null,
        /// and a null parameter gives the localized text unformatted. The parameter is lower-cased
        /// only when it is longer than one character, "{0}" sits after index 3, and its first
        /// character is an ASCII capital or above code 128. So "Field {0} is required" with
        /// "Amount" gives "Field amount is required", while "{0} is not a number" keeps "Amount"
        /// because "{0}" is at index 0.
        /// </summary>
        public static string ToLowerConditional(string text, string parameter)
        {
            if (text == null)
                return null;
            text = Localization.lookup(text);
            if (parameter == null)
                return text;
            parameter = Localization.lookup(parameter);

            if (parameter.Length > 1 && text.IndexOf("{0}") > 3) // only if text is like "{0} is not a number"
            {
                var c = parameter[0];
                if ((c >= 'A' && c <= 'Z') || (c > 128))
                    parameter = parameter.ToLower();
            }

            return string.Format(text, parameter);
        }
        /// <summary>
        /// Uses the current culture's list separator when it is exactly one character long, and ','
        /// otherwise.
        /// </summary>
        public static char GetDefaultDeLimiter()
        {
            var cur = CultureInfo.CurrentCulture;
            var tiLS = cur.TextInfo.ListSeparator;
            if (tiLS.Length != 1)
                return ',';
            return tiLS[0];
        }

        /// <summary>
        /// Placeholder prefixes recognised by the CheckDebtorKeyWords overload that takes a
        /// DCAccount. They are matched case-insensitively after trimming, and a prefix not listed
        /// here leaves its placeholder in the text.
        /// </summary>
        enum EmailBodyKeywords
        {
            Debtor,
            DebtorInfo,
            DebtorInvoice,
            Creditor,
            CreditorInfo,
            CreditorInvoice,
            Invoice
        }


        public static string LocalizePrompt(this string userFieldPrompt)
        {
            if (userFieldPrompt == null)
                return null;

            if (!userFieldPrompt.StartsWith("@"))
                return userFieldPrompt;

            string translation = null;
            var textToLocalize = userFieldPrompt.Remove(0, 1);
            var nonLettersRegex = new Regex("[^a-zA-Z0-9]");

            // The match finds the first character outside [a-zA-Z0-9], and its Index marks where
            // the word to localize ends.
            var nonLetterFirstIndex = nonLettersRegex.Match(textToLocalize);
            if (nonLetterFirstIndex.Success)
            {
                var localizedText = textToLocalize.Substring(0, nonLetterFirstIndex.Index);
                var textExtend = textToLocalize.Remove(0, nonLetterFirstIndex.Index);
                translation = Localization.lookup(localizedText.Trim()) + textExtend; ;
            }
            else
            {
                translation = Localization.lookup(textToLocalize.Trim());
            }

            return translation;
        }

        /// <summary>
        /// Returns true when at least one InputFieldDataAttribute is found on the property; a null
        /// property gives false.
        /// </summary>
        public static bool HasInputFieldDataAttribute(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
                return false;

            var inputFieldData = propertyInfo.GetCustomAttributes(typeof(InputFieldDataAttribute), true);
            return inputFieldData.Length > 0;
        }

        /// <summary>
        /// Resolves a property's label in steps. It returns the property name when there is no
        /// DisplayAttribute, and the attribute's Name when it has no ResourceType or that type has
        /// no property by that name. Otherwise it returns that resource property's value converted
        /// to a string.
        /// </summary>
        public static string GetDisplayNameFromPropertyInfo(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
                return null;

            var displayNameArr = propertyInfo.GetCustomAttributes(typeof(DisplayAttribute), true);
            if (displayNameArr.Length == 0)
                return propertyInfo.Name;

            var displayAttr = (DisplayAttribute)displayNameArr[0];

            var resourceType = displayAttr.ResourceType;
            if (resourceType == null)
                return displayAttr.Name;

            var resourcePropInfo = resourceType.GetProperty(displayAttr.Name);
            if (resourcePropInfo == null)
                return displayAttr.Name;

            return resourcePropInfo.GetValue(0, null).ToString();
        }

        /// <summary>
        /// Returns true when at least one PriceAttribute is found on the property; a null property
        /// gives false.
        /// </summary>
        public static bool HasPriceAttribute(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
                return false;

            var inputFieldData = propertyInfo.GetCustomAttributes(typeof(PriceAttribute), true);
            return inputFieldData.Length > 0;
        }

        /// <summary>
        /// Returns the Mask of the first PriceAttribute when it is not empty. In every other case,
        /// including properties without the attribute and null properties, the default mask below
        /// is returned.
        /// </summary>
        public static string GetPriceAttributeMask(PropertyInfo propertyInfo)
        {
            if (HasPriceAttribute(propertyInfo))
            {
                var priceAttrArr = propertyInfo.GetCustomAttributes(typeof(PriceAttribute), true);
                if (priceAttrArr?.FirstOrDefault() is PriceAttribute priceAttr && !string.IsNullOrEmpty(priceAttr.Mask))
                    return priceAttr.Mask;
            }
            return "##,##,##,##,##,##,##0.00###";
        }

        /// <summary>
        /// Filters the type's public properties through IsDimensionPropertyInfo, keeping the order
        /// GetProperties returns. Callers that count properties in groups of five depend on that
        /// order.
        /// </summary>
        public static List<PropertyInfo> GetDimensionPropertiesInfoFromType(Type type)
        {
            var propInfos = type.GetProperties();
            var list = new List<PropertyInfo>(propInfos.Length);

            foreach (var propInfo in propInfos)
            {
                if (IsDimensionPropertyInfo(propInfo))
                    list.Add(propInfo);
            }

            return list;
        }

        /// <summary>
        /// A property counts as a dimension when it carries DimensionAttribute, or when its
        /// foreign-key table type has GLDimType as its direct base class. A table that derives from
        /// GLDimType through an intermediate class does not qualify. A null property throws.
        /// </summary>
        public static bool IsDimensionPropertyInfo(PropertyInfo dimPropInfo)
        {
            var dimAttrArr = dimPropInfo.GetCustomAttributes(typeof(DimensionAttribute), true);
            if (dimAttrArr.Length > 0)
                return true;

            if (dimPropInfo.GetCustomAttributes(typeof(ForeignKeyAttribute), true).FirstOrDefault() is ForeignKeyAttribute fkAttr)
            {
                var fkTable = fkAttr.ForeignKeyTable;
                if (fkTable != null && fkTable.BaseType == typeof(GLDimType))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the dimension properties the company actually uses. Properties are counted in
        /// groups of five, and within each group only the first NumberOfDimensions positions are
        /// considered. A candidate is kept only if GetDimensionDisplayName finds a non-empty
        /// company label for it. Example: with NumberOfDimensions = 2 and ten dimension properties,
        /// positions 1, 2, 6 and 7 are the candidates.
        /// </summary>
        public static List<PropertyInfo> GetPropertyInfoForDimensionFromType(Type type, Company comp)
        {
            var numberOfDims = comp.NumberOfDimensions;
            if (numberOfDims == 0)
                return new List<PropertyInfo>(0);

            var dimPropInfoList = GetDimensionPropertiesInfoFromType(type);
            var validDimPropertyInfoList = new List<PropertyInfo>(dimPropInfoList.Count);

            int index = 0;
            foreach (var dimPropInfo in dimPropInfoList)
            {
                index++;
                if (index <= numberOfDims)
                {
                    var dimDisplayName = GetDimensionDisplayName(dimPropInfo, comp);
                    if (!string.IsNullOrEmpty(dimDisplayName))
                        validDimPropertyInfoList.Add(dimPropInfo);
                }
                // Resetting the count after the fifth property makes the next group of five go
                // through the same filter.
                if (index >= 5)
                {
                    index = 0;
                }
            }

            return validDimPropertyInfoList.Where(d => d != null).ToList();
        }

        /// <summary>
        /// Returns every public property that carries at least one DisplayAttribute, in
        /// GetProperties order.
        /// </summary>
        public static List<PropertyInfo> GetDisplayAttributePropertiesInfoFromType(Type type)
        {
            var propertyList = type.GetProperties().Where(p => p.GetCustomAttributes(typeof(DisplayAttribute), true).Length > 0).ToList();
            return propertyList;
        }

        /// <summary>
        /// isReadWrite selects by writability: null keeps every displayed property, true keeps only
        /// those with a setter, and false keeps only those without one.
        /// </summary>
        public static List<PropertyInfo> GetDisplayAttributeNonReadOnlyPropertiesFromType(Type type, bool? isReadWrite)
        {
            var propInfoList = GetDisplayAttributePropertiesInfoFromType(type);
            var filtList = new List<PropertyInfo>(propInfoList.Count);
            foreach (var pInfo in propInfoList)
            {
                if (isReadWrite.HasValue && pInfo.CanWrite != isReadWrite)
                    continue;

                filtList.Add(pInfo);
            }

            return filtList;
        }

        /// <summary>
        /// Applies the same writability filter as GetDisplayAttributeNonReadOnlyPropertiesFromType
        /// but returns property names. When hideNoSQL is set, properties marked NoSQLAttribute are
        /// also dropped.
        /// </summary>
        public static List<string> GetAllNonReadOnlyDisplayPropertyNames(Type MellezaBaseEntityType, bool? isReadWrite, bool hideNoSQL = false)
        {
            var propInfoList = GetDisplayAttributePropertiesInfoFromType(MellezaBaseEntityType);
            var filtList = new List<string>(propInfoList.Count);
            foreach (var pInfo in propInfoList)
            {
                if (isReadWrite.HasValue && pInfo.CanWrite != isReadWrite)
                    continue;
                if (hideNoSQL && pInfo.GetCustomAttributes(typeof(Common.NoSQLAttribute), true).Length > 0)
                    continue;
                filtList.Add(pInfo.Name);
            }

            return filtList;
        }

        /// <summary>
        /// Maps each selected property name to a label of the form "Name (Display)". With showKey,
        /// properties carrying KeyAttribute get "Name (Display KeyField)", where the last word is
        /// the localized "KeyField" text. Dictionary.Add throws if two selected properties share a
        /// name.
        /// </summary>
        public static Dictionary<string, string> GetCustomFormattedNonReadOnlyDisplayPropertyNames(Type mellezaBaseEntityType, bool? isReadWrite, bool hideNoSQL = false, bool showKey = false)
        {
            var propInfoList = GetDisplayAttributePropertiesInfoFromType(mellezaBaseEntityType);
            var filtList = new Dictionary<string, string>(propInfoList.Count);
            foreach (var pInfo in propInfoList)
            {
                if (isReadWrite.HasValue && pInfo.CanWrite != isReadWrite)
                    continue;
                if (hideNoSQL && pInfo.GetCustomAttributes(typeof(NoSQLAttribute), true).Length > 0)
                    continue;

                var displayName = GetDisplayNameFromPropertyInfo(pInfo);
                if (showKey && ProperyHasKeyAttribute(pInfo))
                {
                    filtList.Add(pInfo.Name, string.Format("{0} ({1} {2})", pInfo.Name, GetDisplayNameFromPropertyInfo(pInfo), Localization.lookup("KeyField")));
                }
                else
                {
                    filtList.Add(pInfo.Name, string.Format("{0} ({1})", pInfo.Name, GetDisplayNameFromPropertyInfo(pInfo)));
                }
            }

            return filtList;
        }

        /// <summary>
        /// Returns true when a KeyAttribute is present; a null property throws.
        /// </summary>
        public static bool ProperyHasKeyAttribute(PropertyInfo propertyInfo)
        {
            var keyAttributeArr = propertyInfo.GetCustomAttributes(typeof(KeyAttribute), true);
            return keyAttributeArr.Length > 0;
        }

        /// <summary>
        /// Starts the recursive walk with a depth of 4, so nested types are followed at most four
        /// levels below the given type.
        /// </summary>
        public static List<string> GetAllDisplayPropertyNames(Type type, Company company, bool includeNestedProperties = true, bool includeDimensions = true)
        {
            var propertyRefList = new List<string>();
            GetAllDisplayPropertyNames(type, company, 4, ref propertyRefList, includeNestedProperties, includeDimensions);
            return propertyRefList;
        }

        /// <summary>
        /// Appends the names of the type's displayed properties to propertyRefList, plus its
        /// dimension properties when includeDimensions is set. While level is above zero, each
        /// property marked ReportingAttribute is also added by name. Its type, as resolved by
        /// company.GetUserTypeNotNull, is then walked with level − 1. Nested names are added
        /// without a prefix, so they look the same as top-level names.
        /// </summary>
        public static void GetAllDisplayPropertyNames(Type type, Company company, int level, ref List<string> propertyRefList, bool includeNestedProperties = true, bool includeDimensions = true)
        {
            var propertyList = GetDisplayAttributePropertiesInfoFromType(type);

            if (includeDimensions)
            {
                var dimensionList = GetDimensionPropertiesInfoFromType(type);
                propertyList.AddRange(dimensionList);
            }

            propertyRefList.AddRange(propertyList.Select(p => p.Name));

            if (includeNestedProperties && level > 0)
            {
                var nestedPropertyList = GetNestedAttributePropertiesInfoFromType(type);
                foreach (var intProp in nestedPropertyList)
                {
                    Type innerPropType = company.GetUserTypeNotNull(intProp.PropertyType);
                    propertyRefList.Add(intProp.Name);

                    // For a TorlatecBaseEntity property the nested type comes from the MasterType
                    // of an instance of the owning type. The type must have a public parameterless
                    // constructor. Without a MasterType the property is added, but its children
                    // are not.
                    if (intProp.PropertyType == typeof(TorlatecBaseEntity))
                    {
                        object innerObj = Activator.CreateInstance(type);
                        // When the new instance is neither TableData nor TableTrans, innerPropType
                        // keeps the type GetUserTypeNotNull returned.
                        if (innerObj is TableData tdt)
                        {
                            if (tdt.MasterType == null)
                                continue;
                            innerPropType = tdt.MasterType.BaseType2ClientRefType();
                        }
                        else if (innerObj is TableTrans tt)
                        {
                            if (tt.MasterType == null)
                                continue;
                            innerPropType = tt.MasterType.BaseType2ClientRefType();
                        }
                    }

                    // Every recursion shares one list through ref, so all levels add to the same
                    // result.
                    GetAllDisplayPropertyNames(innerPropType, company, level - 1, ref propertyRefList, includeNestedProperties, includeDimensions);
                }
            }
        }

        /// <summary>
        /// Returns a lazy query over the properties marked ReportingAttribute; the filter runs
        /// again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetNestedAttributePropertiesInfoFromType(Type type)
        {
            var propertyList = type.GetProperties().Where(p => p.GetCustomAttributes(typeof(ReportingAttribute), true).Length > 0);
            return propertyList;
        }

        /// <summary>
        /// Returns all of the company's dimension labels, as GetAllDimensionProperties(comp) builds
        /// them, when the type has at least one dimension property, and an empty list otherwise.
        /// The labels do not depend on which dimension properties the type has.
        /// </summary>
        public static List<string> GetAllDimensionPropertiesFromType(Type type, Company comp)
        {
            var dimensionPropInfos = GetDimensionPropertiesInfoFromType(type);
            if (dimensionPropInfos.Count > 0)
                return GetAllDimensionProperties(comp);

            return new List<string>(0);
        }

        /// <summary>
        /// Works like GetAllDimensionPropertiesFromType, but requires at least one of the type's
        /// dimension properties to have a setter.
        /// </summary>
        public static List<string> GetAllWriteOnlyDimensionPropertiesFromType(Type type, Company comp)
        {
            var dimensionPropInfos = GetDimensionPropertiesInfoFromType(type);
            var hasWriteProperties = dimensionPropInfos?.Where(x => x.CanWrite).ToList();

            if (hasWriteProperties?.Count > 0)
                return GetAllDimensionProperties(comp);

            return new List<string>(0);
        }

        /// <summary>
        /// Returns the names of the public properties that carry InputFieldDataAttribute.
        /// </summary>
        public static List<string> GetAllInputPropertiesFromType(Type type, Company comp)
        {
            var propertyList = type.GetProperties().Where(p => p.GetCustomAttributes(typeof(InputFieldDataAttribute), true).Length > 0).Select(p => p.Name).ToList();
            return propertyList;
        }

        /// <summary>
        /// Turns the exact names "Dimension1" to "Dimension5" into the company's own label for that
        /// dimension. Anything else comes back unchanged, including other strings starting with
        /// "Dim" and any input when comp is null. The three-character prefix test keeps most
        /// strings out of the switch.
        /// </summary>
        public static string GetActualDisplayName(string localizedStringValue, Company comp)
        {
            if (localizedStringValue != null && string.Compare(localizedStringValue, 0, "Dim", 0, 3) == 0 && comp != null)
            {
                switch (localizedStringValue)
                {
                    case "Dimension1":
                        return comp._Dim1;
                    case "Dimension2":
                        return comp._Dim2;
                    case "Dimension3":
                        return comp._Dim3;
                    case "Dimension4":
                        return comp._Dim4;
                    case "Dimension5":
                        return comp._Dim5;
                }
            }
            return localizedStringValue;
        }

        /// <summary>
        /// Finds the company's label for a dimension property. It uses the Type of the property's
        /// DimensionAttribute first, and otherwise the class name of its foreign-key table,
        /// GLDimType1 to GLDimType5. Returns null when comp or the property is null, when neither
        /// attribute applies, or when the company has no label for that slot.
        /// </summary>
        public static string GetDimensionDisplayName(PropertyInfo fieldPropertyInfo, Company comp)
        {
            string dimensionDisplayName = null;
            if (comp != null && fieldPropertyInfo != null)
            {
                var dimensionAttributes = fieldPropertyInfo.GetCustomAttributes(typeof(DimensionAttribute), true);
                if (dimensionAttributes.Length > 0)
                {
                    var dimAttribute = (DimensionAttribute)dimensionAttributes[0];
                    switch (dimAttribute.Type)
                    {
                        case DimensionType.Dim1:
                            dimensionDisplayName = comp._Dim1;
                            break;
                        case DimensionType.Dim2:
                            dimensionDisplayName = comp._Dim2;
                            break;
                        case DimensionType.Dim3:
                            dimensionDisplayName = comp._Dim3;
                            break;
                        case DimensionType.Dim4:
                            dimensionDisplayName = comp._Dim4;
                            break;
                        case DimensionType.Dim5:
                            dimensionDisplayName = comp._Dim5;
                            break;
                    }
                }
                else
                {
                    var fkArray = fieldPropertyInfo.GetCustomAttributes(typeof(ForeignKeyAttribute), true);
                    if (fkArray.Length > 0)
                    {
                        var fkAttr = (ForeignKeyAttribute)fkArray[0];
                        var fkTypeName = fkAttr.ForeignKeyTable?.Name;
                        switch (fkTypeName)
                        {
                            case "GLDimType1":
                                dimensionDisplayName = comp._Dim1;
                                break;
                            case "GLDimType2":
                                dimensionDisplayName = comp._Dim2;
                                break;
                            case "GLDimType3":
                                dimensionDisplayName = comp._Dim3;
                                break;
                            case "GLDimType4":
                                dimensionDisplayName = comp._Dim4;
                                break;
                            case "GLDimType5":
                                dimensionDisplayName = comp._Dim5;
                                break;
                        }
                    }
                }
            }
            return dimensionDisplayName;
        }

        /// <summary>
        /// Builds display labels for the given dimension properties with the same groups-of-five
        /// rule as GetPropertyInfoForDimensionFromType. When the property's foreign key sets
        /// ShowPropertyName, or forceShowPropertyName is true, the property name is appended in
        /// parentheses. For example, "Department(Dimension1)" is produced, and
        /// GetDimensionPropertyNameFromDisplayName can split it apart again.
        /// </summary>
        public static List<string> GetAllDimensionProperties(Company comp, List<PropertyInfo> dimensionPropertyInfos, bool forceShowPropertyName = false)
        {
            if (comp.NumberOfDimensions == 0)
                return new List<string>(0);

            var list = new List<string>(dimensionPropertyInfos.Count);
            int index = 0;
            var nOD = comp.NumberOfDimensions;
            foreach (var fieldPropertyInfo in dimensionPropertyInfos)
            {
                index++;
                if (index <= nOD)
                {
                    var dimensionDisplayName = GetDimensionDisplayName(fieldPropertyInfo, comp);
                    if (!string.IsNullOrEmpty(dimensionDisplayName))
                    {
                        var showPropName = ShowPropertyNameInDisplayName(fieldPropertyInfo);
                        if (showPropName || forceShowPropertyName)
                            list.Add(dimensionDisplayName + "(" + fieldPropertyInfo.Name + ")");
                        else
                            list.Add(dimensionDisplayName);
                    }
                }
                if (index >= 5)
                {
                    index = 0; // allow next start
                }
            }

            return (list.Where(d => d != null).ToList());
        }

        /// <summary>
        /// Reverses GetAllDimensionProperties. A label containing '(' yields the text between the
        /// brackets, so "Department(Dimension1)" gives "Dimension1". Otherwise the label is
        /// compared ordinally with the company's five dimension labels, and the first match picks
        /// GLDimType1 to GLDimType5. The first foreign-key property of baseType pointing at that
        /// table is then returned, or null when nothing matches or baseType is null.
        /// </summary>
        public static string GetDimensionPropertyNameFromDisplayName(string dimensionDisplayName, Type baseType, Company comp)
        {
            if (dimensionDisplayName.Contains('(') && dimensionDisplayName.Contains('('))
                return GetSubStringBetweenParentheses('(', ')', dimensionDisplayName);

            string propName = null;
            Type type = null;

            if (string.Compare(comp._Dim1, dimensionDisplayName) == 0)
                type = typeof(GLDimType1);
            else if (string.Compare(comp._Dim2, dimensionDisplayName) == 0)
                type = typeof(GLDimType2);
            else if (string.Compare(comp._Dim3, dimensionDisplayName) == 0)
                type = typeof(GLDimType3);
            else if (string.Compare(comp._Dim4, dimensionDisplayName) == 0)
                type = typeof(GLDimType4);
            else if (string.Compare(comp._Dim5, dimensionDisplayName) == 0)
                type = typeof(GLDimType5);

            if (type != null && baseType != null)
            {
                var fkPropInfos = baseType.GetProperties().Where(p => p.GetCustomAttributes(typeof(ForeignKeyAttribute), true).Length > 0);
                foreach (var secProp in fkPropInfos)
                {
                    var fKAttr = Attribute.GetCustomAttribute(secProp, typeof(ForeignKeyAttribute)) as ForeignKeyAttribute;

                    // Only an exact table type counts; a class derived from the GLDimType class
                    // that was picked does not match.
                    if (fKAttr.ForeignKeyTable == type)
                    {
                        propName = secProp.Name;
                        break;
                    }
                }
            }

            return propName;
        }

        /// <summary>
        /// Returns true only when the first ForeignKeyAttribute on the property has
        /// ShowPropertyName set; a property without a foreign key gives false.
        /// </summary>
        public static bool ShowPropertyNameInDisplayName(PropertyInfo propInfo)
        {
            var fkAttr = propInfo.GetCustomAttributes(typeof(ForeignKeyAttribute), true).FirstOrDefault() as ForeignKeyAttribute;
            return fkAttr != null && fkAttr.ShowPropertyName;
        }

        /// <summary>
        /// Lists the company's dimension labels in order, stopping at the first null one. Example:
        /// with NumberOfDimensions = 3 and _Dim2 null, only _Dim1 is returned, even if _Dim3 is
        /// set. Empty labels are kept, because only null is tested.
        /// </summary>
        public static List<string> GetAllDimensionProperties(Company comp)
        {
            var numberOfDims = comp.NumberOfDimensions;
            if (numberOfDims == 0)
                return new List<string>(0);

            var list = new List<string>(numberOfDims);
            if (numberOfDims >= 1)
            {
                if (comp._Dim1 != null)
                    list.Add(comp._Dim1);
                else
                    return list;
            }

            if (numberOfDims >= 2)
            {
                if (comp._Dim2 != null)
                    list.Add(comp._Dim2);
                else
                    return list;
            }

            if (numberOfDims >= 3)
            {
                if (comp._Dim3 != null)
                    list.Add(comp._Dim3);
                else
                    return list;
            }

            if (numberOfDims >= 4)
            {
                if (comp._Dim4 != null)
                    list.Add(comp._Dim4);
                else
                    return list;
            }

            if (numberOfDims >= 5)
            {
                if (comp._Dim5 != null)
                    list.Add(comp._Dim5);
                else
                    return list;
            }

            return list;
        }
		
        /// <summary>
        /// Prefixes a path that begins with ';' with "/ClientTools", so ";component/x.png" becomes
        /// "/ClientTools;component/x.png". Other paths are returned as given. The path must be
        /// non-empty, because its first character is read.
        /// </summary>
        public static string GetImgToolsAssemblyPath(string path)
        {
            if (path[0] == ';')
                path = "/ClientTools" + path;
            return path;
        }

        /// <summary>
        /// Reads the stream into a new array sized from its Length, cast to int. The stream is
        /// disposed afterwards, so the caller gives it up. A null stream gives null.
        /// </summary>
        public static byte[] GetFileBytes(FileStream filestream)
        {
            if (filestream != null)
            {
                var fileSize = (int)filestream.Length;
                byte[] fileBytes = new byte[fileSize];
                filestream.Read(fileBytes, 0, fileSize);
                filestream.Dispose();
                return fileBytes;
            }
            return null;
        }
        /// <summary>
        /// Opens the file while allowing others to read and write it, and returns its bytes only
        /// when it is at most 20480000 bytes long. A larger file is closed and null is returned.
        /// Any exception, such as a missing file or denied access, also yields null.
        /// </summary>
        public static byte[] GetFileBytes(string filePath)
        {
            try
            {
                var filestream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (filestream.Length <= 20480000)
                    return GetFileBytes(filestream);

                filestream.Close();
                return null;
            }
            catch
            {
                return null;
            }
        }
		
		
		
        /// <summary>
        /// Applies the same size limit and reading as the overload above, but reports why nothing
        /// was returned. error is set to the localized "MaxFileSize" text for a file over the
        /// limit, or to the exception's message. It stays null on success.
        /// </summary>
        public static byte[] GetFileBytes(string filePath, out string error)
        {
            error = null;
            try
            {
                var filestream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (filestream.Length <= 20480000)
                    return GetFileBytes(filestream);

                filestream.Close();
                error = Localization.lookup("MaxFileSize");
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Replaces placeholders such as "{Type.Property}" or "{Type.Property.format}" with values
        /// from the first row whose class, or one of its base classes, matches Type
        /// case-insensitively. Placeholders without a dot are left alone. Those with a dot are
        /// always replaced, with an empty string when no row or property matches. Values are
        /// formatted for the given language.
        /// </summary>
        public static string CheckDebtorKeyWords(string emailBody, IList<TorlatecBaseEntity> Rows, Language lan)
        {
            if (string.IsNullOrEmpty(emailBody))
                return emailBody;

            var subStrings = GetSubStrings(emailBody, "{", "}");
            foreach (var sub in subStrings)
            {
                // GetSubStrings returns each distinct inner text once, and the Replace below then
                // replaces every occurrence of that placeholder.
                if (sub.IndexOf('.') < 0)
                    continue;

                var infos = sub.Split('.');
                if (infos.Length < 2)
                    continue;
                var type = infos[0];
                var propertyname = infos[1];

                object propValue = null;

                for (int i = 0; i < Rows.Count; i++)
                {
                    var source = Rows[i];
                    var st = source.GetType();
                    do
                    {
                        bool b;
                        // A type longer than 12 characters only has to match the start of the
                        // class name. For example, "DCInvoiceClient" (15 characters) matches a
                        // class named "DCInvoiceClientUser", because only the first 15 characters
                        // are compared. A type of 12 or fewer characters must equal the whole
                        // class name.
                        if (type.Length > 12) // highest known len
                            b = string.Compare(type, 0, st.Name, 0, type.Length, StringComparison.OrdinalIgnoreCase) == 0;
                        else
                            b = string.Compare(type, st.Name, StringComparison.OrdinalIgnoreCase) == 0;
                        if (b)
                        {
                            // The property is looked up on the row's runtime type, not on the base
                            // class that matched, so properties declared on derived classes are
                            // found too.
                            var pi = ((TorlatecBaseEntity)source).GetType().GetProperty(propertyname);
                            propValue = pi != null ? pi.GetValue(source, null) : null;
                            // Setting i to Rows.Count ends the outer loop after the inner break,
                            // so the first matching row wins.
                            i = Rows.Count; // break outer loop
                            break;
                        }
                        st = st.BaseType;
                    } while (st != null && st != typeof(Object));
                }

                var format = GetFormat(infos, propertyname, emailBody);

                var searchedString = "{" + sub + "}";
                // lan.ToString() serves as a culture name in FormatValueAsPerType. When no culture
                // has that name, doubles fall back to the current culture's formatting.
                var valAsString = FormatValueAsPerType(propValue, format, lan.ToString());
                emailBody = emailBody.Replace(searchedString, valAsString);
            }

            return emailBody;
        }

        /// <summary>
        /// Variant driven by EmailBodyKeywords, where the part before the first dot must name one
        /// of its values. Debtor and Creditor prefixes read the property from debtor, and the
        /// invoice prefixes read it from invClient. Placeholders with an unknown prefix stay in the
        /// text. Known ones are replaced, with an empty string when the object is null or lacks the
        /// property.
        /// </summary>
        public static string CheckDebtorKeyWords(string emailBody, DCAccount debtor, DCInvoiceClient invClient = null)
        {
            if (string.IsNullOrEmpty(emailBody))
                return emailBody;

            string propertyName = null;
            var subStrings = GetSubStrings(emailBody, "{", "}");
            foreach (var sub in subStrings)
            {
                if (sub.IndexOf('.') < 0)
                    continue;

                var infos = sub.Split('.');
                if (infos.Length < 2 || !Enum.TryParse(infos[0].Trim(), true, out EmailBodyKeywords classname))
                    continue;

                propertyName = infos[1];
                object propValue = null;

                switch (classname)
                {
                    case EmailBodyKeywords.Debtor:
                    case EmailBodyKeywords.DebtorInfo:
                    case EmailBodyKeywords.Creditor:
                    case EmailBodyKeywords.CreditorInfo:
                        {
                            var pi = debtor?.GetType().GetProperty(propertyName);
                            propValue = pi != null ? pi.GetValue(debtor, null) : null;
                            break;
                        }
                    case EmailBodyKeywords.DebtorInvoice:
                    case EmailBodyKeywords.CreditorInvoice:
                    case EmailBodyKeywords.Invoice:
                        {
                            var pi = invClient?.GetType().GetProperty(propertyName);
                            propValue = pi != null ? pi.GetValue(invClient, null) : null;
                            break;
                        }
                }

                var format = GetFormat(infos, propertyName, emailBody);

                var searchedString = "{" + sub + "}";
                // With a null debtor the culture name is null, which the CultureInfo constructor
                // rejects, so doubles are then formatted with the current culture.
                var valAsString = Convert.ToString(FormatValueAsPerType(propValue, format, debtor?._Language.ToString()));
                emailBody = emailBody.Replace(searchedString, valAsString);
            }
            return emailBody;
        }

        /// <summary>
        /// Something like {syssubstitute.DocNumber.0000#######}
        /// </summary>
        private static string GetFormat(string[] infos, string propname, string emailBody)
        {
            // Splitting on '.' also splits a format that contains a dot, so four parts are joined
            // back together. For example, "Invoice.TotalAmount.0.00" gives
            // ["Invoice","TotalAmount","0","00"] and the format "0.00", while three parts use
            // infos[2] as it is. Five or more parts give no format. Without a format part,
            // TotalAmount gets "0.00" when the body contains "&amount=", and otherwise null lets
            // the default apply.
            if (infos.Length == 3)
            {
                return infos[2];
            }
            else if (infos.Length == 4)
            {
                return infos[2] + "." + infos[3];
            }
            else
            {
                if (propname == "TotalAmount" && emailBody.Contains("&amount="))
                    return "0.00";
            }
            return null;
        }
        /// <summary>
        /// Returns the distinct, non-empty texts between start and end, in order of first
        /// appearance. The lazy ".*?" stops at the first end marker, so "{a} and {b}" gives ["a",
        /// "b"] and "{x{y}" gives ["x{y"]. "{}" is skipped. Because '.' does not match a newline, a
        /// placeholder that spans lines is not found.
        /// </summary>
        private static List<string> GetSubStrings(string input, string start, string end)
        {
            var r = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
            var matches = r.Matches(input);
            var list = new List<string>(matches.Count);
            foreach (Match match in matches)
            {
                var val = match.Groups[1].Value;
                if (!string.IsNullOrEmpty(val) && !list.Contains(val))
                    list.Add(val);
            }
            return list;
        }

        /// <summary>
        /// Turns a property value into text. Null and DateTime.MinValue become empty, and dates use
        /// the short date pattern or the given format. Doubles use the format, defaulting to "N2",
        /// with the number format of the culture named by language when that culture can be
        /// created. Everything else goes through Convert.ToString.
        /// </summary>
        private static string FormatValueAsPerType(object value, string format, string language)
        {
            if (value == null)
                return string.Empty;

            string strVal = null;
            var valType = value.GetType();
            if (valType == typeof(DateTime))
            {
                var dt = (DateTime)value;
                if (dt != DateTime.MinValue)
                {
                    if (format == null)
                        strVal = dt.ToShortDateString();
                    else
                        strVal = dt.ToString(format);
                }
            }
            else if (valType == typeof(DateTime?))
            {
                var dt = value as DateTime?;
                if (dt.HasValue)
                {
                    if (format == null)
                        strVal = dt.Value.ToShortDateString();
                    else
                        strVal = dt.Value.ToString(format);
                }
            }
            else if (valType == typeof(double))
            {
                var d = (double)value;
                if (format == null)
                    format = "N2";

                try
                {
                    // new CultureInfo throws for a null or unknown name, and the catch then
                    // formats with the current culture.
                    var cultureI = new CultureInfo(language);
                    strVal = d.ToString(format, cultureI.NumberFormat);
                }
                catch
                {
                    strVal = d.ToString(format);
                }
            }
            else if (valType == typeof(double?))
            {
                var d = value as double?;
                if (format == null)
                    format = "N2";

                try
                {
                    var cultureI = new CultureInfo(language);
                    if (d.HasValue)
                        strVal = d.Value.ToString(format, cultureI.NumberFormat);
                }
                catch
                {
                    if (d.HasValue)
                        strVal = d.Value.ToString(format);
                }
            }
            else
            {
                strVal = Convert.ToString(value);
            }

            return strVal ?? string.Empty;
        }

        /// <summary>
        /// Returns the text between the first start bracket and the first end bracket, so
        /// "Dept(Dim1)" gives "Dim1" (start 5, end 9). Without a start bracket, IndexOf gives −1
        /// and start becomes 0, so the text before the end bracket is returned. When the end
        /// bracket is missing or does not come after start, the whole string comes back.
        /// </summary>
        public static string GetSubStringBetweenParentheses(char startBracket, char endBracket, string stringVal)
        {
            var start = stringVal.IndexOf(startBracket) + 1;
            var end = stringVal.IndexOf(endBracket);

            if (end > start)
                return stringVal.Substring(start, end - start);

            return stringVal;
        }

        /// <summary>
        /// Reads rows[0].elements[0].distance.value from a JSON text, divides it by 1000 and rounds
        /// to the given number of decimals: 12345 with decimals 1 gives 12.3. JObject.Parse sits
        /// outside the try, so malformed JSON throws to the caller. A missing token makes the int
        /// cast throw, and 0 is returned.
        /// </summary>
        public static double GetDistance(string content, int decimals)
        {
            var jsonObject = JObject.Parse(content);
            int dist = 0;
            try
            {
                dist = (int)jsonObject.SelectToken("rows[0].elements[0].distance.value");
                return Math.Round((dist / 1000.0), decimals);
            }
            catch
            {
                return dist;
            }
        }


        /// <summary>
        /// Computes a calculated field's value through the compiled expression in def.expr.expr,
        /// with the record exposed to it as "rec". When there is no expression, def.expr.method is
        /// used instead. A non-zero result equal to def.LastValue comes back as the stored
        /// LastValue object, a different one replaces LastValue, and a zero result is returned
        /// without touching it. Any exception disables the field by clearing def.expr, sets
        /// HasException and returns a marker value for the property type.
        /// </summary>
        public static object GetCalculatedFieldValue(TableProperty def, object value, out bool evaluating)
        {
            object newObj;
            // A null container, or a null expression together with a null value, falls through to
            // the null result at the end.
            var exprContainer = def.expr;
            if (exprContainer != null)
            {
                try
                {
                    var e = exprContainer.expr;
                    if (e != null)
                    {
                        // "rec" is bound only when a record is passed in.
                        if (value != null)
                            e.SetExtern("rec", value);
                        // evaluating is an out parameter set true only while the expression runs
                        // and false before each return. Only code that reads the referenced
                        // variable during evaluation can see true.
                        evaluating = true;

                        var objCurVal = def.LastValue;
                        switch (def._PropertyType)
                        {
                            case CustomTypeCode.String:
                            case CustomTypeCode.Enum:
                                // A null string result returns null and leaves LastValue
                                // untouched.
                                var sVal = e.sValue();
                                if (sVal != null)
                                {
                                    if ((objCurVal as string) == sVal)
                                        newObj = objCurVal;
                                    else
                                        def.LastValue = newObj = sVal;
                                }
                                else
                                    newObj = null;
                                break;
                            case CustomTypeCode.Money:
                            case CustomTypeCode.Double:
                            case CustomTypeCode.Single:
                                // Money, Double and Single all use e.Value() here. A zero result
                                // returns IdObject.get(0d) without updating LastValue.
                                var dVal = e.Value();
                                if (dVal != 0)
                                {
                                    if (objCurVal != null && (double)objCurVal == dVal)
                                        newObj = objCurVal;
                                    else
                                        def.LastValue = newObj = IdObject.get(dVal);
                                }
                                else
                                    newObj = IdObject.get(0d);
                                break;
                            case CustomTypeCode.Integer:
                                var lVal = e.IntValue();
                                if (lVal != 0)
                                {
                                    if (objCurVal != null && (long)objCurVal == lVal)
                                        newObj = objCurVal;
                                    else
                                        def.LastValue = newObj = IdObject.get(lVal);
                                }
                                else
                                    newObj = IdObject.get(0L);
                                break;
                            case CustomTypeCode.Boolean:
                                // Boolean results are never stored in LastValue.
                                newObj = IdObject.get(e.Evaluate());
                                break;
                            case CustomTypeCode.Date:
                            case CustomTypeCode.DateTime:
                                var dtVal = e.dValue();
                                // DateTime.MinValue is handled like zero:
                                // IdObject.get(DateTime.MinValue) is returned and LastValue is not
                                // updated.
                                if (dtVal != DateTime.MinValue)
                                {
                                    if (objCurVal != null && (DateTime)objCurVal == dtVal)
                                        newObj = objCurVal;
                                    else
                                        def.LastValue = newObj = IdObject.get(dtVal);
                                }
                                else
                                    newObj = IdObject.get(DateTime.MinValue);
                                break;
                            default:
                                // Any property type not listed is evaluated as an integer.
                                newObj = IdObject.get(e.IntValue());
                                break;
                        }
                        evaluating = false;
                        return newObj;
                    }
                    else if (value != null)
                    {
                        evaluating = false;
                        // The method is called with the record; a null method or a null result
                        // returns null at once.
                        newObj = exprContainer.method?.ReturnValue(value);
                        if (newObj == null)
                            return null;
                        var objCurVal = def.LastValue;
                        switch (def._PropertyType)
                        {
                            case CustomTypeCode.String:
                            case CustomTypeCode.Enum:
                                var sVal = newObj as string;
                                if ((objCurVal as string) == sVal)
                                    newObj = objCurVal;
                                else
                                    def.LastValue = newObj;
                                break;
                            case CustomTypeCode.Money:
                            case CustomTypeCode.Double:
                                // A result whose runtime type differs from the expected one skips
                                // the checks in its case and is returned as produced. A NaN double
                                // becomes null.
                                if (newObj is double)
                                {
                                    var dVal = (double)newObj;
                                    if (dVal != 0)
                                    {
                                        if (!double.IsNaN(dVal))
                                        {
                                            if (objCurVal != null && (double)objCurVal == dVal)
                                                newObj = objCurVal;
                                            else
                                                def.LastValue = newObj;
                                        }
                                        else
                                            newObj = null;
                                    }
                                    else
                                        newObj = IdObject.get(0d);
                                }
                                break;
                            case CustomTypeCode.Integer:
                                if (newObj is long)
                                {
                                    var lVal = (long)newObj;
                                    if (lVal != 0)
                                    {
                                        if (objCurVal != null && (long)objCurVal == lVal)
                                            newObj = objCurVal;
                                        else
                                            def.LastValue = newObj;
                                    }
                                    else
                                        newObj = IdObject.get(0L);
                                }
                                break;
                            case CustomTypeCode.Boolean:
                                if (newObj is bool)
                                    newObj = IdObject.get((bool)newObj);
                                break;
                            case CustomTypeCode.Date:
                            case CustomTypeCode.DateTime:
                                if (newObj is DateTime)
                                {
                                    var dtVal = (DateTime)newObj;
                                    if (dtVal != DateTime.MinValue)
                                    {
                                        if (objCurVal != null && (DateTime)objCurVal == dtVal)
                                            newObj = objCurVal;
                                        else
                                            def.LastValue = newObj;
                                    }
                                    else
                                        newObj = IdObject.get(DateTime.MinValue);
                                }
                                break;
                            case CustomTypeCode.Single:
                                if (newObj is float)
                                {
                                    var fVal = (float)newObj;
                                    if (fVal != 0)
                                    {
                                        if (objCurVal != null && (float)objCurVal == fVal)
                                            newObj = objCurVal;
                                        else
                                            def.LastValue = newObj;
                                    }
                                    else
                                        newObj = IdObject.get(0f);
                                }
                                break;
                        }
                        return newObj;
                    }
                }
                catch
                {
                    evaluating = false;
                    // Once def.expr is cleared below, later calls find a null container and return
                    // null without evaluating anything.
                    def.HasException = true;
                    def.expr = null; // disable expre evaluation
                    // The marker value depends on the type: "Exception" for String and Enum, NaN
                    // for Money and Double, Int64.MaxValue for Integer, and false for Boolean.
                    // Dates get DateTime.MaxValue, Single gets float NaN, and any other type gets
                    // null.
                    switch (def._PropertyType)
                    {
                        case CustomTypeCode.String:
                        case CustomTypeCode.Enum:
                            return "Exception";
                        case CustomTypeCode.Money:
                        case CustomTypeCode.Double:
                            return Double.NaN;
                        case CustomTypeCode.Integer:
                            return Int64.MaxValue;
                        case CustomTypeCode.Boolean:
                            return IdObject.get(false);
                        case CustomTypeCode.Date:
                        case CustomTypeCode.DateTime:
                            return DateTime.MaxValue;
                        case CustomTypeCode.Single:
                            return float.NaN;
                        default:
                            return null;
                    }
                }
            }
            evaluating = false;
            return null;
        }
    }
}
