/*
 * Holds two strings: a file's full path and its bare name.
 */
namespace Qualatra.Core.Entities.Extra
{
	public class ConfigItem
	{
		public string FileNamePath { get; set; }
		public string FileName { get; set; }
	}
}
