// Stand-in for Rewired.Player (one input player, absent here): button and axis state set by ReInput.SetButton/SetAxis, input event delegates, controllers and their maps; Keyboard.pressedKey is a test setter polled once.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Rewired
{
    public struct InputActionEventData
    {
        public int playerId;
        public int actionId;
        public string actionName;
        public InputActionEventType eventType;
        public UpdateLoopType updateLoop;
        internal Player player;

        public bool GetButton()
        {
            return player.GetButton(actionName);
        }

        public float GetAxis()
        {
            return player.GetAxis(actionName);
        }
    }

    public class Player
    {
        private const double DoublePressSeconds = 0.3;

        private struct Handler
        {
            public Action<InputActionEventData> Callback;
            public UpdateLoopType UpdateLoop;
            public InputActionEventType EventType;
            public string ActionName;
        }

        private readonly HashSet<string> _pressed = new HashSet<string>();
        private readonly HashSet<string> _justPressed = new HashSet<string>();
        private readonly HashSet<string> _justReleased = new HashSet<string>();
        private readonly Dictionary<string, double> _lastPressTime = new Dictionary<string, double>();
        private readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private readonly List<Handler> _handlers = new List<Handler>();
        private static readonly Stopwatch Clock = Stopwatch.StartNew();

        public readonly int id;
        public readonly string name;
        public bool isPlaying = true;
        public readonly ControllerHelper controllers;

        public Player(int playerId, string playerName)
        {
            id = playerId;
            name = playerName;
            controllers = new ControllerHelper();
        }

        public bool GetButton(string actionName)
        {
            return _pressed.Contains(actionName);
        }

        public bool GetButtonDown(string actionName)
        {
            // Reading consumes the flag: the first call after a press returns true and later calls
            // return false, and an unread press stays true across frames, unlike Rewired, which
            // reports it to every caller during the frame of the press only.
            return _justPressed.Remove(actionName);
        }

        public bool GetButtonUp(string actionName)
        {
            // Releases are consumed on reading in the same way.
            return _justReleased.Remove(actionName);
        }

        public float GetAxis(string actionName)
        {
            float value;
            return _axes.TryGetValue(actionName, out value) ? value : 0f;
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            _handlers.Add(new Handler { Callback = callback, UpdateLoop = updateLoop, EventType = eventType, ActionName = actionName });
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            _handlers.RemoveAll(h => h.Callback == callback && h.UpdateLoop == updateLoop && h.EventType == eventType && h.ActionName == actionName);
        }

        /// <summary>
        /// userAssignableMapsOnly is ignored; every keyboard and mouse map is returned.
        /// </summary>
        public PlayerSaveData GetSaveData(bool userAssignableMapsOnly)
        {
            return new PlayerSaveData
            {
                keyboardMapSaveData = controllers.maps.MapsOf(ControllerType.Keyboard).Select(m => new KeyboardMapSaveData(m)).ToArray(),
                mouseMapSaveData = controllers.maps.MapsOf(ControllerType.Mouse).Select(m => new MouseMapSaveData(m)).ToArray()
            };
        }

        internal void SetButtonState(string actionName, bool pressed)
        {
            if (pressed == _pressed.Contains(actionName))
            {
                return;
            }
            if (pressed)
            {
                _pressed.Add(actionName);
                _justPressed.Add(actionName);
                double now = Clock.Elapsed.TotalSeconds;
                double last;
                // The double-press window is fixed at 0.3 seconds here. Storing MinValue after a
                // double press makes a third quick press start over, so it does not count as
                // another double press.
                bool isDouble = _lastPressTime.TryGetValue(actionName, out last) && now - last <= DoublePressSeconds;
                _lastPressTime[actionName] = isDouble ? double.MinValue : now;
                Raise(actionName, InputActionEventType.ButtonJustPressed);
                if (isDouble)
                {
                    Raise(actionName, InputActionEventType.ButtonDoublePressed);
                }
            }
            else
            {
                _pressed.Remove(actionName);
                _justReleased.Add(actionName);
                Raise(actionName, InputActionEventType.ButtonJustReleased);
            }
        }

        internal void SetAxisState(string actionName, float value)
        {
            _axes[actionName] = value;
        }

        private void Raise(string actionName, InputActionEventType eventType)
        {
            var action = ReInput.mapping.GetAction(actionName);
            var data = new InputActionEventData
            {
                playerId = id,
                actionId = action != null ? action.id : -1,
                actionName = actionName,
                eventType = eventType,
                updateLoop = UpdateLoopType.Update,
                player = this
            };
            foreach (var handler in _handlers.ToArray())
            {
                if (handler.EventType == eventType && handler.ActionName == actionName)
                {
                    handler.Callback(data);
                }
            }
        }

        public sealed class ControllerHelper
        {
            public readonly Keyboard Keyboard = new Keyboard();
            public readonly Mouse Mouse = new Mouse();
            public readonly MapHelper maps = new MapHelper();

            public sealed class MapHelper
            {
                private readonly List<ControllerMap> _maps = new List<ControllerMap>();

                public MapHelper()
                {
                    LoadDefaultMaps(ControllerType.Keyboard);
                    LoadDefaultMaps(ControllerType.Mouse);
                }

                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    ClearMaps(controllerType, false);
                    _maps.Add(ControllerMap.CreateDefault(controllerType));
                }

                public void ClearMaps(ControllerType controllerType, bool userAssignableOnly)
                {
                    // userAssignableOnly is ignored, so all maps of the type are removed.
                    _maps.RemoveAll(m => m.controllerType == controllerType);
                }

                public void SetAllMapsEnabled(bool state)
                {
                    foreach (var map in _maps)
                    {
                        map.enabled = state;
                    }
                }

                /// <summary>
                /// controllerId is ignored, and the map is not tied to any controller.
                /// </summary>
                public int AddMapFromXml<T>(int controllerId, string xmlString) where T : ControllerMap, new()
                {
                    var map = new T();
                    if (!map.ImportXml(xmlString))
                    {
                        return -1;
                    }
                    _maps.Add(map);
                    return map.id;
                }

                public ActionElementMap GetFirstElementMapWithAction(string actionName, bool skipDisabledMaps)
                {
                    var action = ReInput.mapping.GetAction(actionName);
                    if (action == null)
                    {
                        return null;
                    }
                    foreach (var map in _maps)
                    {
                        if (skipDisabledMaps && !map.enabled)
                        {
                            continue;
                        }
                        var element = map.GetFirstElementMapWithAction(action.id);
                        if (element != null)
                        {
                            return element;
                        }
                    }
                    return null;
                }

                internal IEnumerable<ControllerMap> MapsOf(ControllerType controllerType)
                {
                    return _maps.Where(m => m.controllerType == controllerType);
                }
            }
        }
    }

    public sealed class Keyboard
    {
        public UnityEngine.KeyCode pressedKey;

        public ControllerPollingInfo PollForFirstKey()
        {
            var key = pressedKey;
            pressedKey = UnityEngine.KeyCode.None;
            return new ControllerPollingInfo { success = key != UnityEngine.KeyCode.None, controllerType = ControllerType.Keyboard, elementIdentifierId = (int)key, elementIdentifierName = key.ToString(), keyboardKey = key };
        }
    }

    public sealed class Mouse
    {
        public ControllerPollingInfo PollForFirstButton()
        {
            // Always reports no button (success is false), unlike Rewired, which polls the mouse.
            return default(ControllerPollingInfo);
        }
    }

    public class ControllerMapSaveData
    {
        public readonly ControllerMap map;

        public ControllerMapSaveData(ControllerMap controllerMap)
        {
            map = controllerMap;
        }

        public T GetMap<T>() where T : ControllerMap
        {
            return map as T;
        }
    }

    public sealed class KeyboardMapSaveData : ControllerMapSaveData
    {
        public KeyboardMapSaveData(ControllerMap controllerMap) : base(controllerMap)
        {
        }

        public KeyboardMap keyboardMap
        {
            get { return map as KeyboardMap; }
        }
    }

    public sealed class MouseMapSaveData : ControllerMapSaveData
    {
        public MouseMapSaveData(ControllerMap controllerMap) : base(controllerMap)
        {
        }

        public MouseMap mouseMap
        {
            get { return map as MouseMap; }
        }
    }

    public sealed class PlayerSaveData
    {
        public KeyboardMapSaveData[] keyboardMapSaveData;
        public MouseMapSaveData[] mouseMapSaveData;
    }
}
