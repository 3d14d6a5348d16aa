/*
 * Newtonsoft.Json mapping for an integer ResKey paired with a text Lib.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
	public class StatutVisiteJson
	{
		[JsonProperty("ResKey")]
		public int ResKey { get; set; }

		[JsonProperty("Lib")]
		public string Lib { get; set; }
	}
}
