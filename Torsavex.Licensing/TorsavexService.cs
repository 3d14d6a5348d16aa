/*
 * Sends JSON requests to a configured service and retries on timeouts and connection failures.
 * When encryption is enabled and a cipher can be built, it also encrypts bodies and decrypts
 * replies. SendRequest builds a RequestState for each attempt, CreateWebRequest writes the body,
 * and ReadResponse turns the reply into text before it is parsed. GetCachedLicense first consults
 * a local store and falls back to a request only when the store yields nothing.
 */
using App.Licensing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Torsavex.Licensing
{
	public abstract class TorsavexService
	{
		private TorsavexServiceConfiguration configuration;

		public TorsavexServiceConfiguration Configuration
		{
			get
			{
				return configuration;
			}
		}

		protected TorsavexService(TorsavexServiceConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(19745), 61544));
			}
			this.configuration = configuration;
		}

		/// <summary>
		/// With RetryCount 3, the first three timeouts or connect failures each decrement the
		/// counter and loop again, and the fourth stops when the counter reaches zero, so there are
		/// at most four attempts. Any other WebException status, including HTTP error replies that
		/// GetResponse raises as WebException, ends the loop at once. So does any other exception,
		/// such as a reply that is not a JSON object.
		/// </summary>
		internal JsonNode SendRequest(string httpMethod, string resource, string body, IDictionary<string, string> headers = null)
		{
			HttpWebResponse httpWebResponse = null;
			ValidateServiceUrl();
			Exception ex = null;
			int retryCount = Configuration.RetryCount;
			while (true)
			{
				try
				{
					// A fresh state is created on every attempt, so the cipher and the parsed
					// license header are rebuilt for each try.
					RequestState requestState = new RequestState(resource, httpMethod, headers);
					HttpWebRequest httpWebRequest = CreateWebRequest(requestState, body);
					httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
					if (httpWebResponse.StatusCode == HttpStatusCode.OK)
					{
						ObjectNode obj = (ObjectNode)JsonNode.Parse(ReadResponse(requestState, httpWebResponse));
						JsonNode result = obj;
						return result;
					}
					break;
				}
				catch (WebException ex2)
				{
					ex = ex2;
					if (ex2.Status != WebExceptionStatus.Timeout && ex2.Status != WebExceptionStatus.ConnectFailure)
					{
						break;
					}
					if (retryCount-- <= 0)
					{
						break;
					}
				}
				catch (Exception ex3)
				{
					ex = ex3;
					break;
				}
			}
			throw ex;
		}

		/// <summary>
		/// The store is checked with a five-hour span first. On a miss, a request built from the
		/// configuration is sent, and the same decoded string serves both as the resource name and
		/// as the reply field that holds the license. The fetched value is stored before it is
		/// returned.
		/// </summary>
		internal string GetCachedLicense()
		{
			LicenseStore store = CreateLicenseStore();
			string license;
			if (store.TryLoadPayload(TimeSpan.FromHours(5.0), out license))
			{
				return license;
			}
			ObjectNode request = LicenseData.CreateLicense(Configuration);
			license = (string)((ObjectNode)SendRequest(StringDecryptor.Decrypt(ResourceStrings.GetString(19737), 57366), StringDecryptor.Decrypt(ResourceStrings.GetString(19690), 58972), request.ToString()))[StringDecryptor.Decrypt(ResourceStrings.GetString(19690), 58972)];
			store.StoreKey(license);
			return license;
		}

		/// <summary>
		/// The URL is built from ServiceUrl, Namespace, ApiVersion and the resource, and then
		/// caller headers are copied onto the request. ContentLength must be set before the request
		/// stream is opened. The request itself is only sent when the caller calls GetResponse.
		/// </summary>
		internal HttpWebRequest CreateWebRequest(RequestState webServiceParameters, string body)
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(BuildUri(webServiceParameters.RequestUrl));
			httpWebRequest.ContentType = StringDecryptor.Decrypt(ResourceStrings.GetString(19706), 57395);
			httpWebRequest.Method = webServiceParameters.HttpMethod;
			IEnumerator<KeyValuePair<string, string>> enumerator = webServiceParameters.Headers.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<string, string> current = enumerator.Current;
					httpWebRequest.Headers.Add(current.Key, current.Value);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			// When a cipher is available, the encrypted body is wrapped in a single-field JSON
			// object, and a header names the algorithm. Without a cipher, the body is sent as
			// plain text even when encryption is enabled.
			if (Configuration.EnableEncryption)
			{
				LicenseCipher val = GetCipher(webServiceParameters);
				if (val != null)
				{
					body = val.Encrypt(body);
					body = new ObjectNode
					{
						new JsonPair(StringDecryptor.Decrypt(ResourceStrings.GetString(19627), 63151), body)
					}.ToString();
					httpWebRequest.Headers.Add(StringDecryptor.Decrypt(ResourceStrings.GetString(19644), 59049), val.CipherAlgorithm);
				}
			}
			byte[] bytes = global::System.Text.Encoding.UTF8.GetBytes(body);
			httpWebRequest.ContentLength = bytes.Length;
			Stream requestStream = httpWebRequest.GetRequestStream();
			try
			{
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Flush();
			}
			finally
			{
				if (requestStream != null)
				{
					((IDisposable)requestStream).Dispose();
				}
			}
			return httpWebRequest;
		}

		/// <summary>
		/// Stops a request before any network work when no service URL is set.
		/// </summary>
		internal void ValidateServiceUrl()
		{
			if (string.IsNullOrEmpty(Configuration.ServiceUrl))
			{
				throw new InvalidOperationException(StringDecryptor.Decrypt(ResourceStrings.GetString(19580), 59508));
			}
		}

		/// <summary>
		/// ApiKey, or a decoded fallback when it is null, serves as both the store argument and its
		/// passphrase, so changing ApiKey changes which cached value can be read.
		/// </summary>
		private LicenseStore CreateLicenseStore()
		{
			string apiKey = Configuration.ApiKey ?? StringDecryptor.Decrypt(ResourceStrings.GetString(19466), 58353);
			return new LicenseStore(apiKey)
			{
				Passphrase = apiKey
			};
		}

		/// <summary>
		/// The reply is decrypted only when encryption is enabled and this request had a cipher. If
		/// the expected field is missing, the raw text is returned unchanged.
		/// </summary>
		private string ReadResponse(RequestState webServiceParameters, HttpWebResponse response)
		{
			using (StreamReader streamReader = new StreamReader(response.GetResponseStream()))
			{
				string text = streamReader.ReadToEnd();
				string result = text;
				if (Configuration.EnableEncryption && webServiceParameters.Cipher != null)
				{
					string encrypted = (string)(JsonNode.Parse(result) as ObjectNode)[StringDecryptor.Decrypt(ResourceStrings.GetString(19461), 62323)];
					if (encrypted != null)
					{
						result = webServiceParameters.Cipher.Decrypt(encrypted);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Builds the cipher lazily and caches it on the request state. This requires both a
		/// license parsed from the request headers and Configuration.License; otherwise the result
		/// is null.
		/// </summary>
		private LicenseCipher GetCipher(RequestState webServiceParameters)
		{
			LicenseCipher obj = webServiceParameters.Cipher;
			if (obj == null && webServiceParameters.LicenseReader != null && Configuration.License != null)
			{
				webServiceParameters.Cipher = new EncryptedLicenseKey(webServiceParameters.LicenseReader, Configuration.License);
			}
			return webServiceParameters.Cipher;
		}

		private Uri BuildUri(string methodName)
		{
			TorsavexServiceConfiguration configuration = Configuration;
			string[] array = new string[3]
			{
				configuration.Namespace,
				configuration.ApiVersion,
				methodName
			};
			return UtilityHelpers.CombineUri(new Uri(configuration.ServiceUrl), array);
		}

		/// <summary>
		/// Holds one attempt's resource, method, headers and lazily built cipher.
		/// </summary>
		internal sealed class RequestState
		{
			private LicenseData license;

			private string requestUrl;

			private string httpMethod;

			private IDictionary<string, string> headers;

			private LicenseCipher cipher;

			public string RequestUrl
			{
				get
				{
					return requestUrl;
				}
				set
				{
					requestUrl = value;
				}
			}

			public string HttpMethod
			{
				get
				{
					return httpMethod;
				}
				set
				{
					httpMethod = value;
				}
			}

			public IDictionary<string, string> Headers
			{
				get
				{
					return headers;
				}
				set
				{
					headers = value;
				}
			}

			/// <summary>
			/// Parses the license from a request header on first success and caches it. If the
			/// header is missing or fails to load, the result stays null and is attempted again on
			/// the next access.
			/// </summary>
			public LicenseData LicenseReader
			{
				get
				{
					if (license == null)
					{
						string value;
						if (Headers.TryGetValue(StringDecryptor.Decrypt(ResourceStrings.GetString(19478), 59538), out value))
						{
							LicenseData data;
							if (LicenseData.TryLoad(value, out data))
							{
								license = data;
							}
						}
					}
					return license;
				}
			}

			public LicenseCipher Cipher
			{
				get
				{
					return cipher;
				}
				set
				{
					cipher = value;
				}
			}

			public RequestState(string requestUrl, string httpMethod, IDictionary<string, string> headers)
			{
				RequestUrl = requestUrl;
				HttpMethod = httpMethod;
				// A null dictionary becomes empty so that header enumeration and TryGetValue never
				// see null.
				Headers = headers ?? new Dictionary<string, string>();
			}
		}
	}
}
