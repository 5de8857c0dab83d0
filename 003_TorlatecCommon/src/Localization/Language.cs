namespace Torlatec.Common
{
    /// <summary>
    /// Language of texts and documents, streamed as one byte. The plain members are language
    /// codes, so a code such as "da" parses into its member; none (0) is no language, and stands
    /// for the current default.
    /// </summary>
    public enum Language : byte
    {
        none,
        None = none,
        Undefined = none,
        da,
        en,
        de,
        sv,
        nb,
        fi,
        @is,
        fo,
        nl,
        fr,
        es,
        pt,
        it,
        pl,
        et,
        lv,
        lt,
        Slovenian,
        ChineseSimple,
        French_Belgium,
        // Localization falls back to German for 22 and 23, and to English from 24 on.
        German_Switzerland = 22,
        German_Austria,
        English_Canada,
    }
}
