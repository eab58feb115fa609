// The device's display as text: the active objects under each root, indented, with what the
// player sees of them (texts, buttons, toggles, images) and the IMGUI buttons drawn.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class ScreenText
{
    public static string Print()
    {
        var text = new StringBuilder();
        foreach (GameObject root in Player.Roots) Print(root.transform, 0, text);
        if (GUI.DrawnButtons.Count > 0) text.AppendLine("gui: " + string.Join(" ", GUI.DrawnButtons.Select(b => "[" + b + "]")));
        return text.ToString();
    }

    private static void Print(Transform t, int depth, StringBuilder text)
    {
        GameObject go = t.gameObject;
        if (!go.activeInHierarchy) return;
        text.Append(new string(' ', depth * 2)).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text label && label.enabled) text.Append(" \"").Append(label.text).Append('"');
            else if (c is Button button) text.Append(button.interactable ? " [button]" : " [button, off]");
            else if (c is Toggle toggle) text.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            else if (c is Image image && image.enabled) text.Append(" [image]");
        }
        text.AppendLine();
        foreach (Transform child in t) Print(child, depth + 1, text);
    }
}
