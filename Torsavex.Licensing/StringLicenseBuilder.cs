using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Torsavex;
using App.Licensing;

namespace Torsavex.Licensing
{
	/// <summary>
	/// Represents an implementation of the <see cref="ILicenseBuilder"/> that builds, signs
	/// and serializes an encoded licensing string.
	/// </summary>
	/// <remarks>
	/// Calling the constructor for this class with no parameters will create an instance in
	/// a mode where signatures are compiled using the the <see cref="SignatureProvider"/> property.
	/// Use the alternate constructor that accepts a pre-built <see cref="ISignatureProvider"/> to
	/// compile signatures with a pre-defined signer.
	/// </remarks>
	public sealed class StringLicenseBuilder : ILicenseBuilder, ICreateCustomRestriction, ICreateCustomSignatureProvider, IReadableLicenseString
	{

#region Fields

		List<ILicense> licenses;
		ISignatureProvider signer;
		StringFormat format;
		byte[] mask;
		byte[] signature;
		byte[] data;
		EventHandler<CreateCustomRestrictionEventArgs> createCustomRestriction;
		EventHandler<CreateCustomSignatureProviderEventArgs> createCustomSignatureProvider;

#endregion

#region Properties

		/// <summary>
		/// Gets and sets the encoded format of the license.
		/// </summary>
		public StringFormat Format {
			get { return format; }
			set { format = value; }
		}

		/// <summary>
		/// Occurs when an instance of the <see cref="Restriction"/> needs to be constructed.
		/// </summary>
		public event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction {
			add { createCustomRestriction += value; }
			remove { createCustomRestriction -= value; }
		}

		/// <summary>
		/// Occurs when an instance of the <see cref="ISignatureProvider"/> needs to be constructed.
		/// </summary>
		public event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider {
			add { createCustomSignatureProvider += value; }
			remove { createCustomSignatureProvider -= value; }
		}
#endregion

#region Ctors

		/// <summary>
		/// Creates a new instance of the <see cref="StringLicenseBuilder"/> class.
		/// </summary>
		public StringLicenseBuilder()
		{
			Initialize(null);
		}

		/// <summary>
		/// Creates a new instance of the <see cref="StringLicenseBuilder"/> class with a
		/// pre-defined <see cref="ISignatureProvider"/>.
		/// </summary>
		/// <param name="signer">The pre-defined signature provider</param>
		public StringLicenseBuilder(ISignatureProvider signer)
		{
			if (signer == null) throw new ArgumentNullException("signer");
			Initialize(signer);
		}

		/// <summary>
		/// Shared by both constructors. A fresh random mask is drawn per instance, so two builders
		/// with identical licenses can encode to different strings. The default format is Base32; a
		/// null provider means one must be set through SignatureProvider or found on Load/Parse
		/// before Sign or Validate.
		/// </summary>
		private void Initialize(ISignatureProvider provider) {
			licenses = new List<ILicense>();
			mask = UtilityHelpers.CreateRandomBytes(StringLicense.DefaultMaskSize);
			format = StringFormat.Base32;
			signer = provider;
		}

#endregion

#region IReadableLicenseString Members

		/// <summary>
		/// Returns a string representation of the license according with restrictions
		/// of format passed. Do not call it from within the 
		/// <see cref="ILicense.ToReadableString(string)"/> call!
		/// </summary>
		/// <param name="format">Format string, including format specifier
		/// and all necessary instructions/hints</param>
		/// <returns>A human-readable string representing the license</returns>
		public string ToReadableString(string format) {
			return ToString(format);
		}

#endregion

#region Internals

		private void OnCreateCustomRestriction(CreateCustomRestrictionEventArgs e) {
			EventHandler<CreateCustomRestrictionEventArgs> h = createCustomRestriction;
			if (h != null) h(this, e);
		}

		internal void RaiseCreateCustomRestriction(CreateCustomRestrictionEventArgs e) {
			OnCreateCustomRestriction(e);
		}

		private void OnCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs e) {
			EventHandler<CreateCustomSignatureProviderEventArgs> h = createCustomSignatureProvider;
			if (h != null) h(this, e);
		}

		internal void RaiseCreateCustomSignatureProvider(CreateCustomSignatureProviderEventArgs e) {
			OnCreateCustomSignatureProvider(e);
		}

#endregion

#region Save/load specific

		/// <summary>
		/// Returns the string version of the license, according with the specified options.
		/// </summary>
		/// <param name="format">Format specifier; only supports no content, for output format
		/// according with <see cref="StringFormat"/> enumeration or "A" for output in <see cref="StringFormat#Ascii"/>
		/// and "B" for output in <see cref="StringFormat#Base32"/>.</param>
		/// <returns>The string encoding the license.</returns>
		public String ToString(string format) {
			if (format == null) throw new ArgumentNullException("format");
			// An empty specifier defers to the Format property; any other value must be "a" or "b"
			// in either case, or an ArgumentException is thrown.
			if (format == String.Empty) return this.ToString();
			IEncoding enc;
			switch (format.ToLowerInvariant()) {
				case "a":
					enc = new Ascii85Encoding();
					break;
				case "b":
					enc = new Base32Encoding();
					break;
				default:
					throw new System.ArgumentException("Unrecognized format identifier.");
			}
			return enc.Encode(GetDataRaw());
		}

		/// <summary>
		/// Returns the string version of the license, according with the current format option.
		/// </summary>
		/// <returns>The string encoding the license.</returns>
		public override string ToString()
		{
			byte[] data = GetDataRaw();
			if (Format == StringFormat.Ascii) {
				return new Ascii85Encoding().Encode(data);
			} else {
				return new Base32Encoding().Encode(data);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="ISignatureProvider"/> associated with this builder as the
		/// for signing/verifying.
		/// </summary>
		public ISignatureProvider SignatureProvider {
			get { return signer; }
			set { signer = value; }
		}

		/// <summary>
		/// Returns the licenses held by the builder.
		/// </summary>
		/// <returns>A collection of <see cref="ILicense"/> instances that represent
		/// the content of the builder.</returns>
		public IEnumerable<ILicense> ToLicenses() {
			return licenses;
		}

		/// <summary>
		/// Loads the builder instance with previously saved data, from the stream
		/// of data specified.
		/// </summary>
		/// <param name="stream">Stream instance, cannot be null.</param>
		/// <exception cref="ArgumentException">If the data contained the stream
		/// in unrecognized or otherwise illegal.</exception>
		/// <exception cref="ArgumentNullException">If the stream is null</exception>
		public void Load(Stream stream) {
			if (stream == null) throw new ArgumentNullException("stream");
			using (StreamReader reader = new StreamReader(stream)) {
				Load(reader);
			}
		}

		/// <summary>
		/// Loads the builder instance with previously saved data, from the reader instance
		/// specified.
		/// </summary>
		/// <param name="reader">A reader instance, cannot be <code>null</code>.</param>
		/// <exception cref="ArgumentException">If the data returned by the reader
		/// in unrecognized or otherwise illegal.</exception>
		/// <exception cref="ArgumentNullException">If the reader passed is null</exception>
		public void Load(TextReader reader) {
			if (reader == null) throw new ArgumentNullException("reader");
			string license = reader.ReadToEnd();
			// Restrictions and signature providers met while loading are resolved through this
			// builder's events, so handlers must be attached before Load is called.
			LicenseLoader sl = new LicenseLoader(new RestrictionEventFactory(this));
			// The loader is told the current mask length to find where the mask ends and the
			// payload begins; a mask size changed since saving would misalign the read.
			sl.MaskSize = mask.Length;
			sl.Load(license);
			licenses = new List<ILicense>(sl.Licenses);
			// A signer given to the constructor or set explicitly is kept; the one named by the
			// loaded data fills in only when none is set.
			if (signer == null) signer = sl.SignatureProvider;
			// Cached content and signature come from the loaded text, so Validate checks exactly
			// what was read rather than a re-serialization of the licenses.
			data = sl.Content;
			signature = sl.SignatureData;
		}

		/// <summary>
		/// Parses the license into the builder.
		/// </summary>
		/// <param name="license">The serialized license to be parsed</param>
		public void Parse(string license)
		{
			// Parse repeats the steps of Load(TextReader) on a string already in hand; keep the
			// two in step when changing either.
			LicenseLoader sl = new LicenseLoader(new RestrictionEventFactory(this));
			sl.MaskSize = mask.Length;
			sl.Load(license);
			licenses = new List<ILicense>(sl.Licenses);
			if (signer == null) signer = sl.SignatureProvider;
			data = sl.Content;
			signature = sl.SignatureData;
		}

		/// <summary>
		/// Saves the builder in the format given by the <see cref="Format"/> property.
		/// The stream is left open.
		/// </summary>
		/// <param name="stream">Stream for writing.</param>
		/// <exception cref="ArgumentNullException">Thrown when the stream passed is null</exception>
		public void Save(Stream stream) {
			if (stream == null) throw new ArgumentNullException("stream");
			// The writer is flushed but not disposed, which leaves the caller's stream open as the
			// summary promises.
			StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
			Save(writer);
			writer.Flush();
		}

		/// <summary>
		/// Saves the builder in the format given by the <see cref="Format"/> property.
		/// </summary>
		/// <param name="writer">Writer for writing.</param>
		/// <exception cref="ArgumentNullException">Thrown when the writer passed is null</exception>
		public void Save(TextWriter writer) {
			if (writer == null) throw new ArgumentNullException("writer");
			writer.Write(this.ToString());
		}
#endregion

		/// <summary>
		/// Sets the mask size to be used/generated.
		/// </summary>
		/// <param name="size">Size of the mask to be generated.</param>
		/// <exception cref="ArgumentOutOfRangeException">Will be thrown when
		/// the size is less than 0</exception>
		public void SetMaskSize(int size) {
			if (size < 0) {
				throw new ArgumentOutOfRangeException("size");
			}
			// Only a new random mask of the given length is stored; a size of zero gives an empty
			// mask.
			mask = UtilityHelpers.CreateRandomBytes(size);
		}

		/// <summary>
		/// Sets the mask explicitly.
		/// </summary>
		/// <param name="mask">Byte array that represents the mask.</param>
		/// <exception cref="ArgumentNullException">Will be thrown if the
		/// provided mask was null</exception>
		public void SetMask(byte[] mask) {
			if (mask == null) throw new ArgumentNullException("mask");
			this.mask = mask;
		}

		/// <summary>
		/// Adds a licenses to the collection; previously added licenses
		/// with the same Id as specified will be replaced.
		/// </summary>
		/// <param name="license">License to be added or updated.</param>
		/// <exception cref="ArgumentNullException">Thrown when the license
		/// specified was null</exception>
		public void AddOrUpdate(ILicense license) {
			if (license == null) throw new ArgumentNullException("license");
			// Matching is first by list equality and then by Id, so a different instance with an
			// existing Id replaces that entry in its slot and keeps the order.
			int idx = IndexOf(license);
			if (idx != -1) {
				licenses[idx] = license;
			} else {
				licenses.Add(license);
			}
			// Any change to the list drops the cached payload and signature, so a later Validate
			// fails until Sign is called again.
			RemoveSignature();
		}

		/// <summary>
		/// Removes the license from the collection if present.
		/// </summary>
		/// <param name="license">License to be removed</param>
		/// <returns>True if the license was removed, otherwise the license was not
		/// listed.</returns>
		/// <exception cref="ArgumentNullException">Thrown if the license
		/// is null</exception>
		public bool Remove(ILicense license) {
			if (license == null) throw new ArgumentNullException("license");
			int idx = IndexOf(license);
			if (idx != -1) {
				licenses.RemoveAt(idx);
				RemoveSignature();
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// Signs the data of the builder.
		/// </summary>
		/// <exception cref="InvalidOperationException">Will be thrown if the
		/// signing operation failed.</exception>
		public void Sign() {
			// The provider is fetched before the payload is built, so a missing signer surfaces as
			// InvalidOperationException before any serialization work. Only failures inside
			// SignData are wrapped.
			ISignatureProvider sip = GetSignatureProvider();
			byte[] data = GetData();
			try {
				signature = sip.SignData(data);
			} catch (Exception e) {
				throw new InvalidOperationException("Signing failed.", e);
			}
		}

		/// <summary>
		/// Validates the license.
		/// </summary>
		/// <returns>True if the signature matches the builder's contents.</returns>
		public bool Validate() {
			// Exceptions from the provider here are not wrapped, unlike in Sign.
			return GetSignatureProvider().VerifyData(GetData(), signature);
		}

		ISignatureProvider GetSignatureProvider() {
			if (signer == null)
				throw new InvalidOperationException("No signature provider avaialble.");
			return signer;
		}

		void RemoveSignature() {
			data = null;
			signature = null;
		}

		/// <summary>
		/// Returns -1 for a null license, or when no equal instance exists and the Id is null or
		/// unmatched. Entries with a null Id never match by Id.
		/// </summary>
		int IndexOf(ILicense license) {
			if (license == null) return -1;
			int idx = licenses.IndexOf(license);
			if (idx == -1) {
				// check just by id
				string id = license.Id;
				if (id == null) return idx;
				for (int c = 0; c < licenses.Count; c ++) {
					if (licenses[c].Id == license.Id) {
						return c;
					}
				}
			}
			return idx;
		}

		byte[] GetData() {
			// The payload is cached until RemoveSignature clears it or GetDataRaw overwrites it,
			// keeping Sign and Validate on the same bytes.
			if (data != null)
				return data;
			LicenseFile sl = new LicenseFile {
				Prefix = mask,
				SignatureProvider = SignatureProvider
			};
			sl.WriteLicenses(licenses);
			data = sl.Payload;
			return data;
		}

		/// <summary>
		/// Builds the full encoded form, mask and stored signature included, and as a side effect
		/// refreshes the cached payload. Unlike GetData it never reuses the cache.
		/// </summary>
		byte[] GetDataRaw() {
			LicenseFile sl = new LicenseFile {
				Prefix = mask,
				KeyData = signature,
				SignatureProvider = SignatureProvider
			};
			sl.WriteLicenses(licenses);
			data = sl.Payload;
			return sl.Signature;
		}

		#region Other classes

		sealed class RestrictionEventFactory : LicenseFactory, ILicenseObjectFactory, ILicenseFactory, ISignatureProviderFactory, IRestrictionFactory {
			private StringLicenseBuilder builder;
			public RestrictionEventFactory (StringLicenseBuilder builder) {
				// Every factory callback is routed through this builder's events; a handler that
				// sets nothing yields null.
				if (builder == null) throw new ArgumentNullException("a");
				this.builder = builder;
			}
			/// <summary>
			/// The license id is ignored; restrictions resolve by their own id only.
			/// </summary>
			public Restriction CreateRestriction(string restrictionId, string licenseId) {
				return CreateRestriction(restrictionId);
			}
			public override Restriction CreateRestriction(string id) {
				CreateCustomRestrictionEventArgs args = new CreateCustomRestrictionEventArgs(id);
				builder.RaiseCreateCustomRestriction(args);
				return args.Restriction;
			}
			public override ISignatureProvider CreateSignatureProvider(string id) {
				CreateCustomSignatureProviderEventArgs args = new CreateCustomSignatureProviderEventArgs(id);
				builder.RaiseCreateCustomSignatureProvider(args);
				return args.SignatureProvider;
			}
		}
		#endregion
	}
}
