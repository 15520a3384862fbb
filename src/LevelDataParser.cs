/*
 * Turns a JSON string into LevelData with JsonUtility.
 */
using UnityEngine;
using System;

public class LevelDataParser
{
    private string _textFile;

    public LevelDataParser(string textFile)
    {
        _textFile = textFile;
    }

    public LevelData ParseData()
    {
        LevelData data = default(LevelData);
        // A parse exception is logged and the default value returned, so callers get that default
        // on bad input.
        try
        {
            data = JsonUtility.FromJson<LevelData>(_textFile);
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception: " + ex.Message);
        }
        return data;
    }
}
