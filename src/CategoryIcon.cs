using System;
using UnityEngine;

/// <summary>
/// The icon and colour of one pack category, e.g. "animals".
/// </summary>
[Serializable]
public class CategoryIcon
{
    public string category;
    public Sprite sprite;
    public Color color;
}
