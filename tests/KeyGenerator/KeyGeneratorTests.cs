/*
 * Runs the key generator's jobs through its real forms, so it needs a display. WhenShown arms a
 * timer before a modal ShowDialog call, so the action runs inside that dialog's message loop and
 * ends it by clicking a button or closing the form. Field and Sample read private fields by
 * reflection: Field for controls and state, Sample for the sample parameter XML that MainForm
 * holds. The tests cover the evaluation dialog's three results, how the license type changes the
 * form, generating and validating sample keys, saving and loading settings files, showing
 * parameters as code, and writing server settings.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Infralution.LicenseKeyGenerator;
using Infralution.Licensing;
using Microsoft.Win32;
using Xunit;

namespace Infralution.Tests.KeyGenerator
{
    /// <summary>
    /// The jobs of the License Key Generator, through its forms (needs DISPLAY)
    /// </summary>
    public class KeyGeneratorTests
    {
        /// <summary>
        /// Run an action on the form of type T once it is shown modally
        /// </summary>
        private static void WhenShown<T>(Action<T> action) where T : Form
        {
            // The timer lives on the UI thread and polls every 100 ms. It must be started before
            // the blocking ShowDialog or Show call it is meant to answer.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // The open forms are copied into a snapshot, and the first visible form of type T
                // is chosen; until one shows, the timer keeps ticking.
                T form = new ArrayList(Application.OpenForms).OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // The timer is disposed before the action, so the action runs once even if it
                    // opens or closes other forms.
                    timer.Dispose();
                    action(form);
                }
            };
            timer.Start();
        }

        private static T Field<T>(object instance, string name)
        {
            // GetField returns null when no private instance field has that name, so a renamed
            // control fails here with a NullReferenceException.
            return (T)instance.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(instance);
        }

        private static string Sample(string name)
        {
            return (string)typeof(MainForm).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        [Fact]
        public void EvaluationDialogReturnsTheChoiceAndExitWhenClosed()
        {
            // A unique product ID keeps this run's evaluation registry key apart from others; the
            // finally deletes it.
            string productId = "Test" + Guid.NewGuid().ToString("N");
            try
            {
                EvaluationDialog dialog = new EvaluationDialog(new RegistryEvaluationMonitor(productId));
                dialog.EvaluationMessage = "Evaluation";
                foreach (string button in new[] { "&Continue", "&Install License..." })
                {
                    // The same dialog is shown again on each pass, and a fresh WhenShown is armed
                    // each time, because each one fires only once.
                    WhenShown<EvaluationDialog>(d => d.Controls.OfType<Button>().First(b => b.Text == button).PerformClick());
                    EvaluationDialogResult expected = (button == "&Continue") ? EvaluationDialogResult.Continue : EvaluationDialogResult.InstallLicense;
                    Assert.Equal(expected, dialog.ShowDialog());
                }
                // Closing the dialog without pressing a button must give Exit.
                WhenShown<EvaluationDialog>(d => d.Close());
                Assert.Equal(EvaluationDialogResult.Exit, dialog.ShowDialog());
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistryEvaluationMonitor.BaseKey + productId);
            }
        }

        [Fact]
        public void LicenseTypeChoosesParametersAndGroups()
        {
            using (MainForm form = new MainForm())
            {
                form.Show();
                int encryptedHeight = form.ClientSize.Height;
                // Choosing the authenticated type replaces the parameters object with the
                // authenticated kind and shows the authentication controls. The form grows taller
                // to make room for them.
                Field<RadioButton>(form, "_authenticatedLicenseButton").Checked = true;
                Assert.IsType<AuthenticatedLicenseParameters>(Field<EncryptedLicenseParameters>(form, "_parameters"));
                Assert.True(Field<GroupBox>(form, "_authenticationGroup").Visible);
                Assert.True(Field<Button>(form, "_configureServerButton").Visible);
                Assert.True(form.ClientSize.Height > encryptedHeight);
            }
        }

        [Fact]
        public void SampleKeysGeneratedInEvaluationValidate()
        {
            string keys = null;
            decimal maxKeys = 0, maxSerialNo = 0;
            using (MainForm form = new MainForm())
            {
                form.Show();
                // The sample settings fill in the product name and make the password read-only.
                Field<Button>(form, "_sampleSettingsButton").PerformClick();
                Assert.Equal("My Product", Field<TextBox>(form, "_productNameText").Text);
                Assert.True(Field<TextBox>(form, "_productPasswordText").ReadOnly);
                WhenShown<LicenseKeyForm>(keyForm =>
                {
                    Field<TextBox>(keyForm, "_productInfo").Text = "Pro";
                    NumericUpDown count = Field<NumericUpDown>(keyForm, "_numUpDown");
                    maxKeys = count.Maximum;
                    count.Value = 2;
                    maxSerialNo = Field<NumericUpDown>(keyForm, "_serialNoUpDown").Maximum;
                    Field<Button>(keyForm, "_generateButton").PerformClick();
                    keys = Field<TextBox>(keyForm, "_keysText").Text;
                    Field<Button>(keyForm, "_okButton").PerformClick();
                });
                // This click opens LicenseKeyForm modally; the WhenShown handler above runs inside
                // it, fills it in, generates the keys and presses OK before the click returns.
                Field<Button>(form, "_generateKeysButton").PerformClick();
            }
            // The key count control allows at most 2 keys with the sample settings.
            Assert.Equal(2, maxKeys);
            // serial numbers + number of keys <= max: two short serials start at most at 65533
            Assert.Equal(65533, maxSerialNo);
            EncryptedLicenseParameters parameters = LicenseUtilities.ReadLicenseParameters(Sample("ENCRYPTED_SAMPLE_PARAMETERS"));
            // Keys are separated by line breaks; splitting on both CR and LF and dropping empty
            // entries leaves one key per element.
            string[] lines = keys.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            for (int serialNo = 0; serialNo < 2; serialNo++)
            {
                EncryptedLicense license = new EncryptedLicenseProvider().ValidateLicenseKey(parameters, lines[serialNo]);
                // The serial start was left unchanged, and the keys are numbered 0 and 1 in order,
                // which shows that consecutive keys get consecutive serial numbers.
                Assert.Equal(serialNo, license.SerialNo);
                Assert.Equal("Pro", license.ProductInfo);
            }
        }

        [Fact]
        public void SettingsFilesRoundTrip()
        {
            // Both the plain sample and the authenticated sample must survive a save and load
            // unchanged.
            foreach (string sample in new[] { "ENCRYPTED_SAMPLE_PARAMETERS", "AUTHENTICATED_SAMPLE_PARAMETERS" })
            {
                EncryptedLicenseParameters parameters = LicenseUtilities.ReadLicenseParameters(Sample(sample));
                string file = Path.GetTempFileName();
                try
                {
                    // as the Save and Load Settings buttons write and read them
                    using (XmlTextWriter writer = new XmlTextWriter(file, Encoding.UTF8))
                    {
                        writer.Formatting = Formatting.Indented;
                        parameters.Write(writer, true);
                    }
                    using (XmlTextReader reader = new XmlTextReader(file))
                    {
                        // DTD processing is prohibited on reading, as the load path reads settings
                        // files.
                        reader.DtdProcessing = DtdProcessing.Prohibit;
                        EncryptedLicenseParameters read = LicenseUtilities.ReadLicenseParameters(reader);
                        // A match on both the concrete type and the full written form, including
                        // the private values that the true flag adds, shows that nothing was lost.
                        Assert.Equal(parameters.GetType(), read.GetType());
                        Assert.Equal(parameters.WriteToString(true), read.WriteToString(true));
                    }
                    // A fixed fragment is expected in each sample's saved file, which shows the
                    // values were written out and not only held in memory.
                    Assert.Contains(sample.StartsWith("A") ? "<ShortSerialNo>False" : "<DesignSignature>VyWFO9", File.ReadAllText(file));
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void ParametersAreShownAsVisualBasicAndCSharp()
        {
            string xml = LicenseUtilities.ReadLicenseParameters(Sample("ENCRYPTED_SAMPLE_PARAMETERS")).WriteToString(false);
            string vb = null, cs = null;
            // The form first shows the XML as Visual Basic; choosing C# reformats the same text
            // box.
            WhenShown<ParametersForm>(form =>
            {
                vb = Field<TextBox>(form, "_dataText").Text;
                Field<RadioButton>(form, "_csFormatButton").Checked = true;
                cs = Field<TextBox>(form, "_dataText").Text;
                Field<Button>(form, "_okButton").PerformClick();
            });
            new ParametersForm().ShowDialog(xml);
            // Removing the indentation, the trailing continuation marks and the quotes from each
            // line, then joining the lines, must give the original XML back. That proves the code
            // holds exactly the XML split over string literals.
            Assert.Equal(xml, string.Concat(vb.Split('\n').Select(line => line.Trim().TrimEnd('_', '&', ' ').Trim('"'))));
            Assert.Equal(xml, string.Concat(cs.Split('\n').Select(line => line.Trim().TrimEnd('+', ' ').Trim('"'))));
        }

        [Fact]
        public void ConfigureServerWritesEachProductOnce()
        {
            AuthenticatedLicenseParameters parameters = (AuthenticatedLicenseParameters)LicenseUtilities.ReadLicenseParameters(Sample("AUTHENTICATED_SAMPLE_PARAMETERS"));
            string file = Path.GetTempFileName();
            try
            {
                // The same product is written twice, the second time with 5 authentications, and
                // then under another name. Rewriting a product replaces its entry, while a new
                // name adds a second entry.
                parameters.ConfigureServerSettings(file);
                parameters.MaxAuthentications = 5;
                parameters.ConfigureServerSettings(file);
                parameters.ProductName = "Other Product";
                parameters.ConfigureServerSettings(file);
                string text = File.ReadAllText(file);
                // The number of pieces after splitting, minus one, is the number of product
                // entries: two.
                Assert.Equal(2, text.Split(new[] { "<AuthenticatedLicenseParameters>" }, StringSplitOptions.None).Length - 1);
                Assert.Contains("<MaxAuthentications>5</MaxAuthentications>", text);
                Assert.DoesNotContain("<MaxAuthentications>1</MaxAuthentications>", text);
                Assert.Contains("<AuthenticationPassword>AUTHENTICATEME</AuthenticationPassword>", text);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
