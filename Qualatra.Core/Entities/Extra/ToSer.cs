/*
 * Extends ContactInfo with device, index and description strings, which Newtonsoft.Json writes
 * under lowercase property names.
 */
using System;
using Newtonsoft.Json;

namespace Qualatra.Core.Entities.Extra
{
	public class ToSer : ContactInfo
    {
		[JsonProperty("device")]
		public string Device { get; set; }
		[JsonProperty("index")]
		public string Index { get; set; }
		[JsonProperty("description")]
		public string Description { get; set; }
	}
}
