/*
 * WPF user control with no behavior beyond its markup.
 */
using System.Windows.Controls;

namespace Zenmevel.Main.Tutorial
{
    public partial class TutorialDefaultView : UserControl
    {
        public TutorialDefaultView()
        {
            // Builds the child elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
