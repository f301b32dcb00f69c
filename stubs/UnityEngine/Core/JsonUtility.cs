// Stand-in for Unity's UnityEngine.JsonUtility (JSONSerializeModule): Unity's field rules over Newtonsoft.Json tokens.
using System;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            return WriteObject(obj, obj.GetType(), 0).ToString(Formatting.None);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
            {
                return;
            }
            // Malformed text throws Newtonsoft's JsonReaderException here, while Unity throws an
            // ArgumentException for a JSON parse error.
            ReadInto(objectToOverwrite, JObject.Parse(json));
        }

        // Unity's own structs are written by their public names.
        static string[] StructMembers(Type t)
        {
            switch (t.Name)
            {
                case "Vector2":
                case "Vector2Int":
                    return new[] { "x", "y" };
                case "Vector3":
                case "Vector3Int":
                    return new[] { "x", "y", "z" };
                case "Vector4":
                case "Quaternion":
                    return new[] { "x", "y", "z", "w" };
                case "Color":
                    return new[] { "r", "g", "b", "a" };
                case "Rect":
                    return new[] { "x", "y", "width", "height" };
            }
            return null;
        }

        static MemberInfo Member(Type t, string name)
        {
            return (MemberInfo)t.GetField(name) ?? t.GetProperty(name);
        }

        static Type MemberType(MemberInfo m)
        {
            return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
        }

        static JObject WriteObject(object obj, Type type, int depth)
        {
            var result = new JObject();
            var names = Serializer.IsStubType(type) && type.IsValueType ? StructMembers(type) : null;
            if (names != null)
            {
                foreach (var name in names)
                {
                    var m = Member(type, name);
                    var value = m is FieldInfo f ? f.GetValue(obj) : ((PropertyInfo)m).GetValue(obj);
                    result[name] = WriteValue(value, MemberType(m), depth + 1);
                }
                return result;
            }
            foreach (var f in Serializer.Fields(type))
            {
                if (Serializer.IsSerializable(f.FieldType, true))
                {
                    result[f.Name] = WriteValue(f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            return result;
        }

        static JToken WriteValue(object value, Type type, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                var obj = value as Object;
                return new JObject { ["instanceID"] = obj ? obj.GetInstanceID() : 0 };
            }
            if (type.IsEnum)
            {
                return new JValue(Convert.ToInt64(value));
            }
            if (type == typeof(string))
            {
                return new JValue((string)value ?? "");
            }
            if (type == typeof(char))
            {
                return new JValue((int)(char)value);
            }
            if (type.IsPrimitive)
            {
                return new JValue(value);
            }
            if (type.IsArray || Serializer.IsList(type))
            {
                var array = new JArray();
                if (value != null && depth < Serializer.MaxDepth)
                {
                    var elem = Serializer.ElementType(type);
                    foreach (var item in (IEnumerable)value)
                    {
                        array.Add(WriteValue(item, elem, depth + 1));
                    }
                }
                return array;
            }
            if (depth >= Serializer.MaxDepth)
            {
                return new JObject();
            }
            return WriteObject(value ?? Serializer.CreateObject(type), type, depth);
        }

        static void ReadInto(object target, JObject json)
        {
            var type = target.GetType();
            var names = Serializer.IsStubType(type) && type.IsValueType ? StructMembers(type) : null;
            if (names != null)
            {
                foreach (var name in names)
                {
                    if (json.TryGetValue(name, out var token))
                    {
                        var m = Member(type, name);
                        var value = ReadValue(token, MemberType(m), null);
                        if (m is FieldInfo f)
                        {
                            f.SetValue(target, value);
                        }
                        else
                        {
                            ((PropertyInfo)m).SetValue(target, value);
                        }
                    }
                }
                return;
            }
            foreach (var f in Serializer.Fields(type))
            {
                if (json.TryGetValue(f.Name, out var token) && Serializer.IsSerializable(f.FieldType, true))
                {
                    f.SetValue(target, ReadValue(token, f.FieldType, f.GetValue(target)));
                }
            }
        }

        static object ReadValue(JToken token, Type type, object existing)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                var id = token is JObject o && o.TryGetValue("instanceID", out var idToken) ? idToken.Value<int>() : 0;
                var found = Object.FindByInstanceId(id);
                return type.IsInstanceOfType(found) ? found : null;
            }
            if (type.IsEnum)
            {
                return token.Type == JTokenType.String ? Enum.Parse(type, token.Value<string>()) : Enum.ToObject(type, token.Value<long>());
            }
            if (type == typeof(char))
            {
                return (char)token.Value<int>();
            }
            if (type.IsPrimitive || type == typeof(string))
            {
                return token.ToObject(type);
            }
            if (type.IsArray || Serializer.IsList(type))
            {
                var elem = Serializer.ElementType(type);
                var items = token as JArray ?? new JArray();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(ReadValue(items[i], elem, null), i);
                    }
                    return array;
                }
                var list = (IList)Serializer.CreateObject(type);
                foreach (var item in items)
                {
                    list.Add(ReadValue(item, elem, null));
                }
                return list;
            }
            var target = existing ?? Serializer.CreateObject(type);
            if (token is JObject json)
            {
                ReadInto(target, json);
            }
            return target;
        }
    }
}
