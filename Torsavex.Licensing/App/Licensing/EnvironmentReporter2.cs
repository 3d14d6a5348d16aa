using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Torsavex.Licensing;

using SysEnv = System.Environment;

namespace App.Licensing;

/// <summary>
/// <para lang="de">Erstellt einen Report mit ausgewählten, anwendungsspezifischen Umgebungsinformationen</para>
/// <para lang="en">Creates a report with selected, application-specific environment information</para>
/// </summary>
internal sealed class EnvironmentReporter2 : ReporterBase {

  #region private fields

  private EnvironmentReportOptions _options;
  private IEnvironmentInformation _environmentInformation;

  #endregion


  #region constructor/destructor

  /// <summary>
  /// <para lang="de">Ctor</para>
  /// <para lang="en">Ctor</para>
  /// </summary>
  /// <param name="propertyBag">
  /// <para lang="de">Der Container der an der Erstellung beteiligten Providerdaten</para>
  /// <para lang="en">The container of the crash information provider's data</para>
  /// </param>
  /// <param name="options">
  /// <para lang="de">Einstellungen, die für die Erstellung eines gewünschten Reports verwendet werden sollen.
  /// Wird stattdessen <c>null</c> angegeben, wird kein Report erstellt.</para>
  /// <para lang="en">Options to be used to create a desired report.
  /// If <c>null</c> is specified instead, no report is created.</para>
  /// </param>
  public EnvironmentReporter2(ObjectNode propertyBag, EnvironmentReportOptions options)
    : base(propertyBag) {
    _options = options;
  }

  #endregion


  #region methods

  /// <summary>
  /// <para lang="de">Erstellt einen Report mit ausgewählten, anwendungsspezifischen Umgebungsinformationen</para>
  /// <para lang="en">Creates a report with selected, application-specific environment information</para>
  /// </summary>
  public override void Collect() {
    // Null options mean no report at all, so nothing is added to the sink.
    if (_options == null) {
      return;
    }

    // Resolved on every Collect call; when no service is registered this stays null and the
    // virtual-environment section is skipped.
    _environmentInformation = LicenseServices.Current.GetService(typeof(IEnvironmentInformation)) as IEnvironmentInformation;

    ObjectNode crashInformation = new ObjectNode();

    // Each section checks its own option flag and catches its own exceptions, so one failing
    // section does not stop the others.
    AddReportUserInfo(crashInformation);
    AddReportApplicationInfo(crashInformation);
    AddReportVirtualEnvironmentInfo(crashInformation);
    AddReportLoadedAssemblies(crashInformation);
    AddReportEnvironmentVariables(crashInformation);
    AddReportProcessInformation(crashInformation);

    // Child reporters are run on the assembled node before it is passed to the sink.
    ReportChildren(crashInformation);
    // The section name is stored encrypted and only decrypted at the moment the finished section
    // is handed to the report sink.
    ReportSink.AddEntry(StringDecryptor.Decrypt(ResourceStrings.GetString(31534), 59064), crashInformation);
  }

  /// <summary>
  /// <para lang="de">Erstellt einen Abschnitt mit allgemeinen Anwendungsinformationen</para>
  /// <para lang="en">Creates a section with the general application information</para>
  /// </summary>
  private void AddReportApplicationInfo(ObjectNode crashInformation) {
    if (!_options.CollectApplicationInformation) {
      return;
    }

    try {
      // Delegates application details to a separate reporter that writes into the same node with
      // the same options.
      new EnvironmentReporter(crashInformation, _options).Collect();
    } catch (Exception ex) {
      AddException(ex);
    }
  }

  /// <summary>
  /// <para lang="de">Erstellt einen Benutzerinformationsabschnitt</para>
  /// <para lang="en">Creates a user information section</para>
  /// </summary>
  private void AddReportUserInfo(ObjectNode crashInformation) {
    if (!_options.CollectUserInformation) {
      return;
    }

    try {
      crashInformation.AddEntry("environment_userName", SysEnv.UserName);
    } catch (Exception ex) {
      AddException(ex);
    }
  }

  /// <summary>
  /// <para lang="de">Erstellt einen Umgebungsinformationsabschnitt</para>
  /// <para lang="en">Creates an environment information section</para>
  /// </summary>
  private void AddReportVirtualEnvironmentInfo(ObjectNode crashInformation) {
    if (!_options.CollectVirtualMachineInformation) {
      return;
    }

    if (_environmentInformation == null) {
      return;
    }

    try {
      crashInformation.AddEntry("environment_virtual_environment", _environmentInformation.IsVirtualEnvironment);
      // The names are added only when non-empty, while the two flags are always written.
      crashInformation.AddIfNotEmpty("environment_environment_names", _environmentInformation.VirtualEnvironment);
      crashInformation.AddEntry("environment_system_clock_rollback", _environmentInformation.IsSystemClockRollback);
    } catch (Exception ex) {
      AddException(ex);
    }
  }

  /// <summary>
  /// <para lang="de">Erstellt einen Umgebungsvariablenabschnitt</para>
  /// <para lang="en">Creates an environment variables section</para>
  /// </summary>
  private void AddReportEnvironmentVariables(ObjectNode crashInformation) {
    if (!_options.CollectEnvironmentVariables) {
      return;
    }

    List<string> filters = _options.EnvironmentVariables;

    try {
      ObjectNode propertyBag = new ObjectNode();

      foreach (DictionaryEntry de in SysEnv.GetEnvironmentVariables()) {
        string key = (string) de.Key;
        // Variable names are matched case-insensitively against the configured filter list; only
        // matching variables are copied.
        if (UtilityHelpers.ContainsMatch(filters, key, StringComparison.OrdinalIgnoreCase)) {
          // Variables with a null value are left out.
          propertyBag.AddIfNotNull(key, de.Value);
        }
      }

      // Only reached when enumeration succeeds; on failure the key is absent and the exception is
      // recorded instead.
      crashInformation.AddEntry("environment_environment_variables", propertyBag);
    } catch (Exception ex) {
      AddException(ex);
    }
  }

  /// <summary>
  /// <para lang="de">Erstellt einen Abschnitt mit geladenen Assemblies</para>
  /// <para lang="en">Creates a section with loaded assemblies</para>
  /// </summary>
  private void AddReportLoadedAssemblies(ObjectNode crashInformation) {
    if (!_options.CollectLoadedAssemblies) {
      return;
    }

    List<JsonNode> assemblyInfos = new List<JsonNode>();
    List<string> filterNames = _options.AssemblyNames;

    try {
      Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
      for (int i = 0; i < assemblies.Length; i++) {
        Assembly assembly = assemblies[i];

        // Assemblies are kept when their full name matches a filter entry, ignoring case.
        if (UtilityHelpers.ContainsMatch(filterNames, assembly.FullName, StringComparison.OrdinalIgnoreCase)) {
          assemblyInfos.Add(UtilityHelpers.DescribeAssembly(assembly));
        }
      }
    } catch (Exception ex) {
      AddException(ex);
    }

    // Written even after an exception, so the report always holds this key, possibly with only the
    // assemblies gathered before the failure, or an empty list.
    crashInformation.AddEntry("environment_loaded_assemblies", assemblyInfos);
  }

  /// <summary>
  /// <para lang="de">Erstellt einen Prozessinformationsabschnitt</para>
  /// <para lang="en">Creates a process information section</para>
  /// </summary>
  private void AddReportProcessInformation(ObjectNode crashInformation) {
    if (!_options.CollectProcessInformation) {
      return;
    }

    List<JsonNode> processesInfos = new List<JsonNode>();
    List<string> filterNames = _options.ProcessNames;

    try {
      Process[] processes = Process.GetProcesses();
      for (int i = 0; i < processes.Length; i++) {
        Process process = processes[i];

        // A process can exit or deny access between enumeration and reading its name, so such
        // entries are skipped one by one instead of aborting the whole list.
        try {
          if (UtilityHelpers.ContainsMatch(filterNames, process.ProcessName, StringComparison.OrdinalIgnoreCase)) {
            processesInfos.Add(UtilityHelpers.DescribeProcess(process, false));
          }
        } catch {
        }
      }
    } catch (Exception ex) {
      AddException(ex);
    }
    
    // As with assemblies, the key is always present once this option is on, even if enumeration
    // failed and the list is empty.
    crashInformation.AddEntry("environment_process_list", processesInfos);
  }

  #endregion
}
