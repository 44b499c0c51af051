/*
 * Start window where the user picks a camera, enters a nickname and host address, and opens the
 * connecting dialog. A successful dialog switches Core to the presentation state.
 */
using System.Windows;
using ARSS.Client;
using System;
using System.Windows.Media.Effects;
using System.Linq;

namespace ARSS.Visual
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.Closed += new EventHandler(MainWindow_Closed);
        }

        protected void MainWindow_Closed(object sender, EventArgs e)
        {
            Core.Instance.OnWindowClosed(this);
        }
        protected void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {

            string[] devicesName = Core.Instance.GetCamDevicesName();

            foreach (string nameStr in devicesName)
            {
                CameraListComboBox.Items.Add(nameStr);
            }

            // With no camera found, Connect stays disabled, so a session cannot start without a
            // capture device.
            if( devicesName.Count() > 0 )
                CameraListComboBox.SelectedIndex = 0;
            else
                ConnectButton.IsEnabled = false;

            NicknameTextBox.Focus();
        }
        protected void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            Core.Instance.SelectCamDevice(CameraListComboBox.SelectedIndex);
            Core.Instance.MyData.Name = NicknameTextBox.Text;
            ConnectingDialog dialog = new ConnectingDialog();
            dialog.Owner = this;
            dialog.ServerIPAddress = HostIPTextBox.Text;
            dialog.ServerPort = int.Parse(HostPortTextBox.Text);

            // The blur stays while the modal dialog runs. It is cleared only on failure, because
            // on success the state change closes this window.
            this.Effect = new BlurEffect();
            if (dialog.ShowDialog().Value)
            {
                // Moving to emMAIN closes this window and opens the presentation window.
                Core.Instance.CurrentState = Core.emSTATE.emMAIN;
                return;
            }
            this.Effect = null;
        }
    }
}
