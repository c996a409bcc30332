using System;
using System.Collections.Generic;
using Tetris.Models;

namespace Tetris.Core;

/// <summary>
/// 7-bag randomizer: every bag deals the seven pieces once each in shuffled order. Upcoming pieces
/// are queued ahead, so what PeekUpcoming shows is exactly what PopNext gives next.
/// </summary>
public sealed class BagRandomizer
{
    private static readonly TetrominoType[] AllTypes =
    {
        TetrominoType.I, TetrominoType.J, TetrominoType.L, TetrominoType.O,
        TetrominoType.S, TetrominoType.T, TetrominoType.Z
    };

    private readonly Random _random;
    private readonly List<TetrominoType> _queue = new();

    public BagRandomizer()
    {
        _random = new Random();
    }

    public BagRandomizer(int seed)
    {
        _random = new Random(seed);
    }

    public TetrominoType PopNext()
    {
        FillQueue(1);
        TetrominoType next = _queue[0];
        _queue.RemoveAt(0);
        return next;
    }

    /// <summary>
    /// Deals further bags into the queue when count reaches past the current one.
    /// </summary>
    public IReadOnlyList<TetrominoType> PeekUpcoming(int count)
    {
        FillQueue(count);
        return _queue.GetRange(0, count);
    }

    /// <summary>
    /// Drops the queued pieces so the next game starts with a fresh bag. The generator is not
    /// reseeded, so each game's sequence differs.
    /// </summary>
    public void Reset()
    {
        _queue.Clear();
    }

    private void FillQueue(int count)
    {
        while (_queue.Count < count)
        {
            var bag = (TetrominoType[])AllTypes.Clone();
            _random.Shuffle(bag);
            _queue.AddRange(bag);
        }
    }
}
