/*
 * A modal dialog that lets the user pick a date and time and sends it to the current device on a
 * background thread. The constructor fills the year, hour, minute and second lists; the day list
 * is rebuilt whenever the month or year selection changes, so it always matches the days in that
 * month. Apply reads every box, builds a DateTime and hands it to the BackgroundWorker. The worker
 * stores the device result in SetSuccess, and the completion handler reports it and closes the
 * window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace client
{
    /// <summary>
    /// DeviceDateTimeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceDateTimeWindow : Window
    {
        /// <summary>
        /// Runs the device call off the UI thread; its handlers are attached in the constructor.
        /// </summary>
        readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// The year list spans YEAR_START to YEAR_END inclusive, 31 entries. Year handlers turn a
        /// list index back into a year by adding YEAR_START, so the list must stay in this order
        /// with no gaps.
        /// </summary>
        private static readonly int YEAR_START = 2000;
        private static readonly int YEAR_END = 2030;

        /// <summary>
        /// Written by the worker thread in DoWork and read on the UI thread in RunWorkerCompleted.
        /// If SetDateTime throws, it keeps its earlier value, which is false on the first run.
        /// </summary>
        private bool SetSuccess = false;

        #region 字段和属性

        /// <summary>
        /// 年份的集合
        /// </summary>
        public ObservableCollection<ComboBoxItem> comboBoxYearItems { get; set; }
        /// <summary>
        /// 年份的当前选中项
        /// </summary>
        public ComboBoxItem SelectedComboBoxYearItem { get; set; }
        /// <summary>
        /// 日期的集合
        /// </summary>
        public ObservableCollection<ComboBoxItem> comboBoxDayItems { get; set; }
        /// <summary>
        /// 小时的集合
        /// </summary>
        public ObservableCollection<ComboBoxItem> comboBoxHourItems { get; set; }
        /// <summary>
        /// 分钟的集合
        /// </summary>
        public ObservableCollection<ComboBoxItem> comboBoxMinuteItems { get; set; }
        /// <summary>
        /// 秒的集合
        /// </summary>
        public ObservableCollection<ComboBoxItem> comboBoxSecondItems { get; set; }


        #endregion

        #region 构造函数和实例方法

        //构造函数
        public DeviceDateTimeWindow()
        {
            comboBoxYearItems = new ObservableCollection<ComboBoxItem>();
            comboBoxDayItems = new ObservableCollection<ComboBoxItem>();
            comboBoxHourItems = new ObservableCollection<ComboBoxItem>();
            comboBoxMinuteItems = new ObservableCollection<ComboBoxItem>();
            comboBoxSecondItems = new ObservableCollection<ComboBoxItem>();

            // The owner is the application's main window.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            // Bindings in the XAML resolve against the collections declared on this window.
            this.DataContext = this;

            for (int i = YEAR_START; i <= YEAR_END; i++)
            {
                ComboBoxItem comboBoxItem = new ComboBoxItem() { Content = i.ToString() };
                // If the current year is outside 2000 to 2030, no year item is preselected.
                if (i == DateTime.Now.Year)
                {
                    SelectedComboBoxYearItem = comboBoxItem;
                }
                comboBoxYearItems.Add(comboBoxItem);
            }

            for (int i = 0; i < 24; i++)
            {
                string hour = i.ToString();
                // Values are zero-padded to two digits, for example 7 becomes "07".
                // Convert.ToInt32 later parses "07" back to 7.
                if (i < 10)
                {
                    hour = "0" + hour;
                }
                ComboBoxItem comboBoxItem = new ComboBoxItem() { Content = hour };
                comboBoxHourItems.Add(comboBoxItem);
            }

            for (int i = 0; i < 60; i++)
            {
                string minute = i.ToString();
                if (i < 10)
                {
                    minute = "0" + minute;
                }
                // Minute and second need separate ComboBoxItem instances, because a WPF element
                // can have only one parent. Sharing one item between both boxes would fail.
                ComboBoxItem comboBoxMinuteItem = new ComboBoxItem() { Content = minute };
                ComboBoxItem comboBoxSecondItem = new ComboBoxItem() { Content = minute };
                comboBoxMinuteItems.Add(comboBoxMinuteItem);
                comboBoxSecondItems.Add(comboBoxSecondItem);
            }
        }


        #endregion

        #region 工具方法

        /// <summary>
        /// 设置日期的集合（只包含天）
        /// </summary>
        /// <param name="lastDay">最后一天</param>
        private void SetComboBoxDayItems(int lastDay)
        {
            //清除原来的集合
            comboBoxDayItems.Clear();
            //从第一天开始循环添加
            for (int i = 1; i <= lastDay; i++)
            {
                // Days are zero-padded in the same way as hours, for example 5 becomes "05".
                string day = i.ToString();
                if (i < 10)
                {
                    day = "0" + day;
                }
                ComboBoxItem comboBoxItem = new ComboBoxItem() { Content = day };

                comboBoxDayItems.Add(comboBoxItem);
            }
        }

        /// <summary>
        /// 通过ComboBox中选中项的值来转换为整数
        /// </summary>
        /// <param name="comboBox">选择框</param>
        /// <returns>整数</returns>
        private static int ConvertComboBoxSelectedItemToInt(ComboBox comboBox)
        {
            // Every item's Content must be a numeric string. With no selection, SelectedItem is
            // null and the cast chain throws.
            return Convert.ToInt32((string)((ComboBoxItem)comboBox.SelectedItem).Content);
        }
        #endregion

        #region 菜单事件

        //鼠标左键按下时
        private void Border_Control_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        //Close按钮-鼠标按下时
        private void Button_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        //月份集合发生改变时
        private void ComboBox_Month_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is zero-based, so index 0 is January. An index of -1 gives 0, which
            // matches no case and leaves the day list unchanged.
            int selectedMonth = ((ComboBox)sender).SelectedIndex + 1;
            //根据选择的月份的大小来设置对应月份的天数集合
            switch (selectedMonth)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    SetComboBoxDayItems(31);
                    break;
                case 4:
                case 6:
                case 9:
                case 11:
                    SetComboBoxDayItems(30);
                    break;
                case 2:
                    // February's length comes from the year box's index. For example, index 24
                    // gives 2024, which is a leap year, so the list gets 29 days.
                    int lastDay = DateTime.IsLeapYear(ComboBox_Year.SelectedIndex + YEAR_START) ? 29 : 28;
                    SetComboBoxDayItems(lastDay);
                    break;
            }

            //设置天数集合时，有可能数据发生改变导致自动缩短天数集合，此时当前的选择项应该进行改变
            if (ComboBox_Day != null)
            {
                // The day list was just rebuilt, so selection resets to the first day. A day such
                // as 31 may not exist in the new month. The null check skips this when the day box
                // does not exist yet.
                ComboBox_Day.SelectedIndex = 0;
            }

        }
        //年份发生改变时
        private void ComboBox_Year_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectedYear = ((ComboBox)sender).SelectedIndex + YEAR_START;
            // Only February depends on the year, so other months leave the day list as it is. For
            // example, switching from 2024 to 2023 shrinks it from 29 to 28.
            if (ComboBox_Month.SelectedIndex == 1)
            {
                int lastDay = DateTime.IsLeapYear(selectedYear) ? 29 : 28;
                SetComboBoxDayItems(lastDay);
                //设置天数集合时，有可能数据发生改变导致自动缩短天数集合，此时当前的选择项应该进行改变
                ComboBox_Day.SelectedIndex = 0;
            }

        }

        #endregion

        #region 窗口事件

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //Apply按钮
        private void Button_Apply_Click(object sender, RoutedEventArgs e)
        {
            //获取选择值
            int year = ConvertComboBoxSelectedItemToInt(ComboBox_Year);
            int month = ConvertComboBoxSelectedItemToInt(ComboBox_Month);
            int day = ConvertComboBoxSelectedItemToInt(ComboBox_Day);
            int hour = ConvertComboBoxSelectedItemToInt(ComboBox_Hour);
            int minute = ConvertComboBoxSelectedItemToInt(ComboBox_Minute);
            int second = ConvertComboBoxSelectedItemToInt(ComboBox_Second);

            // This cannot fail on date range, because the day list only offers days that exist in
            // the selected month and year.
            DateTime setDateTime = new DateTime(year, month, day, hour, minute, second);
            // A click while the worker is still busy from an earlier click is ignored.
            if (backgroundWorker.IsBusy)
            {
                return;
            }
            // The date travels to DoWork as e.Argument rather than through a field.
            backgroundWorker.RunWorkerAsync(setDateTime);
        }


        #endregion

        #region 委托子线程

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DateTime setDateTimeArgument = (DateTime)e.Argument;
            // Runs on a thread-pool thread, so it must not touch any controls.
            SetSuccess = SoltezaDeviceColorScreen.CurrentDevice.SetDateTime(setDateTimeArgument);
        }
        /// <summary>
        /// This runs on the UI thread after DoWork finishes, including when DoWork threw. e.Error
        /// is not inspected, so a thrown call shows the outcome held in SetSuccess.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ClippingBorder_Content.Visibility = Visibility.Hidden;
            if (SetSuccess)
            {
                // The message text comes from resources, so the keys Message_Success and
                // Message_Fail must exist in a resource dictionary this window can reach.
                MessageWindow.Show((string)FindResource("Message_Success"));
            }
            else
            {
                MessageWindow.Show((string)FindResource("Message_Fail"));
            }

            // The window closes whatever the outcome, so each dialog sends at most one completed
            // request.
            Close();
        }

        #endregion

    }
}
