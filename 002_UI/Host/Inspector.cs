/*
 * Fills the empty serialized fields of components and plain serializable objects with new objects.
 * Add attaches a component and calls Fill. Fill walks the class and its base classes and asks
 * Create for a value for each empty field. Create may make child GameObjects under the owner and
 * fill them in turn, so one call can build a whole tree of placeholders.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// シーンから読み込んだ時のUnityのシリアライザの代わり：
/// [Serializable]クラスは実体を作り、リストは空、GameObject/部品の項目は項目名の空オブジェクトを作る
/// </summary>
public static class Inspector
{
    /// <summary>
    /// 部品を追加して、その項目を埋める
    /// </summary>
    public static T Add<T>(GameObject owner) where T : Component
    {
        var component = owner.AddComponent<T>();
        Fill(component, owner);
        return component;
    }

    /// <summary>
    /// 空のオブジェクトを作る（UIなのでRectTransform付き）
    /// </summary>
    public static GameObject Placeholder(string name, GameObject parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    /// <summary>
    /// まだ空の項目だけ埋める（先に設定した値はそのまま）
    /// </summary>
    public static void Fill(object target, GameObject owner)
    {
        // Walks from the actual type up through its bases and stops before MonoBehaviour or
        // object. DeclaredOnly keeps each level's fields from being seen twice.
        for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Skips readonly fields, NonSerialized fields, private fields without
                // SerializeField, and fields that already hold a value.
                if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)
                    || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    || !IsEmpty(field.GetValue(target)))
                {
                    continue;
                }
                var value = Create(field.FieldType, field.Name, owner);
                // Create returns null for types it cannot build, such as strings and value types,
                // and those fields stay as they are.
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }
    }

    private static bool IsEmpty(object value)
    {
        // A destroyed Unity object compares equal to null, so a destroyed reference also counts as
        // empty.
        return value == null || (value is UnityEngine.Object o && o == null);
    }

    private static object Create(Type type, string name, GameObject owner)
    {
        if (type == typeof(GameObject))
        {
            return Placeholder(name, owner);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            // A component gets its own child object named after the field, and its fields are
            // filled with that child as owner, so nested references nest one level further down.
            var go = Placeholder(name, owner);
            var component = go.AddComponent(type);
            Fill(component, go);
            return component;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        if (type.IsArray)
        {
            // Arrays start empty rather than null.
            return Array.CreateInstance(type.GetElementType(), 0);
        }
        if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
        {
            return Activator.CreateInstance(type);
        }
        if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false))
        {
            // A plain serializable class is filled with the same owner, so its GameObject fields
            // become siblings under that owner rather than children of a new object.
            var instance = Activator.CreateInstance(type, true);
            Fill(instance, owner);
            return instance;
        }
        return null;
    }
}
