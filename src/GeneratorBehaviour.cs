/*
 * Chooses the sequence of chunk indices. Each returned index is recorded in Hardness, keyed by
 * call count, and the unclamped candidate in Indexes. Candidates come from a shuffled pool of five
 * consecutive values, _generationBase - 4 through _generationBase, which is rebuilt when it
 * empties. Once the sum of recorded indices since the last reset reaches _generationBase squared,
 * the base rises, shifting later pools toward harder chunks. A speed-up is signalled on the 6th,
 * 11th, 16th and later such calls, and whenever the pool must be rebuilt to avoid a repeat.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GeneratorBehaviour
{
    public AnimationCurve Hardness;
    public AnimationCurve Indexes;

    private const float GRAPH_DELTA = 1;

    private float _currentGraphPos;
    private float _maxGenerationPoints;
    private List<int> _customIndexes;
    private bool _isMax;
    private float delta;
    private int _generationBase;

    public GeneratorBehaviour()
    {
        Indexes = new AnimationCurve();
        Hardness = new AnimationCurve();
        _customIndexes = new List<int>();
        // Base 4 gives a first pool of 0 to 4 and a budget of 16 points.
        _generationBase = 4;
        _maxGenerationPoints = Mathf.Pow(_generationBase, 2);
        SetupIndexes();
    }

    private void SetupIndexes()
    {
        _customIndexes.Clear();
        // Base 4 yields 0, 1, 2, 3, 4; base 6 yields 2 through 6.
        for(int i = _generationBase - 4; i < _generationBase + 1; i++)
        {
            Debug.Log("Add " + i);
            _customIndexes.Add(i);
        }
        _customIndexes.Shuffle();
    }

    public int GetNextChunkIndex(int totalChunks, out bool speedUp)
    {
        int currentIndex = 0;
        CalculateNext(totalChunks, out currentIndex, out speedUp);
        // Pool values can exceed the chunk count once the base grows, so the result is clamped to
        // [0, totalChunks - 1]. Only the clamped value enters Hardness.
        currentIndex = Mathf.Clamp(currentIndex, 0, totalChunks - 1);
        Hardness.AddKey(new Keyframe(_currentGraphPos, currentIndex));
        _currentGraphPos++;

        return currentIndex;
    }

    private void CalculateNext(int totalChunks, out int index, out bool speedUp)
    {
        speedUp = false;
        var sum = 0f;

        foreach(var key in Hardness.keys)
        {
            sum += key.value;
        }

        if(_customIndexes.Count == 0)
        {
            SetupIndexes();
        }

        // The very first call always yields 0 and records it only in Indexes.
        if(Hardness.length == 0)
        {
            index = 0;
            Indexes.AddKey(new Keyframe(_currentGraphPos, index));
            return;
        }

        // Hardness holds one key per earlier call, so this is true on calls 6, 11, 16 and later
        // ones.
        if(Hardness.length % 5 == 0)
        {
            Debug.Log("Increase Hardness...(speedup)");
            speedUp = true;
        }

        // Once the base has reached the top, this call restarts the budget from the current sum
        // and picks a random base in [4, totalChunks - 1].
        if(_isMax)
        {
            _isMax = false;
            delta = sum;
            _generationBase = Random.Range(4, totalChunks);
            _maxGenerationPoints = Mathf.Pow(_generationBase, 2);
        }

        // With base 4, once the indices summed since the last reset reach 16, the base becomes 5
        // and the budget becomes 25. The new base only affects the pool at its next rebuild.
        if(sum - delta >= _maxGenerationPoints)
        {
            _isMax = _generationBase >= totalChunks - 1;
            _generationBase++;
            _maxGenerationPoints = Mathf.Pow(_generationBase, 2);
        }

        Debug.Log("Custom Indexes[0]: " + _customIndexes[0] + " Count: " + _customIndexes.Count);
        // Avoids repeating the previous candidate. A matching head is dropped if others remain. If
        // it is the last one, the base is raised and the pool rebuilt, which also signals a
        // speed-up.
        if (Indexes.keys.IsPreviousSame(_customIndexes[0]))
        {
            if(_customIndexes.Count > 1)
            {
                _customIndexes.RemoveAt(0);
            }
            else
            {
                speedUp = true;
                _generationBase++;
                SetupIndexes();
            }
        }

        index = _customIndexes[0];
        _customIndexes.RemoveAt(0);

        Indexes.AddKey(new Keyframe(_currentGraphPos, index));
    }
}
