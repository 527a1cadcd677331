// Stand-in for the game's own classes: one crafting panel that lists the recipes of one station,
// loaded by StationFile from a plain text file, with only what the plug-in, the example and the
// tests call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryGui : MonoBehaviour
{
    public class RecipeDataPair
    {
        public Recipe Recipe;
        public GameObject InterfaceElement;
        public bool CanCraft;
    }

    public static InventoryGui instance;

    public List<RecipeDataPair> m_availableRecipes = new List<RecipeDataPair>();
    public GameObject m_recipeElementPrefab;
    public RectTransform m_recipeListRoot;
    public float m_recipeListSpace = 32f;
    public float m_recipeListBaseSize = 64f;

    /// <summary>The stand-in's own: the recipes of the station whose panel is open.</summary>
    public List<Recipe> m_stationRecipes = new List<Recipe>();
    private bool visible;

    private void Awake()
    {
        instance = this;
        m_recipeListRoot = (RectTransform)new GameObject("RecipeList").transform;

        // A recipe row: icon at the left edge, the name after it, and a hidden quality text.
        m_recipeElementPrefab = new GameObject("RecipeElement");
        var row = (RectTransform)m_recipeElementPrefab.transform;
        row.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 300f);
        foreach (string part in new[] { "icon", "name", "QualityLevel" })
        {
            var child = new GameObject(part);
            child.transform.SetParent(row);
            if (part != "icon") child.AddComponent<TMP_Text>();
        }
        var name = (RectTransform)row.Find("name");
        name.anchorMin = new Vector2(0.1f, 0f);
        name.offsetMin = new Vector2(10f, 0f);
        ((RectTransform)row.Find("icon")).offsetMin = new Vector2(8f, 0f);
        row.Find("QualityLevel").gameObject.SetActive(false);
        m_recipeElementPrefab.AddComponent<Button>();
    }

    public static bool IsVisible() => instance != null && instance.visible;

    public bool InCraftTab() => true;

    public void UpdateCraftingPanel(bool focusView = false)
    {
        visible = true;
        UpdateRecipeList(m_stationRecipes);
    }

    /// <summary>The method the plug-in patches; kept from being inlined so that Harmony can.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRecipeList(List<Recipe> recipes)
    {
        foreach (RecipeDataPair pair in m_availableRecipes) Destroy(pair.InterfaceElement);
        m_availableRecipes.Clear();

        foreach (Recipe recipe in recipes)
        {
            GameObject element = Instantiate(m_recipeElementPrefab, m_recipeListRoot);
            ((RectTransform)element.transform).anchoredPosition = new Vector2(0f, m_availableRecipes.Count * -m_recipeListSpace);
            element.transform.Find("name").GetComponent<TMP_Text>().text = Localization.instance.Localize(recipe.m_item.m_itemData.m_shared.m_name);
            m_availableRecipes.Add(new RecipeDataPair { Recipe = recipe, InterfaceElement = element, CanCraft = recipe.m_canCraft });
        }
        m_recipeListRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Max(m_recipeListBaseSize, recipes.Count * m_recipeListSpace));
    }
}

public class Recipe
{
    public ItemDrop m_item;
    public Piece.Requirement[] m_resources;

    /// <summary>The stand-in's own: whether the player holds the ingredients now.</summary>
    public bool m_canCraft;
}

public class Piece
{
    public class Requirement
    {
        public ItemDrop m_resItem;
    }
}

public class Attack
{
    public bool m_consumeItem;
}

public class Skills
{
    public enum SkillType { None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, ElementalMagic, BloodMagic, Unarmed, Pickaxes, Crossbows, Fishing }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public enum ItemType
        {
            None, Material, Consumable, OneHandedWeapon, Bow, Shield, Helmet, Chest, Ammo, Legs, TwoHandedWeapon, Torch, Misc, Shoulder, Utility, Tool,
            Attach_Atgeir, TwoHandedWeaponLeft, AmmoNonEquipable, Trinket
        }

        public class SharedData
        {
            public string m_name;
            public ItemType m_itemType;
            public Skills.SkillType m_skillType;
            public float m_food;
            public float m_foodStamina;
            public float m_foodEitr;
            public string m_setName = "";
            public Attack m_attack = new Attack();
        }
    }
}

public class Player
{
    public static Player m_localPlayer;

    public Dictionary<string, string> m_customData = new Dictionary<string, string>();
}

public class Localization
{
    public static readonly Localization instance = new Localization();

    public readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    /// <summary>Replaces each $token it has a text for and leaves the rest.</summary>
    public string Localize(string text)
    {
        return Regex.Replace(text, @"\$\w+", m => m_translations.TryGetValue(m.Value, out string word) ? word : m.Value);
    }
}

/// <summary>
/// The stand-in's loader of a station file: one recipe a line (prefab, $name, item type, skill,
/// health, stamina, eitr, ingredient prefabs, can craft, set name, used up by its attack; - for
/// none), and $token = text lines for the translation table. # starts a comment.
/// </summary>
public static class StationFile
{
    public static List<Recipe> Load(string path)
    {
        var recipes = new List<Recipe>();
        foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
        {
            string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (f[1] == "=")
            {
                Localization.instance.m_translations[f[0]] = string.Join(" ", f.Skip(2));
                continue;
            }

            ItemDrop item = Item(f[0]);
            ItemDrop.ItemData.SharedData shared = item.m_itemData.m_shared;
            shared.m_name = f[1];
            shared.m_itemType = (ItemDrop.ItemData.ItemType)Enum.Parse(typeof(ItemDrop.ItemData.ItemType), f[2]);
            shared.m_skillType = (Skills.SkillType)Enum.Parse(typeof(Skills.SkillType), f[3]);
            shared.m_food = float.Parse(f[4], CultureInfo.InvariantCulture);
            shared.m_foodStamina = float.Parse(f[5], CultureInfo.InvariantCulture);
            shared.m_foodEitr = float.Parse(f[6], CultureInfo.InvariantCulture);
            shared.m_setName = f[9] == "-" ? "" : f[9];
            shared.m_attack.m_consumeItem = f[10] == "yes";
            recipes.Add(new Recipe
            {
                m_item = item,
                m_resources = f[7].Split(',').Where(p => p != "-").Select(p => new Piece.Requirement { m_resItem = Item(p) }).ToArray(),
                m_canCraft = f[8] == "yes",
            });
        }
        return recipes;
    }

    private static ItemDrop Item(string prefab) => new GameObject(prefab).AddComponent<ItemDrop>();
}
