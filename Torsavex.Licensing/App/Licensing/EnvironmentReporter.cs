/*
 * Fills a report node with facts about the running program: the application name and version when
 * an environment-information service is registered, whether a debugger is attached, and a
 * description of the current process. The options given at construction decide how much detail
 * that process description includes about loaded modules.
 */
using System.Diagnostics;

using Torsavex.Licensing;

namespace App.Licensing
{
    sealed class EnvironmentReporter : ReporterBase
    {
        EnvironmentReportOptions options;

        public EnvironmentReporter(ObjectNode sink, EnvironmentReportOptions options) : base(sink)
        {
            this.options = options;
        }

        public override void Collect()
        {
            Torsavex.Licensing.IEnvironmentInformation info;
            Process process = default;

            info = LicenseServices.Current.GetService(typeof(Torsavex.Licensing.IEnvironmentInformation)) as Torsavex.Licensing.IEnvironmentInformation;

            // The lookup uses 'as', so a missing service, or one of another type, gives null and
            // the name and version entries are left out.
            if (info is not null)
            {
                ReportSink.AddIfNotEmpty(StringDecryptor.Decrypt(ResourceStrings.GetString(31765), 61103), info.ApplicationName);
                ReportSink.AddIfNotEmpty(StringDecryptor.Decrypt(ResourceStrings.GetString(31687), 63602), info.ApplicationVersion);
            }

            ReportSink.AddEntry(StringDecryptor.Decrypt(ResourceStrings.GetString(31630), 57663), Debugger.IsAttached);

            process = Process.GetCurrentProcess();

            ReportSink.AddEntry(StringDecryptor.Decrypt(ResourceStrings.GetString(31609), 61908), UtilityHelpers.DescribeProcess(process, options.CollectLoadeModules));
        }
    }
}
