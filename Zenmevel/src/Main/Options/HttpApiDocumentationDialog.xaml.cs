/*
 * Window that shows documentation text handed in by its creator, binds to itself, and lets the
 * user copy that text or close.
 */
using System.Windows;
using Zenmevel.Localization;

namespace Zenmevel.Main.Options
{
	public partial class HttpApiDocumentationDialog : Window
	{
		private readonly string _documentationText;

		public HttpApiDocumentationDialog(string documentationText)
		{
			InitializeComponent();
			_documentationText = documentationText;
			// Using the window itself as DataContext lets the XAML bind to DocumentationText.
			DataContext = this;
		}

		public string DocumentationText => _documentationText;

		private void CopyDocumentationButton_OnClick(object sender, RoutedEventArgs e)
		{
			Clipboard.SetText(DocumentationText);
			// The status text tells the user the copy happened.
			CopyStatusTextBlock.Text = Loc.Get(LocKey.options_developer_HTTP_API_copied_notification);
		}

		private void CloseButton_OnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
