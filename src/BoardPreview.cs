using Fenlera;
using Syreza;
using UnityEngine;

/// <summary>
/// The atlas of letter tiles that level previews draw from: the current language's letters laid
/// out row by row, from the top left, in a square grid. GetUVsOfTile gives a letter's cell corners
/// (top-left, top-right, bottom-left, bottom-right); a letter not in the atlas (such as the empty
/// cell "_") gets a zero-size cell.
/// </summary>
public class BoardPreview : Singleton<BoardPreview>
{
    public static BoardPreview instance
    {
        get { return Instance; }
    }

    public Vector2[] GetUVsOfTile(string tile)
    {
        string letters = Singleton<MasterCommanderBase>.Instance.Localization.language.Chars;
        int index = letters.IndexOf(tile.ToUpper(), System.StringComparison.Ordinal);
        if (index < 0)
        {
            return new Vector2[] { Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero };
        }

        int side = Mathf.CeilToInt(Mathf.Sqrt(letters.Length));
        float size = 1f / side;
        float left = (index % side) * size;
        float top = 1f - (index / side) * size;
        return new Vector2[]
        {
            new Vector2(left, top), new Vector2(left + size, top),
            new Vector2(left, top - size), new Vector2(left + size, top - size)
        };
    }
}
