// Stand-in for Rewired controller maps (KeyboardMap/MouseMap, ActionElementMap, ElementAssignment; absent here): bindings held in memory (the defaults from the game's data), with an XML round trip.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    public enum ControllerElementType
    {
        Axis,
        Button
    }

    public enum AxisRange
    {
        Full,
        Positive,
        Negative
    }

    public enum Pole
    {
        Positive,
        Negative
    }

    [Flags]
    public enum ModifierKeyFlags
    {
        None = 0,
        Control = 1,
        Alt = 2,
        Shift = 4,
        Command = 8
    }

    public struct ControllerPollingInfo
    {
        public bool success;
        public ControllerType controllerType;
        public int elementIdentifierId;
        public string elementIdentifierName;
        public KeyCode keyboardKey;
    }

    public struct ElementAssignment
    {
        public ControllerType type;
        public ControllerElementType elementType;
        public int elementIdentifierId;
        public AxisRange axisRange;
        public KeyCode keyboardKey;
        public ModifierKeyFlags modifierKeyFlags;
        public int actionId;
        public Pole axisContribution;
        public bool invert;
        public int elementMapId;

        public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert)
            : this(type, elementType, elementIdentifierId, axisRange, keyboardKey, modifierKeyFlags, actionId, axisContribution, invert, -1)
        {
        }

        public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId, AxisRange axisRange, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution, bool invert, int elementMapId)
        {
            this.type = type;
            this.elementType = elementType;
            this.elementIdentifierId = elementIdentifierId;
            this.axisRange = axisRange;
            this.keyboardKey = keyboardKey;
            this.modifierKeyFlags = modifierKeyFlags;
            this.actionId = actionId;
            this.axisContribution = axisContribution;
            this.invert = invert;
            this.elementMapId = elementMapId;
        }
    }

    public class ActionElementMap
    {
        private static int _nextId = 100;

        public int id = _nextId++;
        public int actionId;
        public ControllerElementType elementType;
        public int elementIdentifierId;
        public string elementIdentifierName;
        public KeyCode keyCode;
        public AxisRange axisRange;
        public Pole axisContribution;
        public ModifierKeyFlags modifierKeyFlags;
        public bool invert;
        public bool enabled = true;

        internal static void ReserveId(int usedId)
        {
            _nextId = Math.Max(_nextId, usedId + 1);
        }
    }

    public abstract class ControllerMap
    {
        private static int _nextId;
        private readonly List<ActionElementMap> _elements = new List<ActionElementMap>();

        public int id = _nextId++;
        public int categoryId;
        public int layoutId;
        public bool enabled = true;

        public abstract ControllerType controllerType { get; }

        public IEnumerable<ActionElementMap> AllMaps
        {
            get { return _elements; }
        }

        public ActionElementMap GetFirstElementMapWithAction(int actionId)
        {
            return _elements.Find(e => e.actionId == actionId);
        }

        public bool DeleteElementMap(int elementMapId)
        {
            return _elements.RemoveAll(e => e.id == elementMapId) > 0;
        }

        public bool ReplaceOrCreateElementMap(ElementAssignment assignment)
        {
            var element = _elements.Find(e => e.id == assignment.elementMapId);
            if (element == null)
            {
                element = new ActionElementMap();
                _elements.Add(element);
            }
            element.actionId = assignment.actionId;
            element.elementType = assignment.elementType;
            element.elementIdentifierId = assignment.elementIdentifierId;
            element.keyCode = assignment.keyboardKey;
            element.elementIdentifierName = ElementName(assignment.elementIdentifierId, assignment.keyboardKey);
            element.axisRange = assignment.axisRange;
            element.axisContribution = assignment.axisContribution;
            element.modifierKeyFlags = assignment.modifierKeyFlags;
            element.invert = assignment.invert;
            return true;
        }

        /// <summary>
        /// Writes an attribute-only layout of this stub's own, which differs from the XML that
        /// Rewired writes; only ImportXml here reads it back, and that does not restore the map's
        /// own saved id.
        /// </summary>
        public string ToXmlString()
        {
            var root = new XElement("ControllerMap",
                new XAttribute("controllerType", controllerType),
                new XAttribute("id", id),
                new XAttribute("categoryId", categoryId),
                new XAttribute("layoutId", layoutId));
            foreach (var e in _elements)
            {
                root.Add(new XElement("ActionElementMap",
                    new XAttribute("id", e.id),
                    new XAttribute("actionId", e.actionId),
                    new XAttribute("elementType", e.elementType),
                    new XAttribute("elementIdentifierId", e.elementIdentifierId),
                    new XAttribute("elementIdentifierName", e.elementIdentifierName ?? string.Empty),
                    new XAttribute("keyCode", e.keyCode),
                    new XAttribute("axisRange", e.axisRange),
                    new XAttribute("axisContribution", e.axisContribution),
                    new XAttribute("modifierKeyFlags", e.modifierKeyFlags),
                    new XAttribute("invert", e.invert)));
            }
            return root.ToString();
        }

        internal bool ImportXml(string xml)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xml);
            }
            catch (Exception)
            {
                return false;
            }
            if ((string)root.Attribute("controllerType") != controllerType.ToString())
            {
                return false;
            }
            categoryId = (int?)root.Attribute("categoryId") ?? 0;
            layoutId = (int?)root.Attribute("layoutId") ?? 0;
            foreach (var x in root.Elements("ActionElementMap"))
            {
                var e = new ActionElementMap
                {
                    id = (int)x.Attribute("id"),
                    actionId = (int)x.Attribute("actionId"),
                    elementType = Enum.Parse<ControllerElementType>((string)x.Attribute("elementType")),
                    elementIdentifierId = (int)x.Attribute("elementIdentifierId"),
                    elementIdentifierName = (string)x.Attribute("elementIdentifierName"),
                    keyCode = Enum.Parse<KeyCode>((string)x.Attribute("keyCode")),
                    axisRange = Enum.Parse<AxisRange>((string)x.Attribute("axisRange")),
                    axisContribution = Enum.Parse<Pole>((string)x.Attribute("axisContribution")),
                    modifierKeyFlags = Enum.Parse<ModifierKeyFlags>((string)x.Attribute("modifierKeyFlags")),
                    invert = (bool)x.Attribute("invert")
                };
                // Moves the shared element id counter past each imported id, so elements created
                // later cannot reuse it.
                ActionElementMap.ReserveId(e.id);
                _elements.Add(e);
            }
            return true;
        }

        protected abstract string ElementName(int elementIdentifierId, KeyCode key);

        // The default map of a controller: the game's default bindings of that controller (ReInput.mapping's data).
        internal static ControllerMap CreateDefault(ControllerType controllerType)
        {
            // Any type other than Mouse gets a keyboard map here, Joystick and Custom included,
            // and the bindings come from the text file read by ReInput.mapping, not from Rewired's
            // input manager data.
            ControllerMap map = controllerType == ControllerType.Mouse ? new MouseMap() : (ControllerMap)new KeyboardMap();
            foreach (string[] f in ReInput.mapping.DefaultBindings)
            {
                if (f[3] != map.controllerType.ToString())
                {
                    continue;
                }
                KeyCode key = map is KeyboardMap ? Enum.Parse<KeyCode>(f[4]) : KeyCode.None;
                int elementIdentifierId = map is KeyboardMap ? (int)key : int.Parse(f[4]);
                map._elements.Add(new ActionElementMap
                {
                    actionId = int.Parse(f[0]),
                    elementType = f[2] == "Axis" ? ControllerElementType.Axis : ControllerElementType.Button,
                    elementIdentifierId = elementIdentifierId,
                    elementIdentifierName = map.ElementName(elementIdentifierId, key),
                    keyCode = key
                });
            }
            return map;
        }
    }

    public sealed class KeyboardMap : ControllerMap
    {
        public override ControllerType controllerType
        {
            get { return ControllerType.Keyboard; }
        }

        protected override string ElementName(int elementIdentifierId, KeyCode key)
        {
            return key.ToString();
        }
    }

    public sealed class MouseMap : ControllerMap
    {
        private static readonly string[] Names = { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel", "Left Mouse Button", "Right Mouse Button", "Mouse Button 3", "Mouse Button 4", "Mouse Button 5" };

        public override ControllerType controllerType
        {
            get { return ControllerType.Mouse; }
        }

        protected override string ElementName(int elementIdentifierId, KeyCode key)
        {
            return elementIdentifierId >= 0 && elementIdentifierId < Names.Length ? Names[elementIdentifierId] : "Mouse " + elementIdentifierId;
        }
    }
}
