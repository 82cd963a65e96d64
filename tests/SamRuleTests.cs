/*
 * Checks the Sam rules in SamRule: the type a set of cards forms, whether a set may be played over
 * the board, which combination a hand offers against the board, and how sorting orders a hand.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class SamRuleTests
{
    static readonly string[] Ranks = "3 4 5 6 7 8 9 10 J Q K A 2".Split(' ');

    /// <summary>Cards by their names, such as "5s 5h": rank, then suit of s, c, d, h.</summary>
    static List<CCard> Cards(string names)
    {
        // The rank is every character but the last, so "10s" works. The number is the rank index
        // times four plus the suit's place in "scdh": "5h" gives 2 * 4 + 3 = 11. An empty string
        // gives no cards.
        return names.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)
            .Select((n, i) => new CCard(GameCode.SAM, System.Array.IndexOf(Ranks, n.Substring(0, n.Length - 1)) * 4 + "scdh".IndexOf(n[n.Length - 1]), i)).ToList();
    }

    /// <summary>
    /// An ace can start or end a three-card straight (A-2-3, Q-K-A), but K-A-2 is not a straight.
    /// </summary>
    [Theory]
    [InlineData("", SamCardType.NONE)]
    [InlineData("2h", SamCardType.SINGLE)]
    [InlineData("5s 5h", SamCardType.PAIR)]
    [InlineData("5s 6h", SamCardType.NONE)]
    [InlineData("9s 9c 9h", SamCardType.THREE_OF_A_KIND)]
    [InlineData("7s 7c 7d 7h", SamCardType.FOUR_OF_A_KIND)]
    [InlineData("5s 3h 4d", SamCardType.STRAIGHT)]
    [InlineData("As 2h 3d", SamCardType.STRAIGHT)]
    [InlineData("Qs Kh Ad", SamCardType.STRAIGHT)]
    [InlineData("Ks Ah 2d", SamCardType.NONE)]
    [InlineData("3s 4h 4d", SamCardType.NONE)]
    [InlineData("3s 4h 6d", SamCardType.NONE)]
    public void CardsTypes(string cards, SamCardType type)
    {
        Assert.Equal(type, SamRule.getCardsType(Cards(cards)));
    }

    /// <summary>
    /// Equal ranks do not beat each other, whatever the suits. Four of a kind goes over a single 2
    /// but not over a single ace, and A-2-3 counts below 3-4-5.
    /// </summary>
    [Theory]
    [InlineData("", "5s", true)]
    [InlineData("", "5s 6h", false)]
    [InlineData("4s 4h", "5s 5h", true)]
    [InlineData("5c 5d", "5s 5h", false)]
    [InlineData("6s 6h", "5s 5h", false)]
    [InlineData("4s", "5s 5h", false)]
    [InlineData("Ks", "Kh", false)]
    [InlineData("2s", "7s 7c 7d 7h", true)]
    [InlineData("As", "7s 7c 7d 7h", false)]
    [InlineData("3s 4h 5d", "4s 5h 6d", true)]
    [InlineData("3s 4h 5d", "As 2h 3d", false)]
    [InlineData("Js Qh Kd", "Qs Kh Ad", true)]
    [InlineData("3s 4h 5d", "6s 7h 8d 9c", false)]
    public void WhatCanBePlayedOnTheBoard(string board, string cards, bool allowed)
    {
        Assert.Equal(allowed, SamRule.canGambleCards(Cards(board), Cards(cards)));
    }

    [Fact]
    public void AHandOffersACombinationOnlyWhereOneBeatsTheBoard()
    {
        List<CCard> hand = Cards("3s 9h 5d 9c Kh");
        // Against a pair of 8s, only the 9s come back, in hand order.
        List<CCard> found = SamRule.getCardsCanGamble(Cards("8s 8h"), hand, null);
        Assert.Equal(new[] { "9h", "9c" }, found.Select(c => c.SpriteName));
        Assert.Null(SamRule.getCardsCanGamble(Cards("10s 10h"), hand, null));
        Assert.Null(SamRule.getCardsCanGamble(Cards("3s 4h 5d"), hand, null));
    }

    [Fact]
    public void SortingOrdersByRankAndPutsStraightsTogether()
    {
        List<CCard> cards = Cards("2s 9h 3c Jd 8s 7h 5s 4d 3h 7c");
        // With the flag false, cards sort by rank, and within a rank by suit in s, c, d, h order.
        SamRule.sortCards(ref cards, false, Utils.Dir.ASCENDING);
        Assert.Equal("3c 3h 4d 5s 7c 7h 8s 9h Jd 2s", string.Join(" ", cards.Select(c => c.SpriteName)));
        // With the flag true, the runs 3-4-5 and 7-8-9 move ahead of the remaining cards.
        SamRule.sortCards(ref cards, true, Utils.Dir.ASCENDING);
        Assert.Equal("3c 4d 5s 7c 8s 9h 3h 7h Jd 2s", string.Join(" ", cards.Select(c => c.SpriteName)));
        SamRule.sortCards(ref cards, false, Utils.Dir.DESCENDING);
        Assert.Equal("2s Jd 9h 8s 7h 7c 5s 4d 3h 3c", string.Join(" ", cards.Select(c => c.SpriteName)));
    }
}
