/*
 * Declares the language-change event TranslationSource raises and the Normal/Label/Default/Title
 * choice Loc.Get takes.
 */
using System;
using System.CodeDom.Compiler;
using System.Resources;
using Zenmevel.Localization.Languages;

namespace Zenmevel.Localization
{
    public interface ILanguageChanged
    {
        event Action LanguageChanged;
    }

    public enum LocStringType
    {
        Normal,
        Label,
        /// <summary>The text as it stands, like Normal.</summary>
        Default,
        /// <summary>The text in title case for the current culture.</summary>
        Title
    }
}
