// The device's display as text: the active objects under each root that show something, indented,
// with what the player sees of them (texts, buttons, toggles, images not faded out, a board tile's
// place counted from the bottom left, the hint meter's steps left) and the IMGUI labels and buttons drawn.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class ScreenText
{
    public static string Print()
    {
        var text = new StringBuilder();
        foreach (GameObject root in Player.Roots) text.Append(Print(root.transform, 0));
        if (GUI.DrawnButtons.Count + GUI.DrawnLabels.Count > 0)
        {
            text.AppendLine("gui: " + string.Join(" ", GUI.DrawnLabels.Select(l => "\"" + l + "\"").Concat(GUI.DrawnButtons.Select(b => "[" + b + "]"))));
        }
        return text.ToString();
    }

    // An object is printed when it or an object under it shows a text, image, button or toggle.
    private static string Print(Transform t, int depth)
    {
        GameObject go = t.gameObject;
        if (!go.activeInHierarchy) return "";
        var shown = new StringBuilder();
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text label && label.enabled && label.color.a > 0f) shown.Append(" \"").Append(label.text).Append('"');
            else if (c is Button button) shown.Append(button.interactable ? " [button]" : " [button, off]");
            else if (c is Toggle toggle) shown.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            else if (c is Image image && image.enabled && image.color.a > 0f) shown.Append(" [image]");
            else if (c is CanvasGroup group && group.alpha < 1f) shown.Append(" [faded]");
            else if (c is HintometerController meter) shown.Append(" [" + meter.AmountLeftToReward() + " to a hint]");
            else if (c is WB2TileController tile) shown.Append(tile.onBoard ? " at " + tile.tileData.x + "," + tile.tileData.y : " [found]");
        }
        string children = string.Concat(t.Cast<Transform>().Select(child => Print(child, depth + 1)));
        if (shown.Length == 0 && children.Length == 0) return "";
        return new string(' ', depth * 2) + go.name + shown + System.Environment.NewLine + children;
    }
}
