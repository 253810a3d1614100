using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using LanvoRix;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What a player does, one command a line: tap a button, touch or drag on the island, type,
    /// let time pass, look at the screen, press back, send the app away and back, quit.
    /// </summary>
    public static class Commands
    {
        public const string Help =
            "tap View.Method [arg | #n] | touch u v | drag u v | type View.field text | wait seconds | look | back | pause | resume | quit";

        /// <summary>Runs one command line (after its frame) and returns what it shows.</summary>
        public static string Execute(string line)
        {
            string[] words = line.Trim().Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#", StringComparison.Ordinal))
            {
                return string.Empty;
            }
            try
            {
                switch (words[0])
                {
                    case "tap":
                        return Tap(Arg(words, 1), words.Length > 2 ? words[2] : null);
                    case "touch":
                        return Touch(Cell(words), false);
                    case "drag":
                        return Touch(Cell(words), true);
                    case "type":
                        return Type(Arg(words, 1), words.Length > 2 ? words[2] : string.Empty);
                    case "wait":
                        Engine.Run(float.Parse(Arg(words, 1), CultureInfo.InvariantCulture));
                        return string.Empty;
                    case "look":
                        return Look();
                    case "back":
                        Input.SetFrameState(Input.mousePosition, false, KeyCode.Escape);
                        Engine.Frame();
                        return string.Empty;
                    case "pause":
                        Engine.Pause(true);
                        return string.Empty;
                    case "resume":
                        Engine.Pause(false);
                        Engine.Frame();
                        return string.Empty;
                    case "quit":
                        Engine.Quit();
                        return string.Empty;
                    default:
                        return "unknown command; commands: " + Help;
                }
            }
            catch (Refusal e)
            {
                return e.Message;
            }
            catch (TargetInvocationException e)
            {
                // As in the player: an exception in a handler is logged (and the game's crash
                // reporter hears of it).
                Debug.LogException(e.InnerException ?? e);
                return Failure(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                return Failure(e);
            }
        }

        /// <summary>"Type: message at method in file:line" for the first frame that has a line.</summary>
        public static string Failure(Exception e)
        {
            return "error: " + e.GetType().Name + ": " + e.Message + Where(e.StackTrace);
        }

        /// <summary>The first frame of a stack trace that names a file and line, as " at ...".</summary>
        public static string Where(string stackTrace)
        {
            foreach (string frame in (stackTrace ?? string.Empty).Split('\n'))
            {
                int at = frame.IndexOf(" in ", StringComparison.Ordinal);
                if (at >= 0)
                {
                    string file = frame.Substring(at + 4).Trim();
                    int cut = Math.Max(file.IndexOf("/src/", StringComparison.Ordinal), file.IndexOf("/stubs/", StringComparison.Ordinal));
                    return " at " + frame.Substring(0, at).Trim().Replace("at ", string.Empty) + " (" + (cut >= 0 ? file.Substring(cut + 1) : file) + ")";
                }
            }
            return string.Empty;
        }

        private static string Arg(string[] words, int index)
        {
            if (words.Length <= index)
            {
                throw new Refusal("missing argument; commands: " + Help);
            }
            return words[index];
        }

        private static GridIndex Cell(string[] words)
        {
            string[] numbers = (Arg(words, 1) + " " + (words.Length > 2 ? words[2] : string.Empty)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (numbers.Length != 2)
            {
                throw new Refusal("give a cell: u v");
            }
            return new GridIndex(int.Parse(numbers[0], CultureInfo.InvariantCulture), int.Parse(numbers[1], CultureInfo.InvariantCulture));
        }

        /// <summary>The active component of that class (by simple name, or a base class's name).</summary>
        public static MonoBehaviour FindActive(string typeName)
        {
            MonoBehaviour derived = null;
            foreach (GameObject go in Engine.AllObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
                {
                    if (behaviour.GetType().Name == typeName)
                    {
                        return behaviour;
                    }
                    for (Type t = behaviour.GetType().BaseType; derived == null && t != null; t = t.BaseType)
                    {
                        if (t.Name == typeName)
                        {
                            derived = behaviour;
                        }
                    }
                }
            }
            return derived;
        }

        private static MonoBehaviour Target(string name, out string member)
        {
            int dot = name.LastIndexOf('.');
            if (dot <= 0)
            {
                throw new Refusal("name it View.Member, e.g. HUDView.OnSettingsClicked");
            }
            member = name.Substring(dot + 1);
            MonoBehaviour target = FindActive(name.Substring(0, dot));
            if (target == null)
            {
                throw new Refusal("nothing on screen is a " + name.Substring(0, dot));
            }
            return target;
        }

        /// <summary>
        /// Runs the handler the tapped button is wired to, on the active object holding the view;
        /// a wired button must be shown and enabled. A GameObject argument is the view's child of
        /// that name (the buttons that pass themselves, such as the language items).
        /// </summary>
        private static string Tap(string name, string arg)
        {
            string methodName;
            MonoBehaviour target = Target(name, out methodName);
            if (arg != null && arg.StartsWith("#", StringComparison.Ordinal))
            {
                // The nth of the list's items that have this handler, as look numbers them.
                List<ClickTarget> items = new List<ClickTarget>();
                Shown(new StringBuilder(), new List<string>(), items);
                items.RemoveAll(click => click == null || click.Handler != name);
                int n;
                if (!int.TryParse(arg.Substring(1), out n) || n < 1 || n > items.Count)
                {
                    throw new Refusal("there are " + items.Count + " of " + name + " on screen");
                }
                target = items[n - 1].target;
                arg = null;
            }
            List<ClickTarget> wired = new List<ClickTarget>();
            foreach (GameObject go in Engine.AllObjects)
            {
                wired.AddRange(Array.FindAll(go.GetComponents<ClickTarget>(), click => click.target == target && click.method == methodName));
            }
            ClickTarget pressed = wired.Find(Pressable);
            if (wired.Count > 0 && pressed == null)
            {
                return "the button for " + name + " is not shown or is disabled; nothing happens";
            }
            // The pressed button's own click listeners (its click sound) hear the tap too.
            Clickable clickable = pressed != null ? pressed.GetComponent<Clickable>() : null;
            if (clickable != null)
            {
                clickable.OnClick(clickable.gameObject);
            }
            MethodInfo method = null;
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1))
                {
                    method = m;
                }
            }
            if (method == null)
            {
                return target.GetType().Name + " has no handler " + methodName + (arg == null ? "()" : "(arg)");
            }
            object[] args = arg == null ? null : new[] { Convert(arg, method.GetParameters()[0].ParameterType, target) };
            method.Invoke(target, args);
            Engine.Frame();
            return string.Empty;
        }

        /// <summary>
        /// Shown and enabled, and not under an open popup: a popup's overlay covers the buttons of
        /// every other view.
        /// </summary>
        private static bool Pressable(ClickTarget click)
        {
            if (!click.Pressable)
            {
                return false;
            }
            FiniteStateMachine fsm = FindActive("FiniteStateMachine") as FiniteStateMachine;
            GUIView view = click.GetComponentInParent<GUIView>();
            return fsm == null || view == null || !(fsm.CurrentState is PopupBaseState) || view == fsm.CurrentState.View;
        }

        private static object Convert(string text, Type type, MonoBehaviour target)
        {
            if (type == typeof(GameObject))
            {
                foreach (Transform t in target.GetComponentsInChildren<Transform>())
                {
                    if (t.name == text)
                    {
                        return t.gameObject;
                    }
                }
                throw new Refusal(target.GetType().Name + " shows nothing named " + text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string Type(string name, string text)
        {
            string fieldName;
            MonoBehaviour target = Target(name, out fieldName);
            UIInput input = SceneKit.FindField(target.GetType(), fieldName)?.GetValue(target) as UIInput;
            if (input == null)
            {
                return target.GetType().Name + " has no input field " + fieldName;
            }
            if (!input.gameObject.activeInHierarchy)
            {
                return "the field " + name + " is not shown";
            }
            input.value = text;
            // The scene wires each input's change to its view's OnInputChanged.
            target.gameObject.SendMessage("OnInputChanged", null, SendMessageOptions.DontRequireReceiver);
            Engine.Frame();
            return string.Empty;
        }

        /// <summary>
        /// A tap on cell (u, v) of the island, or a drag there from what is being placed (from the
        /// last road piece laid, while roads are laid; from the middle of the screen, panning the
        /// island, while nothing is placed): the
        /// finger goes down and up through the engine's input at the cell's place on screen (by
        /// the island camera), and NGUI, finding no widget there, passes OnPress to its
        /// fall-through object, the game's InputManager.
        /// </summary>
        private static string Touch(GridIndex cell, bool drag)
        {
            IsometricIsland island = FindActive("IsometricIsland") as IsometricIsland;
            if (island == null)
            {
                return "there is no island on screen";
            }
            Vector3 to = ScreenPoint(island, cell);
            Vector3 from = to;
            if (drag)
            {
                // From what is placed; with nothing placed, from the middle of the screen, so the
                // island pans with the finger.
                GridTile tile = island.builder.currentTile;
                from = tile != null ? ScreenPoint(island, tile.index) : island.builder.isBuildingRoad ? to : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            }
            Press(from, true);
            Engine.Frame();
            const int Steps = 5;
            for (int i = 1; drag && i <= Steps; i++)
            {
                Press(Vector3.Lerp(from, to, (float)i / Steps), true);
                Engine.Frame();
            }
            Press(to, false);
            Engine.Frame();
            bool onScreen = to.x >= 0 && to.y >= 0 && to.x <= Screen.width && to.y <= Screen.height;
            return onScreen ? string.Empty : "(cell " + cell + " is off screen at " + to + ")";
        }

        private static Vector3 ScreenPoint(IsometricIsland island, GridIndex cell)
        {
            Vector3 world = island.grid.transform.position + (Vector3)island.grid.GetPositionForGridPoint(new GridPoint(cell, true));
            return island.islandCamera.WorldToScreenPoint(world);
        }

        private static void Press(Vector3 position, bool down)
        {
            bool wasDown = Input.GetMouseButton(0);
            Input.SetFrameState(position, down);
            if (down != wasDown && UICamera.fallThrough != null)
            {
                UICamera.fallThrough.SendMessage("OnPress", down, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// The screen: the state and whether a popup is open, every shown label's text, every
        /// button a player can press (as the tap that presses it, with its label).
        /// </summary>
        private static string Look()
        {
            StringBuilder screen = new StringBuilder();
            FiniteStateMachine fsm = FindActive("FiniteStateMachine") as FiniteStateMachine;
            if (fsm != null)
            {
                PopupManager popups = PopupManager.InstanceIfAvailable;
                screen.Append("state: ").Append(fsm.CurrentState == null ? "(none)" : fsm.CurrentState.GetType().Name);
                screen.Append(popups != null && popups.PopupIsOpen() ? " (popup open)" : string.Empty).AppendLine();
            }
            else if (FindActive("CIGLoadingScreen") != null)
            {
                screen.AppendLine("state: loading screen");
            }
            List<string> buttons = new List<string>();
            List<ClickTarget> clicks = new List<ClickTarget>();
            Shown(screen, buttons, clicks);
            IslandView(screen);
            Dictionary<string, int> count = new Dictionary<string, int>();
            foreach (ClickTarget click in clicks)
            {
                if (click != null)
                {
                    count[click.Handler] = count.GetValueOrDefault(click.Handler) + 1;
                }
            }
            Dictionary<string, int> seen = new Dictionary<string, int>();
            for (int i = 0; i < buttons.Count; i++)
            {
                // Items of a list share their handler: each is numbered for tap.
                string button = buttons[i];
                if (clicks[i] != null && count[clicks[i].Handler] > 1)
                {
                    seen[clicks[i].Handler] = seen.GetValueOrDefault(clicks[i].Handler) + 1;
                    int text = button.IndexOf(" \"", StringComparison.Ordinal);
                    button = button.Insert(text < 0 ? button.Length : text, " #" + seen[clicks[i].Handler]);
                }
                screen.Append("  [").Append(button).AppendLine("]");
            }
            return screen.ToString().TrimEnd();
        }

        /// <summary>The shown labels and buttons, in the order of the object tree.</summary>
        private static void Shown(StringBuilder labels, List<string> buttons, List<ClickTarget> clicks)
        {
            foreach (GameObject go in Engine.AllObjects)
            {
                if ((object)go.transform.parent == null)
                {
                    Walk(go, labels, buttons, clicks, false);
                }
            }
        }

        /// <summary>
        /// What the island camera sees, one line a tile (a cell to touch): its name, status,
        /// level badge and the parts shown over it; the tile being placed; the loose chests; the
        /// vehicles with any balloon over them.
        /// </summary>
        private static void IslandView(StringBuilder screen)
        {
            IsometricIsland island = FindActive("IsometricIsland") as IsometricIsland;
            if (island == null)
            {
                return;
            }
            screen.AppendLine("  island" + (island.builder.tilesHidden ? " (buildings hidden)" : string.Empty)
                + (island.builder.isBuilding ? ", placing: can build here " + (island.builder.CanBuild() ? "yes" : "no") : string.Empty)
                + (island.destroyer.isDestroying ? ", demolition mode" : string.Empty) + ":");
            foreach (Transform child in island.grid.transform)
            {
                GridTile tile = child.GetComponent<GridTile>();
                Vector3 seen = island.islandCamera.WorldToScreenPoint(child.position);
                if ((tile == null && child.GetComponent<Clickable>() == null && child.GetComponent<Vehicle>() == null) || !child.gameObject.activeInHierarchy || seen.x < 0 || seen.y < 0 || seen.x > UnityEngine.Screen.width || seen.y > UnityEngine.Screen.height)
                {
                    continue;
                }
                GridIndex cell = tile != null ? tile.index : new GridIndex(island.grid.GetGridPointForPosition(child.localPosition));
                StringBuilder line = new StringBuilder("    " + cell.u + " " + cell.v + ": " + child.name.Replace("(Clone)", string.Empty));
                Building building = child.GetComponent<Building>();
                if (tile != null)
                {
                    line.Append(", ").Append(tile.element != null && tile.element.Tile == tile ? (building != null ? building.state.ToString() : "placed") : tile.status.ToString());
                }
                if (building is UpgradableBuilding && !UpgradableBuilding.LevelIconsHidden)
                {
                    line.Append(", level ").Append(((UpgradableBuilding)building).CurrentLevel);
                }
                if (building is UpgradableBuilding && ((UpgradableBuilding)building).IsUpgrading)
                {
                    line.Append(", upgrading");
                }
                if (tile != null && tile.hidden)
                {
                    line.Append(", hidden");
                }
                if (building != null && island.destroyer.isDestroying && Array.IndexOf(island.destroyer.SelectedBuildings, building) >= 0)
                {
                    line.Append(", selected");
                }
                foreach (Transform part in child)
                {
                    Renderer renderer = part.GetComponent<Renderer>();
                    if (part.gameObject.activeInHierarchy && (renderer == null || renderer.enabled))
                    {
                        string shown = part.name.Replace("(Clone)", string.Empty);
                        Sprite sprite = renderer is SpriteRenderer ? ((SpriteRenderer)renderer).sprite : null;
                        line.Append(", shows ").Append(shown).Append(sprite != null && sprite.name != shown ? " (" + sprite.name + ")" : string.Empty);
                    }
                }
                screen.AppendLine(line.ToString());
            }
        }

        private static void Walk(GameObject go, StringBuilder labels, List<string> buttons, List<ClickTarget> clicks, bool inButton)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            ClickTarget click = go.GetComponent<ClickTarget>();
            ButtonWithParameter withParameter = go.GetComponent<ButtonWithParameter>();
            if (click != null && Pressable(click))
            {
                foreach (ClickTarget each in go.GetComponents<ClickTarget>())
                {
                    buttons.Add("tap " + each.Handler + ButtonText(go));
                    clicks.Add(each);
                }
                inButton = true;
            }
            else if (withParameter != null && withParameter.Target != null)
            {
                MonoBehaviour receiver = Array.Find(withParameter.Target.GetComponents<MonoBehaviour>(), b => b.GetType().GetMethod(withParameter.Method) != null);
                buttons.Add("tap " + (receiver == null ? withParameter.Target.name : receiver.GetType().Name) + "." + withParameter.Method + " " + go.name + ButtonText(go));
                clicks.Add(null);
                inButton = true;
            }
            UILabel label = go.GetComponent<UILabel>();
            if (label != null && !inButton && !string.IsNullOrEmpty(label.text))
            {
                labels.Append("  ").Append(Path(go)).Append(": ").AppendLine(label.text);
            }
            foreach (Transform child in go.transform)
            {
                Walk(child.gameObject, labels, buttons, clicks, inButton);
            }
        }

        private static string ButtonText(GameObject button)
        {
            UILabel label = button.GetComponentInChildren<UILabel>();
            return label == null || string.IsNullOrEmpty(label.text) ? string.Empty : " \"" + label.text + "\"";
        }

        /// <summary>The object's path from its root; /GUI, the root of every view, is left out.</summary>
        private static string Path(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; (object)t != null && ((object)t.parent != null || t.name != "GUI"); t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        /// <summary>A command the player cannot do now, told as it is (no stack).</summary>
        private sealed class Refusal : Exception
        {
            public Refusal(string message) : base(message)
            {
            }
        }
    }
}
