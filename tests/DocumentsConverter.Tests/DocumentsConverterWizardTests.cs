using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraWizard;
using DocumentsConverter.Dialogs;
using Xunit;

namespace DocumentsConverter.Tests
{
    /// <summary>
    /// Tests of the wizard's window; they need a display (xvfb-run).
    /// </summary>
    public class DocumentsConverterWizardTests
    {
        [Fact]
        public void NextMovesFromTheWelcomePageToTheDatabasePageWithItsStep()
        {
            using (DocumentsConverterWizard wizard = new DocumentsConverterWizard())
            {
                wizard.Show();
                WizardControl wizardControl = wizard.Controls.OfType<WizardControl>().Single();
                Assert.IsType<WelcomeWizardPage>(wizardControl.SelectedPage);

                wizardControl.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(button => button.Text == "Weiter >").PerformClick();

                Assert.Equal("wizardPageChooseDatabase", wizardControl.SelectedPage.Name);
                Assert.StartsWith("Schritt 1 von 4:", wizardControl.SelectedPage.Text);
            }
        }
    }
}
