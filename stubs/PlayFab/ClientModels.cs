// Stands in for PlayFab (a game's server and sign-in service): the client request and result types the game uses.
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        /// <summary>True: an unknown custom ID gets a new account; false: it fails.</summary>
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class GetSharedGroupDataRequest
    {
        public string SharedGroupId;
        /// <summary>Null or empty: every key of the group.</summary>
        public List<string> Keys;
    }

    public class SharedGroupDataRecord
    {
        public string Value;
    }

    public class GetSharedGroupDataResult
    {
        /// <summary>The asked keys the group holds; keys it lacks are left out.</summary>
        public Dictionary<string, SharedGroupDataRecord> Data = new Dictionary<string, SharedGroupDataRecord>();
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        /// <summary>Any object (an anonymous one, a dictionary); its members are the function's parameters.</summary>
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ExecuteCloudScriptResult
    {
        /// <summary>A PlayFab.Json.JsonObject.</summary>
        public object FunctionResult;
    }
}
