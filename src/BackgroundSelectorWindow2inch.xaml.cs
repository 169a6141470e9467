/*
 * Same flow as the other selector, using the 2inch cropper and 2inch thumbnail controls. The
 * window edits one slot of the shared updateList, chosen by CurrIndex at construction. A checked
 * thumbnail is written into that slot immediately, and updateCount rises once per session. Cancel
 * reverses the count and restores the saved picture. Apply requires a prior selection, and the
 * close button keeps whatever was written. Closing the cropper or removing a picture recounts the
 * currPictures pages and updates the pager.
 */
using System.Windows;
using System.Windows.Threading;
using System;
using System.Windows.Controls;
using client.Entities;

namespace client
{
    /// <summary>
    /// 2.0 背景图控件
    /// </summary>
    public partial class BackgroundSelectorWindow2inch : Window
    {
        /// <summary>
        /// Window resource that pages the picture list; the grid shows its selected page and the
        /// pager mirrors its TotalPage.
        /// </summary>
        private CurrPictures currPictures;
        /// <summary>
        /// Picture in the slot before any change, restored on Cancel.
        /// </summary>
        private Picture originalPicture;
        private int index;
        /// <summary>
        /// Set by the first check so updateCount is raised once, and lowered once on Cancel.
        /// </summary>
        private bool hadSelected = false;
        /// <summary>
        /// 文件弹窗
        /// </summary>
        public System.Windows.Forms.OpenFileDialog imageOpenFileDialog = new System.Windows.Forms.OpenFileDialog();

        /// <summary>
        /// 绑定每页图片
        /// </summary>
        public BackgroundSelectorWindow2inch()
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            currPictures = FindResource("currPictures") as CurrPictures;
            index = SoltezaDeviceColorScreenPictures.Current.CurrIndex;
            originalPicture = SoltezaDeviceColorScreenPictures.Current.updateList[index];
            imageOpenFileDialog.Filter = "Image Files(*.png *.jpg *.bmp)|*.png;*.jpg;*.jpeg;*.bmp";
        }
        /// <summary>
        /// 选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PictureSelectButtonControl_Checked(object sender, RoutedEventArgs e)
        {
            PictureSelectButtonControl2inch control = sender as PictureSelectButtonControl2inch;
            // The slot changes on every check; the latest checked picture wins.
            SoltezaDeviceColorScreenPictures.Current.updateList[index] = control.Pic;
            if (!hadSelected)
            {
                SoltezaDeviceColorScreenPictures.Current.updateCount++;
                hadSelected = true;
            }
        }
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 弹出文件窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Add_Image_Click(object sender, RoutedEventArgs e)
        {
            // 选择图片
            if (imageOpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // 调整图片大小
                Point screenPoint = Button_Add_Image.PointToScreen(new Point(0, 0));
                // Dialog opens beside the add button, 30 units in from its right edge and 40 above
                // it; execution waits here until the cropper closes.
                BackgroundImageCropperWindow2inch cropperWindow = new BackgroundImageCropperWindow2inch(imageOpenFileDialog.FileName);
                cropperWindow.Left = screenPoint.X + Button_Add_Image.Width - 30;
                cropperWindow.Top = screenPoint.Y - 40;
                cropperWindow.Closed += CropperWindow_Closed;
                cropperWindow.ShowDialog();
            }
        }
        /// <summary>
        /// 弹窗关闭刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CropperWindow_Closed(object sender, EventArgs e)
        {
            // Fires whether the cropper saved or not. It resets checks, recounts pages and moves
            // to the final page.
            ClearRadioGroup();
            currPictures.RefreshTotal();
            currPictures.SelectPage(currPictures.TotalPage);
            PagerControl_Picture.Total = currPictures.TotalPage;
            PagerControl_Picture.Curr = currPictures.TotalPage;
        }
        /// <summary>
        /// 选中分页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PagerControl_Picture_SelectPage(object sender, RoutedEventArgs e)
        {
            // Reset checks before switching pages so the new set of thumbnails starts unselected.
            ClearRadioGroup();
            SelectPageEventArgs args = e as SelectPageEventArgs;
            currPictures.SelectPage(args.Page);
            PagerControl_Picture.Curr = args.Page;
        }
        /// <summary>
        /// 清空背景图选中项
        /// </summary>
        private void ClearRadioGroup()
        {
            // Only children 1 to 9 are reset and child 0 is left alone, so positions 1 to 9 must
            // hold PictureSelectButtonControl2inch items. The shared list and hadSelected are
            // untouched.
            for (int i = 1; i <= 9; ++i)
            {
                PictureSelectButtonControl2inch control = (WrapPanel_Pictures.Children[i] as PictureSelectButtonControl2inch);
                control.RadioButton_Thumb.IsChecked = false;
            }
        }
        /// <summary>
        /// 应用并保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to save here, because checking already updated the slot.
            if (hadSelected)
            {
                Close();
            }
            else
            {
                MessageWindow.Show(FindResource("Message_Please_Select_Picture") as string);
            }
        }
        /// <summary>
        /// 取消关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // 如果当前有选中的图片，要先减掉
            if (hadSelected)
            {
                SoltezaDeviceColorScreenPictures.Current.updateCount--;
                hadSelected = false;
            }

            // Restoring runs even without a check, which then rewrites the same picture.
            SoltezaDeviceColorScreenPictures.Current.updateList[index] = originalPicture;

            Close();
        }
        /// <summary>
        /// 图片移除后刷新分页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PictureSelectButtonControl_Removed(object sender, RoutedEventArgs e)
        {
            currPictures.RefreshTotal();
            // The page is clamped to the new total: if page 4 was shown and removal leaves 3
            // pages, page 3 is selected.
            int curr = PagerControl_Picture.Curr > currPictures.TotalPage ? currPictures.TotalPage : PagerControl_Picture.Curr;
            currPictures.SelectPage(curr);
            PagerControl_Picture.Total = currPictures.TotalPage;
            PagerControl_Picture.Curr = curr;
        }
    }
}
