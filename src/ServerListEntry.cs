/*
 * UI row for one server. SetGame stores the entry and fills the name, players as "players/max",
 * the map and the ping, showing "-" when the entry is not valid. Connect splits the stored address
 * into host and port for GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerListEntry : MonoBehaviour
{
    public IServerListEntry Game;

    public Text ServerName;
    public Text Players;
    public Text Map;
    public Text Ping;

    public void SetGame(IServerListEntry game)
    {
        Game = game;
        ServerName.text = game.GetServerName();
        Players.text = string.Format("{0}/{1}", game.GetPlayers(), game.GetMaxPlayers());
        Map.text = game.GetMap();
        Ping.text = game.IsValid() ? game.GetPing().ToString() : "-";
    }

    public void Connect()
    {
        // Expects "host:port". Without a ':', address[1] throws, and a non-numeric port makes
        // int.Parse throw.
        string[] address = Game.GetConnectionAddressString().Split(':');
        Singleton<GameManager>.Instance.Connect(address[0], int.Parse(address[1]));
    }
}
