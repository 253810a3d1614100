using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The island's prefabs, made from <see cref="IslandData"/> once and kept across scene loads
    /// (prefabs live outside the scenes); made again after Engine.Reset destroyed them.
    /// </summary>
    public sealed class Prefabs
    {
        private static Prefabs s_current;

        public readonly List<GameObject> Buildings = new List<GameObject>();
        public readonly List<GameObject> Specials = new List<GameObject>();
        public readonly List<GameObject> Roads = new List<GameObject>();
        public readonly List<GameObject> Scenery = new List<GameObject>();
        public readonly List<GameObject> Vehicles = new List<GameObject>();

        /// <summary>The shared blank parts (construction site, icons, signs) by name.</summary>
        private readonly Dictionary<string, GameObject> _parts = new Dictionary<string, GameObject>();

        /// <summary>Prefabs whose data names a traffic field, with that field's name.</summary>
        private readonly List<KeyValuePair<string, GameObject>> _traffic = new List<KeyValuePair<string, GameObject>>();

        /// <summary>The cross-sell card of the loading screen.</summary>
        public GameObject CrossSell;

        public GameObject Bridge;

        /// <summary>The buy sign, with the chest behind it (shown once its block is bought).</summary>
        public GameObject BuySign;

        public static Prefabs Get(IslandData data)
        {
            if (s_current == null || s_current.CrossSell == null)
            {
                s_current = new Prefabs(data);
            }
            return s_current;
        }

        private Prefabs(IslandData data)
        {
            foreach (PrefabData building in data.Buildings)
            {
                Buildings.Add(Make(building));
            }
            foreach (PrefabData special in data.Specials)
            {
                Specials.Add(Make(special));
            }
            foreach (PrefabData road in data.Roads)
            {
                Roads.Add(Make(road));
            }
            foreach (PrefabData scenery in data.Scenery)
            {
                Scenery.Add(Make(scenery));
            }
            foreach (PrefabData vehicle in data.Vehicles)
            {
                Vehicles.Add(Make(vehicle));
            }
            Bridge = Make(data.Bridge);
            Bridge.GetComponent<Road>().type = ROADTYPE.ROAD;
            BuySign = Make(data.BuySign);
            CIGBuySign sign = BuySign.GetComponent<CIGBuySign>();
            sign.sign = BuySign.GetComponent<SpriteRenderer>();
            sign.tile = BuySign.GetComponent<GridTile>();
            sign.chestGO = SceneKit.Obj("chest", BuySign);
            sign.chest = sign.chestGO.AddComponent<SpriteRenderer>();
            sign.chestGO.AddComponent<BoxCollider2D>().enabled = false;
            CrossSell = Engine.CreatePrefab("CrossSell");
            SceneKit.Add<CooId.SingleItemLoadingScreenController>(CrossSell, true);
        }

        /// <summary>The components of the prefab's class, e.g. every CIGPowerBuilding.</summary>
        public T[] All<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject prefab in Buildings)
            {
                T component = prefab.GetComponent<T>();
                if (component != null)
                {
                    found.Add(component);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Puts each prefab whose data names a traffic field there (vehicles, and the buildings
        /// that send out firetrucks, ambulances and police): added to an array field, or set on
        /// a single one.
        /// </summary>
        public void FillTraffic(CIGVehicleManager traffic)
        {
            foreach (KeyValuePair<string, GameObject> pair in _traffic)
            {
                System.Reflection.FieldInfo field = SceneKit.FindField(typeof(CIGVehicleManager), pair.Key);
                if (field.FieldType.IsArray)
                {
                    List<GameObject> list = new List<GameObject>((GameObject[])field.GetValue(traffic));
                    list.Add(pair.Value);
                    field.SetValue(traffic, list.ToArray());
                }
                else
                {
                    field.SetValue(traffic, pair.Value);
                }
            }
        }

        /// <summary>The road piece of that type, or null.</summary>
        public GameObject Road(ROADTYPE type)
        {
            return Roads.Find(road => road.GetComponent<Road>().type == type);
        }

        /// <summary>
        /// A sprite, a grid tile of the footprint (not for vehicles), and the class with its field
        /// values (a building's RequireComponent adds its Serializing).
        /// </summary>
        private GameObject Make(PrefabData data)
        {
            Type type = Array.Find(typeof(CityIsland).Assembly.GetTypes(), t => t.Name == data.Class && typeof(Component).IsAssignableFrom(t));
            if (type == null)
            {
                throw new InvalidOperationException("Island.json: no component class " + data.Class + " for " + data.Name);
            }
            GameObject prefab = Engine.CreatePrefab(data.Name);
            prefab.AddComponent<SpriteRenderer>().sprite = Sprite.Create(data.Name, new Rect(0f, 0f, 100f * data.Size[0], 100f * data.Size[1]));
            if (data.Slot != null)
            {
                _traffic.Add(new KeyValuePair<string, GameObject>(data.Slot, prefab));
            }
            if (!typeof(Vehicle).IsAssignableFrom(type) && type.Name != "CIGSantaCraft")
            {
                GridTile tile = prefab.AddComponent<GridTile>();
                tile.gridSizeU = data.Size[0];
                tile.gridSizeV = data.Size[1];
                tile.requiredGridType = data.GridType;
                tile.canMirror = data.CanMirror;
            }
            if (typeof(Building).IsAssignableFrom(type) || type.Name == "CIGSantaCraft")
            {
                prefab.AddComponent<Clickable>();
            }
            Component component = prefab.AddComponent(type);
            SceneKit.Fill(component, false);
            SceneKit.Apply(component, data.Fields);
            FillParts(component);
            // A train's locomotive, wagon and Christmas sprites, one per direction.
            foreach (System.Reflection.FieldInfo field in SceneKit.SerializedFields(component.GetType()))
            {
                Type wagon = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                if (wagon.Name == "Wagon")
                {
                    object sprites = Activator.CreateInstance(wagon);
                    wagon.GetField("WagonSprites").SetValue(sprites, Array.ConvertAll(new[] { "n", "e", "s", "w" }, d => Sprite.Create(field.Name + "_" + d, new Rect(0f, 0f, 100f, 100f))));
                    Array one = Array.CreateInstance(wagon, 1);
                    one.SetValue(sprites, 0);
                    field.SetValue(component, field.FieldType.IsArray ? one : sprites);
                }
            }
            return prefab;
        }

        /// <summary>
        /// Gives each "…Prefab" or "…Balloon" field the data left empty (the construction site, the
        /// demolish, missing-road and moving icons, the upgrade sign, the missing-rails balloon...)
        /// a shared blank sprite prefab.
        /// </summary>
        private void FillParts(Component component)
        {
            foreach (System.Reflection.FieldInfo field in SceneKit.SerializedFields(component.GetType()))
            {
                bool balloon = field.Name.EndsWith("Balloon", StringComparison.Ordinal);
                if (field.FieldType == typeof(GameObject) && (field.Name.EndsWith("Prefab", StringComparison.Ordinal) || balloon) && (GameObject)field.GetValue(component) == null)
                {
                    string name = balloon ? field.Name : field.Name.Substring(0, field.Name.Length - "Prefab".Length);
                    GameObject part;
                    if (!_parts.TryGetValue(name, out part))
                    {
                        part = Engine.CreatePrefab(name);
                        part.AddComponent<SpriteRenderer>().sprite = Sprite.Create(name, new Rect(0f, 0f, 100f, 100f));
                        if (name == "MissingRailsBalloon")
                        {
                            // A balloon a tap reaches, telling of the rails the station needs.
                            Icon icon = (Icon)part.AddComponent(typeof(Icon).Assembly.GetType("MissingRailsIcon"));
                            icon.SpriteRenderer = part.GetComponent<SpriteRenderer>();
                            icon.ClickHandler = part.AddComponent<LanvoRix.Clickable>();
                        }
                        if (name == "cashProfitIcon")
                        {
                            // Red while the building earns less than it could, green when maxed.
                            CashProfitIcon icon = part.AddComponent<CashProfitIcon>();
                            SceneKit.Set(icon, "_sRenderer", part.GetComponent<SpriteRenderer>());
                            SceneKit.Set(icon, "_boxCollider", part.GetComponent<BoxCollider2D>());
                            SceneKit.Set(icon, "_greenCashSprites", new[] { Sprite.Create("cash_green", new Rect(0f, 0f, 100f, 100f)) });
                            SceneKit.Set(icon, "_redCashSprites", new[] { Sprite.Create("cash_red", new Rect(0f, 0f, 100f, 100f)) });
                        }
                        _parts[name] = part;
                    }
                    field.SetValue(component, part);
                }
            }
        }
    }
}
