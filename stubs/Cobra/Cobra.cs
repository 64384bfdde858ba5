// Stand-in for cobra, the host program, and its libraries (Cobra.Common, Cobra.CommonUI): only the members that the
// program calls. It is not cobra's code.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Cobra.Common.Help.Interfaces;
using Cobra.Common.UnitOfWorkManagement;
using DevExpress.Xpo;

namespace Cobra.Common
{
    /// <summary>
    /// The host's state: its folders (from the appSettings of App.config, relative ones from the program's folder),
    /// its logger, its business database and its services.
    /// </summary>
    public static class CobraMain
    {
        public static string UserPath { get; set; } = GetPath("UserPath");

        public static string GroupPath { get; set; } = GetPath("GroupPath");

        public static string SystemPath { get; set; } = GetPath("SystemPath");

        public static string MessageBoxTitle => "cobra";

        public static Logger Logger { get; } = new Logger();

        public static UnitOfWorkProvider UnitOfWorkProvider { get; } = new UnitOfWorkProvider();

        public static Container Container { get; } = new Container();

        private static string GetPath(string key) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[key] ?? string.Empty);
    }

    public class Logger
    {
        public void Error(string message, Exception exception) => Console.Error.WriteLine($"{message}: {exception}");
    }

    public class UnitOfWorkProvider
    {
        /// <summary>
        /// The persistent classes of the host's database of that type; the stand-in host has none.
        /// </summary>
        public IEnumerable<Type> GetObjectsByAttribute(CobraDatabaseType databaseType) => Type.EmptyTypes;
    }

    /// <summary>
    /// cobra's backup wizard for an address database.
    /// </summary>
    public interface ICobraBackupWizard
    {
        void StartBackup(string adlFileName);
    }

    /// <summary>
    /// The host's services: a help manager and a backup wizard that write what they were asked for to standard output.
    /// </summary>
    public class Container : ICobraHelpManager, ICobraBackupWizard
    {
        public T ResolveType<T>() where T : class => this as T;

        public void CallHelp(string assemblyName, string topic) => Console.WriteLine($"Hilfe: {assemblyName}, {topic}");

        public void StartBackup(string adlFileName) => Console.WriteLine($"Datensicherung: {adlFileName}");
    }
}

namespace Cobra.Common.Help.Interfaces
{
    public interface ICobraHelpManager
    {
        void CallHelp(string assemblyName, string topic);
    }
}

namespace Cobra.Common.UnitOfWorkManagement
{
    public enum CobraDatabaseType { Business, System }

    public enum UnitOfWorkType { ViaMSSQLAuthentication, ViaWindowsAuthentication }

    /// <summary>
    /// A unit of work on a cobra database.
    /// </summary>
    public class CobraUnitOfWork : UnitOfWork
    {
        public CobraUnitOfWork(IDataLayer dataLayer, string serverName, string databaseName, string login, string password,
            string applicationName, List<string> options, UnitOfWorkType unitOfWorkType) : base(dataLayer)
        {
        }
    }
}

namespace Cobra.CommonUI.Dialogs
{
    public static class ErrorBoxEx
    {
        public static void ShowError(IWin32Window owner, string title, string message, string detail, Exception exception) =>
            MessageBox.Show(owner, message + Environment.NewLine + Environment.NewLine + detail, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
}
