using client.Entities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace client
{
    /// <summary>
    /// One picture slot of the selector windows: the thumbnail to check, and a remove button for the
    /// user's own pictures. The slot is hidden while Pic is null.
    /// </summary>
    public partial class PictureSelectButtonControl : UserControl
    {
        public static readonly DependencyProperty PicProperty = DependencyProperty.Register("Pic", typeof(Picture),
            typeof(PictureSelectButtonControl), new PropertyMetadata(new PropertyChangedCallback(OnPicPropertyChanged)));

        public Picture Pic { get { return (Picture)GetValue(PicProperty); } set { SetValue(PicProperty, value); } }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Removed;

        public PictureSelectButtonControl()
        {
            InitializeComponent();
        }

        private static void OnPicPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PictureSelectButtonControl control = d as PictureSelectButtonControl;
            Picture pic = e.NewValue as Picture;
            if (pic == null)
            {
                control.Grid_Slot.Visibility = Visibility.Hidden;
                control.Image_Thumb.Source = null;
                return;
            }
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // Loaded at once, so that the file is not held and RemovePicture can delete it.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.UriSource = new Uri(SourcePaths.Current.BaseDirectory + pic.ThumbPath, UriKind.RelativeOrAbsolute);
            bitmapImage.EndInit();
            control.Image_Thumb.Source = bitmapImage;
            control.Button_Remove.Visibility = pic.IsEmbed ? Visibility.Collapsed : Visibility.Visible;
            control.Grid_Slot.Visibility = Visibility.Visible;
        }

        private void RadioButton_Thumb_Checked(object sender, RoutedEventArgs e)
        {
            Checked?.Invoke(this, e);
        }

        private void Button_Remove_Click(object sender, RoutedEventArgs e)
        {
            SoltezaDeviceColorScreenPictures.Current.RemovePicture(Pic);
            Removed?.Invoke(this, e);
        }
    }
}
