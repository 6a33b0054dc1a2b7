/*
 * Lists connection roles with default numbering, from None = 0 to Both = 3.
 */
namespace App.Remoting
{
	internal enum ConnectionRole
	{
		None,
		Client,
		Server,
		Both
	}
}
