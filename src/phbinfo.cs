/*
 * Plain data holder with a sort number, name and result string.
 */
namespace evroLio
{
	public class phbinfo
	{
		public int vSort = 0;

		public string pbName = "";

		public string vResult = "";
	}
}
