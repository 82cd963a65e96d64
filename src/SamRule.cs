using System.Collections.Generic;
using System.Linq;

/// <summary>The rules of Sâm: ranks run 3 &lt; 4 &lt; ... &lt; K &lt; A &lt; 2 and suits never decide.</summary>
public static class SamRule
{
    const int RankAce = 11;
    const int RankTwo = 12;
    const int NoStraight = int.MinValue;

    public static SamCardType getCardsType(List<CCard> cards)
    {
        if (cards == null || cards.Count == 0)
            return SamCardType.NONE;
        if (cards.All(c => c.Rank == cards[0].Rank))
            return (SamCardType)((int)SamCardType.SINGLE + cards.Count - 1);
        return straightTop(cards) != NoStraight ? SamCardType.STRAIGHT : SamCardType.NONE;
    }

    /// <summary>
    /// The rank of a straight's top card, with A and 2 counted below 3 where the straight runs A-2-3;
    /// a straight never runs through K-A-2.
    /// </summary>
    static int straightTop(List<CCard> cards)
    {
        if (cards.Count < 3)
            return NoStraight;
        foreach (bool aceLow in new[] { false, true })
        {
            var ranks = cards.Select(c => aceLow && c.Rank >= RankAce ? c.Rank - 13 : c.Rank).OrderBy(r => r).ToList();
            if (ranks.Last() < RankTwo && ranks.Zip(ranks.Skip(1), (a, b) => b - a).All(step => step == 1))
                return ranks.Last();
        }
        return NoStraight;
    }

    static int strength(List<CCard> cards)
    {
        return getCardsType(cards) == SamCardType.STRAIGHT ? straightTop(cards) : cards[0].Rank;
    }

    public static bool canGambleCards(List<CCard> boardCards, List<CCard> cards)
    {
        SamCardType type = getCardsType(cards);
        if (type == SamCardType.NONE)
            return false;
        if (boardCards == null || boardCards.Count == 0)
            return true;
        SamCardType boardType = getCardsType(boardCards);
        if (type == SamCardType.FOUR_OF_A_KIND && boardType == SamCardType.SINGLE && boardCards[0].Rank == RankTwo)
            return true;
        return type == boardType && cards.Count == boardCards.Count && strength(cards) > strength(boardCards);
    }

    /// <summary>A combination of the hand that can be played on the board (of cardType, where one is given), or null.</summary>
    public static List<CCard> getCardsCanGamble(List<CCard> boardCards, List<CCard> handCards, SamCardType? cardType)
    {
        for (int mask = 1; mask < 1 << handCards.Count; mask++)
        {
            var cards = handCards.Where((c, i) => (mask >> i & 1) == 1).ToList();
            if ((cardType == null || getCardsType(cards) == cardType) && canGambleCards(boardCards, cards))
                return cards;
        }
        return null;
    }

    /// <summary>Orders the cards by rank; with straightSorted the hand's straights come first, each together.</summary>
    public static void sortCards(ref List<CCard> cards, bool straightSorted, Utils.Dir dir)
    {
        var rest = cards.OrderBy(c => c.Value).ToList();
        var sorted = new List<CCard>();
        var run = new List<CCard>();
        while (straightSorted)
        {
            run.Clear();
            foreach (CCard card in rest)
            {
                if (run.Count > 0 && card.Rank == run[run.Count - 1].Rank)
                    continue;
                if (run.Count > 0 && card.Rank != run[run.Count - 1].Rank + 1 || card.Rank == RankTwo)
                {
                    if (run.Count >= 3)
                        break;
                    run.Clear();
                }
                if (card.Rank != RankTwo)
                    run.Add(card);
            }
            if (run.Count < 3)
                break;
            sorted.AddRange(run);
            rest.RemoveAll(run.Contains);
        }
        sorted.AddRange(rest);
        if (dir == Utils.Dir.DESCENDING)
            sorted.Reverse();
        cards = sorted;
    }
}
