// A fresh program start resets the game's static state, as a new process would: the static fields'
// values seen at the first start are put back (collections as new copies) at every later one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALMENO;
using VoiceChatRoom;

namespace Host
{
    public static class GameStatics
    {
        static Dictionary<FieldInfo, object> s_Initial;

        public static void Reset()
        {
            if (s_Initial == null)
            {
                var types = typeof(VoiceChatRoomData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
                    .Append(typeof(MultiStateMachine<VoiceChatStates>));
                s_Initial = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .ToDictionary(f => f, f => Copy(f.GetValue(null)));
            }
            foreach (var field in s_Initial) field.Key.SetValue(null, Copy(field.Value));
        }

        static object Copy(object value)
        {
            if (value is Array array) return array.Clone();
            if (value is IEnumerable && !(value is string))
            {
                var type = value.GetType();
                var copyConstructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(type));
                if (copyConstructor != null) return copyConstructor.Invoke(new[] { value });
            }
            return value;
        }
    }
}
