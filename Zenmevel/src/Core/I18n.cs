using Zenmevel.Localization;

namespace Zenmevel.Core;

/// <summary>按资源键取译文，与 <see cref="Loc.Get"/> 同一张表（<see cref="TranslationSource"/>）。</summary>
internal static class I18n
{
    public static string Get(string key) => TranslationSource.Instance[key];
}
