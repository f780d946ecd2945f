/*
 * Sets up a placed NPC character from a JSON text asset. Initialize applies the look string,
 * copies the listed comments into CharacterComment entries and sets the vertical scale to 1.2.
 * GetLook and GetComments each parse the same JSON separately, and each logs and returns null when
 * parsing throws.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using UnityEngine;
using UnityEngine.Networking;



public class FairNPC : MonoBehaviour
{
    [SerializeField] private Character _npc = default;
    [SerializeField] private TextAsset _npcConfigFile;

    private void Start()
    {
        Initialize(_npcConfigFile.text);
    }

    /// <summary>
    /// Takes the NPC's JSON text.
    /// </summary>
    public void Initialize(string dataAsJson)
    {
        _npc.SetLookDefinition(GetLook(dataAsJson));
        // GetComments returns null on a parse failure, which leaves the NPC without comments.
        _npc.InitCommments(GetComments(dataAsJson)?.ToArray(), _npcConfigFile.name);
        _npc.SetScaleY(1.2f);
    }

    List<CharacterComment.Comment> GetComments(string dataAsJson)
    {
        try
        {
            Character.Data loadedData = JsonUtility.FromJson<Character.Data>(dataAsJson);
            List<CharacterComment.Comment> comments = new List<CharacterComment.Comment>();
            // Only Text and AudioURL are copied into each new entry. Any exception while reading
            // the parsed data, including one from the comment array, lands in the catch.
            for (int i = 0; i < loadedData.CharacterComments.Length; i++)
            {
                CharacterComment.Comment comment = new CharacterComment.Comment();
                comment.Text = loadedData.CharacterComments[i].Text;
                comment.AudioURL = loadedData.CharacterComments[i].AudioURL;
                comments.Add(comment);
            }
            return comments;

        }
        catch (Exception e)
        {
            Debug.LogError("json parsing error: " + e.Message);
        }

        return null;
        
    }
   
    string GetLook(string dataAsJson)
    {
        try
        {
            // The whole JSON is parsed a second time just to read the look field.
            Character.Data loadedData = JsonUtility.FromJson<Character.Data>(dataAsJson);
            return loadedData.CharacterLook;

        }
        catch (Exception e)
        {
            Debug.LogError("json parsing error: " + e.Message);
        }
        return null;
    }

}
