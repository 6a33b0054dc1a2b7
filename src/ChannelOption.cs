/*
 * Gives named channel states and two timeouts fixed, non-contiguous integer values.
 */
namespace App.Remoting
{
	internal enum ChannelOption
	{
		Disabled = 0,
		Enabled = 1,
		Pending = 2,
		Failed = 3,
		Closed = 4,
		Reset = 7,
		Aborted = 8,
		Expired = 10,
		ExtendedTimeout = 3678,
		ShortTimeout = 2200
	}
}
