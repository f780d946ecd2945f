// Stand-in for the Unity engine's JsonUtility: Newtonsoft.Json held to Unity's serialization rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// A null field of a [Serializable] class type is left out of the output here, whereas
        /// Unity's JsonUtility writes such a field as an object holding that class's default field
        /// values.
        /// </summary>
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(Settings).Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            try { return JsonConvert.DeserializeObject(json, type, Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }


        /// <summary>
        /// Fields only: public ones and [SerializeField] non-public ones; not static, readonly or [NonSerialized], and only of a
        /// type Unity serializes (primitives, enums, strings, UnityEngine value types, [Serializable] classes and structs, and
        /// one-dimensional arrays or List&lt;T&gt; of those). Engine-declared fields of UnityEngine.Object are left out.
        /// A null string, array or list is written as "" or [].
        /// </summary>
        sealed class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (typeof(Object).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine")) break;
                    var own = new List<MemberInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType))
                            own.Add(f);
                    members.InsertRange(0, own); // base class fields come first
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                Type t = p.PropertyType;
                if (t == typeof(string) || t.IsArray || IsList(t))
                    p.ValueProvider = new EmptyForNull(p.ValueProvider, t);
                return p;
            }

            static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

            static bool IsSerializable(Type t) =>
                t.IsArray ? t.GetArrayRank() == 1 && IsElement(t.GetElementType())
                : IsList(t) ? IsElement(t.GetGenericArguments()[0])
                : IsElement(t);

            /// <summary>
            /// A field that refers to a UnityEngine.Object fails this test and is not written at
            /// all, whereas Unity's JsonUtility writes such a reference as an instanceID number.
            /// </summary>
            static bool IsElement(Type t) =>
                t.IsPrimitive || t.IsEnum || t == typeof(string)
                || !t.IsArray && !IsList(t) && !t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t)
                   && (t.Namespace == "UnityEngine" || (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System"));
        }

        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider _inner;
            readonly Type _type;
            public EmptyForNull(IValueProvider inner, Type type) { _inner = inner; _type = type; }
            public void SetValue(object target, object value) => _inner.SetValue(target, value);
            public object GetValue(object target) => _inner.GetValue(target)
                ?? (_type == typeof(string) ? "" : _type.IsArray ? Array.CreateInstance(_type.GetElementType(), 0) : Activator.CreateInstance(_type));
        }
    }
}
