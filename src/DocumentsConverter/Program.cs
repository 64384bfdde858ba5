using System;
using System.Windows.Forms;
using DocumentsConverter.Dialogs;

namespace DocumentsConverter
{
    internal static class Program
    {
        /// <summary>
        /// Startet den Assistenten
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Must run before the wizard's controls are created.
            Application.EnableVisualStyles();
            Application.Run(new DocumentsConverterWizard());
        }
    }
}
