/*
 * On Start, reads every line of two name-list files under the application's data folder into local
 * arrays.
 */
using System.IO;
using UnityEngine;

public class SocialTest : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        string[] arrayOfPlayerNames = File.ReadAllLines(Application.dataPath + "/GameResources/MiscFiles/playerNames.txt");
        string[] arrayOfCommunityNames = File.ReadAllLines(Application.dataPath + "/GameResources/MiscFiles/communitesNames.txt");
    }
}
