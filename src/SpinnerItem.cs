/*
 * Plain data for one spinner slice: id, label text, win percentage and type.
 */
using UnityEngine;

public class SpinnerItem
{
    public int id;
    public string text;
    public Sprite sprite;
    public float percentage;
    public int type;
}
