/*
 * Holds the settings TorsavexService reads on each request: the URL parts, the store key, retry
 * and encryption switches, and the license used to build a cipher.
 */
using App.Licensing;

namespace Torsavex.Licensing
{
	public class TorsavexServiceConfiguration
	{
		private string serviceUrl;

		private string apiKey;

		private string namespaceName;

		private string apiVersion;

		private int retryCount;

		private bool enableEncryption;

		private ILicense license;

		public string ServiceUrl
		{
			get
			{
				return serviceUrl;
			}
			set
			{
				serviceUrl = value;
			}
		}

		public string ApiKey
		{
			get
			{
				return apiKey;
			}
			set
			{
				apiKey = value;
			}
		}

		public string Namespace
		{
			get
			{
				return namespaceName;
			}
			set
			{
				namespaceName = value;
			}
		}

		public string ApiVersion
		{
			get
			{
				return apiVersion;
			}
			set
			{
				apiVersion = value;
			}
		}

		public int RetryCount
		{
			get
			{
				return retryCount;
			}
			set
			{
				retryCount = value;
			}
		}

		public bool EnableEncryption
		{
			get
			{
				return enableEncryption;
			}
			set
			{
				enableEncryption = value;
			}
		}

		public ILicense License
		{
			get
			{
				return license;
			}
			set
			{
				license = value;
			}
		}

		/// <summary>
		/// RetryCount 3 gives SendRequest up to four attempts. ServiceUrl has no default and must
		/// be set before any request. EnableEncryption starts false and License starts null, so
		/// bodies go unencrypted until both are set and the request headers carry a loadable
		/// license.
		/// </summary>
		public TorsavexServiceConfiguration()
		{
			ApiVersion = StringDecryptor.Decrypt(ResourceStrings.GetString(19422), 59533);
			Namespace = StringDecryptor.Decrypt(ResourceStrings.GetString(19417), 57831);
			RetryCount = 3;
		}
	}
}
