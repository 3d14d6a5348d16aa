/*
 * Holds date and time details for one moment as read from JSON: the current time, UTC offset,
 * daylight-saving flag, weekday, zone name, file time and ordinal date. The "$id" key maps to Id,
 * and serviceResponse stays untyped.
 */
using System;
using Newtonsoft.Json;

namespace Qualatra.Core.Entities.Extra
{
	public class DateTimeInfos
	{
		[JsonProperty("$id")]
		public string Id { get; set; }
		public DateTime currentDateTime { get; set; }
		public string utcOffset { get; set; }
		public bool isDayLightSavingsTime { get; set; }
		public string dayOfTheWeek { get; set; }
		public string timeZoneName { get; set; }
		public long currentFileTime { get; set; }
		public string ordinalDate { get; set; }
		public object serviceResponse { get; set; }
	}
}
