/*
 * Serves as the single shared translation lookup behind Loc.Get. Its indexer resolves keys through
 * the generated resource manager for the chosen culture. Setting CurrentCulture refreshes bindings
 * and raises LanguageChanged. GetSupportedCultures probes every known culture for resources of its
 * own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using Zenmevel.Localization.Languages;

// The embedded ZenmevelMain resources are the English ones, so GetSupportedCultures lists "en".
[assembly: NeutralResourcesLanguage("en")]

namespace Zenmevel.Localization
{
    public class TranslationSource : ILanguageChanged, INotifyPropertyChanged
    {
        public event Action LanguageChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public static TranslationSource Instance { get; } = new TranslationSource();
        public static string DefaultLanguage = "en";

        private readonly ResourceManager _resourceManager = ZenmevelMain.ResourceManager;
        /// <summary>
        /// Null until first set, so lookups until then use the thread's CurrentUICulture.
        /// </summary>
        private CultureInfo _currentCulture;

        public string this[string key]
        {
            get
            {
                string result = null;
                if (key.EndsWith(":", StringComparison.OrdinalIgnoreCase))
                {
                    // Example: "CommonName:" looks up "CommonName" and appends ":"; a missing
                    // entry gives ":" here but null in the other branch.
                    result = _resourceManager.GetString(key.Substring(0, key.Length - 1), _currentCulture) + ":";
                } else
                {
                    result = _resourceManager.GetString(key, _currentCulture);
                }
                return result;
            }
        }

        public CultureInfo CurrentCulture
        {
            get => _currentCulture;
            set
            {
                if (Equals(_currentCulture, value)) return;
                _currentCulture = value;
                // An empty property name tells bindings that every property, the indexer included,
                // changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
                LanguageChanged?.Invoke();
            }
        }

        public List<CultureInfo> GetSupportedCultures()
        {
            _resourceManager.ReleaseAllResources();
            var rtn = new List<CultureInfo>();
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                try
                {
                    if (culture.Equals(CultureInfo.InvariantCulture)) continue;
                    if (culture.Name == "zh-CHS") continue;
                    if (culture.Name == "zh-CHT") continue;
                    // With tryParents false, only cultures with their own resources return a set;
                    // the invariant culture, which would return the neutral resources, is skipped
                    // above.
                    var resourceSet = _resourceManager.GetResourceSet(culture, true, false);
                    if (resourceSet != null)
                        rtn.Add(culture);
                }
                catch (CultureNotFoundException)
                {
                }
            }
            // Frees the resource sets loaded while probing.
            _resourceManager.ReleaseAllResources();

            return rtn;
        }
    }
}
