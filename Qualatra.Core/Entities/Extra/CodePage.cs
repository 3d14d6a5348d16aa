/*
 * Pairs an integer code with a display label.
 */
namespace Qualatra.Core.Entities.Extra
{
	public class CodePage
	{
		public int Code { get; set; }
		public string Label { get; set; }
	}
}
