// Stand-in for UnityEngine.JsonUtility: parses a JSON object into the serialized fields of T.
using System;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            using (var doc = JsonDocument.Parse(json))
            {
                // Here a bare JSON value can fill a primitive or string T; Unity's FromJson throws
                // an ArgumentException unless the JSON is an object.
                return (T)Read(doc.RootElement, typeof(T));
            }
        }

        private static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (type == typeof(bool))
            {
                return e.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            var obj = Activator.CreateInstance(type, true);
            foreach (var f in Object.SerializedFields(type))
            {
                JsonElement value;
                if (e.TryGetProperty(f.Name, out value))
                {
                    f.SetValue(obj, Read(value, f.FieldType));
                }
            }
            return obj;
        }
    }
}
