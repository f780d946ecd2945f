/*
 * Looks up a command-line switch by exact name and returns the argument after it, or an empty
 * string when the switch is absent or comes last.
 */
using System;
using UnityEngine;

///helper class for all kind of simple functions
namespace Basics {

public static class HelperFunctions {

    public static string GetArg(string name)
    {
        var args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == name && args.Length > i + 1)
            {
                return args[i + 1];
            }
        }
        
        return "";
    }
}


}
