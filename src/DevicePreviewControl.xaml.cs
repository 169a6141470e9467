/*
 * Shows the current product's model and picture, preferring a cached file under the base directory
 * over the remote URL; when a download completes, the image is saved as PNG and its relative path
 * is stored on the product for later views.
 */
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace client {
	public partial class DevicePreviewControl : UserControl {
		public DevicePreviewControl () {
			InitializeComponent ();
			Label_Model.Content = ProductList.CurrentProduct.Model;

			string picUri;
			if (ProductList.CurrentProduct.LocalPicturePath != null && File.Exists (SourcePaths.Current.BaseDirectory + ProductList.CurrentProduct.LocalPicturePath)) {
				picUri = SourcePaths.Current.BaseDirectory + ProductList.CurrentProduct.LocalPicturePath;
			}
			else
			{
				picUri = ProductList.CurrentProduct.PictureUrl;
			}


			BitmapImage bitmapImage = new BitmapImage ();
			bitmapImage.BeginInit ();
			bitmapImage.UriSource = new System.Uri (picUri, System.UriKind.Absolute);
			bitmapImage.EndInit ();
			bitmapImage.DownloadCompleted += BitmapImage_DownloadCompleted;


			Image_DevicePreview.Source = bitmapImage;
		}

		private void BitmapImage_DownloadCompleted (object sender, System.EventArgs e) {
			// Product ID plus current file time makes each saved picture a new file instead of
			// overwriting an earlier one.
			string picPath = SourcePaths.PRODUCT_PICTURE_DIR + ProductList.CurrentProduct.ProductID  + System.DateTime.Now.ToFileTime ()+ ".png";

			var encoder = new PngBitmapEncoder ();
			encoder.Frames.Add (BitmapFrame.Create ((BitmapSource)Image_DevicePreview.Source));

			using (var fileStream = new FileStream (SourcePaths.Current.BaseDirectory + picPath, FileMode.Create)) {
				encoder.Save (fileStream);
			}
			ProductList.CurrentProduct.LocalPicturePath = picPath;
			ProductList.Current.Save ();
		}
	}
}
