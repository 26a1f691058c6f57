using BELRENEXEditor;
using UnityEngine;

/// <summary>
/// IMGUI grid of 4 rows by 5 buttons inside a scroll view that covers the middle 60% of the screen.
/// </summary>
public class ScrollViewTrial : MonoBehaviour
{
    Vector2 scrollposition = new Vector2();
    float hscrollbarval;
    Vector2 buttonpos;
    public int number;
    int ypos;
    int xpos;
    public int selGridInt = 0;
    public string[] selStrings = new string[]{ "radio1","radio2","radio3","radio4"};
    // Use this for initialization
    void Start()
    {
        ypos = 0;
        xpos = 0;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnGUI()
    {
        // The content rect is a full screen width wide, as a row of five buttons is, and as tall,
        // so the view scrolls both ways to reach every button.
        scrollposition = GUI.BeginScrollView(new Rect(Screen.width * 0.2f, Screen.height * 0.2f, Screen.width * 0.6f, Screen.height * 0.6f),
            scrollposition, new Rect(0, 0, Screen.width, Screen.width));
        Debug.Log(scrollposition);

        for (int i = 0; i < 4; ++i)
        {
            GUILayout.BeginHorizontal();
            for (int j = 0; j < 5; ++j)
            {
                GUILayout.BeginVertical();
                // Each button is at least a fifth of the screen wide, so five in a row take the
                // full screen width.
                GUILayout.Button("A", GUILayout.MinWidth(Screen.width * 0.2f), GUILayout.MinHeight(Screen.height / 4));
                GUILayout.EndVertical();

            }
            GUILayout.EndHorizontal();
        }
        GUI.EndScrollView();
    }
}
