/*
 * Loads a named text asset from an asset bundle and parses it as level data once, in the
 * constructor.
 */
using UnityEngine;

public class LevelDataLoader
{
    private LevelData _levelData;
    private TextAsset _textAsset;

    public LevelDataLoader(AssetBundle bundle, string name)
    {
        _textAsset = bundle.LoadAsset(name) as TextAsset;
        // When the asset is missing or is not text, _levelData stays at its default value.
        if(_textAsset != null)
        {
            LevelDataParser parser = new LevelDataParser(_textAsset.text);
            _levelData = parser.ParseData();
        }
    }

    public LevelData GetLevelData()
    {
        return _levelData;
    }
}
