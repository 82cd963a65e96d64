/*
 * Represents a Sâm seat. It keeps ListCards, one CCard per dealt card whose Index is its deal
 * slot, next to the inherited ListCardItems. The item for a card is always
 * ListCardItems[card.Index], while its place is the card's position in ListCards. Selection and
 * sorting both move items through layCard, and the knock, skip and result methods toggle icons and
 * the result label.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>A seat of the Sâm table.</summary>
public class SamPlayerController : BasePlayerController
{
    static readonly Vector3 SelectedOffset = new Vector3(0f, 0.05f, 0f);

    public GameObject RemainCardsArea;
    public UILabel lblRemainCards;
    public GameObject iconRegisterKnock0;
    public GameObject iconRegisterKnock1;
    public GameObject iconOneCard;
    public GameObject iconDealer;
    public int CardsUsedCount { get; set; }
    public int RemainCard { get; set; }
    /// <summary>The hand's second order, with its straights together.</summary>
    public bool StraightSorted { get; set; }
    public List<CCard> ListCards = new List<CCard>();
    public bool EmptyCards { get { return RemainCard == 0; } }

    public void setCards(int[] cards)
    {
        // Replaces the whole list; Index records each card's deal position, which layCard and
        // onSelectCards use to find its item.
        ListCards = cards.Select((value, index) => new CCard(GameCode.SAM, value, index)).ToList();
    }

    /// <summary>Shows the count of cards left; the effect is the engine's tween, not rebuilt here.</summary>
    public void setRemainCards(bool effect)
    {
        lblRemainCards.text = RemainCard.ToString();
    }

    public void onSelectCards(int index, bool isMyTurn)
    {
        // First throws if no card has that index.
        CCard card = ListCards.First(c => c.Index == index);
        card.Selected = !card.Selected;
        // IndexOf gives the card's current place in the sorted hand, so selecting raises it
        // without moving it sideways.
        layCard(card, ListCards.IndexOf(card));
    }

    public void onSortCards(bool byUser)
    {
        // Only user sorts flip the order; other calls reapply the current one.
        if (byUser)
            StraightSorted = !StraightSorted;
        SamRule.sortCards(ref ListCards, StraightSorted, Utils.Dir.ASCENDING);
        for (int i = 0; i < ListCards.Count; i++)
            layCard(ListCards[i], i);
    }

    /// <summary>Places the item of the card at that place of the hand, raised while the card is selected.</summary>
    void layCard(CCard card, int place)
    {
        CardItemController item = ListCardItems[card.Index];
        // Worked example: place 2 gives CardsArea plus (0.30, 0, 0), plus 0.05 up while the card
        // is selected.
        item.transform.position = CardsArea.transform.position + GameConfigs.CardOnHandOffset * place + (card.Selected ? SelectedOffset : Vector3.zero);
        item.setDepth(place);
    }

    public IEnumerator onRegisterKnock(bool effect)
    {
        if (effect)
        {
            iconRegisterKnock1.SetActive(true);
            // The effect icon shows for one second before the lasting iconRegisterKnock0.
            yield return new WaitForSeconds(1f);
            iconRegisterKnock1.SetActive(false);
        }
        iconRegisterKnock0.SetActive(true);
    }

    public void setResultKnock(bool win)
    {
        // Uses the localized text for the "knock_win" or "knock_lose" key.
        showResult(Localization.Get(win ? "knock_win" : "knock_lose"));
    }

    public void onSkipTurn()
    {
        iconSkipTurn.SetActive(true);
    }

    public void setResultGambleAllCards(bool win)
    {
        showResult(Localization.Get(win ? "win_all_cards" : "lose"));
    }

    public void setRankInBoard(int rank, int rankType)
    {
        // A negative rank shows the loss text; otherwise the rank is formatted into the "rank"
        // string.
        showResult(rank < 0 ? Localization.Get("lose") : string.Format(Localization.Get("rank"), rank));
    }

    public void setResultRemainCard(RemainCardType type)
    {
        if (type != RemainCardType.NONE)
            showResult(lblResult.text + " " + Localization.Get("remain_" + type));
    }

    /// <summary>Shows the cards left in the hand face up, in the slots that its plays have not used.</summary>
    public void onOpenAllCards(int[] cards, int boardPlayerIndex)
    {
        // For example, with 2 cards used and 8 left, slots 2 to 9 open; positions start again at
        // offset 0.
        for (int i = 0; i < cards.Length; i++)
            ListCardItems[CardsUsedCount + i].show(new CCard(GameCode.SAM, cards[i]).SpriteName, true, null, CardsArea.transform.position + GameConfigs.CardOnHandOffset * i);
    }

    public void setResult(int rank, long money)
    {
        showMoney(money);
    }
}
