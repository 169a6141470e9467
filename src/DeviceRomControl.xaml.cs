/*
 * Manages firmware for the current device: shows its packed version and last update time, and
 * flashes either a user-picked .bin file or the product's newer ROM. Both paths go through
 * UpdateRom, which checks the 20-byte header before opening the update dialog. When that dialog
 * closes, the device is searched for again and its info is re-read on a background worker. Only a
 * successful read replaces and saves the stored version; the shared version field is written by
 * the worker and read on completion.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;

namespace client {
	public partial class DeviceRomControl : System.Windows.Controls.UserControl {
		public OpenFileDialog openFileDialog = new OpenFileDialog ();
		readonly BackgroundWorker backgroundWorker = new BackgroundWorker ();
		int version;
		/// <summary>
		/// Set when Ctrl is held during a manual pick, and handed to the update window.
		/// </summary>
		bool recoveryMode=false;

		public DeviceRomControl () {
			InitializeComponent ();
			backgroundWorker.DoWork += backgroundWorker_DoWork;
			backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;

			this.Loaded += DeviceRomControl_Loaded;

			openFileDialog.Filter = "Bin Files(*.bin)|*.bin";
		}

		/// <summary>
		/// Splits the int into a high part and two bytes: 66051 = 1*65536 + 2*256 + 3 gives
		/// "1.2.3".
		/// </summary>
		private string GetVersionString (int version) {
			int v1 = version / 65536;
			int v2 = version % 65536 / 256;
			int v3 = version % 65536 % 256;

			string versionString = string.Format ("{0}.{1}.{2}", v1, v2, v3);
			return versionString;
		}

		private void SetLastUpdatedString () {
			// A default DateTime means no recorded update, so the label stays blank.
			if (System.DateTime.Compare (DeviceList.CurrentDevice.LastUpdated, new System.DateTime ()) == 0)
				Label_LastUpdateDateTime.Content = "";
			else
				Label_LastUpdateDateTime.Content = DeviceList.CurrentDevice.LastUpdated.ToString ("yyyy-MM-dd HH:mm");
		}

		void DeviceRomControl_Loaded (object sender, System.Windows.RoutedEventArgs e) {
			version = DeviceList.CurrentDevice.Version;

			Label_Version.Content = GetVersionString (version);
			SetLastUpdatedString ();

			// No online check is offered once the device is at or above the product's ROM version.
			if (DeviceList.CurrentDevice.Version >= ProductList.CurrentProduct.RomVersion) {
				Button_Rom_Check.IsEnabled = false;
				Button_Rom_Check.Background = Brushes.Gray;
			}
		}

		/// <summary>
		/// Returns true for invalid. The header is five 32-bit fields: the fifth must equal the sum
		/// of the first four, with unsigned wraparound, the first must be the fixed signature, and
		/// the fourth must match the device's product ID.
		/// </summary>
		private bool IsRomFileInvalid (byte[] bytes) {
			if (bytes.Length < 20)
				return true;
			byte[] head = bytes.Take (20).ToArray ();
			UInt32 signature = BitConverter.ToUInt32 (head, 0);
			UInt32 part1Size = BitConverter.ToUInt32 (head, 4);
			UInt32 part2Size = BitConverter.ToUInt32 (head, 8);
			UInt32 productID = BitConverter.ToUInt32 (head, 12);
			UInt32 checkSum = BitConverter.ToUInt32 (head, 16);

			UInt32 checkSumCalculate = signature + part1Size + part2Size + productID;
			if (signature != 0x5555AAAA || checkSumCalculate != checkSum || productID != DeviceList.CurrentDevice.ProductID)
				return true;
			return false;
		}

		private void UpdateRom (string fileName, bool confirmBeforeUpdate) {
			byte[] romBytes = System.IO.File.ReadAllBytes (fileName);
			if (IsRomFileInvalid (romBytes)) {
				MessageWindow.Show ((string)this.FindResource ("Message_ROM_File_Invalid"));
				return;
			}

			bool? result;
			if (confirmBeforeUpdate)
			{
				result = MessageWindow.Show (
				   string.Format ((string)this.FindResource ("Message_ROM_Selected_File"), openFileDialog.SafeFileName) + System.Environment.NewLine
				   + (string)this.FindResource ("Message_ROM_Confirm_Update"),
				   MessageWindowButtonType.OKCancel);
			}
			else
			{
				result = true;
			}


			if (result.HasValue && result == true) {
				ROMUpdateWindow romUpdateWindow = new ROMUpdateWindow (romBytes,recoveryMode);
				// Cleared once handed over, so a later update starts in normal mode.
				recoveryMode = false;
				romUpdateWindow.Closed += UpdateWindow_Closed;
				romUpdateWindow.ShowDialog ();
			}
		}

		private void Button_Rom_Manual_Click (object sender, RoutedEventArgs e) {
			if (Keyboard.IsKeyDown(Key.LeftCtrl)||Keyboard.IsKeyDown(Key.RightCtrl)) {
				recoveryMode = true;
			}

			if (openFileDialog.ShowDialog () == DialogResult.OK) {
				UpdateRom (openFileDialog.FileName,true);
			}
			recoveryMode = false;
		}

		void UpdateWindow_Closed (object sender, System.EventArgs e) {
			// Blocks the UI thread one second before clearing the updating flag and searching for
			// the device.
			Thread.Sleep (1000);
			SoltezaDeviceColorScreen.CurrentDevice.IsUpdatingROM = false;
			HIDUtil.SearchDevice ();
			backgroundWorker.RunWorkerAsync ();
		}

		private void Button_Rom_Check_Click (object sender, RoutedEventArgs e) {
			if (DeviceList.CurrentDevice.Version < ProductList.CurrentProduct.RomVersion) {
				bool? result = MessageWindow.Show ((string)this.FindResource ("Content_Tips_Update_Valid"), MessageWindowButtonType.OKCancel);
				if (result.HasValue && result == true) {
					bool? dlgResult;
					// Downloads only when no local ROM file exists; a cancelled download skips the
					// update.
					if (ProductList.CurrentProduct.LocalRomPath == null || !System.IO.File.Exists (ProductList.CurrentProduct.LocalRomPath)) {
						ROMDownloadWindow romDownloadWindow = new ROMDownloadWindow (ProductList.CurrentProduct);
						dlgResult = romDownloadWindow.ShowDialog ();
					}
					else {
						dlgResult = true;
					}

					if (dlgResult.HasValue && dlgResult == true) {
						UpdateRom (ProductList.CurrentProduct.LocalRomPath,false);
					}

				}
			}
			else {
				MessageWindow.Show ((string)this.FindResource ("Content_Tips_Update_NoNeed"));
			}
		}

		private void backgroundWorker_DoWork (object sender, DoWorkEventArgs e) {
			string uid;
			byte screenSaverMode;
			byte backgroundOrder;
			// Writes the read version straight into the shared field; completion copies it to the
			// device record only on success.
			e.Result = SoltezaDeviceColorScreen.CurrentDevice.RequestSysInfo (false, out version, out uid, out screenSaverMode, out backgroundOrder);
			if ((bool)e.Result) {
				SoltezaDeviceColorScreenPictures.Current.screenSaverMode = screenSaverMode;
				SoltezaDeviceColorScreenPictures.Current.backgroundOrder = backgroundOrder;
			}
		}

		private void backgroundWorker_RunWorkerCompleted (object sender, RunWorkerCompletedEventArgs e) {
			// A failed or thrown read keeps the stored version.
			if (e.Error == null && (bool)e.Result) {
				DeviceList.CurrentDevice.Version = version;
				DeviceList.Current.Save ();
			}
			Label_Version.Content = GetVersionString (DeviceList.CurrentDevice.Version);
			SetLastUpdatedString ();
		}
	}
}
