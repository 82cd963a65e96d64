/*
 * Per-game layout constants: hand size, the local seat's position while playing, and the spacing
 * of cards on the board and in hand.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameConfigs
{
    public static readonly Dictionary<GameCode, int> NumCardsPerPlayer = new Dictionary<GameCode, int> { { GameCode.SAM, 10 } };
    public static readonly Dictionary<GameCode, Vector3> MinePlayerPositionWhenPlaying = new Dictionary<GameCode, Vector3> { { GameCode.SAM, new Vector3(0f, -250f, 0f) } };
    public static readonly Vector3 CardOnBoardOffset = new Vector3(0.12f, 0f, 0f);
    /// <summary>
    /// Card k of a hand sits k times this offset from CardsArea.
    /// </summary>
    public static readonly Vector3 CardOnHandOffset = new Vector3(0.15f, 0f, 0f);
}
