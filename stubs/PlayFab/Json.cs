// Stands in for PlayFab (a game's server and sign-in service): PlayFab.Json's JsonObject, the type of a cloud function's result.
using System.Collections.Generic;

namespace PlayFab.Json
{
    /// <summary>A cloud function's result: named values, strings except "serverTime" (a ulong).</summary>
    public class JsonObject : Dictionary<string, object> { }
}
