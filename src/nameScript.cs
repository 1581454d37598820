using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the name typed in the main menu, and draws rivals' names from names.txt.
/// </summary>
public class nameScript : MonoBehaviour
{
    public InputField nameField;

    string playerName;

    TextAsset namesAsset;
    string[] namesArray;

    void Awake()
    {
        namesAsset = Resources.Load("names") as TextAsset;
        namesArray = namesAsset.text.Split('\n');
    }

    public void setPlayerName()
    {
        // An empty field gives the player a random name, like a rival's.
        if (nameField.text == string.Empty)
        {
            playerName = getRandomName(false);
        }
        else
        {
            playerName = nameField.text;
        }
    }

    public string getPlayerName()
    {
        return playerName;
    }

    public string getRandomName(bool option)
    {
        return namesArray[Random.Range(0, namesArray.Length)];
    }
}
