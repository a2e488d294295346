using System.ComponentModel;
using System.Windows.Media;

namespace Zenmevel.Views.Icons
{
    /// <summary>An icon a view can render: vector data (VectorStringIcon, StrokeVectorIcon) or an image.</summary>
    public interface IIcon
    {
    }

    public enum IconType
    {
        PackedIcon
    }

    public abstract class IconBase : IIcon, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }

    internal static class PropertyNames
    {
        public static readonly PropertyChangedEventArgs Data = new PropertyChangedEventArgs(nameof(Data));
        public static readonly PropertyChangedEventArgs ViewBoxSize = new PropertyChangedEventArgs(nameof(ViewBoxSize));
        public static readonly PropertyChangedEventArgs StrokeThickness = new PropertyChangedEventArgs(nameof(StrokeThickness));
    }

    /// <summary>A filled path icon: path data in a square view box.</summary>
    public class VectorStringIcon : IconBase
    {
        private string data;
        private int viewBoxSize;

        public string Data
        {
            get => data;
            set
            {
                data = value;
                OnPropertyChanged(PropertyNames.Data);
            }
        }

        public int ViewBoxSize
        {
            get => viewBoxSize;
            set
            {
                viewBoxSize = value;
                OnPropertyChanged(PropertyNames.ViewBoxSize);
            }
        }
    }

    public class ImageIcon : IconBase
    {
        public ImageIcon(ImageSource image)
        {
            Image = image;
        }

        public ImageSource Image { get; }
    }
}
