/*
 * Dialogue asset that builds the JSON file paths for a dialogue name, with a separate editor file
 * kept under another folder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Dialogue", menuName = "Dialogue/Dialogue", order = 1)]
public class DialogueObject : ScriptableObject
{
    public const string DIALOGUE_PATH = "Assets/Resources/Dialogues/Files/";
    public const string DIALOGUE_PATH_EDITOR = "Assets/GameResources/Dialogues/Files/";

    const string FORMAT_PATH_EDITOR = "{0}{1}_editor.json";
    const string FORMAT_PATH = "{0}{1}.json";

    public string GetName()
    {
        return this.name;
    }

    public static string GetPath(string name)
    {
        // For example, "intro" gives Assets/Resources/Dialogues/Files/intro.json, and
        // GetEditorPath gives Assets/GameResources/Dialogues/Files/intro_editor.json.
        return string.Format(FORMAT_PATH, DIALOGUE_PATH, name); 
    }

    public static string GetEditorPath(string name)
    {
        return string.Format(FORMAT_PATH_EDITOR, DIALOGUE_PATH_EDITOR, name);
    }
}
