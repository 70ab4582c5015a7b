/*
 * Helpers for MonoBehaviours: reflection-based injection that fills members marked MonoBean with a
 * component found in the scene, a small CSV reader that feeds rows to a callback, and a coroutine
 * that reports asynchronous level loading.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Libs.Unity.Attributes;
using UnityEngine;

public static class UnityUtils
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// The scene's component of that type, an active one first; inactive objects are searched too.
    /// </summary>
    private static UnityEngine.Object FindBean(Type type)
    {
        var all = Resources.FindObjectsOfTypeAll(type).OfType<Component>().ToList();
        // Null when nothing matches, in which case the injectors leave the member as it was.
        return all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault();
    }

    public static void InjectFields(object target)
    {
        // Walks up the base types because DeclaredOnly returns only each level's own members,
        // private ones included.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            foreach (var field in type.GetFields(Members))
            {
                if (field.IsDefined(typeof(MonoBeanAttribute), true))
                {
                    var bean = FindBean(field.FieldType);
                    if (bean != null) field.SetValue(target, bean);
                }
            }
        }
    }

    public static void InjectProperties(object target)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            foreach (var property in type.GetProperties(Members))
            {
                // Read-only properties are skipped even when marked.
                if (property.IsDefined(typeof(MonoBeanAttribute), true) && property.CanWrite)
                {
                    var bean = FindBean(property.PropertyType);
                    if (bean != null) property.SetValue(target, bean, null);
                }
            }
        }
    }

    /// <summary>
    /// Calls row with the header and each following non-blank line, split on commas.
    /// </summary>
    public static void ReadCsv(TextAsset csv, Action<string[], string[]> row)
    {
        string[] header = null;
        foreach (var line in csv.text.Split('\n'))
        {
            // Stripping \r lets CRLF files parse: "id,name\r\n1,stone\n" gives header [id, name]
            // and one call with [1, stone].
            var text = line.TrimEnd('\r');
            if (text.Trim().Length == 0) continue;
            var cells = text.Split(',');
            if (header == null) header = cells;
            else row(header, cells);
        }
    }

    public static IEnumerator LoadLevel(string level, Action<float> progress)
    {
        var operation = Application.LoadLevelAsync(level);
        // Reports progress once per frame while loading, then 1 when done; the caller must run
        // this as a coroutine.
        while (!operation.isDone)
        {
            progress(operation.progress);
            yield return null;
        }
        progress(1);
    }
}
