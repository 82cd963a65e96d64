// Stand-in for NGUI (the UI widgets and their localization): only the members that the project calls.
// Widgets keep their plain state; nothing is drawn. A click reaches a widget as the OnClick message.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UILabel : UIWidget
{
    public string text;
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
    /// <summary>What the inspector wires the button to.</summary>
    public Action onClick;

    void OnClick()
    {
        if (isEnabled && onClick != null)
            onClick();
    }
}

/// <summary>Looks keys up in the key table that ships with the project (Resources/Localization.csv).</summary>
public static class Localization
{
    static Dictionary<string, string> table;

    public static string Get(string key)
    {
        if (table == null)
        {
            table = new Dictionary<string, string>();
            using (var reader = new StreamReader(typeof(Localization).Assembly.GetManifestResourceStream("Localization.csv")))
            {
                reader.ReadLine();
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    int comma = line.IndexOf(',');
                    if (comma > 0)
                        table[line.Substring(0, comma)] = line.Substring(comma + 1);
                }
            }
        }
        string text;
        return table.TryGetValue(key, out text) ? text : key;
    }
}
