// Stand-in for Rewired.ReInput (input manager, absent here): the action table (read from the game's data), input behaviours, players, and the test setters SetButton/SetAxis (nothing is pressed unless a test presses it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
    public enum InputActionType
    {
        Axis,
        Button
    }

    public enum UpdateLoopType
    {
        Update,
        FixedUpdate,
        OnGUI
    }

    public enum InputActionEventType
    {
        ButtonPressed,
        ButtonJustPressed,
        ButtonJustReleased,
        ButtonDoublePressed
    }

    public class InputAction
    {
        public int id;
        public string name;
        public string descriptiveName;
        public InputActionType type;
        public bool userAssignable;
    }

    public class InputBehavior
    {
        public int id;
        public float mouseXYAxisSensitivity = 1f;

        public string ToXmlString()
        {
            return new XElement("InputBehavior",
                new XAttribute("id", id),
                new XAttribute("mouseXYAxisSensitivity", mouseXYAxisSensitivity)).ToString();
        }

        public bool ImportXmlString(string xml)
        {
            try
            {
                var root = XElement.Parse(xml);
                mouseXYAxisSensitivity = (float)root.Attribute("mouseXYAxisSensitivity");
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public static class ReInput
    {
        public static readonly MappingHelper mapping = new MappingHelper();
        public static readonly PlayerHelper players = new PlayerHelper();

        public static bool isReady
        {
            // Always true here, while Rewired reports false until its input manager has
            // initialized.
            get { return true; }
        }

        public static void SetButton(string action, bool pressed, int playerId = 0)
        {
            players.GetPlayer(playerId).SetButtonState(action, pressed);
        }

        public static void SetAxis(string action, float value, int playerId = 0)
        {
            players.GetPlayer(playerId).SetAxisState(action, value);
        }

        // Test setter: forget the players (their pressed buttons and input delegates), as a fresh start of the game.
        public static void Reset()
        {
            players.Clear();
        }

        public sealed class MappingHelper
        {
            private readonly List<InputAction> _actions = new List<InputAction>();
            private readonly InputBehavior _behavior = new InputBehavior();
            internal readonly List<string[]> DefaultBindings = new List<string[]>();

            // The input manager's data, the game's own: Data/settings/InputActions.txt, a line an action
            // (id, name, type, then its default controller and element, and "fixed" when not user assignable).
            public MappingHelper()
            {
                string file = Path.Combine(Application.dataPath, "settings", "InputActions.txt");
                foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                {
                    string[] f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (f.Length < 3 || f[0].StartsWith("#"))
                    {
                        continue;
                    }
                    var action = new InputAction
                    {
                        id = int.Parse(f[0]),
                        name = f[1],
                        descriptiveName = f[1],
                        type = Enum.Parse<InputActionType>(f[2]),
                        userAssignable = Array.IndexOf(f, "fixed") < 0
                    };
                    _actions.Add(action);
                    if (f.Length >= 5)
                    {
                        DefaultBindings.Add(f);
                    }
                }
            }

            public IList<InputAction> Actions
            {
                get { return _actions; }
            }

            public InputAction GetAction(string name)
            {
                return _actions.Find(a => a.name == name);
            }

            public InputAction GetAction(int id)
            {
                return _actions.Find(a => a.id == id);
            }

            public InputBehavior GetInputBehavior(int playerId, int behaviorId)
            {
                // Both arguments are ignored, and every player and behaviour id gets the same
                // shared instance.
                return _behavior;
            }
        }

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!_players.TryGetValue(playerId, out player))
                {
                    // Any id creates a player on first use, so an unknown id never gives null
                    // here.
                    player = new Player(playerId, "Player" + playerId);
                    _players[playerId] = player;
                }
                return player;
            }

            internal void Clear()
            {
                _players.Clear();
            }
        }
    }
}
