/*
 * Turns a LocKey into translated text, with a trailing colon for Label requests and title case for
 * Title requests, via TranslationSource's indexer.
 */
using System.Globalization;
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
            string text = TranslationSource.Instance[rtn];
            if (type == LocStringType.Title && text != null)
                text = (TranslationSource.Instance.CurrentCulture ?? CultureInfo.CurrentUICulture).TextInfo.ToTitleCase(text);
            return text;
        }
    }
}
