namespace norvatec.Mobile.Droid
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int ic_stat_name = 0x7f020000;
		}
	}
}
