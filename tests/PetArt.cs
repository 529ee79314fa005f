using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Test art for the blank placeholder sheets: every part rect of every version becomes a small pet part, a black
/// outline around a white body with a band of shadow shade along its bottom. Version v of a part also carries v
/// grey dots, so versions differ in colour but not in shape.
/// </summary>
public static class PetArt
{
    public static readonly Color32 Shadow = new Color32(52, 40, 61, 255);
    public const string Sheets = "Sprites/samplepetz/puppytest/";

    public static string[] PartNames
    {
        get
        {
            return JsonConvert.DeserializeObject<SpriteData>(Resources.Load<TextAsset>("sprite").text)
                .AllRect.Keys.Where(k => k != "stillpreview" && k != "default").ToArray();
        }
    }

    public static void Paint()
    {
        var library = Resources.Load<Texture2D>(Sheets + "pupsprite_parts");
        var original = Resources.Load<Texture2D>(Sheets + "pupsprite_Original");
        foreach (var name in PartNames)
        {
            var r = RectFloat.GetBodyRect(name);
            for (int version = 0; version * 512 < library.width; version++)
                for (int y = (int)r.bodY; y < r.bodY + r.bodH; y++)
                    for (int x = (int)r.bodX; x < r.bodX + r.bodW; x++)
                    {
                        Color color = x == (int)r.bodX || y == (int)r.bodY || x == (int)(r.bodX + r.bodW) - 1 || y == (int)(r.bodY + r.bodH) - 1
                            ? Color.black
                            : y <= r.bodY + 3 ? (Color)Shadow
                            : y == (int)r.bodY + 5 && x - (int)r.bodX - 1 < version ? Color.gray : Color.white;
                        library.SetPixel(version * 512 + x, y, color);
                        if (version == 0) original.SetPixel(x, y, color);
                    }
        }
    }
}
