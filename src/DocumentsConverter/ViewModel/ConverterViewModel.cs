using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cobra.Common;
using Cobra.Common.UnitOfWorkManagement;
using DocumentsConverter.Helper;

namespace DocumentsConverter.ViewModel
{
    /// <summary>
    /// Daten und Aktionen des Assistenten zur Konvertierung der Dokumente
    /// </summary>
    public class ConverterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Both names are upper case because TableExists compares them with UPPER(TABLE_NAME).
        /// </summary>
        private const string OldDocumentsTableName = "DOKUMENTE";
        private const string NewDocumentsTableName = "ZUSATZ_DOKUMENTE";

        private string _adlFileName;
        private bool _databaseNotValid;
        private bool _databaseSelected;
        private string _databaseValidationErrorText;
        private bool _isLoading;
        private string _progressMessage;
        private CobraUnitOfWork _unitOfWork;

        /// <summary>
        /// Create instance and load all views of the cobra folders
        /// </summary>
        public ConverterViewModel()
        {
            // The null reporter means loading reports no progress. Constructing the view model,
            // and so the wizard, reads all views.
            Views = new ViewConverter(null).LoadAllViews();
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Die Ereignisse "EigenschaftChanged" der gebundenen Eigenschaften, für Bindungen, die PropertyChanged nicht auswerten (Mono)
        /// </summary>
        public event EventHandler AdlFileNameChanged, DatabaseSelectedChanged, DatabaseNotValidChanged, DatabaseValidationErrorTextChanged, IsLoadingChanged, ProgressMessageChanged;

        /// <summary>
        /// Alle Ansichten der cobra-Ordner
        /// </summary>
        public List<ViewItem> Views { get; }

        /// <summary>
        /// Die ADL-Datei der Adressdatenbank; beim Setzen wird die Datenbank geladen und geprüft
        /// </summary>
        public string AdlFileName
        {
            get => _adlFileName;
            set
            {
                // Setting the same file name again neither reopens nor rechecks the database.
                if (!SetProperty(ref _adlFileName, value, AdlFileNameChanged))
                    return;

                // The old unit of work is closed and the table flag reset first, so a failed open
                // keeps no state of the previous database.
                _unitOfWork?.Dispose();
                _unitOfWork = null;
                NewDocumentsTableExists = false;
                // Set before DatabaseNotValid, which is derived from it.
                DatabaseValidationErrorText = ValidateDatabase();
                DatabaseNotValid = DatabaseValidationErrorText != null;
            }
        }

        /// <summary>
        /// Ob eine Datenbank ausgewählt ist
        /// </summary>
        public bool DatabaseSelected { get => _databaseSelected; set => SetProperty(ref _databaseSelected, value, DatabaseSelectedChanged); }

        /// <summary>
        /// Ob die ausgewählte Datenbank nicht konvertiert werden kann
        /// </summary>
        public bool DatabaseNotValid { get => _databaseNotValid; private set => SetProperty(ref _databaseNotValid, value, DatabaseNotValidChanged); }

        /// <summary>
        /// Der Grund, warum die Datenbank nicht konvertiert werden kann
        /// </summary>
        public string DatabaseValidationErrorText { get => _databaseValidationErrorText; private set => SetProperty(ref _databaseValidationErrorText, value, DatabaseValidationErrorTextChanged); }

        /// <summary>
        /// Ob eine gültige Datenbank ausgewählt ist
        /// </summary>
        public bool CanConvert => DatabaseSelected && !DatabaseNotValid;

        /// <summary>
        /// Ob gerade konvertiert wird
        /// </summary>
        public bool IsLoading { get => _isLoading; private set => SetProperty(ref _isLoading, value, IsLoadingChanged); }

        /// <summary>
        /// Die letzte Fortschrittsmeldung
        /// </summary>
        public string ProgressMessage { get => _progressMessage; set => SetProperty(ref _progressMessage, value, ProgressMessageChanged); }

        /// <summary>
        /// Ob die neue Zusatztabelle für die Dokumente bereits vorhanden ist
        /// </summary>
        public bool NewDocumentsTableExists { get; private set; }

        /// <summary>
        /// Kopiert die alte Dokumententabelle mit ihren Zeilen in die neue Zusatztabelle
        /// </summary>
        /// <param name="progressReporter">The progress reporter.</param>
        public Task ConvertDocumentsToAdditional(IProgress<string> progressReporter)
        {
            // Runs on a thread-pool thread and needs the unit of work opened by a successful
            // ValidateDatabase.
            return RunAsync(() =>
            {
                progressReporter?.Report($"Tabelle {OldDocumentsTableName} wird in die Zusatztabelle {NewDocumentsTableName} kopiert");
                // SELECT INTO creates the new table and fails if it already exists.
                _unitOfWork.ExecuteNonQuery($"SELECT * INTO {NewDocumentsTableName} FROM {OldDocumentsTableName}");
                // Set only after the copy succeeded, so a retry skips the copy.
                NewDocumentsTableExists = true;
            });
        }

        /// <summary>
        /// Fügt den ausgewählten Ansichten das Register für die Dokumente hinzu
        /// </summary>
        /// <param name="progressReporter">The progress reporter.</param>
        public Task ConvertViews(IProgress<string> progressReporter)
        {
            // The selection is copied on the calling thread before the work starts. Later toggling
            // does not change this run, and an empty selection passes an empty list.
            List<ViewItem> selectedViews = Views.Where(view => view.Selected).ToList();
            return RunAsync(() => new ViewConverter(progressReporter).ConvertViews(selectedViews, NewDocumentsTableName, progressReporter));
        }

        /// <summary>
        /// Wählt alle Ansichten aus
        /// </summary>
        public void SelectAllViews() => Views.ForEach(view => view.Selected = true);

        /// <summary>
        /// Wählt alle Ansichten ab
        /// </summary>
        public void DeSelectAllViews() => Views.ForEach(view => view.Selected = false);

        /// <summary>
        /// Startet die Datensicherung von cobra für die ausgewählte Datenbank
        /// </summary>
        public void StartBackupWizard() => CobraMain.Container.ResolveType<ICobraBackupWizard>()?.StartBackup(AdlFileName);

        /// <summary>
        /// Öffnet die Datenbank der ADL-Datei und prüft, ob sie konvertiert werden kann
        /// </summary>
        /// <returns>Der Grund, warum die Datenbank nicht gültig ist, sonst <c>null</c></returns>
        private string ValidateDatabase()
        {
            XElement adl;
            try
            {
                // Any failure, a null name included, becomes the returned text instead of an
                // exception.
                adl = XElement.Load(AdlFileName);
            }
            catch (Exception ex)
            {
                return "Die ADL-Datei konnte nicht gelesen werden: " + ex.Message;
            }

            // A missing attribute gives null through the XAttribute string conversion.
            string server = (string)adl.Attribute("Server");
            string database = (string)adl.Attribute("Database");
            string login = (string)adl.Attribute("Login");
            string password = (string)adl.Attribute("Password");

            try
            {
                XpoHelper xpoHelper = new XpoHelper();
                // Assigned before TableExists, which queries through it; if opening throws,
                // _unitOfWork stays null from the setter.
                _unitOfWork = xpoHelper.GetNewUnitOfWork(xpoHelper.GetXpoDataLayer(server, database, login, password), server, database, login, password);
                NewDocumentsTableExists = TableExists(NewDocumentsTableName);

                // Either table is enough; when only the old one exists, the wizard copies it
                // first.
                return NewDocumentsTableExists || TableExists(OldDocumentsTableName)
                    ? null
                    : $"Die Datenbank {database} enthält weder die Tabelle {OldDocumentsTableName} noch {NewDocumentsTableName}.";
            }
            catch (Exception ex)
            {
                return "Die Datenbank konnte nicht geöffnet werden: " + ex.Message;
            }
        }

        private bool TableExists(string tableName)
        {
            // The name goes into the SQL text as it stands, and only the two constants are passed.
            // Tables of every schema count.
            return Convert.ToInt32(_unitOfWork.ExecuteScalar(
                $"SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE UPPER(TABLE_NAME) = '{tableName}'")) > 0;
        }

        private async Task RunAsync(Action action)
        {
            // Cleared in finally, also when the action throws; the exception then reaches the
            // caller's await.
            IsLoading = true;
            try
            {
                await Task.Run(action);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private bool SetProperty<T>(ref T field, T value, EventHandler changed, [CallerMemberName] string propertyName = null)
        {
            // Equal values change nothing and raise no events.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            // PropertyChanged comes first, then the matching XxxChanged event. propertyName is
            // filled from the calling member, so call this only from that property's setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            changed?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
