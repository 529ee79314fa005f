using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pet editor's drawing on the pixels of the pet's sheet (spriteRenderer's texture). Which pixels may take
/// colour comes from the sheet of part versions (bodyPartRenderer), one 512-pixel column per version: there a
/// transparent pixel is outside the pet, a black one is outline, the shadow shade marks the shadow layer and any
/// other colour the body layer. Steps between startRecord and stopRecord undo and redo as one.
/// </summary>
public class ToolHelper
{
    public EditorContext editorContext;
    public Image spriteRenderer;
    public Image patternRenderer;
    public Sprite bodyPartRenderer;

    public const int SheetSize = 512;
    const int MaxUndoSteps = 30;
    static readonly Color32 ShadowShade = new Color32(52, 40, 61, 255);

    enum Layer { None, Outline, Shadow, Body }

    /// <summary>The sheet's part rects (RectFloat's names) by the part that changeBodyPart swaps.</summary>
    static readonly Dictionary<string, string[]> PartRects = new Dictionary<string, string[]>
    {
        { "Head", new[] { "head" } },
        { "Ears", new[] { "earL", "earR" } },
        { "Eyes", new[] { "eyelidL", "eyeblinkL", "eyecloseL", "eyelidR", "eyeblinkR", "eyecloseR", "eyeball", "eyeL", "eyeR" } },
        { "Body", new[] { "body" } },
        { "Legs", new[] { "armL", "armR", "legL", "legR" } },
        { "Tail", new[] { "tail" } },
        { "Mouth", new[] { "mouth", "tongue" } },
    };

    /// <summary>The part types in the order of their id codes 1 to 6, as unlockedBody lists them.</summary>
    static readonly string[] UnlockedBodyOrder = { "Ears", "Eyes", "Mouth", "Head", "Body", "Tail" };

    readonly Dictionary<string, int> versions = PartRects.Keys.ToDictionary(part => part, part => 0);
    int recordDepth;
    Color[] recordStart;

    Texture2D Sheet
    {
        get { return spriteRenderer.sprite.texture; }
    }

    static RectFloat RectOf(string rectName)
    {
        return RectFloat.GetBodyRect(rectName);
    }

    static bool Inside(RectFloat rect, int x, int y)
    {
        return x >= rect.bodX && y >= rect.bodY && x < rect.bodX + rect.bodW && y < rect.bodY + rect.bodH;
    }

    /// <summary>The layer of a sheet pixel, read from the version of its part in use.</summary>
    Layer LayerAt(int x, int y)
    {
        if (bodyPartRenderer == null)
        {
            return Layer.None;
        }
        foreach (var part in PartRects)
        {
            foreach (string rectName in part.Value)
            {
                if (!Inside(RectOf(rectName), x, y))
                {
                    continue;
                }
                Texture2D library = bodyPartRenderer.texture;
                int libraryX = x + SheetSize * versions[part.Key];
                if (libraryX >= library.width)
                {
                    return Layer.None;
                }
                Color32 shape = library.GetPixel(libraryX, y);
                if (shape.a < 128)
                {
                    return Layer.None;
                }
                if (shape.r < 26 && shape.g < 26 && shape.b < 26)
                {
                    return Layer.Outline;
                }
                return shape.r == ShadowShade.r && shape.g == ShadowShade.g && shape.b == ShadowShade.b ? Layer.Shadow : Layer.Body;
            }
        }
        return Layer.None;
    }

    bool Paintable(int x, int y, bool shadowOff)
    {
        Layer layer = LayerAt(x, y);
        return layer == Layer.Body || (layer == Layer.Shadow && shadowOff);
    }

    static IEnumerable<Vector2Int> PartPixels()
    {
        return PartRects.Values.SelectMany(rects => rects).SelectMany(RectPixels);
    }

    static IEnumerable<Vector2Int> RectPixels(string rectName)
    {
        RectFloat rect = RectOf(rectName);
        return BoxPixels((int)rect.bodX, (int)rect.bodY, (int)rect.bodW, (int)rect.bodH);
    }

    public void startRecord()
    {
        if (recordDepth++ == 0)
        {
            recordStart = Sheet.GetPixels();
        }
    }

    /// <summary>Closes the outermost record; a step that changed pixels becomes one undo step. A stop with no record open is ignored.</summary>
    public void stopRecord()
    {
        if (recordDepth == 0 || --recordDepth > 0)
        {
            return;
        }
        Color[] now = Sheet.GetPixels();
        if (!now.SequenceEqual(recordStart))
        {
            editorContext.undos.Add(recordStart);
            if (editorContext.undos.Count > MaxUndoSteps)
            {
                editorContext.undos.RemoveAt(0);
            }
            editorContext.redos.Clear();
        }
        recordStart = null;
    }

    public void undo()
    {
        Swap(editorContext.undos, editorContext.redos);
    }

    public void redo()
    {
        Swap(editorContext.redos, editorContext.undos);
    }

    void Swap(List<Color[]> from, List<Color[]> to)
    {
        if (from.Count == 0)
        {
            return;
        }
        to.Add(Sheet.GetPixels());
        Sheet.SetPixels(from[from.Count - 1]);
        from.RemoveAt(from.Count - 1);
        Sheet.Apply();
    }

    /// <summary>Colours a whole layer: "Body", or the shadow with "ShadowOn" (its shade) or "ShadowOff" (the body colour).</summary>
    public void quickFill(string layerName, Color color)
    {
        Layer layer = layerName == "Body" ? Layer.Body : Layer.Shadow;
        foreach (Vector2Int p in PartPixels())
        {
            if (LayerAt(p.x, p.y) == layer)
            {
                Sheet.SetPixel(p.x, p.y, color);
            }
        }
        Sheet.Apply();
    }

    /// <summary>Lays patternRenderer's picture, tiled, over the body (and the shadow when it is off).</summary>
    public void patternFill(bool shadowOff)
    {
        Sprite pattern = patternRenderer.sprite;
        Rect area = pattern.rect;
        foreach (Vector2Int p in PartPixels())
        {
            if (!Paintable(p.x, p.y, shadowOff))
            {
                continue;
            }
            Color color = pattern.texture.GetPixel((int)area.x + p.x % (int)area.width, (int)area.y + p.y % (int)area.height);
            if (color.a > 0f)
            {
                color.a = 1f;
                Sheet.SetPixel(p.x, p.y, color);
            }
        }
        Sheet.Apply();
    }

    /// <summary>
    /// Recolours the colour found at (x, y), within the rect (x, y, w, h; all zero for the whole sheet): zoomed in,
    /// only the touching region of that colour; zoomed out, every pixel of that colour.
    /// </summary>
    public void smartFill(int x, int y, Color color, bool isZoomed, bool shadowOff, int rectX, int rectY, int rectW, int rectH)
    {
        bool unbounded = rectX == 0 && rectY == 0 && rectW == 0 && rectH == 0;
        System.Func<int, int, bool> inBounds = (px, py) => unbounded
            ? px >= 0 && py >= 0 && px < Sheet.width && py < Sheet.height
            : px >= rectX && py >= rectY && px < rectX + rectW && py < rectY + rectH;
        if (!inBounds(x, y) || !Paintable(x, y, shadowOff))
        {
            return;
        }
        Color target = Sheet.GetPixel(x, y);
        System.Func<int, int, bool> fits = (px, py) => inBounds(px, py) && Sheet.GetPixel(px, py) == target && Paintable(px, py, shadowOff);
        if (target == color)
        {
            return;
        }
        if (isZoomed)
        {
            var open = new Stack<Vector2Int>();
            open.Push(new Vector2Int(x, y));
            while (open.Count > 0)
            {
                Vector2Int p = open.Pop();
                if (!fits(p.x, p.y))
                {
                    continue;
                }
                Sheet.SetPixel(p.x, p.y, color);
                open.Push(new Vector2Int(p.x + 1, p.y));
                open.Push(new Vector2Int(p.x - 1, p.y));
                open.Push(new Vector2Int(p.x, p.y + 1));
                open.Push(new Vector2Int(p.x, p.y - 1));
            }
        }
        else
        {
            foreach (Vector2Int p in unbounded ? PartPixels() : BoxPixels(rectX, rectY, rectW, rectH))
            {
                if (fits(p.x, p.y))
                {
                    Sheet.SetPixel(p.x, p.y, color);
                }
            }
        }
        Sheet.Apply();
    }

    static IEnumerable<Vector2Int> BoxPixels(int rectX, int rectY, int rectW, int rectH)
    {
        for (int y = rectY; y < rectY + rectH; y++)
        {
            for (int x = rectX; x < rectX + rectW; x++)
            {
                yield return new Vector2Int(x, y);
            }
        }
    }

    /// <summary>Paints one pixel where the pet may take colour; says whether it did.</summary>
    public bool pencilFill(int x, int y, Color color, bool shadowOff)
    {
        if (x < 0 || y < 0 || x >= Sheet.width || y >= Sheet.height || !Paintable(x, y, shadowOff))
        {
            return false;
        }
        Sheet.SetPixel(x, y, color);
        Sheet.Apply();
        return true;
    }

    public Color dropperColor(int x, int y)
    {
        return Sheet.GetPixel(x, y);
    }

    /// <summary>Puts version idx of a part on the sheet, copied from its column of the versions sheet.</summary>
    public void changeBodyPart(string part, int idx)
    {
        string[] rects;
        if (!PartRects.TryGetValue(part, out rects) || bodyPartRenderer == null)
        {
            return;
        }
        Texture2D library = bodyPartRenderer.texture;
        if (SheetSize * (idx + 1) > library.width)
        {
            Debug.LogError(part + " has no version " + idx);
            return;
        }
        versions[part] = idx;
        foreach (string rectName in rects)
        {
            RectFloat rect = RectOf(rectName);
            Sheet.SetPixels((int)rect.bodX, (int)rect.bodY, (int)rect.bodW, (int)rect.bodH,
                library.GetPixels(SheetSize * idx + (int)rect.bodX, (int)rect.bodY, (int)rect.bodW, (int)rect.bodH));
        }
        Sheet.Apply();
    }

    /// <summary>
    /// Works out which version of each part a published pet wears, from the shape of its picture, and saves the
    /// part ids as the pet's unlockedBody ("001" + type + version, ears to tail).
    /// </summary>
    public void checkBodyPart(int petId)
    {
        DBPetMgr.Instance.GetOnePet(petId, pet =>
        {
            Texture2D picture = pet.Texture2Draw;
            var ids = UnlockedBodyOrder.Select((part, i) => "001" + (i + 1).ToString("000") + BestVersion(picture, part).ToString("000"));
            pet.UnlockedBodyAsString = string.Join(";", ids);
            DBRef.PetReference.Child("publishedPet/" + petId + "/unlockedBody").SetValueAsync(pet.UnlockedBodyAsString);
        }, false);
    }

    int BestVersion(Texture2D picture, string part)
    {
        Texture2D library = bodyPartRenderer.texture;
        int best = 0, bestScore = -1;
        for (int version = 0; SheetSize * (version + 1) <= library.width; version++)
        {
            int offset = SheetSize * version;
            int score = PartRects[part].SelectMany(RectPixels)
                .Count(p => (picture.GetPixel(p.x, p.y).a > 0.5f) == (library.GetPixel(offset + p.x, p.y).a > 0.5f));
            if (score > bestScore)
            {
                best = version;
                bestScore = score;
            }
        }
        return best;
    }
}
