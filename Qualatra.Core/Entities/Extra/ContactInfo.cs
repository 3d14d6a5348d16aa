/*
 * Carries a name and email, read and written as the JSON keys "name" and "email".
 */
using Newtonsoft.Json;

namespace Qualatra.Core.Entities.Extra
{
	public class ContactInfo
	{
		[JsonProperty("name")]
		public string FullName { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }
	}
}
