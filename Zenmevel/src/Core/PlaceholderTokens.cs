namespace Zenmevel.Core;

internal class PlaceholderTokens
{
	public const string Query = "{query}";

	public const string ActionPath = "{action_path}";

	public const string ActionPathParent = "{action_path:parent}";

	public const string CurrentFolder = "{current_folder}";

	public const string SelectedFile = "{selected_file}";
}
