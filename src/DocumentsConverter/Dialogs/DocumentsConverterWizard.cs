using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.Help.Interfaces;
using Cobra.CommonUI.Dialogs;
using DevExpress.LookAndFeel;
using DevExpress.XtraWizard;
using Microsoft.Win32;
using DocumentsConverter.Properties;
using DocumentsConverter.ViewModel;

namespace DocumentsConverter.Dialogs
{
    public partial class DocumentsConverterWizard
    {
        /// <summary>
        /// Original page texts, kept as format strings ({0} page number, {1} page count), because
        /// SelectedPageChanging overwrites each page's Text with the formatted result.
        /// </summary>
        private readonly Dictionary<BaseWizardPage, string> _defaultWizardPageText =
            new Dictionary<BaseWizardPage, string>();

        /// <summary>
        /// Created with the form; its constructor already loads all views before
        /// InitializeComponent runs.
        /// </summary>
        private readonly ConverterViewModel _viewModel =
            new ConverterViewModel();

        public DocumentsConverterWizard()
        {
            InitializeComponent();
        }

        private void ShowHelp()
        {
            ICobraHelpManager cobraHelpMgr = CobraMain.Container.ResolveType<ICobraHelpManager>();

            if (cobraHelpMgr != null)
            {
                // Once a page has been entered, its Text holds the numbered title, so that
                // numbered text is the help topic.
                cobraHelpMgr.CallHelp(Assembly.GetAssembly(GetType()).GetName().Name, 
                    VistaWizardControl.SelectedPage.Text);
            }
        }

        private bool HideWelcomePage()
        {
            // The value name is the window title; OnCheckEditShowWelcome_CheckedChanged writes
            // under the same key and name.
            string wizardName = Text;

            using (RegistryKey cobraKey = Registry.CurrentUser.OpenSubKey("Software\\cobra\\HiddenWelcomePages"))
            {
                // A missing key or value counts as false. SetValue stores the bool as the string
                // "True" or "False", which Convert.ToBoolean reads back.
                return cobraKey != null && Convert.ToBoolean(cobraKey.GetValue(wizardName, false));
            }
        }

        private void InitDataBindings()
        {
            buttonEditAdlFileName.DataBindings.Add(nameof(buttonEditAdlFileName.EditValue), _viewModel, nameof(_viewModel.AdlFileName), false, DataSourceUpdateMode.OnPropertyChanged);
            marqueeProgressBarControl.DataBindings.Add(nameof(marqueeProgressBarControl.Text), _viewModel, nameof(_viewModel.ProgressMessage), false, DataSourceUpdateMode.OnPropertyChanged);
            marqueeProgressBarControl.DataBindings.Add(nameof(marqueeProgressBarControl.Enabled), _viewModel, nameof(_viewModel.IsLoading), false, DataSourceUpdateMode.OnPropertyChanged);
            lblDatabaseNotValid.DataBindings.Add(nameof(lblDatabaseNotValid.Visible), _viewModel, nameof(_viewModel.DatabaseNotValid), false, DataSourceUpdateMode.OnPropertyChanged);
            lblDatabaseNotValid.DataBindings.Add(nameof(lblDatabaseNotValid.Text), _viewModel, nameof(_viewModel.DatabaseValidationErrorText), false, DataSourceUpdateMode.OnPropertyChanged);
            btBackup.DataBindings.Add(nameof(btBackup.Enabled), _viewModel, nameof(_viewModel.DatabaseSelected), false, DataSourceUpdateMode.OnPropertyChanged);
            
            // Views is get-only, so this binding only shows the list.
            gridControlViews.DataBindings.Add(nameof(gridControlViews.DataSource), _viewModel, nameof(_viewModel.Views));
        }

        /// <summary>
        /// Called through a Progress&lt;string&gt; made on the UI thread, so reports from the
        /// background tasks arrive here on the UI thread.
        /// </summary>
        private void ReportProgress(string progress)
        {
            _viewModel.ProgressMessage = progress;
        }

        private void OnBtBackup_Click(object sender, EventArgs e)
        {
            _viewModel.StartBackupWizard();
        }

        private void OnBtDeselectAllViewsClick(object sender, EventArgs e)
        {
            _viewModel.DeSelectAllViews();
            // The items are changed in the list itself, so the grid is refreshed to show the new
            // check marks.
            gridView1.RefreshData();
        }

        private void OnBtSelectAllViewsClick(object sender, EventArgs e)
        {
            _viewModel.SelectAllViews();
            gridView1.RefreshData();
        }

        /// <summary>
        /// This is an async void handler, and every failure is caught below so that none reaches
        /// the message loop.
        /// </summary>
        private async void OnBtStartUpload_Click(object sender, EventArgs e)
        {
            try
            {
                // Prevents a second run while one is awaited; the button is enabled again only
                // after a failure.
                btStartUpload.Enabled = false;

                // reports
                IProgress<string> progressReporter = new Progress<string>(
                    ReportProgress
                    );

                // convert documents table to new tables
                if (!_viewModel.NewDocumentsTableExists)
                {
                    // Skipped when the table already exists. This includes a retry after
                    // ConvertViews failed, since the copy sets NewDocumentsTableExists.
                    await _viewModel.ConvertDocumentsToAdditional(progressReporter);
                }
                
                await _viewModel.ConvertViews(progressReporter);
                progressReporter.Report(Resources.PROGRESS_SUCCESS);
                wizardPageConvert.AllowNext = true;
            }
            catch (Exception ex)
            {
                // Blocks Next and allows another attempt.
                wizardPageConvert.AllowNext = false;
                btStartUpload.Enabled = true;
                ErrorBoxEx.ShowError(this,
                    CobraMain.MessageBoxTitle, Resources.DBERROR_CONVERSIONERROR, ex.Message, ex);
            }
        }

        private void OnButtonEditAdlFileName_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = Resources.FILEDIALOG_TITLE,
                Filter = Resources.FILEDIALOG_FILTER
            };

            // Example: a SystemPath of C:\cobra\System gives C:\cobra\Daten.
            var daten = new DirectoryInfo(Path.Combine(CobraMain.SystemPath, "..\\Daten"));
            if (daten.Exists)
            {
                openFileDialog.InitialDirectory = daten.FullName;
            }

            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Setting AdlFileName opens and checks the database on this thread, hence the wait
                // cursor.
                Cursor = Cursors.WaitCursor;
                _viewModel.AdlFileName = openFileDialog.FileName;
                Cursor = Cursors.Default;
            }

            // Also runs after Cancel, where the previous file stays selected.
            _viewModel.DatabaseSelected = !string.IsNullOrEmpty(_viewModel.AdlFileName);

            // Read after DatabaseSelected is set, since CanConvert depends on it and raises no
            // change notification.
            wizardPageChooseDatabase.AllowNext = _viewModel.CanConvert;
        }

        private void OnCheckEditShowWelcome_CheckedChanged(object sender, EventArgs e)
        {
            string wizardName = Text;

            using (RegistryKey cobraKey = Registry.CurrentUser.CreateSubKey("Software\\cobra\\HiddenWelcomePages"))
            {
                // Checked means the welcome page is skipped on the next start, as HideWelcomePage
                // reads it. Setting Checked in OnVistaWizard_Load also lands here and writes the
                // value back.
                cobraKey?.SetValue(wizardName, CheckEditShowWelcome.Checked);
            }
        }

        private void OnRepositoryItemCheckEdit1_EditValueChanged(object sender, EventArgs e)
        {
            // Commits the check box value to the row as soon as it is toggled, not only when the
            // cell is left.
            gridView1.CloseEditor();
        }

        private void OnVistaWizard_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ShowHelp();
        }

        private void OnVistaWizard_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        private void OnVistaWizard_Load(object sender, EventArgs e)
        {
            // In the designer neither the registry nor the bindings are touched.
            if (!DesignMode)
            {
                CheckEditShowWelcome.Checked = HideWelcomePage();

                if (CheckEditShowWelcome.Checked)
                {
                    // Moves past the welcome page once, at load.
                    VistaWizardControl.SetNextPage();
                }

                InitDataBindings();
            }
        }

        private void OnVistaWizardControl_CancelClick(object sender, CancelEventArgs e)
        {
            Close();
        }

        private void OnVistaWizardControl_FinishClick(object sender, CancelEventArgs e)
        {
            Close();
        }

        private void OnVistaWizardControl_NextClick(object sender, WizardCommandButtonClickEventArgs e)
        {
        }

        private void OnVistaWizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // The welcome page keeps its text and is not counted.
            if (!(e.Page is WelcomeWizardPage))
            {
                if (!_defaultWizardPageText.ContainsKey(e.Page))
                {
                    _defaultWizardPageText[e.Page] = e.Page.Text;
                }

                // Numbers the page being entered: current index plus 1 going forward, minus 1
                // going back. Example: with 4 pages, going forward from the welcome page (index 0)
                // gives {0}=1, {1}=3.
                e.Page.Text = string.Format(_defaultWizardPageText[e.Page], VistaWizardControl.SelectedPageIndex + (e.Direction == Direction.Forward ? 1 : -1), VistaWizardControl.Pages.Count - 1);
            }
        }
    }
}
