/*
 * Stores any serializable object in PlayerPrefs as the Base64 text of its BinaryFormatter bytes,
 * and reads it back the same way.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class PlayerPrefsSerializer
{
    /// <summary>
    /// One formatter instance is shared by every save and load.
    /// </summary>
    public static BinaryFormatter bf = new BinaryFormatter();

    public static void Save(string prefKey, object serializableObject)
    {
        MemoryStream memoryStream = new MemoryStream();
        bf.Serialize(memoryStream, serializableObject);
        // Base64 turns the binary bytes into text, because only a string is stored here.
        string serializedObject = Convert.ToBase64String(memoryStream.ToArray());
        PlayerPrefs.SetString(prefKey, serializedObject);
    }

    public static object Load(string prefKey)
    {
        string serializedObject = PlayerPrefs.GetString(prefKey, string.Empty);

        // A missing key and a stored empty string both give null.
        if (serializedObject == string.Empty)
        {
            return null;
        }

        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(serializedObject));

        return bf.Deserialize(memoryStream);
    }

    /// <summary>
    /// Checks HasKey instead of testing for an empty string, and returns default(T) boxed when the
    /// key is absent. The cast throws if the stored object is not a T, and callers still receive an
    /// object.
    /// </summary>
    public static object Load<T>(string prefKey)
    {

        if (!PlayerPrefs.HasKey(prefKey))
        {
            return default(T);
        }

        string serializedObject = PlayerPrefs.GetString(prefKey);

        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(serializedObject));

        T t = (T)bf.Deserialize(memoryStream);

        return t;
    }
}
