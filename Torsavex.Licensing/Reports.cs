// Report and licensing-service types of the library that the repository does not hold, written
// from their callers. What the vendor's service expects is not in the repository.
using System;
using System.Collections.Generic;
using App.Licensing;

namespace Torsavex.Licensing
{
    public abstract class Report
    {
        public static readonly string FormatVersion = typeof(Report).Assembly.GetName().Version.ToString();

        public string Name { get; }
        public DateTime? Date { get; set; }
        public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        public abstract string Content { get; }
        public abstract string BaseAddress { get; }

        protected Report(string name)
        {
            Name = name;
        }

        public abstract void Build();
    }

    public interface IReportSender { }

    public class AfterSendReportEventArgs : EventArgs
    {
        public Report Report { get; }
        public Exception Exception { get; }

        public AfterSendReportEventArgs(Report report, Exception exception)
        {
            Report = report;
            Exception = exception;
        }
    }

    public class ExceptionReportOptions { }

    public class EnvironmentReportOptions
    {
        public bool CollectApplicationInformation { get; set; }
        public bool CollectUserInformation { get; set; }
        public bool CollectVirtualMachineInformation { get; set; }
        public bool CollectEnvironmentVariables { get; set; }
        public bool CollectLoadedAssemblies { get; set; }
        public bool CollectLoadeModules { get; set; }
        public bool CollectProcessInformation { get; set; }
        public List<string> EnvironmentVariables { get; set; } = new List<string>();
        public List<string> AssemblyNames { get; set; } = new List<string>();
        public List<string> ProcessNames { get; set; } = new List<string>();
    }

    public class SystemReportOptions { }

    public class NetworkReportOptions { }
}

namespace App.Licensing
{
    using Torsavex.Licensing;

    internal abstract class ReportComponent { }

    internal sealed class ErrorReport : Report
    {
        private readonly Exception exception;
        private string content;

        public override string Content
        {
            get { return content; }
        }

        // The service address for error reports is not in the repository.
        public override string BaseAddress
        {
            get { return null; }
        }

        public ErrorReport(Exception exception, ExceptionReportOptions options) : base("Error")
        {
            this.exception = exception;
        }

        public override void Build()
        {
            content = UtilityHelpers.ToExceptionReport(exception).ToString();
        }
    }

    // What the licence and system sections of a usage report held is not in the repository.
    internal sealed class LicenseReportWriter : ReporterBase
    {
        public LicenseReportWriter(ObjectNode sink, LicenseReportOptions options) : base(sink) { }

        public override void Collect() { }
    }

    internal sealed class SystemReportWriter : ReporterBase
    {
        public SystemReportWriter(ObjectNode sink, SystemReportOptions options) : base(sink) { }

        public override void Collect() { }
    }

    internal interface LicenseCipher
    {
        string CipherAlgorithm { get; }
        string Encrypt(string text);
        string Decrypt(string text);
    }

    /// <summary>
    /// The licence data the vendor's service exchanges. Its format is not in the repository, so
    /// nothing loads and no request is made.
    /// </summary>
    internal sealed class LicenseData
    {
        public byte[] Payload { get; private set; }

        public static bool TryLoad(string value, out LicenseData data)
        {
            data = null;
            return false;
        }

        public static ObjectNode CreateLicense(TorsavexServiceConfiguration configuration)
        {
            throw new NotSupportedException();
        }
    }
}
