/*
 * Forwards to string.IsNullOrEmpty, so null and zero-length strings both give true.
 */
namespace ClrUnity
{
	public static class StringUtils
	{
		public static bool IsNullOrEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}
}
