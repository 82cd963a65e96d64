/*
 * Plays a scripted short game of Sâm against a TableScene. Main takes turns feeding the client
 * server responses (through Respond and Turn) and user clicks (through TableScene.Click). After
 * each stage it calls Step, which prints the requests the client sent since the last step, the
 * local hand, the board cards and each seat. The static scene and printed fields are shared by
 * Main and Step, so Step can run only after Main has built the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The start: plays the game server's part for a short game of three seats, the local user (101) at
/// seat 0, and prints step by step what the client sent, the local hand and the cards on the board.
/// Card values: value / 4 is the rank from 3 (0) to 2 (12), value % 4 the suit.
/// </summary>
public static class ShortGame
{
    /// <summary>
    /// Equals Ids[0], so the local user always sits at seat 0, the seat that Step reads the hand
    /// from.
    /// </summary>
    public const int Mine = 101;
    public static readonly int[] Ids = { 101, 102, 103 };
    public static readonly string[] Names = { "You", "Lan", "Minh" };
    /// <summary>The local hand as dealt: Kd 5s 8c 3s 5h 2s 9s 4s 7d Jh.</summary>
    public static readonly int[] Hand = { 42, 8, 21, 0, 11, 48, 24, 4, 18, 35 };
    /// <summary>
    /// Worked values: 8 / 4 = 2 gives rank "5" and 8 % 4 = 0 gives suit s; 11 gives rank 2 and suit
    /// 3 (h). So this is 5s and 5h, Hand[1] and Hand[4].
    /// </summary>
    public static readonly int[] PairOfFives = { 8, 11 };
    /// <summary>
    /// 25 and 27 share rank 25 / 4 = 6, which is "9", with suits 1 (c) and 3 (h).
    /// </summary>
    public static readonly int[] PairOfNines = { 25, 27 };

    static TableScene scene;
    /// <summary>
    /// Counts the requests of scene.Sent that are already printed, so each request is printed once.
    /// </summary>
    static int printed;

    static void Main()
    {
        scene = new TableScene();
        Console.WriteLine("== the table opens: the jackpot moves to the centre, " + scene.JackPot.transform.localPosition);
        BoardInfos(scene, PlayerStatus.WAITING);
        Step("board infos: three seats");
        scene.Respond(OperationCode.START_GAME);
        Step("start of the game");
        scene.Turn(SamStatus.START_RAFFLE, 2, 10);
        // ListRaffleCardItems is indexed from zero, so index 3 is the fourth card. The click is
        // ignored unless that item is active.
        TableScene.Click(scene.Board.ListRaffleCardItems[3].gameObject);
        Step("raffle: the local user opens the fourth card");
        Raffle(scene);
        Step("end of the raffle: Ah, 6s and 10d");
        Deal(scene);
        Step("deal");
        scene.Turn(SamStatus.START_REGISTER_KNOCK, 2, 5);
        TableScene.Click(scene.Board.btnRegisterKnock);
        scene.Turn(SamStatus.END_REGISTER_KNOCK, 2, true, 3, Mine);
        Step("knock registration: the local user knocks");
        scene.Turn(SamStatus.NEW_ROUND, 2, Mine, 3, 20);
        TableScene.Click(scene.Board.btnSortCards);
        // layCard finds an item by its card's deal slot (CCard.Index), so items 1 and 4 are still
        // 8 (5s) and 11 (5h) after the sort.
        TableScene.Click(scene.Seat(0).ListCardItems[1].gameObject);
        TableScene.Click(scene.Seat(0).ListCardItems[4].gameObject);
        Step("new round: the local user sorts and selects the 5s");
        TableScene.Click(scene.Board.btnGambleCards.gameObject);
        scene.Turn(SamStatus.GAMBLE_CARD, 2, (int)SamCardType.PAIR, 3, PairOfFives, 4, -1, 5, false);
        Step("the local user plays the pair of 5s");
        scene.Turn(SamStatus.CONTINUE_ROUND, 2, 102, 3, 20);
        scene.Turn(SamStatus.GAMBLE_CARD, 2, (int)SamCardType.PAIR, 3, PairOfNines, 4, Mine, 5, false);
        Step("Lan plays a pair of 9s and stops the knock");
        scene.Turn(SamStatus.CONTINUE_ROUND, 2, 103, 3, 20);
        scene.Turn(SamStatus.SKIP_TURN);
        Step("Minh skips");
        scene.Turn(SamStatus.SPECIAL_TURN, 2, 102, 3, Mine, 4, 45000L, 5, 45000L, 6, 5000L, 7, -5000L);
        Step("special turn: the failed knock pays Lan");
        Finish(scene);
        Step("finish");
        EndGame(scene);
        Step("end of the game");
    }

    /// <summary>
    /// sub defaults to the FINISHED status as an int and goes under key 21. The extra pairs in more
    /// are appended as they are, so they must alternate int key and value.
    /// </summary>
    public static void BoardInfos(TableScene table, PlayerStatus status, int sub = (int)SamStatus.FINISHED, params object[] more)
    {
        // Keys 1 to 5 carry what onBoardInfosResponse reads: ids, names, balances and statuses in
        // seat order, then the local id. Every seat gets the same status.
        var parameters = new List<object> { 1, Ids, 2, Names, 3, new long[] { 50000, 40000, 30000 }, 4, new[] { status, status, status }, 5, Mine, 21, sub };
        parameters.AddRange(more);
        table.Respond(OperationCode.BOARD_INFOS, parameters.ToArray());
    }

    public static void Raffle(TableScene table)
    {
        table.Turn(SamStatus.CHOOSE_RAFFLE, 2, 3, 3, 47, 4, Mine, 5, "You");
        // The raffle values decode as 47 to Ah (rank 11, suit 3), 12 to 6s (rank 3, suit 0) and 30
        // to 10d (rank 7, suit 2).
        table.Turn(SamStatus.END_RAFFLE, 2, new[] { 3, 0, 6 }, 3, new[] { 47, 12, 30 }, 4, Ids, 5, Names);
    }

    public static void Deal(TableScene table)
    {
        table.Turn(SamStatus.DEAL_CARDS, 2, Hand, 3, false, 4, 102);
    }

    public static void Finish(TableScene table)
    {
        // Except removes 8 and 11 from the ten dealt cards, leaving eight, in seat order with
        // Lan's eight and Minh's ten.
        int[][] cardsLeft = { Hand.Except(PairOfFives).ToArray(), new[] { 1, 5, 13, 17, 29, 33, 37, 41 }, new[] { 2, 6, 10, 14, 22, 26, 34, 38, 46, 51 } };
        table.Turn(SamStatus.FINISHED, 2, cardsLeft, 3, -1, 4, new[] { 2, 1, -1 }, 5, new[] { RemainCardType.NONE, RemainCardType.NONE, RemainCardType.TWO }, 6, 0);
    }

    public static void EndGame(TableScene table)
    {
        table.Respond(OperationCode.END_GAME, 1, new[] { 1, 0, 1 }, 2, new long[] { 35000, 60000, 25000 }, 3, new long[] { -10000, 15000, -5000 }, 4, new long[] { 0, 0, 0 });
    }

    static void Step(string title)
    {
        Console.WriteLine("== " + title);
        // Skip(printed) shows only the requests added since the previous Step.
        foreach (var request in scene.Sent.Skip(printed))
            Console.WriteLine("  sent: " + (OperationCode)request.OperationCode + " " + string.Join(", ", request.Parameters.Select(p => p.Key + "=" + (p.Value is int[] values ? "[" + string.Join(",", values) + "]" : p.Value))));
        printed = scene.Sent.Count;
        // A trailing "*" marks a selected card.
        Console.WriteLine("  hand: " + string.Join(" ", scene.Seat(0).ListCards.Select(c => c.SpriteName + (c.Selected ? "*" : ""))));
        Console.WriteLine("  board: " + string.Join(" ", scene.Board.BoardCards.Select(c => c.SpriteName)));
        // The result label is printed only while it is active, that is, after showResult and
        // before it is hidden again.
        Console.WriteLine("  seats: " + string.Join("; ", Ids.Select((id, i) => scene.Seat(i)).Select(s => s.lblName.text + " " + s.lblBalance.text + (s.lblResult.gameObject.activeSelf ? " " + s.lblResult.text : ""))));
    }
}
