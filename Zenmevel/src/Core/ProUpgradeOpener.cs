using System;
using System.Threading.Tasks;
using Zenmevel.FileAppPlugin;
using Zenmevel.Views.ViewModels;

namespace Zenmevel.Core;

internal class ProUpgradeOpener : IOpenFolder, IOpenFile, IOpenFolderAndSelectFile
{
	private readonly IProBadgeViewModel proBadgeViewModel;

	public ProUpgradeOpener(IProBadgeViewModel proBadgeViewModel)
	{
		this.proBadgeViewModel = proBadgeViewModel;
	}

	public async Task<bool> OpenFolder(string path)
	{
		proBadgeViewModel.ShowUpgradeDialog(StringResources.GetString(58972), force: false);
		return await Task.FromResult(result: true);
	}

	public async Task<bool> OpenFolderAndSelectFile(string path)
	{
		proBadgeViewModel.ShowUpgradeDialog(StringResources.GetString(38814), force: false);
		return await Task.FromResult(result: true);
	}

	public async Task<bool> OpenFile(string path)
	{
		proBadgeViewModel.ShowUpgradeDialog(StringResources.GetString(59003), force: false);
		return await Task.FromResult(result: true);
	}
}
