using System;

namespace DocumentsConverter.Helper
{
    /// <summary>
    /// Basisklasse für Klassen, die ihren Fortschritt melden
    /// </summary>
    internal abstract class ProgressReporterBase
    {
        private readonly IProgress<string> _progressReporter;

        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="progressReporter">The progress reporter.</param>
        protected ProgressReporterBase(IProgress<string> progressReporter)
        {
            // May be null; ReportProgress then drops every message.
            _progressReporter = progressReporter;
        }

        /// <summary>
        /// Meldet den Fortschritt, wenn ein Empfänger vorhanden ist
        /// </summary>
        /// <param name="progress">Die Fortschrittsmeldung</param>
        protected void ReportProgress(string progress)
        {
            _progressReporter?.Report(progress);
        }
    }
}
