/*
 * Resolves sprites and colors for category names from an inspector-set array of CategoryIcon
 * entries, which CreateMapping turns into two dictionaries keyed by the lowercased category.
 * GetIcon cleans a free-form key before the lookup. The category methods look up only the part
 * before the first underscore, and GetIconsForCategory splits a combined name on " + " and
 * resolves each part. A miss gives a null sprite or white.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Fenlera;

public class IconsManager : Singleton<IconsManager>
{
    [SerializeField]
    CategoryIcon[] categoryIconsV1;

    Dictionary<string, Sprite> iconMappingV1;
    /// <summary>
    /// Builds the mapping on first access if Awake has not run yet, so icon lookups work early;
    /// colorMapping is filled only by that same build.
    /// </summary>
    Dictionary<string, Sprite> iconMapping
    {
        get
        {
            if (iconMappingV1 == null)
                CreateMapping();
            return iconMappingV1;    
        }
    }

    Dictionary<string, Color> colorMapping;


    void Awake()
    {
        CreateMapping();
    }

    public Sprite GetIcon(string key)
    {
        if (string.IsNullOrEmpty(key))
            key = "random";

        // Example: "Animals_3" has no "pack", loses "_3" to the regex and becomes "animals"; a
        // null or empty key is looked up as "random".
        string keyString = key.Replace("pack", string.Empty);
        keyString = System.Text.RegularExpressions.Regex.Replace(keyString, @"[\d_]", string.Empty);
        keyString = keyString.ToLower();

        if (iconMapping.ContainsKey(keyString))
            return iconMapping[keyString];

        return null;
    }
    public Sprite GetIconForCategory(string themeFullName)
    {                
        string[] splittedTheme = themeFullName.Split(new string[] {"_"},StringSplitOptions.None);
        string themeName = splittedTheme[0];

        themeName = themeName.ToLower();

        if (iconMapping.ContainsKey(themeName))
            return iconMapping[themeName];

        return null;
    }

    public Sprite[] GetIconsForCategory(string themeFullName)
    {        
        // Example: "Food_1 + Sport_2" yields entries for "food" and "sport"; a part with no icon
        // leaves a null slot, so the array length always equals the part count.
        string[] splittedThemes = themeFullName.Split(new string[] { " + " }, StringSplitOptions.None);
        Sprite[] icons = new Sprite[splittedThemes.Length];

        for (int i = 0; i < splittedThemes.Length; i++)
        {
            string theme = splittedThemes[i];
            Sprite icon = GetIconForCategory(theme);

            icons[i] = icon;
        }

        return icons;
    }

    public Color GetColorForCategory(string themeFullName)
    {
        string[] splittedTheme = themeFullName.Split(new string[] { "_" }, StringSplitOptions.None);
        string themeName = splittedTheme[0];

        themeName = themeName.ToLower();

        if (colorMapping.ContainsKey(themeName))
            return colorMapping[themeName];

        return Color.white;
    }
        
    void CreateMapping(){

        if (iconMappingV1 == null) {      
            iconMappingV1 = new Dictionary<string, Sprite>();
            // Dictionary.Add throws on a repeated key, so two entries whose categories differ only
            // in case stop the build.
            for (int i = 0; i < categoryIconsV1.Length; i++) {      
                iconMappingV1.Add(categoryIconsV1[i].category.ToLower(), categoryIconsV1[i].sprite);
            }
        
            colorMapping = new Dictionary<string, Color>();
            for (int i = 0; i < categoryIconsV1.Length; i++) {      
                colorMapping.Add(categoryIconsV1[i].category.ToLower(), categoryIconsV1[i].color);
            }
        }
    }
}
