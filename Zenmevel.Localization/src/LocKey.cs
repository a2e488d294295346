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
        TutorialFileDialog,

        /// <summary>
        /// The keys below are the ones the main program reads; several stand beside older keys
        /// with the same English text (Cmd_CopyItem and CommonCopy), each with its own entry.
        /// </summary>
        MaximizeButtonToolTip1,
        MaximizeButtonToolTip2,
        Options_DeleteQuestion,
        options_developer_HTTP_API_copied_notification,
        options_options_options_component_diskSearchPriorityDisabled,
        options_options_options_component_diskSearchPriorityLow,
        options_options_options_component_diskSearchPriorityMedium,
        options_options_options_component_diskSearchPriorityHigh,
        folder_dialog_title,
        common_dialog_title,
        SearchResultsButton_Open,
        SearchItemVerbRun,
        open,
        FAVORITE_FOLDERS,
        Recent,
        More,
        Favorites,
        Downloads,
        Documents,
        Pictures,
        OpenControlPanel,
        OpenedFolders,
        Tutorial_WelcomePage_IndexInfo,
        CopyOfSearchFilter,
        NotepadCommand,
        GoogleMapsCommand,
        BaiduMapsCommand,
        GaodeMapsCommand,
        OpenWithDefaultBrowserCommand,
        UseDefaultBrowserToOpenSearchResult,
        KnownCommand_RebuildIndex,
        RebuildIndex_BuildStart,
        RebuildIndex_BuildFinished,
        KnownCommand_OpenContainingFolderAction,
        FirstLevelCommand_BuiltinCommand_UplineldCommand,
        MenuItem_Settings,
        ContextMenu_Delete,
        KnownCommand_DeleteAction_TooManyFilesSelected,
        KnownCommand_DeleteAction_NoFilesSelected,
        KnownCommand_DeleteAction_OneFileWillBeDeleted,
        KnownCommand_DeleteAction_FilesWillBeDeleted,
        KnownCommand_DeleteAction_OneFileNoLongerExists,
        KnownCommand_DeleteAction_FilesNoLongerExist,
        KnownCommand_DeleteAction_OneMissingFile,
        KnownCommand_DeleteAction_MissingFiles,
        CopyFolderPathCommand_BuiltinCommand_BuiltinCommand,
        CopyFolderPathCommand_BuiltinCommand_BuiltinBackslashesChange,
        nExplorerCutEmpty,
        nExplorerCopyEmpty,
        nFileSelectionLargeCut,
        nFileSelectionLargeCopy,
        nSelectionFileMissingCut,
        nSelectionFileMissingCopy,
        nExplorerOpenLarge,
        nSelectionFileMissing,
        nFileSelectionBlocked,
        nFileSelectionLarge,
        ToggleShowFileExtensionCommand_BuiltinCommand,
        Cmd_ConfigZenmevelForApp,
        Cmd_ConfigZenmevelForApp_WithName,
        Cmd_CreateFile,
        Cmd_CreateFolder,
        Cmd_CreateFolder_WithName,
        Cmd_CreateFile_WithName,
        Cmd_CutItem,
        Cmd_CopyItem,
        Cmd_CopyFileName,
        Cmd_CopyFolder,
        Cmd_CopyFullPath,
        KnownCommand_QuickSwitch,
        Search_Action_Title,
        Search_Action_CueBanner,
        getysearcher_start_in_mode_title,
        gety_preview_semantic_note,
        gety_preview_attribution,
        Page_Settings_Plugins_FileApp_GetyTip_Handoff_Name_App,
        Page_Settings_Plugins_FileApp_GetyTip_Action_App,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Name_App,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Name_Browser,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_Name_App,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_Name_Browser,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Action_App,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_ZeroResults_Action_Browser,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_Action_App,
        Page_Settings_Plugins_FileApp_GetyTip_Prompt_Action_Browser,
        Page_Settings_Plugins_FileApp_GetyTip_Dismiss_Tooltip,
        Page_Settings_Plugins_FileApp_GetyTip_Disable_Tooltip,
        Core_Gety_Place_Location_Page,
        getysearcher_semantic_match_tag,
        getysearcher_open_in_getysearcher,
        GetyQuotaExceeded,
        GetyTotalMatchesCount,
        GetyInlineNoticeShortLine,
        GetyInlineNoticeLine,
        Core_Gety_Handoff_Subtitle_MoreResults,
        Core_Gety_Quota_Subtitle,
        RecommendationHideFile,
        RecommendationExcludeFolder,
        RecSource_DownloadsAndDocuments,
        RecSource_Coding,
        RecSource_TodayRecent,
        RecSource_ZenmevelRecent,
        RecSource_WindowsRecent,
        RecommendationSourceDesktop,
        RecSource_MusicMediaRecording,
        RecommendationSourceDownloads,
        FileApp_Recommendations_Header,
        SearchBarCueBanner_GetyDefault,
        SearchBarCueBanner_WebSearchEnterKeyword,
        OptionsWindowAdvancedFullTextSearch,
        ThemeColorPreset_Blue,
        ThemeColorPreset_IndigoMallow,
        ThemeColorPreset_Porcelain,
        ThemeColorPreset_WheatHoney,
        ThemeColorPreset_FireLava,
        ThemeColorPreset_NeutralSage
    }
}
