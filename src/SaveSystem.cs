/*
 * Saves and loads player stats as a UTF-8 JSON file named save in the platform's persistent data
 * folder. SaveData flattens a PlayerStats into health, damage and a three-element position array
 * that JsonUtility can serialize, and Load rebuilds a PlayerStats from it. Both static methods
 * share one stream field.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

[System.Serializable]
public class SaveData
{
    public float health;
    public float damage;
    /// <summary>
    /// Holds x, y and z in that order, matching the indices Load reads back.
    /// </summary>
    public float[] position = new float[3];

    /// <summary>
    /// Copies the float values out of stats, so later changes to stats do not alter the saved data.
    /// </summary>
    public SaveData(PlayerStats stats)
    {
        health = stats.health;
        damage = stats.damage;

        position[0] = stats.currentPosition.x;
        position[1] = stats.currentPosition.y;
        position[2] = stats.currentPosition.z;
    }
}

public class SaveSystem : MonoBehaviour
{
    private static FileStream stream;
    
    private void Start()
    {
        GameManager.Manager.SaveSystem = this;
    }
    public static void Save(PlayerStats stats)
    {
        // FileMode.Create replaces any earlier save, so only the latest one is kept.
        stream = new FileStream(Application.persistentDataPath + "/save", FileMode.Create);

        SaveData saveData = new SaveData(stats);
        
        byte[] bytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(saveData));
        stream.Write(bytes, 0, bytes.Length);
        
        Debug.Log(stream.ToString());
        Debug.Log(saveData.ToString());
        
        stream.Close();

    }
    
    public static PlayerStats Load()
    {
        SaveData data = null;
        string path = Application.persistentDataPath + "/save";
        // With no save file yet, the caller gets null rather than FileMode.Open's exception.
        if (!File.Exists(path))
            return null;
        stream = new FileStream(path, FileMode.Open);

        // The reader closes the file on the way out, even when the JSON doesn't parse.
        using StreamReader reader = new StreamReader(stream, Encoding.UTF8);
        data = JsonUtility.FromJson<SaveData>(reader.ReadToEnd());
        
        Debug.Log(stream.ToString());
        Debug.Log(path);
        
        stream.Close();
        
        return new PlayerStats
        {
            currentPosition = new Vector3(data.position[0], data.position[1], data.position[2]),
            health = data.health,
            damage = data.damage,
        };
    }
}
