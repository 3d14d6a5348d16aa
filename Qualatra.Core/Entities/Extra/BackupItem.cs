/*
 * Holds a backup file's path, name, and its size and creation date as text.
 */
namespace Qualatra.Core.Entities.Extra
{
	public class BackupItem
	{
		public string FilenamePath { get; set; }
		public string Filename { get; set; }
		public string FileSize { get; set; }
		public string CreatedDate { get; set; }
	}
}
