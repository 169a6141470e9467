/*
 * Shows the current product's model, power, resistance and voltage in four labels, read once at
 * construction, so later product changes do not appear.
 */
using System.Windows.Controls;

namespace client {
    public partial class DeviceInfoControl : UserControl {

        public DeviceInfoControl() {
            InitializeComponent();
            this.Label_Model.Content = ProductList.CurrentProduct.Model;
            this.Label_Power.Content = ProductList.CurrentProduct.Power;
            this.Label_Resistance.Content = ProductList.CurrentProduct.Resistance;
            this.Label_Voltage.Content = ProductList.CurrentProduct.Voltage;
        }
    }
}
