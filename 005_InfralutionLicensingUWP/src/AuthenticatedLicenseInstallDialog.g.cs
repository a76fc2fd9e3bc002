// What the XAML compiler generates from AuthenticatedLicenseInstallDialog.xaml: the named controls
// and the events the XAML declares (the layout itself is the XAML's).
using Windows.UI.Xaml.Controls;

namespace Infralution.Licensing.UWP
{
    public sealed partial class AuthenticatedLicenseInstallDialog
    {
        private TextBlock messageLabel, keyLabel, statusLabel, computerLabel;
        private TextBox keyText, statusText, computerText;
        private StackPanel buttonPanel;
        private Button installButton, closeButton, loadButton, saveButton, uninstallButton;

        /// <summary>
        /// Create the controls of the dialog and connect their events
        /// </summary>
        private void InitializeComponent()
        {
            messageLabel = new TextBlock { Text = "Enter the authentication key for {0} and click Install." };
            keyLabel = new TextBlock { Text = "Authentication Key:" };
            keyText = new TextBox();
            installButton = new Button { IsEnabled = false };
            statusLabel = new TextBlock { Text = "License Status:" };
            statusText = new TextBox { IsReadOnly = true };
            computerLabel = new TextBlock { Text = "Computer ID:" };
            computerText = new TextBox { IsReadOnly = true };
            buttonPanel = new StackPanel();
            closeButton = new Button();
            loadButton = new Button();
            saveButton = new Button();
            uninstallButton = new Button();
            Loaded += ContentDialog_Loaded;
            Closing += ContentDialog_Closing;
            keyText.TextChanged += keyText_TextChanged;
            installButton.Click += installButton_Click;
            closeButton.Click += closeButton_Click;
            loadButton.Click += loadButton_Click;
            saveButton.Click += saveButton_Click;
            uninstallButton.Click += uninstallButton_Click;
        }
    }
}
