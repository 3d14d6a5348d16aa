/*
 * Provides one process-wide reporting service that sends built reports together with the cached
 * license. Extension methods hook unhandled exceptions and process exit so that error and usage
 * reports are sent automatically. Create stores the single instance under a lock and throws if one
 * already exists, while the event handlers reach it through Instance and do nothing while it is
 * null. Send raises BeforeSendReport, which may cancel, then builds and posts the report and
 * raises AfterSendReport with any exception. Option callbacks live in static fields and are
 * applied to fresh option objects each time a report is made.
 */
using System;
using System.Collections.Generic;

using App.Licensing;

namespace Torsavex.Licensing
{
    public sealed class TorsavexReporting : TorsavexService, IReportSender
    {
        static TorsavexReporting instance;
        static readonly object syncRoot = new();

        public static TorsavexReporting Instance => instance;

        public static TorsavexReporting Create(TorsavexServiceConfiguration configuration)
        {
            lock (syncRoot)
            {
                if (instance != null)
                    throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(31934), 57998));

                instance = new(configuration);

                return instance;
            }
        }

        public event EventHandler<BeforeSendReportEventArgs> BeforeSendReport;

        public event EventHandler<AfterSendReportEventArgs> AfterSendReport;

        internal TorsavexReporting(TorsavexServiceConfiguration configuration) : base(configuration) { }

        /// <summary>
        /// Returns true only when building and sending finish without throwing. A cancel from
        /// BeforeSendReport returns false and never raises AfterSendReport. A failure in Build or
        /// SendRequest is caught and returns false, and the finally block still raises
        /// AfterSendReport with that exception.
        /// </summary>
        public bool Send(Report report)
        {
            Dictionary<string, string> values;
            bool flag;

            if (_Send(report))
                return false;

            Exception exception = null;

            try
            {
                report.Build();
                values = new();

                values.Add(StringDecryptor.Decrypt(ResourceStrings.GetString(31827), 60917), GetCachedLicense());

                SendRequest(StringDecryptor.Decrypt(ResourceStrings.GetString(31744), 59013), report.BaseAddress, report.Content, values);

                flag = true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
            finally
            {
                _AfterSend(report, exception);
            }

            return flag;
        }

        /// <summary>
        /// All handlers share one args object, so Cancel holds whatever value the last handler
        /// left; with no handlers it stays false.
        /// </summary>
        bool _Send(Report report)
        {
            var args = new BeforeSendReportEventArgs(report);
            var handler = BeforeSendReport;

            if (handler is not null)
                handler(this, args);

            return args.Cancel;
        }

        void _AfterSend(Report report, Exception exception)
        {
            var handler = AfterSendReport;

            if (handler is null)
                return;

            handler(this, new(report, exception));
        }
    }

    public static class TorsavexReportingExtensions
    {
        /// <summary>
        /// Each report call copies the current callback into a local before applying it, so a null
        /// callback leaves default options.
        /// </summary>
        static Action<ExceptionReportOptions> configureExceptionOptions;
        static Action<LicenseUsageReportOptions> configureUsageOptions;

        public static TorsavexReporting ReportExceptions(this TorsavexReporting self, Action<ExceptionReportOptions> configureOptions = null)
        {
            // Subscribes to unhandled exceptions in the AppDomain and replaces any earlier options
            // callback.
            lock (self)
            {
                _ReportExceptions();

                configureExceptionOptions = configureOptions;
            }

            return self;
        }

        public static bool SendExceptionReport(this TorsavexReporting self, Exception e)
        {
            var options = new ExceptionReportOptions();
            var configure = configureExceptionOptions;

            if (configure is not null)
                configure(options);

            var report = new ErrorReport(e, options);

            return self.Send(report);
        }

        static void _ReportExceptions() =>
            AppDomain.CurrentDomain.UnhandledException += _OnExceptionOccurred;

        /// <summary>
        /// Ignores the event when no instance has been created or the thrown object is not an
        /// Exception.
        /// </summary>
        static void _OnExceptionOccurred(object sender, UnhandledExceptionEventArgs args)
        {
            if (args is null)
                return;

            var inst = TorsavexReporting.Instance;
            if (inst is null)
                return;

            var ex = args.ExceptionObject as Exception;
            if (ex is null)
                return;

            inst.SendExceptionReport(ex);
        }

        public static TorsavexReporting ReportLicenseUsage(this TorsavexReporting self, Action<LicenseUsageReportOptions> configureOptions = null)
        {
            lock (self)
            {
                configureUsageOptions = configureOptions;

                // The usage tracker and the exit hook are added only when no LicenseListenerBase
                // service is registered yet, so a later call only updates the options callback.
                if (LicenseServices.Current.GetService(typeof(LicenseListenerBase)) is null)
                {
                    LicenseServices.Current.AddService(typeof(LicenseListenerBase), new UsageTracker());
                    _ReportLicenseUsage();
                }
            }

            return self;
        }

        public static bool SendLicenseUsageReport(this TorsavexReporting self)
        {
            var options = new LicenseUsageReportOptions();
            var configure = configureUsageOptions;

            if (configure is not null)
                configure(options);

            var report = new UsageReport(options);

            return self.Send(report);
        }

        static void _ReportLicenseUsage() =>
            AppDomain.CurrentDomain.ProcessExit += _OnProcessExited;

        /// <summary>
        /// Runs at process exit and sends a usage report through the shared instance, if one
        /// exists.
        /// </summary>
        static void _OnProcessExited(object sender, EventArgs args)
        {
            var inst = TorsavexReporting.Instance;
            if (inst is null)
                return;

            inst.SendLicenseUsageReport();
        }
    }

    /// <summary>
    /// Passed to BeforeSendReport handlers; Cancel starts false, and setting it to true makes Send
    /// return false without sending.
    /// </summary>
    public class BeforeSendReportEventArgs : EventArgs
    {
        readonly Report report;
        bool cancel;

        public Report Report => report;
        public bool Cancel { get => cancel; set => cancel = value; }

        public BeforeSendReportEventArgs(Report report)
        {
            this.report = report;
        }
    }
}
