/*
 * Drives the converter view model end to end against real databases and view files. Each test
 * builds its data through the private helpers, which create uniquely named databases through the
 * cobra maintenance database and write view and ADL files under a per-instance temporary folder;
 * it then checks the view model's properties, the rows in the tables and the XML of the views. The
 * constructor points the static user, group and system paths into that folder, and Dispose deletes
 * the folder and drops every database recorded in _databases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cobra.Common;
using Cobra.Common.UnitOfWorkManagement;
using DocumentsConverter.Helper;
using DocumentsConverter.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DocumentsConverter.Tests
{
    /// <summary>
    /// Tests of the view model against the PostgreSQL server that .ci/run starts (README), on views and ADL files in a
    /// temporary folder.
    /// </summary>
    public class ConverterViewModelTests : IDisposable
    {
        private const string Server = "localhost";
        private const string Login = "cobra";
        private const string Password = "cobra";
        /// <summary>
        /// A form holding one tab control with one page and no documents tab; tests compare files
        /// against it text for text to prove that a view was left alone.
        /// </summary>
        private const string ViewWithTab = "<Root><Component Type=\"Form\"><Component Type=\"Tab\"><Component Type=\"Page\" Caption=\"Adresse\" /></Component></Component></Root>";
        /// <summary>
        /// Two document rows that the conversion must carry over into the new documents table.
        /// </summary>
        private const string DocumentsTable = "CREATE TABLE DOKUMENTE (ID INT, DATEINAME VARCHAR(100)); INSERT INTO DOKUMENTE VALUES (1, 'a.doc'), (2, 'b.pdf')";

        /// <summary>
        /// A new GUID for each test instance, so the view listing of one test never sees files
        /// written by another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "DocumentsConverter.Tests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every database created through CreateDatabase, dropped again in Dispose.
        /// </summary>
        private readonly List<string> _databases = new List<string>();

        public ConverterViewModelTests()
        {
            CobraMain.UserPath = Path.Combine(_folder, "Benutzer");
            CobraMain.GroupPath = Path.Combine(_folder, "Gruppen");
            CobraMain.SystemPath = Path.Combine(_folder, "System");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            // Each drop runs on a connection to the cobra database, because a database cannot be
            // dropped while connected to it; WITH (FORCE) ends any connections to it that are
            // still open.
            _databases.ForEach(database => Connect("cobra").ExecuteNonQuery($"DROP DATABASE {database} WITH (FORCE)"));
        }

        [Fact]
        public void ChoosingTheAdlFileOfADatabaseWithDocumentsGivesAConvertibleDatabase()
        {
            ConverterViewModel viewModel = new ConverterViewModel { AdlFileName = WriteAdlFile(CreateDatabase(DocumentsTable)) };
            viewModel.DatabaseSelected = true;

            Assert.False(viewModel.DatabaseNotValid);
            Assert.False(viewModel.NewDocumentsTableExists);
            Assert.True(viewModel.CanConvert);
        }

        [Fact]
        public async Task ConvertingCopiesTheDocumentsAndAddsTheTabToTheSelectedViewsOnly()
        {
            string selectedView = WriteFile("Benutzer/Anna/Adressen.fma", ViewWithTab);
            string otherView = WriteFile("Gruppen/Vertrieb/Kontakte.fma", ViewWithTab);
            string database = CreateDatabase(DocumentsTable);
            ConverterViewModel viewModel = new ConverterViewModel { AdlFileName = WriteAdlFile(database) };
            // Only the view under the user folder is selected, so the group view must come out
            // text for text unchanged.
            viewModel.Views.Single(view => view.FileName == selectedView).Selected = true;

            // The two steps are awaited in turn, documents before views.
            await viewModel.ConvertDocumentsToAdditional(null);
            await viewModel.ConvertViews(null);

            Assert.True(viewModel.NewDocumentsTableExists);
            // The EXCEPT query counts source rows absent from the new table: with rows 1 and 2
            // copied it returns 0, and the next count of 2 rules out extra rows. COUNT yields a
            // bigint, hence the long literals.
            Assert.Equal(0L, Connect(database).ExecuteScalar(
                "SELECT COUNT(*) FROM (SELECT * FROM DOKUMENTE EXCEPT SELECT * FROM ZUSATZ_DOKUMENTE) MISSING"));
            Assert.Equal(2L, Connect(database).ExecuteScalar("SELECT COUNT(*) FROM ZUSATZ_DOKUMENTE"));
            XElement tab = DocumentTabs(selectedView).Single();
            // The added tab holds exactly one descendant, bound to the new table through its Table
            // attribute.
            Assert.Equal("ZUSATZ_DOKUMENTE", tab.Descendants().Single().Attribute("Table")?.Value);
            Assert.Equal(ViewWithTab, File.ReadAllText(otherView));
        }

        [Fact]
        public void TheViewsAreListedFromTheUserGroupAndSystemFoldersWithTheirAreas()
        {
            WriteFile("Benutzer/Anna/Adressen.fma", ViewWithTab);
            // This view lies directly in the user folder, outside any user subfolder, and must not
            // appear in the list.
            WriteFile("Benutzer/Lose.fma", ViewWithTab);
            WriteFile("Gruppen/Vertrieb/Kontakte.fma", ViewWithTab);
            WriteFile("System/Standard.fma", ViewWithTab);

            IEnumerable<string> views = new ConverterViewModel().Views.Select(view => view.Area + ":" + view.View);

            // The expected order is users, then groups with their area in brackets, then system; a
            // user's area is the name of the subfolder.
            Assert.Equal(new[] { "Anna:Adressen", "[Vertrieb]:Kontakte", "System:Standard" }, views);
        }

        [Fact]
        public async Task ASecondConversionAddsNoSecondTabAndAViewWithoutTabStaysAsItWas()
        {
            string viewWithTab = WriteFile("Benutzer/Anna/Adressen.fma", ViewWithTab);
            string viewWithoutTab = WriteFile("Benutzer/Anna/Liste.fma", "<Root><Component Type=\"Grid\" /></Root>");
            ConverterViewModel viewModel = new ConverterViewModel();
            // All views are selected, the one without a tab included.
            viewModel.SelectAllViews();

            await viewModel.ConvertViews(null);
            // The second run over the already converted view must find its documents tab and add
            // none.
            await viewModel.ConvertViews(null);

            Assert.Single(DocumentTabs(viewWithTab));
            Assert.Equal("<Root><Component Type=\"Grid\" /></Root>", File.ReadAllText(viewWithoutTab));
        }

        [Fact]
        public void AnAdlFileThatCannotBeUsedMakesTheDatabaseNotValidWithTheReasonUntilAValidOneIsChosen()
        {
            string validAdlFile = WriteAdlFile(CreateDatabase(DocumentsTable));
            ConverterViewModel viewModel = new ConverterViewModel { DatabaseSelected = true };
            // The cases are a file that is not an ADL document, an empty database, and the valid
            // database with a wrong password. _databases[0] is the database behind validAdlFile,
            // because it was created first. Each case expects a word from the error text.
            var cases = new[]
            {
                (AdlFile: WriteFile("kaputt.adl", "keine ADL-Datei"), Reason: "gelesen"),
                (AdlFile: WriteAdlFile(CreateDatabase(null)), Reason: "weder"),
                (AdlFile: WriteAdlFile(_databases[0], "falsch"), Reason: "geöffnet")
            };

            foreach (var invalid in cases)
            {
                viewModel.AdlFileName = invalid.AdlFile;
                Assert.True(viewModel.DatabaseNotValid);
                Assert.False(viewModel.CanConvert);
                Assert.Contains(invalid.Reason, viewModel.DatabaseValidationErrorText);

                // Switching back after each case checks that the flag and the error text are
                // cleared, not merely replaced by the next error.
                viewModel.AdlFileName = validAdlFile;
                Assert.False(viewModel.DatabaseNotValid);
                Assert.Null(viewModel.DatabaseValidationErrorText);
            }
        }

        [Fact]
        public void ADatabaseThatHasTheNewDocumentsTableReportsIt()
        {
            // Only the new table exists here, with no old documents table, and the database still
            // counts as valid.
            ConverterViewModel viewModel = new ConverterViewModel { AdlFileName = WriteAdlFile(CreateDatabase("CREATE TABLE ZUSATZ_DOKUMENTE (ID INT)")) };

            Assert.False(viewModel.DatabaseNotValid);
            Assert.True(viewModel.NewDocumentsTableExists);
        }

        /// <summary>
        /// Documents tabs are recognized by their caption, at any depth of the view.
        /// </summary>
        private static IEnumerable<XElement> DocumentTabs(string viewFile) =>
            XDocument.Load(viewFile).Descendants("Component").Where(component => (string)component.Attribute("Caption") == "Dokumente");

        /// <summary>
        /// Each call opens a new data layer and unit of work with the fixed test credentials.
        /// </summary>
        private static CobraUnitOfWork Connect(string database)
        {
            XpoHelper xpoHelper = new XpoHelper();
            return xpoHelper.GetNewUnitOfWork(xpoHelper.GetXpoDataLayer(Server, database, Login, Password, true), Server, database, Login, Password);
        }

        private string CreateDatabase(string statements)
        {
            // The N format gives 32 lowercase hex digits, so the unquoted name stays the same
            // after PostgreSQL folds identifiers to lowercase.
            string database = "dc_" + Guid.NewGuid().ToString("N");
            Connect("cobra").ExecuteNonQuery("CREATE DATABASE " + database);
            // The database is recorded before the statements run, so Dispose drops it even when
            // they fail.
            _databases.Add(database);
            // Null statements leave the database without tables.
            if (statements != null)
                Connect(database).ExecuteNonQuery(statements);

            return database;
        }

        /// <summary>
        /// The ADL file is a single element naming server, database and credentials. The file name
        /// joins database and password, so a file with a wrong password does not overwrite the
        /// valid file of the same database.
        /// </summary>
        private string WriteAdlFile(string database, string password = Password) =>
            WriteFile(database + password + ".adl", $"<AddressDatabase Server=\"{Server}\" Database=\"{database}\" Login=\"{Login}\" Password=\"{password}\" />");

        private string WriteFile(string relativePath, string content)
        {
            string path = Path.Combine(_folder, relativePath);
            // Creates the parent folders, such as a user or group subfolder, before writing.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }
    }
}
