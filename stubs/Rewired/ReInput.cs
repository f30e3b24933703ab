// Stand-in for Rewired.ReInput (input manager, absent here): the action table, input behaviours, players, and the test setters SetButton/SetAxis (nothing is pressed unless a test presses it).
using System.Collections.Generic;
using System.Xml.Linq;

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
            private static readonly string[] ButtonNames =
            {
                "MoveForwards", "MoveBackwards", "StrafeLeft", "StrafeRight", "Jump", "Crouch", "Sprint",
                "PrimaryFire", "SecondaryFire", "Use", "Reload", "DropItem", "PickupAll", "Chat", "TextChat",
                "ChangePerspective", "Hotbar1", "Hotbar2", "Hotbar3", "Hotbar4", "Hotbar5", "Hotbar6", "Hotbar7",
                "Hotbar8", "EmoteMenu", "ConstructionMenu", "NextCategory", "NextSubcategory", "NextSize"
            };

            private static readonly string[] MoreButtonNames =
            {
                "Debug", "NextMaterial", "Salute", "Bird", "HandsUp", "Facepalm", "Surrender", "Airhump", "Point"
            };

            private readonly List<InputAction> _actions = new List<InputAction>();
            private readonly InputBehavior _behavior = new InputBehavior();

            public MappingHelper()
            {
                foreach (var name in ButtonNames)
                {
                    Add(name, InputActionType.Button);
                }
                Add("LookX", InputActionType.Axis);
                Add("LookY", InputActionType.Axis);
                Add("Scroll", InputActionType.Axis);
                foreach (var name in MoreButtonNames)
                {
                    Add(name, InputActionType.Button);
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
                return _behavior;
            }

            private void Add(string name, InputActionType type)
            {
                _actions.Add(new InputAction
                {
                    id = _actions.Count,
                    name = name,
                    descriptiveName = name,
                    type = type,
                    userAssignable = name != "Debug"
                });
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
