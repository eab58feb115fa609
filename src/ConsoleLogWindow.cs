/*
 * Collects every Unity log message through the threaded log callback into a fixed-size ring buffer
 * of text lines, and draws them with IMGUI in a scrollable, filterable box while visible. Log
 * turns each message, and for errors and exceptions a "Call stack:" header plus each stack line,
 * into one buffer entry per text line, dropping the oldest entry when full. Show opens the window,
 * and its CLOSE button hides it and hands back to the Console component on the same object. The
 * show and hide buttons only skip lines while drawing, so hidden lines stay in the buffer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Runtime.CompilerServices;

public class ConsoleLogWindow : MonoBehaviour
{
    [SerializeField]
    private bool _openOnError = false;
    
    [SerializeField]
    private int _logSize = 256;
    
    /// <summary>
    /// One buffer entry holds a single text line, and Stack keeps the full stack of the message it
    /// came from.
    /// </summary>
    private class Line{
        public LogType Type;
        public string Stack;
        public string Log;
        public Color Color;
        public int PixelWidth;
    }
    
    enum ConsoleState
    {
        Clear = 0,

        Warning = 1,
        Error = 2
    }
    
    /// <summary>
    /// Escalates from Clear to Warning to Error as messages arrive and returns to Clear only when
    /// CLOSE is pressed.
    /// </summary>
    private ConsoleState _consoleState = ConsoleState.Clear;

    private bool showLogs = true;
    private bool showErrors = true;
    private bool showWarnings = true;

    /// <summary>
    /// Ring buffer whose slots are allocated once in SetLogSize and then overwritten in place.
    /// </summary>
    private Line[] m_LoggedLines;
    /// <summary>
    /// _firstLine is the oldest entry and _currentLine the next slot to write, and equal values
    /// mean the buffer is empty, so at most Length - 1 lines are kept.
    /// </summary>
    private int _firstLine = 0;
    private int _currentLine = 0;

    private Vector2 m_scrollPosition = Vector2.zero;
    /// <summary>
    /// Content size measured during the previous OnGUI pass and used as the scroll view's content
    /// rect in the next one.
    /// </summary>
    private Vector2 m_textSize = Vector2.zero;

    private GUIStyle _buttonConsoleStyle;

    private GUIStyle _buttonNormal;
    private GUIStyle _buttonWarning;
    private GUIStyle _buttonError;
    
    /// <summary>
    /// Console component on the same object, supplying the font size and restoring the main console
    /// on close.
    /// </summary>
    private Console m_mainController;
    private bool m_visible;
    
    void Start(){
        m_mainController = GetComponent<Console>();
        // The buffer is created before the handler is attached. The threaded callback can fire off
        // the main thread, so Log and OnGUI take turns on the buffer.
        SetLogSize(_logSize);
        Application.logMessageReceivedThreaded += Log;
    }

    void OnDestroy(){
        Application.logMessageReceivedThreaded -= Log;
    }
    
    public void Show(){
        m_visible = true;
    }
    
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void Log(string log, string stack, LogType type){
        // Errors and exceptions are red and warnings yellow, while logs and asserts stay white.
        Color col = Color.white;
        switch(type){
            case LogType.Error:
                col = Color.red;
                break;
            case LogType.Exception:
                col = Color.red;
                break;
            case LogType.Warning:
                // A warning only raises the state from Clear, so it never lowers an Error.
                if(_consoleState == ConsoleState.Clear){
                    _consoleState = ConsoleState.Warning;
                }
                col = Color.yellow;
                break;
            case LogType.Log:
                break;
            case LogType.Assert:
                break;
            default:
                throw new ArgumentOutOfRangeException("LogType", type, "Console Log: Unrecognised LogTupe ");
        }
        // Each newline-separated segment takes one slot, so "a\nb" uses two entries.
        string[] split = log.Split('\n');
        foreach(string str in split){
            m_LoggedLines[_currentLine].Type = type;
            m_LoggedLines[_currentLine].Stack = stack;
            m_LoggedLines[_currentLine].Log = str;
            m_LoggedLines[_currentLine].Color = col;
            _currentLine = (_currentLine + 1) % m_LoggedLines.Length;
            // When the write index catches up with the oldest entry, the oldest is dropped. With 4
            // slots, the fourth write wraps _currentLine to 0 and pushes _firstLine to 1, leaving
            // three lines.
            if(_currentLine == _firstLine){
                _firstLine = (_firstLine + 1) % m_LoggedLines.Length;
            }
        }
        // Only errors and exceptions get their call stack listed
        if(type != LogType.Exception && type != LogType.Error){
            return;
        }

        // Ok we are going to show one...
        if(_consoleState == ConsoleState.Clear || _consoleState == ConsoleState.Warning){
            _consoleState = ConsoleState.Error;
        }

        // Writes a "Call stack:" header entry before the stack lines, using the same wrap rule as
        // above.
        m_LoggedLines[_currentLine].Type = type;
        m_LoggedLines[_currentLine].Stack = stack;
        m_LoggedLines[_currentLine].Log = "Call stack:";
        m_LoggedLines[_currentLine].Color = col;
        _currentLine = (_currentLine + 1) % m_LoggedLines.Length;
        if(_currentLine == _firstLine){
            _firstLine = (_firstLine + 1) % m_LoggedLines.Length;
        }
        // A trailing newline in the stack text yields one extra empty entry.
        split = stack.Split('\n');
        foreach(string str in split){
            m_LoggedLines[_currentLine].Type = type;
            m_LoggedLines[_currentLine].Stack = stack;
            m_LoggedLines[_currentLine].Log = str;
            m_LoggedLines[_currentLine].Color = col;
            _currentLine = (_currentLine + 1) % m_LoggedLines.Length;
            if(_currentLine == _firstLine){
                _firstLine = (_firstLine + 1) % m_LoggedLines.Length;
            }
        }
    }
    
    /// <summary>
    /// Throws away all logged lines and resets both indices. Every slot is filled with a blank
    /// white Log entry so that Log only has to overwrite fields.
    /// </summary>
    public void SetLogSize(int newSize){
        _currentLine = 0;
        _firstLine = 0;
        m_LoggedLines = new Line[newSize];
        for(int i=0; i<m_LoggedLines.Length; ++i){
            m_LoggedLines[i] = new Line {Type = LogType.Log, Stack = string.Empty, Log = string.Empty, Color = Color.white, PixelWidth = 0};
        }        
    }
    
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void OnGUI(){
        if(!m_visible){
            return;
        }
        if(m_LoggedLines == null || m_LoggedLines.Length <= 0){
            return;
        }
        // The styles are built on the first visible draw because GUI.skin can only be read inside
        // OnGUI.
        if(_buttonConsoleStyle == null){
            _buttonNormal = new GUIStyle(GUI.skin.button);
            _buttonWarning = new GUIStyle(GUI.skin.button);
            _buttonError = new GUIStyle(GUI.skin.button);

            _buttonError.fontSize = _buttonWarning.fontSize = _buttonNormal.fontSize = m_mainController.GetFontSize();

            _buttonNormal.normal.textColor = Color.white;

            _buttonWarning.normal.textColor = Color.yellow;
            _buttonWarning.fontStyle = FontStyle.Bold;

            _buttonError.normal.textColor = Color.red;
            _buttonError.fontStyle = FontStyle.Bold;

            _buttonConsoleStyle = _buttonNormal;
        }
        // Word wrap is off, so each entry stays one row high and long lines are reached by
        // scrolling horizontally.
        GUIStyle lineStyle = new GUIStyle(GUI.skin.label);
        lineStyle.wordWrap = false;
        
        // Chnage the width of the scrollbar in a resolution independent way
        GUI.skin.verticalScrollbar.fixedWidth = (Screen.width / 768f) * 32f;
        // At 1536 px screen width every scrollbar dimension becomes 64, twice the 32 used at 768.
        // The horizontal bar also scales by width, not height.
        GUI.skin.verticalScrollbarThumb.fixedWidth = (Screen.width / 768f) * 32f;
        GUI.skin.horizontalScrollbar.fixedHeight = (Screen.width / 768f) * 32f;
        GUI.skin.horizontalScrollbarThumb.fixedHeight = (Screen.width / 768f) * 32f;
        
        // Draws the button row first and returns the area above it for the log box.
        Rect layout = OnGUI_DrawLayout();        
        GUI.Box(layout, string.Empty);
        
        bool isPressed = Input.GetButton("Fire1") || Input.touchCount > 0;
        // Auto-scroll stays on only while the view was at the bottom by last frame's size and
        // nothing is pressed or touched, so dragging up to read older lines is not snapped back.
        bool autoScroll = (m_scrollPosition.y >= m_textSize.y - layout.height) && !isPressed;
        
        m_scrollPosition = GUI.BeginScrollView(layout, m_scrollPosition, new Rect(0, 0, m_textSize.x, m_textSize.y), true, true);
        // One row height, measured from a sample string, is used for every entry.
        int height = (int)lineStyle.CalcHeight(new GUIContent("WWW"), 999);        
        Rect textBox = new Rect(20, 0, m_textSize.x, height);
        
        // The width is rebuilt from the visible lines each frame and is never less than the box
        // width.
        m_textSize.x = 0;
        // Walks from the oldest entry to the newest, and draws nothing when the two indices are
        // equal.
        int i = _firstLine;
        while(i != _currentLine){
            Line line = m_LoggedLines[i];
            // Assert lines match no filter, so they are always drawn.
            bool skipLine = (line.Type == LogType.Log && !showLogs) || (line.Type == LogType.Warning && !showWarnings) 
                            || ((line.Type == LogType.Error || line.Type ==  LogType.Exception) && !showErrors);
            if(!skipLine){
                lineStyle.normal.textColor = m_LoggedLines[i].Color;
                GUI.Label(textBox, m_LoggedLines[i].Log, lineStyle);
                textBox.y += height;
                int width = (int)lineStyle.CalcSize(new GUIContent(m_LoggedLines[i].Log)).x;
                m_textSize.x = Mathf.Max(new float[] { width, m_textSize.x, layout.width });
            }
            
            i = (i+1) % m_LoggedLines.Length;
            if(i == _currentLine){
                break;
            }
        }
        
        // scroll to bottom
        if(autoScroll && m_scrollPosition.y < m_textSize.y){
            m_scrollPosition.y = textBox.y - layout.height;
        }
        
        // Stored for the next frame's content rect and auto-scroll check.
        m_textSize.y = textBox.y;
        
        GUI.EndScrollView();
    }
    
    
    /// <summary>
    /// Lays four equal buttons along the bottom. On a 1000x800 screen the padding is 50, each
    /// button is 225 wide and 100 high at y 650, and the returned log area is (50, 50, 900, 600).
    /// </summary>
    Rect OnGUI_DrawLayout(){
        float padding = Screen.width * 0.05f;
        float itemWidth = (Screen.width - padding*2) / 4;
        float buttonHeight = Screen.height / 8f;
        
        Rect box = new Rect(padding, Screen.height - buttonHeight - padding, itemWidth, buttonHeight);
        // Clears the state and hides the window, so Show must be called to open it again.
        if(GUI.Button(box, "CLOSE")){
            m_mainController.ShowMainConsole();
            _consoleState = ConsoleState.Clear;
            m_visible = false;
        }
        box.x += itemWidth;
        // The toggles run before the line loop in OnGUI, so a change takes effect in the same
        // pass.
        if(GUI.Button(box, showLogs ? "HIDE\nLOGS" : "SHOW\nLOGS")){
            showLogs = !showLogs;
        }
        box.x += itemWidth;
        if(GUI.Button(box, showWarnings ? "HIDE\nWARNING" : "SHOW\nWARNING")){
            showWarnings = !showWarnings;
        }
        box.x += itemWidth;
        if(GUI.Button(box, showErrors ? "HIDE\nERROR" : "SHOW\nERROR")){
            showErrors = !showErrors;
        }
        
        return new Rect(padding, padding, Screen.width - padding*2 , Screen.height - padding*2 - buttonHeight);
    }
}
