/*
 * Writes, reads and deletes one binary save file per scene number in the persistent data folder.
 * Save drops elements whose IsApplyDone() is false, then serializes the list with BinaryFormatter.
 * Load reads it back through a binder that admits only the save types. A null list is stored as an
 * empty one, and a scene with no file loads as an empty list.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

public class SaveManagerHelper
{
    static bool _logSaveLoad = false;       // debug

    static string GetPath(int sceneNr)
    {
        string saveFileName = Path.Combine(Application.persistentDataPath, "WoodySceneSave_" + sceneNr + ".json");

        return saveFileName;
    }

    public static void Save(int sceneNrToSave, SaveDataList saveDataList)
    {
        // A null list or a null elements collection is replaced by an empty list, so a file is
        // still written and later loads as empty.
        if (saveDataList == null || saveDataList.elements == null)
        {
            saveDataList = GetEmptySaveDataList(sceneNrToSave);
        }

        string saveFileName = GetPath(sceneNrToSave);

        // File.Create overwrites any earlier save for this scene.
        FileStream fileStream = File.Create(saveFileName);

        // debug:
        string output = "Items <color=magenta>saved</color>:\n";

        if (saveDataList.elements.Count > 0)
        {
            bool allOk = true;

            // Walks backwards so RemoveAt does not shift the indices still to be visited.
            for (int i = (saveDataList.elements.Count - 1); i >= 0; i--)
            {
                // Null entries are only reported; they stay in the list and are serialized as
                // null.
                if (saveDataList.elements[i] == null)
                {
                    Debug.LogWarning("<color=magenta>SaveStuff</color> element " + i + " is null and can not be saved");

                    allOk = false;
                }
                else if (!saveDataList.elements[i].IsApplyDone())
                {
                    Debug.LogWarning("<color=magenta>SaveStuff</color> Element " + i + " was not applied. Position and type will be corrupt, ignoreing element, item can not be restored later");

                    saveDataList.elements.RemoveAt(i);

                    allOk = false;
                }

                // Once any element fails, allOk stays false, so no item at a lower index is
                // logged.
                if (_logSaveLoad && allOk)
                {
                    output += " item: '" + saveDataList.elements[i].GetEnumType() + "'  levelId: " + saveDataList.elements[i].levelId + "\n";
                }
            }
        }

        if (_logSaveLoad)
        {
            Debug.Log(output);
        }

        BinaryFormatter binaryFormatter = new BinaryFormatter();

        try
        {
            binaryFormatter.Serialize(fileStream, saveDataList);
        }
        finally
        {
            // Closing in finally releases the file even when serialization throws; the exception
            // still reaches the caller.
            fileStream.Close();
        }
    }

    public static SaveDataList Load(int sceneNrToLoad)
    {
        // Starting from an empty list means a scene with no file loads as empty instead of null.
        SaveDataList saveDataList = GetEmptySaveDataList(sceneNrToLoad);

        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // With the binder, Deserialize throws SerializationException for any type outside its
        // list; that exception, like any other read error, propagates out of Load.
        binaryFormatter.Binder = new SaveTypesBinder();

        string saveFileName = GetPath(sceneNrToLoad);

        if (File.Exists(saveFileName))
        {
            using (FileStream file = File.Open(saveFileName, FileMode.Open))
            {
                saveDataList = (SaveDataList)binaryFormatter.Deserialize(file);

                file.Close();

                if (_logSaveLoad)
                {
                    string output = "Items <color=magenta>loaded</color>:\n";

                    if (saveDataList != null && saveDataList.elements != null && saveDataList.elements.Count > 0)
                    {
                        for (int i = 0; i < saveDataList.elements.Count; i++)
                        {
                            output += " item: '" + saveDataList.elements[i].GetEnumType() + "'  levelId: " + saveDataList.elements[i].levelId + "\n";
                        }
                    }
                    else
                    {
                        output += " - ";
                    }

                    Debug.Log(output);
                }
            }
        }

        return saveDataList;
    }

    public static void Delete(int sceneNr)
    {
        string saveFileName = GetPath(sceneNr);

        // Nothing happens when the scene has no save file.
        if (File.Exists(saveFileName))
        {
            File.Delete(saveFileName);
        }
    }

    public static SaveDataList GetEmptySaveDataList(int sceneNr)
    {
        SaveDataList saveDataList = new SaveDataList
        {
            elements = new List<SaveData>()
        };

        return saveDataList;
    }

    /// <summary>
    /// Admits only the types a save file holds, so a file that names any other type is refused.
    /// Names are compared without their assembly parts, as a file names the lists' types by mscorlib.
    /// </summary>
    class SaveTypesBinder : SerializationBinder
    {
        static readonly Type[] saveTypes = { typeof(SaveDataList), typeof(SaveData), typeof(List<SaveData>), typeof(List<bool>), typeof(List<int>), typeof(List<float>), typeof(List<string>) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Both names lose their assembly parts before they are compared; the assemblyName
            // argument is not consulted.
            Type type = Array.Find(saveTypes, t => WithoutAssemblies(t.FullName) == WithoutAssemblies(typeName));
            if (type == null)
            {
                throw new SerializationException("type not allowed in a save file: " + typeName);
            }
            return type;
        }

        static string WithoutAssemblies(string typeName)
        {
            // Removes each ", " and the text after it up to the next bracket, so
            // "System.Collections.Generic.List`1[[SaveData, SomeAssembly]]" becomes
            // "System.Collections.Generic.List`1[[SaveData]]", while a name without commas is
            // unchanged.
            return Regex.Replace(typeName, @", [^\[\]]*", "");
        }
    }

    private static PLaceableItem[] DebugRemoveWithName(string name, PLaceableItem[] data)
    {
        List<PLaceableItem> list = new List<PLaceableItem>();

        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].name != name)
            {
                list.Add(data[i]);
            }
        }

        PLaceableItem[] result = new PLaceableItem[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            result[i] = list[i];
        }

        return result;
    }
}
