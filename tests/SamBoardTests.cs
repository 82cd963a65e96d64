/*
 * Drives the Sam table scene from the player's side. Each test builds a TableScene and feeds it
 * board info, operation responses and turn messages. It clicks the scene's objects, then checks
 * the seats, the board and what went into Sent. Playing and Dealt build their starting states in
 * order: board info first, then START_GAME, then the deal, so later tests can begin mid-game. An
 * empty Sent after a click shows the scene refused the action itself, without asking the server.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The board, GameController and the scripts keep static state, as in Unity: one table at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The table at play, through GameController's response handler and the clicks, on the start's scene.</summary>
public class SamBoardTests
{
    /// <summary>
    /// The local player is named by this value in turn messages, in the same place other seats
    /// appear by their own ids; 102 is Lan, as the knock test shows when 102 lights Seat(1)'s icon.
    /// </summary>
    const int Mine = ShortGame.Mine;

    /// <summary>
    /// START_GAME comes after the board info because it acts on the seats that BoardInfos created.
    /// The next test shows it puts the first three seats and Mine into PLAYING.
    /// </summary>
    static TableScene Playing()
    {
        var table = new TableScene();
        ShortGame.BoardInfos(table, PlayerStatus.WAITING);
        table.Respond(OperationCode.START_GAME);
        return table;
    }

    /// <summary>
    /// Goes straight from START_GAME to the deal with no raffle. Tests that start here skip the
    /// raffle phase.
    /// </summary>
    static TableScene Dealt()
    {
        TableScene table = Playing();
        ShortGame.Deal(table);
        return table;
    }

    /// <summary>
    /// Compares cards by face, so a played pair reads as { "9c", "9h" } whatever objects hold it.
    /// </summary>
    static string[] Sprites(System.Collections.Generic.IEnumerable<CCard> cards)
    {
        return cards.Select(c => c.SpriteName).ToArray();
    }

    /// <summary>
    /// Calling BoardInfos twice checks that the card items are made once: each seat still has 10,
    /// and the cards area holds 50 children rather than twice that. The jackpot keeps its zero
    /// position while the board is active and only moves to (0.8, 0.8, 0) once the board is
    /// switched off.
    /// </summary>
    [Fact]
    public void OpeningTheTableMakesTheCardItemsOnceAndMovesTheJackpot()
    {
        var table = new TableScene();
        Assert.Equal(Vector3.zero, table.JackPot.transform.localPosition);
        ShortGame.BoardInfos(table, PlayerStatus.WAITING);
        ShortGame.BoardInfos(table, PlayerStatus.WAITING);
        Assert.All(table.Board.ListPlayers, seat => Assert.Equal(10, seat.ListCardItems.Count));
        Assert.Equal(50, table.Board.ListCardsArea.transform.childCount);
        Assert.Equal("Lan", table.Seat(1).lblName.text);
        Assert.Equal("40000", table.Seat(1).lblBalance.text);
        Assert.False(table.Seat(3).gameObject.activeSelf);
        table.Board.gameObject.SetActive(false);
        Assert.Equal(new Vector3(0.8f, 0.8f, 0f), table.JackPot.transform.localPosition);
    }

    [Fact]
    public void JoiningABoardInProgressShowsTheHandAndTheBoardAgain()
    {
        var table = new TableScene();
        // The ten-card hand minus the pair of fives leaves eight cards. That is why exactly the
        // first eight items show faces and item 8 is hidden.
        int[] hand = ShortGame.Hand.Except(ShortGame.PairOfFives).ToArray();
        ShortGame.BoardInfos(table, PlayerStatus.PLAYING, (int)SamStatus.GAMBLE_CARD, 22, new[] { 8, 8, 10 }, 23, Mine, 24, hand,
            25, 102, 26, ShortGame.PairOfNines, 27, new[] { true, false, false }, 31, 15);
        SamPlayerController mine = table.Seat(0), lan = table.Seat(1);
        Assert.Equal(new[] { "Kd", "8c", "3s", "2s", "9s", "4s", "7d", "Jh" }, mine.ListCardItems.Take(8).Select(i => i.Background.spriteName));
        Assert.False(mine.ListCardItems[8].gameObject.activeSelf);
        Assert.Equal(new[] { "9c", "9h" }, Sprites(table.Board.BoardCards));
        Assert.Equal(new[] { "9c", "9h" }, table.Board.BoardCardItems.Select(i => i.Background.spriteName));
        // Board items are the very item objects of the seat that played them, not separate ones.
        // With eight cards left, Lan's item 8 is the first card of the pair on the board.
        Assert.Same(lan.ListCardItems[8], table.Board.BoardCardItems[0]);
        Assert.Equal("8", lan.lblRemainCards.text);
        Assert.True(mine.iconRegisterKnock0.activeSelf);
        Assert.Equal("15", mine.lblTimer.text);
        Assert.True(table.Board.btnGambleCards.gameObject.activeSelf);
        // On joining, the gamble button is present but not enabled, since nothing is selected yet.
        Assert.False(table.Board.btnGambleCards.isEnabled);
        // Lan continues the round and plays a second pair, so the count shown for Lan drops from 8
        // to 6, one for each card played.
        table.Turn(SamStatus.CONTINUE_ROUND, 2, 102, 3, 20);
        table.Turn(SamStatus.GAMBLE_CARD, 2, (int)SamCardType.PAIR, 3, new[] { 28, 30 }, 4, -1, 5, false);
        Assert.Equal("6", lan.lblRemainCards.text);
    }

    /// <summary>
    /// Once the game starts, the local seat is moved to the configured Sam position. Raffling stays
    /// off until a START_RAFFLE turn arrives.
    /// </summary>
    [Fact]
    public void StartingAGameMakesTheSeatsPlayAndPlacesTheLocalPlayer()
    {
        TableScene table = Playing();
        Assert.All(table.Board.ListPlayers.Take(3), seat => Assert.Equal(PlayerStatus.PLAYING, seat.Status));
        Assert.Equal(PlayerStatus.PLAYING, table.Board.Mine.Status);
        Assert.Equal(GameConfigs.MinePlayerPositionWhenPlaying[GameCode.SAM], table.Seat(0).transform.localPosition);
        Assert.False(table.Board.CanRaffle);
    }

    [Fact]
    public void TheRaffleSendsTheChosenSlotAndOpensTheChosenCards()
    {
        TableScene table = Playing();
        table.Turn(SamStatus.START_RAFFLE, 2, 10);
        Assert.Equal(8, table.Board.ListRaffleCardItems.Count);
        Assert.Equal("10", table.Seat(2).lblTimer.text);
        // The sent value is the index of the clicked item, 3, not a card value. After
        // ShortGame.Raffle the same index 3 shows the local player's card.
        TableScene.Click(table.Board.ListRaffleCardItems[3].gameObject);
        var sent = Assert.Single(table.Sent);
        Assert.Equal((byte)OperationCode.TURN, sent.OperationCode);
        Assert.Equal(SamStatus.CHOOSE_RAFFLE, sent.Parameters[1]);
        Assert.Equal(3, sent.Parameters[2]);
        ShortGame.Raffle(table);
        Assert.Equal("Ah", table.Board.ListRaffleCardItems[3].Background.spriteName);
        Assert.Equal("You", table.Board.ListRaffleCardItems[3].lblName.text);
        Assert.Equal("10d", table.Board.ListRaffleCardItems[6].Background.spriteName);
        Assert.Equal("Minh", table.Board.ListRaffleCardItems[6].lblName.text);
        // Slots nobody chose keep the card back.
        Assert.Equal(CardItemController.BackSpriteName, table.Board.ListRaffleCardItems[1].Background.spriteName);
    }

    /// <summary>
    /// The board info here leaves the local user outside the game, so the scene refuses the click
    /// itself. Nothing reaches Sent and the toast shows the reason instead.
    /// </summary>
    [Fact]
    public void AWatchingUserWhoClicksARaffleCardGetsTheToast()
    {
        var table = new TableScene();
        ShortGame.BoardInfos(table, PlayerStatus.WAITING, (int)SamStatus.FINISHED, 5, 999);
        table.Respond(OperationCode.START_GAME);
        table.Turn(SamStatus.START_RAFFLE, 2, 10);
        TableScene.Click(table.Board.ListRaffleCardItems[0].gameObject);
        Assert.Empty(table.Sent);
        Assert.True(table.Controller.lblToast.gameObject.activeSelf);
        Assert.Equal("Only a player at the table can open a card", table.Controller.lblToast.text);
    }

    [Fact]
    public void TheDealGivesTheHandFromTheServerAndMarksTheDealer()
    {
        TableScene table = Playing();
        table.Turn(SamStatus.START_RAFFLE, 2, 10);
        ShortGame.Raffle(table);
        ShortGame.Deal(table);
        SamPlayerController mine = table.Seat(0), lan = table.Seat(1);
        // The deal clears the raffle cards away. The hand keeps the server's order, and item i
        // sits at CardsArea plus i steps of CardOnHandOffset, so item 3 is three offsets out.
        // Other seats get card backs.
        Assert.Equal(0, table.Board.RaffleCard.transform.childCount);
        Assert.Equal(ShortGame.Hand, mine.ListCards.Select(c => c.Value));
        Assert.Equal("Kd", mine.ListCardItems[0].Background.spriteName);
        Assert.Equal(mine.CardsArea.transform.position + GameConfigs.CardOnHandOffset * 3, mine.ListCardItems[3].transform.position);
        Assert.Equal(CardItemController.BackSpriteName, lan.ListCardItems[0].Background.spriteName);
        Assert.True(lan.iconDealer.activeSelf);
        Assert.False(mine.iconDealer.activeSelf);
        Assert.Equal("10", lan.lblRemainCards.text);
        Assert.True(lan.RemainCardsArea.activeSelf);
        Assert.True(table.Board.btnSortCards.activeSelf);
        // Cards take no selection while the deal runs.
        TableScene.Click(mine.ListCardItems[1].gameObject);
        Assert.False(mine.ListCards[1].Selected);
    }

    [Fact]
    public void KnockRegistrationSendsTheChoiceAndMarksTheRegisteredSeat()
    {
        TableScene table = Dealt();
        table.Turn(SamStatus.START_REGISTER_KNOCK, 2, 5);
        Assert.True(table.Board.btnRegisterKnock.activeSelf);
        // Cancelling sends false as parameter 1 and hides the register button at once, before any
        // reply. The later END_REGISTER_KNOCK with 102 marks only Lan and hides the local timer.
        TableScene.Click(table.Board.btnCancelRegisterKnock);
        Assert.Equal(false, Assert.Single(table.Sent).Parameters[1]);
        Assert.False(table.Board.btnRegisterKnock.activeSelf);
        table.Turn(SamStatus.END_REGISTER_KNOCK, 2, true, 3, 102);
        Assert.True(table.Seat(1).iconRegisterKnock0.activeSelf);
        Assert.False(table.Seat(0).iconRegisterKnock0.activeSelf);
        Assert.False(table.Seat(0).lblTimer.gameObject.activeSelf);
    }

    [Fact]
    public void ARoundSortsSelectsAndPlaysOnlyWhatTheRulesAllow()
    {
        TableScene table = Dealt();
        SamPlayerController mine = table.Seat(0);
        table.Turn(SamStatus.NEW_ROUND, 2, Mine, 3, 20);
        // Sorting reorders ListCards but not the items. Item 3 moves to the first slot at
        // CardsArea's position, so a maintainer must not assume item index equals hand position
        // after a sort.
        TableScene.Click(table.Board.btnSortCards);
        Assert.Equal(new[] { "3s", "4s", "5s", "7d", "8c", "9s", "5h", "Jh", "Kd", "2s" }, Sprites(mine.ListCards));
        Assert.Equal(mine.CardsArea.transform.position, mine.ListCardItems[3].transform.position);
        TableScene.Click(mine.ListCardItems[1].gameObject);
        // A selected card is raised above CardsArea. A second click on item 8 later lowers it
        // again.
        Assert.True(mine.ListCardItems[1].transform.position.y > mine.CardsArea.transform.position.y);
        TableScene.Click(mine.ListCardItems[8].gameObject);
        // Items 1 and 8 are not a legal combination, so the gamble click sends nothing. Items 1
        // and 4 are the two fives, and they go out as a PAIR with ShortGame.PairOfFives.
        TableScene.Click(table.Board.btnGambleCards.gameObject);
        Assert.Empty(table.Sent);
        TableScene.Click(mine.ListCardItems[8].gameObject);
        TableScene.Click(mine.ListCardItems[4].gameObject);
        TableScene.Click(table.Board.btnGambleCards.gameObject);
        var sent = Assert.Single(table.Sent);
        Assert.Equal(SamCardType.PAIR, sent.Parameters[1]);
        Assert.Equal(ShortGame.PairOfFives, sent.Parameters[2]);
        // The button hides as soon as the play is sent. The board only changes when the
        // GAMBLE_CARD turn echoes the play back.
        Assert.False(table.Board.btnGambleCards.gameObject.activeSelf);
        table.Turn(SamStatus.GAMBLE_CARD, 2, (int)SamCardType.PAIR, 3, ShortGame.PairOfFives, 4, -1, 5, false);
        Assert.Equal(new[] { "5s", "5h" }, Sprites(table.Board.BoardCards));
        // Once the play is confirmed, the played items become the board items, eight cards remain
        // in the hand, and item 8 takes the first slot at CardsArea.
        Assert.Equal(new[] { mine.ListCardItems[1], mine.ListCardItems[4] }, table.Board.BoardCardItems);
        Assert.Equal(new[] { "7d", "8c", "9s", "3s", "4s", "Jh", "Kd", "2s" }, Sprites(mine.ListCards));
        Assert.Equal(mine.CardsArea.transform.position, mine.ListCardItems[8].transform.position);
    }

    [Fact]
    public void OtherSeatsPlayAndSkipAndRoundsContinueAndRenew()
    {
        TableScene table = Dealt();
        SamPlayerController mine = table.Seat(0), lan = table.Seat(1);
        table.Turn(SamStatus.END_REGISTER_KNOCK, 2, true, 3, Mine);
        table.Turn(SamStatus.NEW_ROUND, 2, 102, 3, 20);
        // On Lan's turn the local gamble button stays hidden and Lan's timer shows the 20 sent in
        // the turn.
        Assert.False(table.Board.btnGambleCards.gameObject.activeSelf);
        Assert.Equal("20", lan.lblTimer.text);
        table.Turn(SamStatus.GAMBLE_CARD, 2, (int)SamCardType.PAIR, 3, ShortGame.PairOfNines, 4, Mine, 5, true);
        Assert.Equal(new[] { "9c", "9h" }, Sprites(table.Board.BoardCards));
        // Lan's played pair turns face up on Lan's own items. The same message sets the knock
        // results on both Lan's seat and the local seat.
        Assert.Equal("9c", lan.ListCardItems[0].Background.spriteName);
        Assert.Equal("8", lan.lblRemainCards.text);
        Assert.True(lan.iconOneCard.activeSelf);
        Assert.Equal("Knock stopped", lan.lblResult.text);
        Assert.Equal("Knock failed", mine.lblResult.text);
        table.Turn(SamStatus.CONTINUE_ROUND, 2, Mine, 3, 20);
        Assert.True(table.Board.btnSkipTurn.gameObject.activeSelf);
        Assert.False(table.Board.btnGambleCards.isEnabled);
        // Skipping sends SamCardType.NONE. The skip icon appears only when the server's SKIP_TURN
        // arrives.
        TableScene.Click(table.Board.btnSkipTurn.gameObject);
        Assert.Equal(SamCardType.NONE, Assert.Single(table.Sent).Parameters[1]);
        table.Turn(SamStatus.SKIP_TURN);
        Assert.True(mine.iconSkipTurn.activeSelf);
        // A new round empties BoardCards and clears skip icons. It also tints the last board items
        // grey (100, 100, 100) and turns Lan's played card back to its back sprite.
        table.Turn(SamStatus.NEW_ROUND, 2, 103, 3, 20);
        Assert.Empty(table.Board.BoardCards);
        Assert.False(mine.iconSkipTurn.activeSelf);
        Color grey = new Color32(100, 100, 100, 255);
        Assert.All(table.Board.BoardCardItems, item => Assert.Equal(grey, item.Background.color));
        Assert.Equal(CardItemController.BackSpriteName, lan.ListCardItems[0].Background.spriteName);
    }

    [Fact]
    public void TheSpecialTurnSetsBothBalancesAndPays()
    {
        TableScene table = Dealt();
        table.Turn(SamStatus.NEW_ROUND, 2, 102, 3, 20);
        // Both new balances come in this message, Lan's 45000 and the local 44000. The local chip
        // ends on Lan's seat, showing the payment goes from the local seat to Lan, and Lan's timer
        // is hidden.
        table.Turn(SamStatus.SPECIAL_TURN, 2, 102, 3, Mine, 4, 45000L, 5, 44000L, 6, 5000L, 7, -5000L);
        Assert.Equal("45000", table.Seat(1).lblBalance.text);
        Assert.Equal("44000", table.Seat(0).lblBalance.text);
        Assert.Equal(table.Seat(1).transform.position, table.Seat(0).MoneyEffect.Chip.transform.position);
        Assert.False(table.Seat(1).lblTimer.gameObject.activeSelf);
    }

    [Fact]
    public void TheFinishShowsTheRanksAndOpensTheOtherHands()
    {
        TableScene table = Dealt();
        ShortGame.Finish(table);
        SamPlayerController mine = table.Seat(0), lan = table.Seat(1), minh = table.Seat(2);
        // Each seat gets its own result text. Lan goes FINISHED while the local seat stays
        // PLAYING, and the sort button and Lan's remaining count are hidden. Other hands are
        // turned face up, so Lan's item 0 and Minh's item 9 show faces.
        Assert.Equal("Rank 2", mine.lblResult.text);
        Assert.Equal("Rank 1", lan.lblResult.text);
        Assert.Equal("Lost Caught with a 2", minh.lblResult.text);
        Assert.Equal("3c", lan.ListCardItems[0].Background.spriteName);
        Assert.Equal("2h", minh.ListCardItems[9].Background.spriteName);
        Assert.Equal(PlayerStatus.FINISHED, lan.Status);
        Assert.Equal(PlayerStatus.PLAYING, mine.Status);
        Assert.False(table.Board.btnSortCards.activeSelf);
        Assert.False(lan.RemainCardsArea.activeSelf);

        table = Dealt();
        // The first two seats get empty arrays and Minh gets { 2 }. Lan reads "All cards played"
        // and Minh reads plain "Lost", with no "Caught with" suffix.
        table.Turn(SamStatus.FINISHED, 2, new[] { new int[0], new int[0], new[] { 2 } }, 3, 102, 4, new[] { 0, 0, 0 },
            5, new[] { RemainCardType.NONE, RemainCardType.NONE, RemainCardType.NONE }, 6, 0);
        Assert.Equal("All cards played", table.Seat(1).lblResult.text);
        Assert.Equal("Lost", table.Seat(2).lblResult.text);
    }

    [Fact]
    public void TheEndOfTheGamePaysSetsTheBalancesThenWaits()
    {
        TableScene table = Dealt();
        ShortGame.Finish(table);
        ShortGame.EndGame(table);
        SamPlayerController mine = table.Seat(0), lan = table.Seat(1), minh = table.Seat(2);
        // The end of the game sets the final balances 35000, 60000 and 25000. Both losing chips
        // fly to Lan, and Lan's own chip stays hidden. Every seat then drops to WAITING, and Lan's
        // items, dealer icon and the cards area are switched off.
        Assert.Equal(new[] { "35000", "60000", "25000" }, new[] { mine, lan, minh }.Select(s => s.lblBalance.text));
        Assert.Equal(lan.transform.position, mine.MoneyEffect.Chip.transform.position);
        Assert.Equal(lan.transform.position, minh.MoneyEffect.Chip.transform.position);
        Assert.False(lan.MoneyEffect.Chip.activeSelf);
        Assert.Equal(PlayerStatus.WAITING, table.Board.Mine.Status);
        Assert.All(new[] { mine, lan, minh }, seat => Assert.Equal(PlayerStatus.WAITING, seat.Status));
        Assert.All(lan.ListCardItems, item => Assert.False(item.gameObject.activeSelf));
        Assert.False(lan.iconDealer.activeSelf);
        Assert.False(table.Board.ListCardsArea.activeSelf);

        // With two winners the first loser pays each of them.
        table = Dealt();
        table.Respond(OperationCode.END_GAME, 1, new[] { 0, 0, 1 }, 2, new long[] { 1, 2, 3 }, 3, new long[] { 1, 1, -2 }, 4, new long[3]);
        // Seat 1's chip is left at its own seat and seat 2's chip is hidden. These checks fix
        // where each chip ends after paying two winners.
        Assert.Equal(table.Seat(1).transform.position, table.Seat(1).MoneyEffect.Chip.transform.position);
        Assert.False(table.Seat(2).MoneyEffect.Chip.activeSelf);
    }
}
