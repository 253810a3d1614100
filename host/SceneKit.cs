using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// What Unity's editor did for the scenes: creates objects, adds components, sets serialized
    /// fields (private [SerializeField] ones too) and fills what a saved scene never leaves empty.
    /// </summary>
    public static class SceneKit
    {
        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>The component on each item prefab a view or manager instantiates, by field name.</summary>
        private static readonly Dictionary<string, Type> ItemPrefabs = new Dictionary<string, Type>
        {
            { "AchievementItemPrefab", typeof(AchievementItem) },
            { "ExchangeCurrencyButtonPrefab", typeof(ExchangeButton) },
            { "PaymentButtonPrefab", typeof(BuyMoreCurrencyButton) },
            { "itemPrefab", typeof(ShopItem) },
            { "PlingPrefab", typeof(Pling) },
            { "MissionPrefab", typeof(Icon) },
            { "OtherGameItemPrefab", typeof(OtherGameItem) },
            { "LeaderboardItemPrefab", typeof(LeaderboardItem) },
        };

        private static readonly Dictionary<string, GameObject> s_itemPrefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// A new object under parent (a root when null). An inactive object wakes its components
        /// only when it is activated, so fill them first.
        /// </summary>
        public static GameObject Obj(string name, GameObject parent, bool active = true)
        {
            GameObject go = new GameObject(name);
            go.SetActive(active);
            if (parent != null)
            {
                go.transform.SetParent(parent.transform);
            }
            return go;
        }

        /// <summary>
        /// Adds T and fills it (see <see cref="Fill"/>); with placeholders, its widget fields get
        /// blank child objects.
        /// </summary>
        public static T Add<T>(GameObject go, bool placeholders = false) where T : Component
        {
            T component = go.AddComponent<T>();
            Fill(component, placeholders);
            return component;
        }

        /// <summary>A field of the object or its base classes, private ones too.</summary>
        public static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, AllInstance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>Sets a field (private too) or, failing that, a property with a setter.</summary>
        public static void Set(object target, string name, object value)
        {
            FieldInfo field = FindField(target.GetType(), name);
            if (field != null)
            {
                field.SetValue(target, value);
                return;
            }
            PropertyInfo property = target.GetType().GetProperty(name, AllInstance);
            if (property == null || property.GetSetMethod(true) == null)
            {
                throw new MissingMemberException(target.GetType().Name, name);
            }
            property.SetValue(target, value);
        }

        public static T Get<T>(object target, string name)
        {
            FieldInfo field = FindField(target.GetType(), name);
            if (field != null)
            {
                return (T)field.GetValue(target);
            }
            return (T)target.GetType().GetProperty(name, AllInstance).GetValue(target);
        }

        /// <summary>Whether Unity would save the field: public or [SerializeField], not static.</summary>
        public static bool IsSerialized(FieldInfo field)
        {
            return !field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized
                && (field.IsPublic || field.IsDefined(typeof(SerializeField), true));
        }

        /// <summary>The serialized fields of a component, its base classes' too.</summary>
        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(AllInstance | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Gives what a saved scene never leaves empty: arrays (empty), strings (""), and
        /// [Serializable] class fields (a new instance). With placeholders, each empty reference to
        /// a widget or view part (an engine or NGUI component, the game's UI* helpers and list, a
        /// GameObject or Transform) gets a blank child object named after the field.
        /// </summary>
        public static void Fill(Component component, bool placeholders)
        {
            foreach (FieldInfo field in SerializedFields(component.GetType()))
            {
                if (field.GetValue(component) != null && !(field.GetValue(component) is UnityEngine.Object o && o == null))
                {
                    continue;
                }
                Type type = field.FieldType;
                if (type == typeof(string))
                {
                    field.SetValue(component, string.Empty);
                }
                else if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (placeholders && type == typeof(GameObject) && ItemPrefabs.ContainsKey(field.Name))
                {
                    field.SetValue(component, ItemPrefab(field.Name));
                }
                else if (placeholders && IsWidget(type))
                {
                    field.SetValue(component, Placeholder(component.gameObject, field.Name, type));
                }
                else if (type.IsClass && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                    && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    field.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        private static bool IsWidget(Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Transform))
            {
                return true;
            }
            if (!typeof(Component).IsAssignableFrom(type))
            {
                return false;
            }
            return type.Assembly == typeof(UIWidget).Assembly || type.Name.StartsWith("UI", StringComparison.Ordinal) || type == typeof(IXBERO.Core.UnityRecyclerView);
        }

        /// <summary>
        /// The item prefab of that field: its component with blank widgets, its tap handlers wired
        /// on it. Made once, again after Engine.Reset destroyed it.
        /// </summary>
        public static GameObject ItemPrefab(string field)
        {
            GameObject prefab;
            if (!s_itemPrefabs.TryGetValue(field, out prefab) || prefab == null)
            {
                prefab = Engine.CreatePrefab(field.Substring(0, field.Length - "Prefab".Length));
                MonoBehaviour item = (MonoBehaviour)prefab.AddComponent(ItemPrefabs[field]);
                Fill(item, true);
                if (item is ShopItem shopItem)
                {
                    // The item's tap goes through its image button, which a locked building disables.
                    prefab.AddComponent<UISprite>();
                    ClickTarget click = prefab.AddComponent<ClickTarget>();
                    click.target = shopItem;
                    click.method = "OnClicked";
                    click.button = shopItem.ImgButton;
                }
                else
                {
                    WireButtons(item);
                }
                if (item is Icon icon)
                {
                    // A balloon over a vehicle: its sprite, what a tap reaches, its pop-in.
                    icon.SpriteRenderer = prefab.AddComponent<SpriteRenderer>();
                    icon.ClickHandler = prefab.AddComponent<LanvoRix.Clickable>();
                    prefab.AddComponent<Animation>();
                }
                s_itemPrefabs[field] = prefab;
            }
            return prefab;
        }

        /// <summary>
        /// A blank child holding the widget: a button gets a label child and a collider, a bar a
        /// collider (the HUD compares their bounds); the game's own UI helpers get filled too.
        /// </summary>
        public static object Placeholder(GameObject parent, string name, Type type)
        {
            GameObject go = Obj(name, parent);
            if (type == typeof(GameObject))
            {
                return go;
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            Type concrete = type == typeof(UITweener) ? typeof(TweenAlpha) : type;
            Component component = go.AddComponent(concrete);
            if (component is UIButton)
            {
                Obj("Label", go).AddComponent<UILabel>();
            }
            if (component is UIButton || component is UIProgressBar)
            {
                go.AddComponent<BoxCollider>();
            }
            if (concrete.Assembly != typeof(UIWidget).Assembly)
            {
                Fill(component, true);
            }
            return component;
        }

        /// <summary>
        /// Wires the component's tap handlers (public parameterless On…Click / On…Clicked methods)
        /// to buttons, as the scene did: the button field of the same name (PlayButton for
        /// OnPlayClick, greenButton for OnGreenButtonClicked), else a new button under it. In a
        /// scene with the audio manager (the island's), each button plays the click sound
        /// (CIGPlayOnClick).
        /// </summary>
        public static void WireButtons(MonoBehaviour view)
        {
            foreach (MethodInfo method in view.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                string part = HandlerPart(method);
                if (part == null || Array.Exists(view.GetComponentsInChildren<ClickTarget>(true), c => c.target == view && c.method == method.Name))
                {
                    continue;
                }
                GameObject button = part.Length == 0 ? view.gameObject : null;
                foreach (FieldInfo field in SerializedFields(view.GetType()))
                {
                    if (button == null && Strip(field.Name).Equals(part, StringComparison.OrdinalIgnoreCase))
                    {
                        object value = field.GetValue(view);
                        button = value is Component c && c != null ? c.gameObject : value as GameObject;
                    }
                }
                if (button == null)
                {
                    button = Obj(part + "Button", view.gameObject);
                    button.AddComponent<UIButton>();
                }
                ClickTarget click = button.AddComponent<ClickTarget>();
                click.target = view;
                click.method = method.Name;
                if (CIGAudioManager.IsAvailable && button.GetComponent<CIGPlayOnClick>() == null)
                {
                    Set(button.AddComponent<CIGPlayOnClick>(), "_clip", CIGEnums.AudioClipType.Pling);
                }
            }
        }

        private static string HandlerPart(MethodInfo method)
        {
            string name = method.Name;
            if (method.GetParameters().Length != 0 || method.ReturnType != typeof(void) || !name.StartsWith("On", StringComparison.Ordinal))
            {
                return null;
            }
            if (name.EndsWith("Clicked", StringComparison.Ordinal))
            {
                return Strip(name.Substring(2, name.Length - 9));
            }
            if (name.EndsWith("Click", StringComparison.Ordinal))
            {
                return Strip(name.Substring(2, name.Length - 7));
            }
            return null;
        }

        private static string Strip(string name)
        {
            foreach (string suffix in new[] { "Button", "Icon" })
            {
                if (name.Length > suffix.Length && name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                {
                    return name.Substring(0, name.Length - suffix.Length);
                }
            }
            return name;
        }

        /// <summary>
        /// Sets fields from data (see <see cref="FromJson"/>). An unknown field is reported, not
        /// fatal.
        /// </summary>
        public static void Apply(Component component, IDictionary<string, System.Text.Json.JsonElement> values)
        {
            if (values == null)
            {
                return;
            }
            foreach (KeyValuePair<string, System.Text.Json.JsonElement> pair in values)
            {
                FieldInfo field = FindField(component.GetType(), pair.Key);
                if (field == null)
                {
                    Console.Error.WriteLine("[host] " + component.GetType().Name + " has no field " + pair.Key + " (data of " + component.name + ")");
                    continue;
                }
                field.SetValue(component, FromJson(pair.Value, field.FieldType));
            }
        }

        /// <summary>
        /// A value of the type from JSON: numbers, text, true/false, enum names, Currencies (an
        /// object of currency to amount), arrays and lists, and [Serializable] classes (an object
        /// of field values).
        /// </summary>
        public static object FromJson(System.Text.Json.JsonElement value, Type type)
        {
            if (type == typeof(LanvoRix.Currencies))
            {
                List<object> amounts = new List<object>();
                foreach (System.Text.Json.JsonProperty property in value.EnumerateObject())
                {
                    amounts.Add(property.Name);
                    amounts.Add(property.Value.GetDecimal());
                }
                return new LanvoRix.Currencies(amounts.ToArray());
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
                foreach (System.Text.Json.JsonElement item in value.EnumerateArray())
                {
                    list.Add(FromJson(item, elementType));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                Array array = Array.CreateInstance(elementType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (value.ValueKind == System.Text.Json.JsonValueKind.Object)
            {
                object instance = Activator.CreateInstance(type);
                foreach (System.Text.Json.JsonProperty property in value.EnumerateObject())
                {
                    FieldInfo field = FindField(type, property.Name);
                    if (field == null)
                    {
                        throw new InvalidOperationException(type.Name + " has no field " + property.Name);
                    }
                    field.SetValue(instance, FromJson(property.Value, field.FieldType));
                }
                return instance;
            }
            if (type.IsEnum)
            {
                return value.ValueKind == System.Text.Json.JsonValueKind.Number
                    ? Enum.ToObject(type, value.GetInt32())
                    : Enum.Parse(type, value.GetString());
            }
            if (type == typeof(string))
            {
                return value.GetString();
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            return System.Convert.ChangeType(value.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
