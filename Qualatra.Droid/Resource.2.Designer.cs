#pragma warning disable 1591

namespace Qualatra.Droid
{
	public partial class Resource
	{
		
		public partial class Style
		{
			
			// aapt resource value: 0x7f0f0000
			public const int MainTheme = 2131689472;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
