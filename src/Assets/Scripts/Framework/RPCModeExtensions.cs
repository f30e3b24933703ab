/*
 * Classifies uLink RPC modes by whether they are buffered, leave out the owner, or reach the
 * server.
 */
using uLink;

public static class RPCModeExtensions
{
	public static bool IsBuffered(this RPCMode mode)
	{
		return mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered
			|| mode == RPCMode.OthersExceptOwnerBuffered || mode == RPCMode.AllExceptOwnerBuffered;
	}

	public static bool ExcludesOwner(this RPCMode mode)
	{
		return mode == RPCMode.OthersExceptOwner || mode == RPCMode.AllExceptOwner
			|| mode == RPCMode.OthersExceptOwnerBuffered || mode == RPCMode.AllExceptOwnerBuffered;
	}

	public static bool IncludesServer(this RPCMode mode)
	{
		// Only Server and the four All variants reach the server; Others modes never do.
		return mode == RPCMode.Server || mode == RPCMode.All || mode == RPCMode.AllExceptOwner
			|| mode == RPCMode.AllBuffered || mode == RPCMode.AllExceptOwnerBuffered;
	}
}
