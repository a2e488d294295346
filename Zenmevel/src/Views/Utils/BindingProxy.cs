using System.Windows;

namespace Zenmevel.Views.Utils
{
    // ReSharper disable once UseNameofExpressionForPartOfTheString
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #region Public properties

        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }


        // Using a DependencyProperty as the backing store for Data.
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object),
                typeof(BindingProxy), new UIPropertyMetadata(null));

        #endregion
    }
}
