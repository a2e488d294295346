/*
 * Lists every translatable text key. Loc.Get passes a member's name, not its numeric value, to the
 * resource lookup, so each name must match a resource entry exactly. A name with no entry yields
 * null, or just ":" when requested as a label. Adding a text needs both a member here and a
 * resource entry of the same name.
 */
using System.CodeDom.Compiler;
using System.Resources;
using Zenmevel.Localization.Languages;

namespace Zenmevel.Localization
{
    public enum LocKey
    {
        /// <summary>
        /// Loc.Get(CommonName, Label) builds "CommonName:", which the indexer resolves to the
        /// CommonName text followed by ":".
        /// </summary>
        CommonName,
        CommonPath,
        CommonParameter,
        CommonHotkey,
        CommonKeyword,
        CommonTitle,
        CommonEnabled,
        CommonScope,
        CommonOptions,
        CommonAbout,
        CommonAdmin,
        CommonHistory,
        CommonCommands,
        CommonActions,
        CommonFileExplorer,
        CommonOk,
        CommonCancel,
        CommonApply,
        CommonFile,
        CommonFolder,
        CommonCopy,
        CommonCut,

        /// <summary>
        /// Order and grouping here do not affect lookup, which only sees the member name.
        /// </summary>
        PriorityHigh,
        PriorityNormal,
        PriorityLow,
        PriorityIgnored,

        LauncherNoResults,
        /// <summary>
        /// The LauncherAction and LauncherContextMenu texts already end in a colon, so request them
        /// as Normal; Label would append a second one.
        /// </summary>
        LauncherAction,
        LauncherContextMenu,
        LauncherOpenInBrowser,

        TrayCheckForUpdates,
        TrayExit,
        MenuCurrentlyOpenedFolders,

        UpdateAlreadyLatest,
        UpdateError,

        CommandCreateFolder,
        CommandCreateFile,
        CommandUpOneLevel,
        CommandCopyFolderPath,
        CommandCommandPrompt,
        CommandShowFileExtension,
        CommandQuickSwitch,
        CommandConfigureZenmevelForApp,
        CommandOpenContainingFolder,
        CommandCopyPath,
        CommandCopyFileName,

        ActionEditWithCode,

        /// <summary>
        /// Options keys share the page's name as a prefix only; nothing in the lookup relates
        /// OptionsGeneralLanguage to OptionsGeneral.
        /// </summary>
        OptionsGeneral,
        OptionsGeneralLanguage,
        OptionsGeneralResetLauncherPosition,
        OptionsGeneralImportZenmevel5Settings,
        OptionsGeneralOpenFolderWith,
        OptionsGeneralAnalytics,
        OptionsGeneralAnalyticsTip,
        OptionsGeneralCheckForUpdates,
        OptionsGeneralCheckForBetaUpdates,

        OptionsFeatures,
        OptionsExtensions,
        OptionsAppearance,
        OptionsWebSearch,
        OptionsWebSearchSuggestionProvider,
        OptionsCommandsCommand,
        OptionsCommandsCustomCommand,
        OptionsCommandsWorkingDirectory,
        OptionsCommandsSilent,
        OptionsCommandsRunAsAdmin,
        OptionsCommandsHotkeyScopeAnyApp,
        OptionsHotkeyDoubleCtrl,
        OptionsHotkeyDisableForFullScreenApps,
        OptionsHotkeyShowZenmevel,
        OptionsHotkeyQuickSwitch,
        OptionsHotkeyShowPopupMenu,
        OptionsHotkeyNextItem,
        OptionsHotkeyPreviousItem,
        OptionsHotkeyPreview,

        OptionsFileSearch,
        OptionsFileSearchFilters,
        OptionsFileSearchFilterUsageTip,
        /// <summary>
        /// The texts for this key and the next three already end in a colon; request them as
        /// Normal.
        /// </summary>
        OptionsFileSearchFilterExtraQuery,
        OptionsFileSearchFilterSearchIn,
        OptionsFileSearchFilterSearchFor,
        OptionsFileSearchFilterExtensions,
        OptionsFileSearchPriorities,

        OptionsFileSearchIndex,
        OptionsFileSearchIndexAddFolder,
        OptionsFileSearchIndexRebuild,
        OptionsFileSearchIndexExcludeFolder,
        OptionsFileSearchIndexWeekly,
        OptionsFileSearchIndexDaily,
        OptionsFileSearchIndexEvery,
        OptionsFileSearchIndexNever,
        /// <summary>
        /// This text and OptionsFileSearchIndexUpdateSettings already end in a colon, so Label
        /// would double it.
        /// </summary>
        OptionsFileSearchIndexLastUpdated,
        OptionsFileSearchIndexUpdateNow,
        OptionsFileSearchIndexUpdateSettings,
        OptionsFileSearchIndexRebuildingIndex,
        OptionsFileSearchIndexIndexingCompleted,

        OptionsMenu,

        OptionsIntegration,
        OptionsIntegrationEnableZenmevel,
        OptionsIntegrationInstantTypeSearch,
        OptionsIntegrationMouseDoubleClick,
        OptionsIntegrationMouseMiddleClick,

        OptionsProUpgradeToPro,
        OptionsProUserName,
        /// <summary>
        /// OptionsProEmail, OptionsProLicenseKey, OptionsProUserName and OptionsProLicensedTo
        /// already end in a colon; request them as Normal.
        /// </summary>
        OptionsProEmail,
        OptionsProLicenseKey,
        OptionsProActivate,
        OptionsProDeactivate,
        OptionsProDeactivateConfirm,
        OptionsProPasteLicenseKey,
        OptionsProActivationFailed,
        OptionsProActivationSuccessful,
        OptionsProTipPersonalOnly,
        OptionsProTipPleaseUpgrade,
        OptionsProUpgradeNow,
        OptionsProLicensedTo,

        DialogAddFavorite,
        DialogAddPriorityRule,
        DialogAddPriorityRulePriority,
        DialogAddPriorityRuleFileNameRegex,

        DialogUpdateTitle,
        DialogUpdateDownloading,
        DialogUpdateUpdateAvailable,
        DialogUpdateInstallUpdate,
        DialogUpdateVersionInfo,

        /// <summary>
        /// Tutorial has no group prefix; its name still has to match its resource entry exactly.
        /// </summary>
        Tutorial,
        TutorialLauncher,
        TutorialFileManager,
        TutorialFileDialog
    }
}
