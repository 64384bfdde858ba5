/*
 * Shows the real wizard form and drives it through its WizardControl. One test clicks the next
 * button on the welcome page. The other moves to the convert page and starts a conversion that
 * fails, then pumps Windows Forms messages while a timer closes the error box that appears.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraWizard;
using DocumentsConverter.Dialogs;
using Xunit;
using Timer = System.Windows.Forms.Timer;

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

                // The navigation buttons sit in a FlowLayoutPanel of the wizard control and are
                // found by their caption text.
                wizardControl.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(button => button.Text == "Weiter >").PerformClick();

                Assert.Equal("wizardPageChooseDatabase", wizardControl.SelectedPage.Name);
                Assert.StartsWith("Schritt 1 von 4:", wizardControl.SelectedPage.Text);
            }
        }

        [Fact]
        public void AfterAFailedConversionTheErrorIsShownAndStartCanBeClickedAgain()
        {
            // Lets the async continuations of the start click post back to this thread, where the
            // Application.DoEvents loop below runs them.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            using (DocumentsConverterWizard wizard = new DocumentsConverterWizard())
            using (Timer closeErrorBox = new Timer { Interval = 100 })
            {
                wizard.Show();
                WizardControl wizardControl = wizard.Controls.OfType<WizardControl>().Single();
                // SetNextPage advances one page per call, with no click, until the convert page is
                // shown.
                while (wizardControl.SelectedPage.Name != "wizardPageConvert")
                    wizardControl.SetNextPage();
                Button btStartUpload = (Button)wizard.Controls.Find("btStartUpload", true).Single();
                Form errorBox = null;
                // On each tick, every 100 ms, the timer takes any open form other than the wizard
                // as the error box and closes it. Timer ticks are still delivered while a modal
                // box runs its own message loop.
                closeErrorBox.Tick += (sender, e) =>
                {
                    errorBox = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != wizard);
                    errorBox?.Close();
                };
                closeErrorBox.Start();

                // no database is chosen, so copying the documents table fails
                btStartUpload.PerformClick();
                // Messages are pumped until the timer has found a box, for at most ten seconds.
                for (DateTime timeout = DateTime.Now.AddSeconds(10); errorBox == null && DateTime.Now < timeout;)
                    Application.DoEvents();

                Assert.NotNull(errorBox);
                // The start button must be enabled again after the failure, so the conversion can
                // be retried.
                Assert.True(btStartUpload.Enabled);
            }
        }
    }
}
