using System.IO;
using System.Windows;
using Zenmevel.Core.Menus.ViewModels;

namespace Zenmevel.Main.Views
{
    /// <summary>Asks for a favorite folder's name, the folder's own name filled in.</summary>
    public partial class AddFavoriteWindow : Window, IAddFavoriteDialog
    {
        public AddFavoriteWindow()
        {
            InitializeComponent();
        }

        public string GetFavoriteName(string path)
        {
            PathText.Text = path;
            NameBox.Text = Path.GetFileName(path?.TrimEnd('\\', '/'));
            Loaded += (_, __) =>
            {
                NameBox.Focus();
                NameBox.SelectAll();
            };
            return ShowDialog() == true ? NameBox.Text : null;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
