/*
 * Palette asset authored in the Inspector, holding named UI colours and indexed colour tables. Its
 * lookup methods return the entry at an id and fall back to the first entry when the id is at or
 * past the end of the array.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "UI/ColorTheme", fileName = "new ColorTheme")]
public class ColorTheme : ScriptableObject
{
    [Header("UI Colors")]
    public Color White;
    public Color LightGrey;
    public Color MediumGrey;
    public Color DarkBlue;
    public Color Green;
    public Color Red;
    public Color Yellow;
    public Color[] BoothColors;

    /// <summary>
    /// Pairs two colours per clothing entry; GetClothColorFromID returns the pair as one value.
    /// </summary>
    [Serializable]
    public struct ColorDouble
    {
        public Color Color1;
        public Color Color2;
    }
    public ColorDouble[] ClothingColors;
    public Color[] GlassesColors;
    public Color[] SkinTones;
    public Color[] HairTones;

    public ColorDouble GetClothColorFromID(int id)
    {
        // Example: with 4 clothing entries, id 7 returns entry 0 instead of throwing.
        if (id >= ClothingColors.Length)
        {
            return ClothingColors[0];
        }
        return ClothingColors[id];
    }

    public Color GetGlassesColorFromID(int id)
    {
        if (id >= GlassesColors.Length)
        {
            return GlassesColors[0];
        }
        return GlassesColors[id];
    }

    /// <summary>
    /// Linear search by exact Color equality that returns the first matching index. It returns 0
    /// when nothing matches, so a miss looks the same as a match on the first entry.
    /// </summary>
    public int GetIDFromColor(Color[] colorArray, Color color)
    {
        for (int i = 0; i < colorArray.Length; i++)
        {
            if (colorArray[i] == color)
            {
                return i;
            }
        }
        return 0;
    }

    public Color GetSkinToneFromID(int id)
    {
        if(id >= SkinTones.Length)
        {
            return SkinTones[0];
        }
        return SkinTones[id];
    }

    public Color GetHairToneFromID(int id)
    {
        if (id >= HairTones.Length)
        {
            return HairTones[0];
        }
        return HairTones[id];
    }

    public Color GetBoothColorFromID(int id)
    {
        if (id >= BoothColors.Length)
        {
            return BoothColors[0];
        }
        return BoothColors[id];
    }
}
