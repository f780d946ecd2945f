// Stand-in for PlayFab's JSON types (a game server's SDK): a JSON object of named values.
using System.Collections.Generic;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object> { }
}
