/*
 * Turns a LocKey into translated text, with a trailing colon for Label requests, via
 * TranslationSource's indexer.
 */
using Zenmevel.Localization.Languages;

namespace Zenmevel.Localization
{
    public class Loc
    {
        public static string Get(LocKey key, LocStringType type = LocStringType.Normal)
        {
            string rtn = key.ToString();
            if (type == LocStringType.Label)
                rtn += ":";
            return TranslationSource.Instance[rtn];
        }
    }
}
