using System;
using System.Collections.Generic;
using System.Linq;
using Torsavex.Licensing;

namespace App.Licensing
{
	/// <summary>
	/// Provides external license access.
	/// </summary>
	internal abstract class LicenseValidatorBase
	{
		/// <summary>
		/// External license formatter provider.
		/// </summary>
		public ILicenseFactory LicenseFactory
		{
			get { return licenseFactory; }
		}

		Torsavex.Licensing.ILicenseFactory licenseFactory;

		/// <summary>
		/// Creates a specific license from a buffer.
		/// </summary>
		/// <param name="key">License key.</param>
		/// <param name="context">License context.</param>
		/// <param name="type">Type which the license belongs to.</param>
		/// <param name="instance">Instance of type. It may be <b>null</b>.</param>
		public abstract ILicense CreateLicense(string key, ILicenseContext context, Type type, object instance);

		/// <summary>
		/// Checks that the decoded license is a legal license.
		/// </summary>
		/// <param name="license">License to check.</param>
		/// <param name="context">License validation context.</param>
		/// <param name="type">Optional Type to validate against.</param>
		/// <param name="instance">Optional instance to validate against.</param>
		public static ValidationOutcome ValidateLicense(ILicense license, ILicenseContext context, Type type, object instance)
		{
			// Any exception from the checks becomes an outcome instead of propagating, so callers
			// always get a result.
			ValidationOutcome rResult = null;
			try
			{
				rResult = ValidateCore(license, context, type, instance);
			}
			catch (Exception ex)
			{
				// Status 0 maps to InternalError in GetStatus, and the caught exception is kept as
				// the inner exception.
				rResult = ValidationOutcome.FromException(ex);
			}
			finally
			{
				// This runs on both the success and the failure path, so every returned outcome
				// carries the license id.
				rResult.LicenseId = license.Id;
			}
			return rResult;
		}

		/// <summary>
		/// Validaes a license.
		/// </summary>
		static ValidationOutcome ValidateCore(ILicense license, ILicenseContext context, Type type, object instance)
		{
			// A null id becomes an empty string before it is used as the tracker key.
			var id = license.Id ?? string.Empty;

			var nullableExpireDate = license.ExpireDate;
			if (nullableExpireDate.HasValue)
			{
				DateTime expireDate = nullableExpireDate.Value;
				// Tracks when this license id was last seen. The tracker's LastSeen is compared
				// with the expiry date below.
				var tracker = new UsageTracker2(id);

				// The clock-rollback check runs only when the settings ask for it and the context
				// supplies environment information. It is tested before expiry, so a rolled-back
				// clock reports TimeRollback rather than LicenseExpired.
				if (context.Settings != null &&
					context.Settings.CheckSystemTimeRoollback == true)
				{
					var environment = (IEnvironmentInformation)context.GetService(typeof(IEnvironmentInformation));
					if (environment != null && environment.IsSystemClockRollback == true)
						return PredefinedOutcomes.TimeRollback;
				}

				// Expiry is judged against the last time the tracker saw the license. A license
				// with no expiry date skips this whole block.
				if (tracker.LastSeen > expireDate)
				{
					return PredefinedOutcomes.LicenseExpired;
				}
			}

			// The component list is checked only when a type is given and the list is non-empty. A
			// null or empty list covers every type.
			if (type != null &&
				license.Components != null &&
				license.Components.Count > 0)
			{
				bool bFound = false;

				var sTypeString = GetComponentName(type);
				foreach (var sRestrictedType in license.Components)
				{
					// An entry of "credits" matches any type. Other entries must equal the
					// component name exactly, with a case-sensitive comparison.
					if (sRestrictedType.Equals("credits", StringComparison.Ordinal) == true ||
						sRestrictedType.Equals(sTypeString, StringComparison.Ordinal) == true)
					{
						bFound = true;
						break;
					}
				}
				if (bFound == false)
					return PredefinedOutcomes.ComponentNotLicensed;
			}

			// Check restriction
			if (license.Restrictions != null)
			{
				// Restrictions are checked in order, and the first one that fails decides the
				// outcome. Later restrictions are not evaluated.
				foreach (var restriction in license.Restrictions)
				{
					var restrictionResult = restriction.Validate(context, type, instance);
					var result = ValidationOutcome.FromRestriction(restriction, restrictionResult);
					if (result.IsSuccess() == false)
						return result;
				}
			}
			// This is reached only when expiry, component and every restriction have passed.
			return PredefinedOutcomes.Valid;
		}

		/// <summary>
		/// Generates type string.
		/// </summary>
		public static string GetComponentName(Type type)
		{
			// The type descriptor's class name is preferred. Type.FullName is the fallback when
			// the descriptor gives null or an empty name.
			string sTypeName = null;
			var componentModelProvider = System.ComponentModel.TypeDescriptor.GetProvider(type);
			if (componentModelProvider != null)
			{
				var typeDescriptor = componentModelProvider.GetTypeDescriptor(type);
				if (typeDescriptor != null)
					sTypeName = typeDescriptor.GetClassName();
			}
			if (string.IsNullOrEmpty(sTypeName) == true)
				sTypeName = type.FullName;
			return sTypeName;
		}

		/// <summary>
		/// Creates a multiple license exception from a list.
		/// </summary>
		public static Exception CreateMultipleLicenseException(List<ValidationOutcome> results)
		{
			var licenseResults = new List<LicenseValidationResult>();
			foreach (var result in results)
				licenseResults.Add(result.ToLicenseValidationResult());
			return new TorsavexMultipleLicenseException(licenseResults);
		}

		/// <summary>
		/// Checks that the provider has a public key if it implements <see cref="ISignatureKeyInfo"/>.
		/// </summary>
		public static void CheckPublicKey(ISignatureProvider provider)
		{
			// A provider that does not implement ISignatureKeyInfo passes without any check.
			var keyInfo = provider as ISignatureKeyInfo;
			if (keyInfo != null &&
				keyInfo.HasPublicKey == false)
				throw PredefinedOutcomes.NoPublicKey.ToException();
		}

		/// <summary>
		/// Creates a signature provider from a type.
		/// </summary>
		/// <param name="type">Type to get the public key from</param>
		/// <returns>A signature provider or null.</returns>
		public static RSASignature GetStrongNameSignature(Type type)
		{
			// Returns null rather than throwing when there is no type or the assembly has no
			// public key.
			if (type == null)
			{
				return null;
			}
			var buffer = UtilityHelpers.GetAssemblyPublicKey(type);
			if (buffer == null)
			{
				return null;
			}

			return RSASignature.FromStrongNamePublicKey(buffer);
		}
	}

	/// <summary>
	/// Represents a license validation result.
	/// </summary>
	internal sealed class ValidationOutcome
	{
		/// <summary>
		/// Status codes: 1 means success, 0 an internal error, and the other values map to
		/// LicenseStatus in GetStatus.
		/// </summary>
		int status;

		string licenseId;

		string restrictionId;
		/// <summary>
		/// Id if the license what the result belongs to.
		/// </summary>
		public string LicenseId
		{
			get { return licenseId; }
			set { licenseId = value; }
		}

		/// <summary>
		/// Restriction in which the license failed on.
		/// </summary>
		public string RestrictionId
		{
			set { restrictionId = value; }
		}

		/// <summary>
		/// Name of the restriction in which the license failed on.
		/// </summary>
		public string RestrictionName
		{
			get { return restrictionName; }
			set { restrictionName = value; }
		}

		string restrictionName;

		/// <summary>
		/// Exception that caused license validation to fail. It may be null.
		/// </summary>
		public Exception InnerException
		{
			get { return innerException; }
			set { innerException = value; }
		}

		Exception innerException;

		/// <summary>
		/// Creates a license validation result from a restriction result.
		/// </summary>
		/// <param name="restriction">Restriction that was validates.</param>
		/// <param name="result">Validation result.</param>
		public static ValidationOutcome FromRestriction(Restriction restriction,
										 ValidationResult result)
		{
			// A valid result returns the shared Valid outcome and carries no restriction details.
			if (result == ValidationResult.Valid)
				return PredefinedOutcomes.Valid;

			ValidationOutcome rReason = null;
			switch (result)
			{
				case ValidationResult.BadFormat:
					rReason = new ValidationOutcome(5);
					break;
				case ValidationResult.Expired:
					rReason = new ValidationOutcome(11);
					break;
				case ValidationResult.Invalid:
					rReason = new ValidationOutcome(7);
					break;
				// Results other than Valid, BadFormat, Expired and Invalid throw an
				// ArgumentException.
				default:
					throw new ArgumentException("result");
			}
			rReason.RestrictionId = restriction.Id;
			rReason.RestrictionName = restriction.Name;
			return rReason;
		}

		/// <summary>
		/// Creates a license validation result from an exception.
		/// </summary>
		public static ValidationOutcome FromException(Exception error)
		{
			return new ValidationOutcome(0)
			{
				InnerException = error
			};
		}

		public ValidationOutcome(int status)
		{
			this.status = status;
		}

		/// <summary>
		/// Creates a license validation result.
		/// </summary>
		public Torsavex.Licensing.LicenseValidationResult ToLicenseValidationResult()
		{
			string value = this.LicenseId;
			if (value == null)
				value = string.Empty;
			return new Torsavex.Licensing.LicenseValidationResult(value, ToException()) { Restriction = this.RestrictionName };
		}

		/// <summary>
		/// Only status 1 counts as success. Codes with no mapping, including 0, count as failure.
		/// </summary>
		internal bool IsSuccess()
		{
			return status == 1;
		}

		/// <summary>
		/// Exceptin to throw from this instance.
		/// </summary>
		/// <param name="innerException">Optional inner exception.</param>
		/// <returns>The actual exception. It will never be null.</returns>
		public Exception ToException(Exception innerException = null)
		{
			// An explicit argument takes precedence over the stored InnerException.
			if (innerException != null)
				return new Torsavex.Licensing.TorsavexLicenseException(this.GetStatus(), innerException);
			if (this.InnerException != null)
				return new Torsavex.Licensing.TorsavexLicenseException(this.GetStatus(), this.InnerException);
			return new Torsavex.Licensing.TorsavexLicenseException(this.GetStatus(), innerException);
		}

		Torsavex.Licensing.LicenseStatus GetStatus()
		{
			// Any status without a case, including 0 and 1, maps to InternalError.
			switch (status)
			{
				case 2:
					return Torsavex.Licensing.LicenseStatus.AssemblyNotLicensed;
				case 3:
					return Torsavex.Licensing.LicenseStatus.AssemblyNotSigned;
				case 4:
					return Torsavex.Licensing.LicenseStatus.BadLicenseFormat;
				case 5:
					return Torsavex.Licensing.LicenseStatus.BadRestrictionFormat;
				case 6:
					return Torsavex.Licensing.LicenseStatus.ComponentNotLicensed;
				case 7:
					return Torsavex.Licensing.LicenseStatus.InvalidRestriction;
				case 8:
					return Torsavex.Licensing.LicenseStatus.InvalidSignature;
				case 9:
					return Torsavex.Licensing.LicenseStatus.LicenseExpired;
				case 12:
					return Torsavex.Licensing.LicenseStatus.NoSignature;
				case 10:
					return Torsavex.Licensing.LicenseStatus.NoPublicKey;
				case 11:
					return Torsavex.Licensing.LicenseStatus.RestrictionExpired;
				case 13:
					return Torsavex.Licensing.LicenseStatus.TimeRollback;
				default:
					return Torsavex.Licensing.LicenseStatus.InternalError;
			}
		}
	}

	/// <summary>
	/// Represents license validation results.
	/// </summary>
	internal sealed class PredefinedOutcomes
	{
		/// <summary>
		/// Valid result.
		/// </summary>
		public static ValidationOutcome Valid;
		public static ValidationOutcome AssemblyNotLicensed;
		public static ValidationOutcome AssemblyNotSigned;
		public static ValidationOutcome BadLicenseFormat;
		public static ValidationOutcome ComponentNotLicensed;
		public static ValidationOutcome InvalidSignature;
		public static ValidationOutcome LicenseExpired;
		public static ValidationOutcome NoPublicKey;

		public static ValidationOutcome NoSignature;
		public static ValidationOutcome TimeRollback;

		/// <summary>
		/// A licence that cannot be read (bad XML or Base64, missing names) is a bad licence format.
		/// </summary>
		internal static class LicenseErrorMapper
		{
			public static Exception Map(Exception error)
			{
				return BadLicenseFormat.ToException(error);
			}
		}

		/// <summary>
		/// Asserts that the result is successful and throws an exception if not.
		/// </summary>
		public static void ThrowIfInvalid(ValidationOutcome result)
		{
			if (result.IsSuccess() == false)
				throw result.ToException();
		}

		/// <summary>
		/// Each shared outcome gets its status code once. FromRestriction builds codes 5, 7 and 11
		/// separately because those outcomes carry restriction details.
		/// </summary>
		static PredefinedOutcomes()
		{
			Valid = new ValidationOutcome(1);
			AssemblyNotLicensed = new ValidationOutcome(2);
			AssemblyNotSigned = new ValidationOutcome(3);
			BadLicenseFormat = new ValidationOutcome(4);
			ComponentNotLicensed = new ValidationOutcome(6);
			InvalidSignature = new ValidationOutcome(8);
			LicenseExpired = new ValidationOutcome(9);
			NoPublicKey = new ValidationOutcome(10);
			NoSignature = new ValidationOutcome(12);
			TimeRollback = new ValidationOutcome(13);
		}
	}

	/// <summary>
	/// Default (Torsavex License Format).
	/// </summary>
	internal sealed class StringLicenseValidator : LicenseValidatorBase
	{
		public override ILicense CreateLicense(string key,
																								 ILicenseContext context,
																								 Type type,
																								 object instance)
		{
			var licenseManager = new Torsavex.Licensing.StringLicenseManager();
			licenseManager.CurrentContext = context;

			// A registered listener switches validation to the path that reports each step.
			var diagnostics = (LicenseListenerBase)Torsavex.Licensing.LicenseServices.Current.GetService(typeof(LicenseListenerBase));
			if (diagnostics != null)
				return ValidateWithListener(licenseManager, diagnostics, key, type, instance);

			// Without a listener, the factory is used unwrapped.
			licenseManager.LicenseFactory = LicenseFactory;
			return licenseManager.Validate(key, type, instance);
		}

		ILicense ValidateWithListener(Torsavex.Licensing.StringLicenseManager licenseManager,
									  LicenseListenerBase diagnostics,
									  string key,
									  Type type,
									  object instance)
		{
			// The module string returned here ties together every later listener call for this
			// key.
			string module = diagnostics.ComputeDigest(key);

			// The factory is wrapped so that license creation is also reported under the same
			// module.
			licenseManager.LicenseFactory = new ListenerLicenseFactory(LicenseFactory, module);
			try
			{
				var license = licenseManager.Validate(key, type, instance);
				// A null license is returned to the caller without notifying the listener.
				if (license != null)
					diagnostics.RegisterLicense(module, license);
				return license;
			}
			catch (Exception ex)
			{
				// The listener is told of the failure, and then the original exception is rethrown
				// unchanged.
				diagnostics.RegisterError(module, ex);
				throw;
			}
		}
	}
}
