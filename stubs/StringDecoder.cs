// Stand-in for the decoder of the program's hidden strings, whose encoded table is not part of
// this source: it decodes nothing and returns an empty string.
namespace App.Remoting
{
	internal static class StringDecoder
	{
		internal static string DecodeString(int index, object table, int key, object context)
		{
			return string.Empty;
		}
	}
}
