/*
 * Steam server list entry: Steam ID, update from gameserveritem_t details, name, map, players,
 * ping, version, plus settable listing flags and wipe counters.
 */
using Steamworks;

public interface IServerListEntry
{
	CSteamID GetSteamID();

	void UpdateInfo(gameserveritem_t details);

	int GetServerVersion();

	string GetConnectionAddressString();

	bool IsValid();

	string GetServerName();

	int GetPlayers();

	string GetMap();

	int GetPing();

	int GetMaxPlayers();

	/// <summary>
	/// Nullable, so an entry can report no network info.
	/// </summary>
	servernetadr_t? GetNetworkInfo();

	bool Official { get; set; }

	bool Favourite { get; set; }

	bool Active { get; set; }

	bool Updated { get; set; }

	int LastWipe { get; set; }

	int NextWipe { get; set; }

	int ReportedPlayers { get; set; }

	bool Featured { get; set; }
}
