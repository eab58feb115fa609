using System.Collections.Generic;
using Fenlera;
using UnityEngine;

/// <summary>
/// Developer console drawn with IMGUI: a CONSOLE button opens a grid of action buttons built by
/// InitialiseButtonList (an action that cannot run now shows as a plain box), CLOSE shuts it. A
/// page of its own (like the log) sets hideMainConsole and calls ShowMainConsole when done.
/// </summary>
public class Console : MonoBehaviour
{
    protected List<ConsoleAction> buttonList;
    protected bool hideMainConsole;
    private bool open;

    void Start()
    {
        InitialiseButtonList();
    }

    protected virtual void InitialiseButtonList()
    {
        buttonList = new List<ConsoleAction>();
    }

    /// <summary>
    /// Scales with the screen: 24 at a width of 768.
    /// </summary>
    public int GetFontSize()
    {
        return Mathf.RoundToInt(Screen.width / 768f * 24f);
    }

    public void ShowMainConsole()
    {
        hideMainConsole = false;
    }

    void OnGUI()
    {
        if (hideMainConsole || buttonList == null)
        {
            return;
        }
        GUI.skin.button.fontSize = GetFontSize();
        float padding = Screen.width * 0.05f;
        float width = (Screen.width - padding * 3) / 2;
        float height = Screen.height / 12f;

        if (!open)
        {
            if (GUI.Button(new Rect(padding, padding, width / 2, height / 2), "CONSOLE"))
            {
                open = true;
            }
            return;
        }

        // Two columns, top down, with CLOSE after the last action.
        for (int i = 0; i <= buttonList.Count; i++)
        {
            Rect box = new Rect(padding + (i % 2) * (width + padding), padding + (i / 2) * (height + padding), width, height);
            if (i == buttonList.Count)
            {
                if (GUI.Button(box, "CLOSE"))
                {
                    open = false;
                }
            }
            else if (!buttonList[i].IsEnabled())
            {
                GUI.Box(box, buttonList[i].label);
            }
            else if (GUI.Button(box, buttonList[i].label))
            {
                buttonList[i].Invoke();
            }
        }
    }
}
