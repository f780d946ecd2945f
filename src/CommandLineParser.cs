/*
 * Reads the process arguments once at Start and, when a second argument exists, hands it to
 * whichever of the booth, standee and NPC references are set. The booth receives the text read
 * from that argument used as a path, and the standee receives the raw argument. The NPC receives a
 * look string and a comment array parsed from a JSON file of that name in the dynamicdata folder
 * beside the application data folder. GetLook and GetComments each read and parse that file
 * separately.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Reads the first command-line argument (args[0] is the executable) as a file name and passes it
/// to the booth (as the file's content), standee and NPC set on this object.
/// </summary>
public class CommandLineParser : MonoBehaviour
{
    public string testJson = "";

    [SerializeField]
    private FairBoothSpawner _booth;

    [SerializeField]
    private FairStandee _standee;

    [SerializeField]
    private Character _npc;

    private void Start()
    {
        string[] args = System.Environment.GetCommandLineArgs();
        if(args.Length > 1)
        {
            Debug.Log("CommandLineArgs: " + args[1]);

            if (_booth != null)
            {
                _booth.Initialize(LoadBoothJsonContent(args[1]));
            }

            if (_standee != null)
            {
                _standee.Initialize(args[1]);
            }

            if (_npc != null)
            {
                // The same file supplies both the look string and the comment list; if loading
                // fails GetComments returns null and the NPC has no comments.
                _npc.SetLookDefinition(GetLook(args[1]));
                _npc.InitCommments(GetComments(args[1])?.ToArray(), null);
            }
        }
    }

    private List<CharacterComment.Comment> GetComments(string testJson)
    {
        // Example: the argument "npc.json" resolves to "<dataPath>/../dynamicdata/npc.json". A
        // rooted argument replaces the folder, because Path.Combine keeps only the rooted part.
        string path = System.IO.Path.Combine(Application.dataPath + "/../dynamicdata/", testJson);

        Debug.Log("Loading npc (comments) json @ " + path);

        Character.Data jsonData = new Character.Data();
        if (System.IO.File.Exists(path))
        {
            string dataAsJson = System.IO.File.ReadAllText(path);
            try
            {
                // Failures while parsing or copying are caught and logged, and the method then
                // returns null.
                jsonData = JsonUtility.FromJson<Character.Data>(dataAsJson);
                List<CharacterComment.Comment> comments = new List<CharacterComment.Comment>();
                for (var i = 0; i < jsonData.CharacterComments.Length; i++)
                {
                    // Only Text and AudioURL are copied into each new comment.
                    CharacterComment.Comment comment = new CharacterComment.Comment();
                    comment.Text = jsonData.CharacterComments[i].Text;
                    comment.AudioURL = jsonData.CharacterComments[i].AudioURL;
                    comments.Add(comment);
                }
                return comments;
            }
            catch (System.Exception e)
            {
                Debug.LogError("json loading error: " + e.Message);
            }
            return null;
        }
        else
        {
            Debug.LogError("Cannot load npc (comments) json @ " + path);
            return null;
        }
    }

    private string GetLook(string testJson)
    {
        string path = System.IO.Path.Combine(Application.dataPath + "/../dynamicdata/", testJson);

        Debug.Log("Loading npc (look) json @ " + path);

        if (System.IO.File.Exists(path))
        {
            string dataAsJson = System.IO.File.ReadAllText(path);
            try
            {
                Character.Data jsonData = JsonUtility.FromJson<Character.Data>(dataAsJson);
                // Returns the parsed CharacterLook string; the method returns null when the file
                // is missing or parsing throws.
                return jsonData.CharacterLook;
            }
            catch (System.Exception e)
            {
                Debug.LogError("json loading error: " + e.Message);
            }
            return null;
        }
        else
        {
            Debug.LogError("Cannot load npc (look) json @ " + path);
            return null;
        }
    }

    private string LoadBoothJsonContent(string fileName)
    {
        // Unlike the NPC paths, the booth file name is used as given, so a name that is not rooted
        // resolves against the working directory. A missing file passes an empty string to the
        // booth.
        if (System.IO.File.Exists(fileName))
        {
            return System.IO.File.ReadAllText(fileName);
        }
        else
        {
            Debug.LogError("Cannot load booth json @ " + fileName);
            return "";
        }
    }
}
