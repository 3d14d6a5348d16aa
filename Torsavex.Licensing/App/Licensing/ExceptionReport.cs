/*
 * Defines the shared base for report sections. Each reporter writes into the node it was built
 * with, gathers nested sections in a list, and relies on subclasses to fill the node through
 * Collect. The two small reporters here have empty Collect bodies, so they add nothing beyond what
 * the base holds.
 */
using System;

using Torsavex.Licensing;

namespace App.Licensing
{
    abstract class ReporterBase : ReportComponent
    {
        ObjectNode sink;
        readonly System.Collections.Generic.List<ObjectNode> childSections;

        public abstract void Collect();

        public System.Collections.Generic.List<ObjectNode> ChildSections => childSections;
        public ObjectNode ReportSink => sink;

        public ReporterBase(ObjectNode sink)
        {
            this.sink = sink;
            childSections = new();
        }

        /// <summary>
        /// Child sections are attached to the given node under one key only when at least one was
        /// collected, so an empty list leaves no entry.
        /// </summary>
        protected void ReportChildren(ObjectNode node)
        {
            if (ChildSections.Count > 0)
                node.AddEntry(StringDecryptor.Decrypt(ResourceStrings.GetString(31555), 57916), ChildSections);
        }

        /// <summary>
        /// Any failure while converting the exception is swallowed, so no exception leaves this
        /// method; that section is simply absent.
        /// </summary>
        protected void AddException(Exception exception)
        {
            try
            {
                ChildSections.Add(UtilityHelpers.ToExceptionReport(exception, false, true));
            }
            catch (Exception)
            {
            }
        }
    }

    sealed class PassiveReporter : ReporterBase
    {
        public PassiveReporter(ObjectNode sink) : base(sink) { }

        public override void Collect() { }
    }

    sealed class InactiveReporter : ReporterBase
    {
        public InactiveReporter(ObjectNode sink) : base(sink) { }

        public override void Collect() { }
    }
}
