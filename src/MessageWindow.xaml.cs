using System.Windows;

namespace client
{
    public enum MessageWindowButtonType
    {
        OK,
        OKCancel
    }

    /// <summary>
    /// Modal message with OK, or OK and Cancel.
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow(string message, MessageWindowButtonType type)
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            TextBlock_Message.Text = message;
            if (type == MessageWindowButtonType.OKCancel)
            {
                Button_Cancel.Visibility = Visibility.Visible;
            }
        }

        public static bool? Show(string message)
        {
            return Show(message, MessageWindowButtonType.OK);
        }

        /// <summary>
        /// True for OK; false for Cancel or a window closed otherwise.
        /// </summary>
        public static bool? Show(string message, MessageWindowButtonType type)
        {
            return new MessageWindow(message, type).ShowDialog() == true;
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
