/*
 * Serializable save shapes plus a static JSON store under Application.persistentDataPath. SaveData
 * serialises with JsonUtility and overwrites the file, LoadData and TryLoadData read it back, and
 * DeleteData removes it. Every method catches exceptions and logs them instead of throwing.
 * Callers learn of failure only through a default(T) result or a false return.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Learning
{
    [System.Serializable]
    public class BuildingItemData
    {
        /// <summary>
        /// Initialised here so a freshly constructed object starts with an empty list rather than
        /// null.
        /// </summary>
        public List<ItemData> itemDataList= new List<ItemData>();
    }

    [System.Serializable]
    public class ItemData
    {
        public string itemId;
        public bool isLocked;
        public int totalPurchased;
    }

    [System.Serializable]
    public class BuildingElementData
    {
        public List<ElementData> elementDataList = new List<ElementData>();
    }

    [System.Serializable]
    public class ElementData
    {
        public string elementName;
        /// <summary>
        /// Stored as text with a default of "0", so any counting has to parse it.
        /// </summary>
        public string usedForHowManyTimes = "0";
        public string itemId = string.Empty;
        public List<int> listOfPartIndices = new List<int>();
    }
    public static class GameData
    {
        // Helper method to get the file path
        private static string GetFilePath(string fileName)
        {
            // Path.Combine returns fileName unchanged when it is already an absolute path.
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        // Save data to a JSON file
        public static void SaveData<T>(string fileName, T data)
        {
            try
            {
                // The second argument pretty-prints the JSON. JsonUtility writes only fields Unity
                // can serialise, such as public fields of [Serializable] types.
                string json = JsonUtility.ToJson(data, true);
                // WriteAllText creates the file or replaces its whole contents.
                File.WriteAllText(GetFilePath(fileName), json);
                Debug.Log("Data saved to " + GetFilePath(fileName));
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to save data: " + e.Message);
            }
        }

        // Load data from a JSON file
        public static T LoadData<T>(string fileName)
        {
            try
            {
                string filePath = GetFilePath(fileName);
                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    // Malformed JSON throws here and ends in the catch below.
                    return JsonUtility.FromJson<T>(json);
                }
                else
                {
                    Debug.LogWarning("File not found: " + filePath);
                    // For the class types in this file default(T) is null, so callers must check
                    // before use.
                    return default(T);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to load data: " + e.Message);
                return default(T);
            }
        }

        // Delete a file with a specific name
        public static bool DeleteData(string fileName)
        {
            try
            {
                string filePath = GetFilePath(fileName);
                if (File.Exists(filePath))
                {
                    // Returns true only when a file existed and was removed.
                    File.Delete(filePath);
                    Debug.Log("Deleted file: " + filePath);
                    return true;
                }
                else
                {
                    Debug.LogWarning("File not found: " + filePath);
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to delete data: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Same read as LoadData, but the return value says whether a file was found and parsed
        /// without an exception.
        /// </summary>
        public static bool TryLoadData<T>(string fileName, out T data)
        {
            try
            {
                string filePath = GetFilePath(fileName);
                if (File.Exists(filePath))
                {
                    string json = File.ReadAllText(filePath);
                    data = JsonUtility.FromJson<T>(json);
                    return true;
                }
                else
                {
                    Debug.LogWarning("File not found: " + filePath);
                    data = default(T); // Return default value for the type T if the file does not exist
                    return false;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Failed to load data: " + e.Message);
                data = default(T); // Return default value for the type T if an error occurs
                return false;
            }
        }
    }
}
