/*
 * Loads UI text for each Language from embedded App-<code>.txt resources into dictionaries and
 * resolves labels with fallbacks. _getLocalization creates instances lazily and caches them in the
 * static languages array, indexed by enum value; the Language.none slot holds the current default.
 * LocalizationStrings is that default and Eng is the English fallback. SetLocalizationStrings must
 * run first, because it allocates the array and installs the global lookup delegate. A lookup
 * searches user labels, the language's own file, its base language and then English, and the
 * public lookups return the key itself when nothing matches.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using Torlatec.Common;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;

namespace Torlatec.ClientTools
{
    public class Localization
    {
        /// <summary>
        /// Cache of loaded languages indexed by (int)Language; it is sized 28, so every Language
        /// value used as an index must be below that.
        /// </summary>
        private static Localization[] languages;
        private static Localization LocalizationStrings, Eng;
        /// <summary>
        /// Divides a resource line into key and text; lines without it are ignored.
        /// </summary>
        const string seperator = "===";
        public static Language LanguageCode;
        public static Language InititalLanguageCode; // language code set at the first initialization
        /// <summary>
        /// Label texts from the resource file plus the composed labels. Views made by the public
        /// constructor share this same instance with the cached language, so AddLabel changes show
        /// in both.
        /// </summary>
        public readonly Dictionary<string, string> LanDict;
        public readonly Language language;
        /// <summary>
        /// Consulted after LanDict; only its LanDict is searched, not its user labels.
        /// </summary>
        private readonly Localization BaseLanguage;
        /// <summary>
        /// Target of the static lookup(key). SetLocalizationStrings sets it to __lookup on its
        /// first call, unless one was already assigned.
        /// </summary>
        public static GlobalLookup dlgGlobalLookup;

        /// <summary>
        /// A per-thread language that GetLocalization(Language) returns when its language matches,
        /// without affecting other threads.
        /// </summary>
        [System.ThreadStatic]
        static Localization ThreadLanguage;
        /// <summary>
        /// Optional per-instance overrides searched before LanDict; null when no user labels exist.
        /// </summary>
        Dictionary<string, string> UserLanDict;

        /// <summary>
        /// Every language dictionary uses the comparer from StringNoCaseCompare.GetCompare(), so
        /// file labels and user labels share the same key matching.
        /// </summary>
        public static Dictionary<string, string> CreateLanguageDictionary(int Capacity = 0)
        {
            return new Dictionary<string, string>(Capacity, StringNoCaseCompare.GetCompare());
        }

        public static void SetLocalizationStrings(string languageCode)
        {
            SetLocalizationStrings(languageCode, null);
        }

        /// <summary>
        /// The first call allocates the cache, installs __lookup if no lookup is set, and treats a
        /// null code as "en"; later calls with a null code do nothing. When Name is given and
        /// differs from languageCode, it is tried first with '-' turned into '_', e.g. "en-GB"
        /// becomes "en_GB". If Name doesn't parse, the checked languageCode is used, and a code
        /// that doesn't parse either gives English.
        /// </summary>
        public static void SetLocalizationStrings(string languageCode, string Name)
        {
            bool init = false;

            if (languages == null)
            {
                languages = new Localization[28];
                init = true;
                if (dlgGlobalLookup == null)
                    dlgGlobalLookup = __lookup;
                if (languageCode == null)
                    languageCode = "en";
            }
            else
            {
                if (languageCode == null)
                    return;
            }
            languageCode = CheckLanguageCode(languageCode);

            Language lan = Language.none;
            if (Name != null && languageCode != Name)
            {
                Name = Name.Replace('-', '_');
                if (!Enum.TryParse<Language>(Name, true, out lan))
                    lan = Language.none; // we default to language code
            }

            if (lan == Language.none)
            {
                if (!Enum.TryParse<Language>(languageCode, true, out lan))  // language code is not supported, default to English
                    lan = Language.en;
            }

            // If the resource for lan can't be loaded, English is used instead and recorded in
            // LanguageCode.
            LanguageCode = lan;
            // Check if exists
            var loc = _getLocalization(lan);
            if (loc == null)
            {
                LanguageCode = lan = Language.en;
                loc = _getLocalization(lan);
            }
            // Eng is refreshed on every call, so English fallback lookups have a loaded instance.
            if (lan != Language.en)
                Eng = _getLocalization(Language.en);
            else
                Eng = loc;

            // Only the first call sets the default instance, the initial code and AppEnums. Later
            // calls change LanguageCode and Eng but leave LocalizationStrings as it is; SetDefault
            // is what switches it.
            if (init == true)
            {
                InititalLanguageCode = lan;
                languages[(int)Language.none] = loc;
                languages[(int)Language.none] = LocalizationStrings = loc;
                AppEnums.Init(false, lan);
            }
        }

        /// <summary>
        /// Maps codes that the resources don't use onto ones they do, ignoring case; any other code
        /// is returned unchanged. For example, "NO", "nn" or "nob" give "nb", "se" gives "sv", and
        /// "en-au" gives "en_sg".
        /// </summary>
        public static string CheckLanguageCode(string languageCode)
        {
            // no - for Norwegian -  default setting of Microsoft Windows is "no". We change it to "nb".
            if (String.Compare(languageCode, "no", StringComparison.OrdinalIgnoreCase) == 0) languageCode = "nb";
            // nn - for Norwegian - default setting for Microsoft Windows is "nn". We change it to "nb".
            if (String.Compare(languageCode, "nn", StringComparison.OrdinalIgnoreCase) == 0) languageCode = "nb";
            // nob - for Norwegian - default setting for Microsoft Windows is "nob". We change it to "nb".
            if (String.Compare(languageCode, "nob", StringComparison.OrdinalIgnoreCase) == 0) languageCode = "nb";
            // se - for Sweden - default setting for Microsoft Windows is "se". We change it to "sv".
            if (String.Compare(languageCode, "se", StringComparison.OrdinalIgnoreCase) == 0) languageCode = "sv";
            // is - for Iceland. We change it to "Is".
            if (String.Compare(languageCode, "Is", StringComparison.OrdinalIgnoreCase) == 0) languageCode = "Is";
            // en-my (Malaysia), en-au (Australia), en-nz (New Zealand) and en-in (India) are not localized.
            // We change them to "en_sg"
            if (String.Compare(languageCode, "en-my", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(languageCode, "en-au", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(languageCode, "en-nz", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(languageCode, "en-in", StringComparison.OrdinalIgnoreCase) == 0)
                languageCode = "en_sg";
            return languageCode;
        }

        /// <summary>
        /// Language.none restores the language chosen at first initialization. Nothing is reloaded
        /// when res already equals LanguageCode; otherwise the default slot, LocalizationStrings
        /// and AppEnums are switched to res.
        /// </summary>
        public static void SetDefault(Language res)
        {
            if (res == Language.none)
                res = InititalLanguageCode;

            if (res != LanguageCode)
            {
                LanguageCode = res;
                languages[(int)Language.none] = LocalizationStrings = _getLocalization(res);
                AppEnums.Init(true, res);
            }
        }

        /// <summary>
        /// Tries the code as an enum name first, then its mapped form from CheckLanguageCode. If
        /// neither parses, the current default is returned rather than null.
        /// </summary>
        public static Localization GetLocalization(string languageCode)
        {
            Language lan;
            if (Enum.TryParse<Language>(languageCode, true, out lan))
                return _getLocalization(lan);
            languageCode = CheckLanguageCode(languageCode);
            if (Enum.TryParse<Language>(languageCode, true, out lan))
                return _getLocalization(lan);
            return LocalizationStrings;
        }

        /// <summary>
        /// Returns the thread's language when it matches res; otherwise it returns the cached or
        /// newly loaded instance, which is English if res has no resource.
        /// </summary>
        public static Localization GetLocalization(Language res)
        {
            var threadlan = ThreadLanguage;
            if (threadlan != null && threadlan.language == res)
                return threadlan; // fast path

            return _getLocalization(res);
        }

        /// <summary>
        /// Skips the ThreadLanguage check and goes straight to the cache.
        /// </summary>
        public static Localization GetLocalizationBase(Language res)
        {
            return _getLocalization(res);
        }

        /// <summary>
        /// Loads res on first use. Values 24 and above, except 26, get English as their base
        /// language, 22 and 23 get German, and the rest get none; the base is loaded first through
        /// a recursive call. For example, res 25 loads English and then constructs itself with
        /// English as base.
        /// </summary>
        private static Localization _getLocalization(Language res)
        {
            Localization loc = languages[(int)res];
            if (loc == null)
            {
                Localization baseLan = null;
                var resi = (int)res;

                if (resi >= 24)
                {
                    if (resi != 26)
                        baseLan = _getLocalization(Language.en);
                }
                else if (resi >= 22)
                    baseLan = _getLocalization(Language.de);

                // The constructor stores itself in languages only when the file is found;
                // otherwise loc stays null and English is returned.
                new Localization(res, baseLan);
                // The new instance is reachable only through the cache, so it is read back from
                // there.
                loc = languages[resi];
            }
            // Falls back to English when the file was missing; Eng can still be null if no
            // language has loaded yet.
            if (loc != null)
                return loc;
            return Eng;
        }

        /// <summary>
        /// Builds a view over an already loaded language. It shares that language's LanDict and
        /// BaseLanguage but has its own UserLanDict, and it is not put in the cache. If res has no
        /// resource, the view shares the English dictionary while language still reports res.
        /// </summary>
        public Localization(Language res, Dictionary<string, string> UserLanDict)
        {
            var loc = _getLocalization(res);
            LanDict = loc.LanDict;
            BaseLanguage = loc.BaseLanguage;
            language = res;
            this.UserLanDict = UserLanDict;
        }

        // Only base language is allowed
        private Localization(Language language, Localization BaseLanguage)
        {
            const string format = "/Torlatec.NetCoreAPI;component/ClientTools/LocalizationEntities/App-{0}.txt";
            // The enum name is lowercased with '_' turned into '-', so en_sg looks for
            // App-en-sg.txt.
            var LanDict = ReadLocalizeFile(format, language.ToString().Replace('_', '-').ToLower());
            // With no resource, the constructor returns without registering, which
            // _getLocalization reads as a missing language.
            if (LanDict == null)
                return;

            this.BaseLanguage = BaseLanguage;
            this.LanDict = LanDict;
            this.language = language;
            // Registered before the labels are composed, so _getLocalization(language) below
            // returns this instance instead of loading the file again.
            languages[(int)language] = this;
            // first language file is loaded
            if (LocalizationStrings == null)
                LocalizationStrings = Eng = this;

            // Add strings composed from other labels
            if (BaseLanguage == null)
                try
                {
                    // Composed labels are built only for languages without a base language, each
                    // assembled from looked-up parts; for example, Position, Row and Column give
                    // "Position (Row & Column)". Add throws if a key already exists, and the catch
                    // then leaves the remaining composed labels unadded.
                    var loc = _getLocalization(language);
                    LanDict.Add("PositionRowCol", String.Format("{0} ({1} & {2})", loc.Lookup("Position"), loc.Lookup("Row"), loc.Lookup("Column")));
                    LanDict.Add("OrderLineCol", ConcatParenthesis(loc.Lookup("OrdersLine"), loc.Lookup("Column")));
                    LanDict.Add("GridStartRow", ConcatParenthesis(loc.Lookup("OrdersLine"), loc.Lookup("First")));
                    LanDict.Add("GridEndRow", ConcatParenthesis(loc.Lookup("OrdersLine"), loc.Lookup("Last")));
                    LanDict.Add("InstallMelleza", String.Format(loc.Lookup("InstallOBJ"), "Torlatec"));
                    LanDict.Add("VoucherEQInvoice", loc.Lookup("LedgerVoucher") + " = " + loc.Lookup("InvoiceNumber"));
                    LanDict.Add("AllocAndAccruals", loc.Lookup("SetupAllocations") + " & " + loc.Lookup("Accruals"));
                    LanDict.Add("GotoMainMenu", String.Format(loc.Lookup("GoTo"), loc.Lookup("MainMenu")));
                    LanDict.Add("SelectTopLogo", ConcatParenthesis(loc.Lookup("CompanyLogo"), loc.Lookup("SmallSize")));
                    LanDict.Add("SkipToLogin", ToLowerConditional("GoTo", "Login", loc));
                    LanDict.Add("PhysicalVouchersInbox", ConcatParenthesis(loc.Lookup("PhysicalVouchers"), loc.Lookup("Inbox")));
                    LanDict.Add("VoucherCannotBeZero", ToLowerConditional("CannotBeBlank", "Voucher", loc));
                    LanDict.Add("CostPricePlusPct", loc.Lookup("CostPrice") + " + %");
                    LanDict.Add("PurchasePricePlusPct", loc.Lookup("PurchasePrice") + " + %");
                    LanDict.Add("BankAccountPos", ConcatParenthesis(loc.Lookup("Column"), loc.Lookup("AccountTypeBank")));
                    LanDict.Add("WorkspaceIsMissing", ToLowerConditional("CannotBeBlank", "Workspace", loc));
                    // One looked-up word is reused with numeric prefixes or suffixes, e.g.
                    // DeliveryAddr plus " 1".
                    var hlp = loc.Lookup("DeliveryAddr");
                    LanDict.Add("DeliveryAddress1", hlp + " 1");
                    LanDict.Add("DeliveryAddress2", hlp + " 2");
                    LanDict.Add("DeliveryAddress3", hlp + " 3");
                    hlp = loc.Lookup("CollectionLetter");
                    LanDict.Add("CollectionLetter1", hlp + " 1");
                    LanDict.Add("CollectionLetter2", hlp + " 2");
                    LanDict.Add("CollectionLetter3", hlp + " 3");
                    hlp = loc.Lookup("Years");
                    LanDict.Add("TwoYears", "2 " + hlp);
                    LanDict.Add("ThreeYears", "3 " + hlp);
                    LanDict.Add("FourYears", "4 " + hlp);
                    LanDict.Add("FiveYears", "5 " + hlp);
                    hlp = loc.Lookup("Months");
                    LanDict.Add("TwoMonths", "2 " + hlp);
                    LanDict.Add("ThreeMonths", "3 " + hlp);
                    LanDict.Add("FourMonths", "4 " + hlp);
                    hlp = loc.Lookup("Pcs");
                    LanDict.Add("Pcs1000", "1000 " + hlp);
                    LanDict.Add("Pcs100", "100 " + hlp);
                    LanDict.Add("Pcs10", "10 " + hlp);
                    hlp = loc.Lookup("Kg");
                    LanDict.Add("Kg10", "10 " + hlp);
                    LanDict.Add("SaveLayout", ToLowerConditional("SaveOBJ", "Layout", loc));
                    LanDict.Add("ExportLayout", ToLowerConditional("ExportOBJ", "Layout", loc));
                    LanDict.Add("ImportLayout", ToLowerConditional("ImportOBJ", "Layout", loc));
                    LanDict.Add("GroupByDate", ToLowerConditional("GroupByOBJ", "Date", loc));
                    LanDict.Add("UpdateInventory", ToLowerConditional("UpdateOBJ", "ItemStockStatus", loc));
                    LanDict.Add("CopyAttachments", ToLowerConditional("CopyOBJ", "Attachments", loc));
                    LanDict.Add("HasLines", loc.Lookup("All") + "/" + loc.Lookup("Amount"));
                    LanDict.Add("ItemConsumptionProject", ConcatParenthesis(loc.Lookup("ItemConsumption"), loc.Lookup("Project")));
                    LanDict.Add("DebtorProspectList", loc.Lookup("Debtors") + " & " + loc.Lookup("Prospects"));
                    LanDict.Add("SeriesBatchInBom", loc.Lookup("TransInBOM") + " / " + loc.Lookup("SerialBatchNumbers"));
                    LanDict.Add("CollectionLetterCurrency", ConcatParenthesis(loc.Lookup("CollectionLetter"), loc.Lookup("Currency")));
                    LanDict.Add("InterestNoteCurrency", ConcatParenthesis(loc.Lookup("InterestNote"), loc.Lookup("Currency")));
                    LanDict.Add("CheckOnhold", String.Format(loc.Lookup("MarkOBJ"), loc.Lookup("OnHold")));
                    LanDict.Add("IPAddressNotAllowed", String.Format(loc.Lookup("OBJNotAllowed"), loc.Lookup("IpAddress")));
                    LanDict.Add("LedgerOffset", ToLowerConditional("OffsetAccountFor", "LedgerAccounts", loc));
                    LanDict.Add("GenVATTrans", ToLowerConditional("GenerateOBJ", "VATTransaction", loc));
                    LanDict.Add("IncludeAttachments", ToLowerConditional("IncludeOBJ", "Attachments", loc));
                    LanDict.Add("InventoryJournal", loc.Lookup("InvJournal"));
                    LanDict.Add("UpdateDeliveryDate", ToLowerConditional("UpdateOBJ", "DeliveryDate", loc));
                    // Built once and used as the first part of two labels.
                    var budgetCreate = ToLowerConditional("CreateOBJ", "Budget", loc);
                    LanDict.Add("CreateBudgetTask", ConcatParenthesis(budgetCreate, loc.Lookup("Tasks")));
                    LanDict.Add("CreateBudgetRealized", ConcatParenthesis(budgetCreate, loc.Lookup("Actual")));
                }
                catch (Exception) { }
        }

        /// <summary>
        /// Resolves lan through GetLocalization, so a matching thread language is used.
        /// </summary>
        public static string ToLowerConditional(string text, string parameter, Language lan)
        {
            var loc = GetLocalization(lan);
            return ToLowerConditional(text, parameter, loc);
        }

        /// <summary>
        /// For example, "Orders line" and "Column" give "Orders line (Column)".
        /// </summary>
        public static string ConcatParenthesis(string str1, string str2)
        {
            return str1 + " (" + str2 + ")";
        }

        /// <summary>
        /// Looks up both text and parameter, then formats them. The parameter is lowercased only
        /// when the language isn't German, it has more than one character, it starts with A-Z or a
        /// char above 128, and "{0}" appears after index 3 of the text. For example, "Save {0}"
        /// with "Layout" gives "Save layout", while "{0} missing" keeps "Layout". A null parameter
        /// returns the looked-up text unformatted.
        /// </summary>
        public static string ToLowerConditional(string text, string parameter, Localization loc)
        {
            text = loc.Lookup(text);

            if (parameter == null)
                return text;

            parameter = loc.Lookup(parameter);
            if (loc.language != Language.de && parameter.Length > 1 && text.IndexOf("{0}") > 3)
            {
                char ch = parameter[0];
                if ((ch >= 'A' && ch <= 'Z') || ch > 128)
                    parameter = parameter.ToLower();
            }
            return String.Format(text, parameter);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1302")]
        private static Dictionary<string, string> ReadLocalizeFile(string localizationFormat, string languageCode)
        {
            string[] LookupAfterSort;
            // The sorted keys of the current default language let matching keys in the new file
            // reuse those same string instances; keys not found there are interned.
            if (LocalizationStrings != null)
            {
                var keys = LocalizationStrings.LanDict.Keys;
                LookupAfterSort = new string[keys.Count];
                keys.CopyTo(LookupAfterSort, 0);
                Array.Sort(LookupAfterSort);
            }
            else
                LookupAfterSort = null;

            var lookupfile = string.Format(localizationFormat, languageCode);
            try
            {
                var uri = new Uri(lookupfile, UriKind.Relative);
                var a = Assembly.GetExecutingAssembly();
                var file = String.Format("LocalizationEntities.App-{0}.txt", languageCode);
                foreach (var name in a.GetManifestResourceNames())
                {
                    // Matches on a substring of the manifest name; the first matching resource is
                    // read and returned.
                    if (name.IndexOf(file) > -1)
                    {
                        using StreamReader sr = new StreamReader(a.GetManifestResourceStream(name));
                        string line;
                        var dict = CreateLanguageDictionary(3300);
                        while ((line = sr.ReadLine()) != null)
                        {
                            // Skips lines that start with // or <-- and lines without ===. The key
                            // is trimmed but the text isn't, and only the part between the first
                            // and second === becomes the text. A key repeated in the same file
                            // keeps its first text.
                            if (!line.StartsWith("//") && !line.StartsWith("<--") && line.Contains(seperator))
                            {
                                var Split = Regex.Split(line, seperator);
                                var key = Split[0].Trim();
                                if (!dict.ContainsKey(key))
                                {
                                    var text = Split[1];
                                    if (LookupAfterSort != null)
                                    {
                                        var ix = Array.BinarySearch(LookupAfterSort, key);
                                        if (ix >= 0 && ix < LookupAfterSort.Length)
                                            key = LookupAfterSort[ix];
                                        else
                                            key = System.String.Intern(key);
                                    }
                                    else
                                        key = System.String.Intern(key);
                                    // Uses an existing interned copy of the text when there is
                                    // one, otherwise the string as read.
                                    dict.Add(key, System.String.IsInterned(text) ?? text);
                                }
                            }
                        }
                        return dict;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Calls through dlgGlobalLookup, so the delegate can be replaced; it stays null until
        /// assigned or set by SetLocalizationStrings.
        /// </summary>
        public static string lookup(string key)
        {
            return dlgGlobalLookup(key);
        }

        /// <summary>
        /// Default global lookup on the current default language. A null key stays null, and an
        /// unknown key comes back as itself, e.g. "NoSuchLabel" returns "NoSuchLabel".
        /// </summary>
        public static string __lookup(string key)
        {
            if (key == null)
                return null;
            var res = LocalizationStrings._Lookup(key);
            return res ?? key;
        }

        /// <summary>
        /// True only for languages already in the cache; it does not trigger a load.
        /// </summary>
        public static bool hasLanguage(Language lan)
        {
            return languages[(int)lan] != null;
        }

        /// <summary>
        /// Unknown keys return the key itself, as in __lookup.
        /// </summary>
        public static string lookup(string key, Language lan)
        {
            var res = GetLocalization(lan)._Lookup(key);
            return res ?? key;
        }

        public string Lookup(string key)
        {
            if (key == null)
                return null;
            var res = _Lookup(key);
            return res ?? key;
        }

        /// <summary>
        /// Searches in this order: this instance's user labels, its own file, the base language's
        /// file, then, unless this is Eng, the English user labels and the English file. Returns
        /// null when none has the key, which the public lookups turn into the key.
        /// </summary>
        private string _Lookup(string key)
        {
            string result;
            // we do first look in user variant since not present
            // one will work of standard
            if (UserLanDict != null && UserLanDict.TryGetValue(key, out result))
                return result;

            if (LanDict.TryGetValue(key, out result))
                return result;

            if (BaseLanguage != null)
            {
                if (BaseLanguage.LanDict.TryGetValue(key, out result))
                    return result;
            }

            if (Eng != this)
            {
                if (Eng.UserLanDict != null && Eng.UserLanDict.TryGetValue(key, out result))
                    return result;

                if (Eng.LanDict.TryGetValue(key, out result))
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Set a thread specific language, without impacting other threads.
        /// </summary>
        public static void SetThreadGlobalLanguage(Localization loc)
        {
            // Read only by GetLocalization(Language) and GetThreadGlobalLanguage.
            ThreadLanguage = loc;
        }

        public static Localization GetThreadGlobalLanguage()
        {
            return ThreadLanguage;
        }

        /// <summary>
        /// Adds or overwrites in LanDict, which affects every view sharing this dictionary.
        /// </summary>
        public void AddLabel(string Label, string Text)
        {
            if (LanDict.ContainsKey(Label))
            {
                LanDict[Label] = Text;
                return;
            }
            LanDict.Add(Label, Text);

        }

        /// <summary>
        /// Acts on LocalizationStrings, the current default language.
        /// </summary>
        public static void AddLabelOnCurrent(string Label, string Text)
        {
            LocalizationStrings.AddLabel(Label, Text);
        }

        /// <summary>
        /// Check if there are User labels
        /// </summary>
        public bool HasUserLabels { get { return UserLanDict != null; } }

        /// <summary>
        /// Add a user label, or replace the text of an existing one
        /// </summary>

        public void AddUserLabel(string Label, string Text, int Capacity = 0)
        {
            // Capacity is used only when the dictionary is first created.
            if (UserLanDict == null)
                UserLanDict = CreateLanguageDictionary(Capacity);

            if (UserLanDict.ContainsKey(Label))
            {
                UserLanDict[Label] = Text;
                return;
            }
            UserLanDict.Add(Label, Text);
        }

        /// <summary>
        /// Replaces the whole user dictionary; the default null removes all user labels.
        /// </summary>
        public void ResetUserLabels(Dictionary<string, string> UserLanDict = null)
        {
            this.UserLanDict = UserLanDict;
        }

        /// <summary>
        /// Clears user labels on cached instances only; views made with the public constructor keep
        /// theirs. The none slot repeats another cached instance, which is simply cleared twice.
        /// </summary>
        public static void ResetAllUserLabels()
        {
            for (var i = 0; i < languages.Length; i++)
            {
                var loc = languages[i];
                if (loc != null)
                    loc.UserLanDict = null;
            }
        }

        /// <summary>
        /// Signature of the replaceable global lookup held in dlgGlobalLookup.
        /// </summary>
        public delegate string GlobalLookup(string key);
    }
}
