/*
 * Modal window asking whether to delete a named item. Delete sets DialogResult to true and Cancel
 * sets it to false before closing.
 */
using System.Windows;

#nullable enable
namespace Zenmevel.Main.Options;

public partial class OptionsDeleteConfirmationDialog : Window
{
    public OptionsDeleteConfirmationDialog(string title, string itemName, string fallbackName)
    {
        InitializeComponent();
        // A blank or whitespace name is replaced by the fallback text as given. Any other name is
        // wrapped in quotes.
        string itemDisplayName = string.IsNullOrWhiteSpace(itemName) ? fallbackName : "“" + itemName + "“";
        string message = string.Format(Localization.Loc.Get(Localization.LocKey.Options_DeleteQuestion, Localization.LocStringType.Title), itemDisplayName);
        DataContext = new TitledText<string, string>(title, message);
    }
    private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
