// What the XAML compiler generates from EncryptedLicenseInstallDialog.xaml: the named controls and the
// events the XAML declares (the layout itself is the XAML's).
using Windows.UI.Xaml.Controls;

namespace Infralution.Licensing.UWP
{
    public sealed partial class EncryptedLicenseInstallDialog
    {
        private TextBlock messageLabel;
        private TextBox keyText;
        private Button uninstallButton, okButton, cancelButton;

        /// <summary>
        /// Create the controls of the dialog and connect their events
        /// </summary>
        private void InitializeComponent()
        {
            messageLabel = new TextBlock { Text = "Enter the license key for {0}" };
            keyText = new TextBox();
            uninstallButton = new Button();
            okButton = new Button { IsEnabled = false };
            cancelButton = new Button();
            Loaded += ContentDialog_Loaded;
            keyText.TextChanged += keyText_TextChanged;
            uninstallButton.Click += uninstallButton_Click;
            okButton.Click += okButton_Click;
            cancelButton.Click += cancelButton_Click;
        }
    }
}
