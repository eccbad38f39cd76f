// Stand-in for Unity's UnityEngine.JsonUtility (engine core): public and [SerializeField] fields of serializable types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // Type.IsSerializable and FieldInfo.IsNotSerialized read the [Serializable] and [NonSerialized] marks.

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
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
            {
                WriteObject(writer, obj, obj.GetType());
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            using var doc = JsonDocument.Parse(json);
            return (T)ReadObject(doc.RootElement, typeof(T));
        }

        // Unity's rules: instance fields, public or [SerializeField], not readonly or [NonSerialized],
        // declared by the type or its bases short of the engine's classes, of a type Unity can serialize.
        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && (t.IsValueType || t.Assembly != typeof(JsonUtility).Assembly); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum)
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            // Object references are left out here, while Unity writes them as instance IDs.
            return !type.IsAbstract && !type.IsGenericType && !typeof(Object).IsAssignableFrom(type)
                && (type.IsSerializable || (type.IsValueType && type.Namespace == "UnityEngine"));
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            }
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        }

        /// <summary>
        /// No nesting limit here; Unity stops serializing classes nested deeper than 10 levels.
        /// </summary>
        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in Fields(type))
            {
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive || type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (ElementType(type) is Type element)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? Array.Empty<object>())
                {
                    WriteValue(writer, item, element);
                }
                writer.WriteEndArray();
            }
            else
            {
                // Unity has no null for serialized objects: a missing one is written as a fresh instance.
                WriteObject(writer, value ?? Engine.Create(type), type);
            }
        }

        private static object ReadObject(JsonElement json, Type type)
        {
            // A MonoBehaviour or ScriptableObject type is created here too; Unity's FromJson
            // refuses those types.
            object obj = Engine.Create(type);
            if (json.ValueKind != JsonValueKind.Object)
            {
                return obj;
            }
            foreach (FieldInfo f in Fields(type))
            {
                if (json.TryGetProperty(f.Name, out JsonElement value))
                {
                    f.SetValue(obj, ReadValue(value, f.FieldType));
                }
            }
            return obj;
        }

        private static object ReadValue(JsonElement json, Type type)
        {
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : null;
            }
            if (type == typeof(bool))
            {
                return json.ValueKind == JsonValueKind.True;
            }
            if (type.IsPrimitive)
            {
                return type == typeof(float) || type == typeof(double) ? Convert.ChangeType(json.GetDouble(), type) : Convert.ChangeType(json.GetDecimal(), type);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, json.GetInt64());
            }
            if (ElementType(type) is Type element)
            {
                var items = new List<object>();
                if (json.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in json.EnumerateArray())
                    {
                        items.Add(ReadValue(item, element));
                    }
                }
                IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    if (type.IsArray)
                    {
                        list[i] = items[i];
                    }
                    else
                    {
                        list.Add(items[i]);
                    }
                }
                return list;
            }
            return ReadObject(json, type);
        }
    }
}
