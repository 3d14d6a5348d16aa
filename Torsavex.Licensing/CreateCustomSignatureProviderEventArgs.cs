/*
 * Carries an algorithm name to event handlers, which may assign a signature provider for it.
 */
using App.Licensing;
using System;

namespace Torsavex.Licensing
{
	public class CreateCustomSignatureProviderEventArgs : EventArgs
	{
		private string algorithmName;

		private ISignatureProvider signatureProvider;

		public string AlgorithmName
		{
			get
			{
				return algorithmName;
			}
		}

		public ISignatureProvider SignatureProvider
		{
			get
			{
				return signatureProvider;
			}
			set
			{
				signatureProvider = value;
			}
		}

		/// <summary>
		/// The name must not be null. SignatureProvider stays null unless a handler sets it, so
		/// callers must handle the unset case.
		/// </summary>
		public CreateCustomSignatureProviderEventArgs(string algorithmName)
		{
			if (algorithmName == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(19356), 63309));
			}
			this.algorithmName = algorithmName;
		}
	}
}
