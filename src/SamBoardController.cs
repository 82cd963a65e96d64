/*
 * Runs the client-side table for the SAM card game. It turns server OperationResponse messages
 * into card, button and timer changes, and turns the local player's clicks into turn messages sent
 * through MessageSender.MTurn. onBoardInfosResponse rebuilds the table from a snapshot of the
 * current sub-status. onTurn applies one step at a time, choosing its branch from the SamStatus
 * value under key 1. Shared state (SubStatus, TurnPlayer, BoardCards with their BoardCardItems,
 * and BoardCardDepth) is set by these handlers and read by the click handlers, so a click acts on
 * whatever the last handled phase left behind.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Mine, ListPlayers, ListPlayerIds, Inited, ListCardsArea and the turn timer are used here without
/// being declared, so they come from BaseBoardController.
/// </summary>
public class SamBoardController : BaseBoardController
{
	public GameObject btnSortCards;
    public GameObject btnRegisterKnock;
    public GameObject btnCancelRegisterKnock;
    public GameObject RaffleCard;
    public UIButton btnGambleCards;
    public UIButton btnSkipTurn;
	/// <summary>
	/// Indexed by seat number in init, so it needs at least Game.MaxPlayerInBoard entries;
	/// ListLabelRemainCards is paired with it entry for entry.
	/// </summary>
	public List<GameObject> ListRemainCardsArea;
    public List<UILabel> ListLabelRemainCards;

	[HideInInspector]
	SamStatus SubStatus { get; set; }
    /// <summary>
    /// The combination currently on the board, kept sorted ascending. It is emptied when a new
    /// round starts, and a selected play is checked against it before sending.
    /// </summary>
    public List<CCard> BoardCards;
    /// <summary>
    /// Raffle items in creation order, so a list position is the slot index sent to and received
    /// from the server.
    /// </summary>
    public List<CardItemController> ListRaffleCardItems;
    public List<CardItemController> BoardCardItems { get; set; }
    /// <summary>
    /// Keeps rising as cards are played, so each newly placed board card draws above the earlier
    /// ones; only onStartGame puts it back to 0.
    /// </summary>
    public int BoardCardDepth { get; set; }
    SamPlayerController TurnPlayer { get; set; }
    /// <summary>
    /// Gate for onPlayerClickRaffleCard. It is true only for a seated (non-viewing) player while a
    /// raffle is open.
    /// </summary>
    public bool CanRaffle { get; set; }

    void Awake()
    {
        // GameId keys every GameConfigs lookup in this class, such as the card count per player
        // and the playing position of the local seat.
        GameId = GameCode.SAM;
    }

    public void OnEnable()
    {
        // Moves the jackpot display to the centre while this board is enabled; OnDisable puts it
        // back, so the two calls stay paired.
        GeneralBoardController.SetPosJackPot ("center");
    }

    public void OnDisable()
    {
        GeneralBoardController.ResetPosJackPot();
    }

	protected override void init() 
	{
		base.init ();
		// On the first call, each seat gets NumCardsPerPlayer card items and is wired to its
		// remain-card area and label. For example, 4 seats with N cards each give 4×N items. Later
		// calls only run base.init.
		for (int i = 0; i < Game.MaxPlayerInBoard; i++)
		{
			SamPlayerController player = (SamPlayerController)this.ListPlayers [i];
            // Inited is read for every seat but set only after the loop, so all seats get their
            // items on the first call.
            if (!Inited)
            {
                for (int j = 0; j < GameConfigs.NumCardsPerPlayer[GameId]; j++)
                {
                    // Items are parented to the shared cards area and kept hidden until a deal
                    // shows them.
                    GameObject go = Utils.createGO(ResourceControllers.prefabCardItem, this.ListCardsArea);
                    go.SetActive(false);
                    var component = go.GetComponent<CardItemController>();
                    player.ListCardItems.Add(component);
                    player.RemainCardsArea = ListRemainCardsArea[i];
                    player.lblRemainCards = ListLabelRemainCards[i];
                    // The remain-card indicator starts on top of the seat's card area and stays
                    // hidden until dealing finishes.
                    player.RemainCardsArea.transform.position = player.CardsArea.gameObject.transform.position;
                    player.RemainCardsArea.SetActive(false);
                    player.iconRegisterKnock0.SetActive(false);
                    player.iconRegisterKnock1.SetActive(false);
                    player.iconOneCard.SetActive(false);
                }
            }
        }
        Inited = true;
	}

    /// <summary>
    /// Rebuilds the table for a player who joins or rejoins mid-game. It chooses a branch from the
    /// sub-status under key 21, and the meaning of the later keys (22, 23, …) depends on that
    /// branch.
    /// </summary>
    public override void onBoardInfosResponse(OperationResponse operation_response)
	{
		base.onBoardInfosResponse (operation_response);
		SubStatus = (SamStatus)(int)operation_response[(byte)21];
		// Every action button is hidden first; each branch below turns back on only what its phase
		// allows.
		btnGambleCards.gameObject.SetActive (false);
		btnSkipTurn.gameObject.SetActive (false);
		btnSortCards.SetActive (false);
		btnRegisterKnock.SetActive (false);
		btnCancelRegisterKnock.SetActive (false);

        // Fresh lists, so items from an earlier snapshot are never counted as board cards.
        BoardCards = new List<CCard>();
        BoardCardItems = new List<CardItemController>();
        if (SubStatus == SamStatus.START_RAFFLE)
        {
            if (Mine.Status != PlayerStatus.VIEWING)
                CanRaffle = true;
            else
                CanRaffle = false;
            // Here key 22 is a float countdown; in the deal branch the same key holds an int
            // array.
            float time = (float)operation_response[(byte)22];
            foreach (var id in this.ListPlayerIds)
            {
                SamPlayerController player = (SamPlayerController)this.getPlayerById(id);
                // Each seated player gets the same countdown, truncated to whole seconds (7.9
                // becomes 7).
                this.doStartTurnTimer(player, (int)time);
            }

            int[] chooseCards = (int[])operation_response[(byte)23];
            string[] chooseCardsUser = (string[])operation_response[(byte)24];
            int[] chooses = (int[])operation_response[(byte)25];

            // Creates the eight raffle cards first, so the picks already made can be turned face
            // up below.
            this.doDealRaffleCard();

            // The three arrays are read in parallel: chooses[i] is the slot, chooseCards[i] the
            // card value and chooseCardsUser[i] the picker's name. They must be the same length.
            if(ListRaffleCardItems.Count > 0&& chooseCards.Length > 0)
            {
                for (int i = 0; i < chooseCards.Length; i++)
                {
                    int index = chooses[i];
                    var cardItem = ListRaffleCardItems[index];
                    var card = new CCard(this.GameId, chooseCards[i]);
                    cardItem.show(card.SpriteName,false,null,Vector3.zero);
                    cardItem.showNameChooseCard(chooseCardsUser[i]);
                }
            }
        }
        else if (SubStatus == SamStatus.DEAL_CARDS || SubStatus == SamStatus.GAMBLE_CARD)
        {
            this.ListCardsArea.SetActive(true);
            // remainCards is indexed in seat order, the same order getPlayerByIndex uses.
            int[] remainCards = (int[])operation_response[(byte)22];
            int turnPlayerid = (int)operation_response[(byte)23];
            bool[] registerKnock = (bool[])operation_response[(byte)27];
            int countDown = (int)operation_response[(byte)31];
            // show cards
            for (int i = 0; i < this.ListPlayerIds.Count; i++)
            {
                SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
                int player_id = player.Id;
                // Reset to 0 because a player's held cards are laid out from slot 0, so the next
                // played card is again taken from the front.
                player.CardsUsedCount = 0;
                player.RemainCard = remainCards[i];
                player.setRemainCards(false);
                player.StraightSorted = false;
                if (registerKnock[i])
                {
                    // Restores a knock registration that was already made; the live
                    // END_REGISTER_KNOCK path calls the same coroutine with true.
                    StartCoroutine(player.onRegisterKnock(false));
                }
                if (player.Id == this.Mine.Id)
                {
                    int[] cards = (int[])operation_response[(byte)24];
                    player.setCards(cards);
                    player.gameObject.transform.localPosition = GameConfigs.MinePlayerPositionWhenPlaying[this.GameId];
                    foreach (CardItemController itemCard in player.ListCardItems)
                    {
                        int card_index = player.ListCardItems.IndexOf(itemCard);
                        // Only the first RemainCard slots are shown. With RemainCard 4, slots 0–3
                        // are shown and every later slot is hidden.
                        if (card_index >= player.RemainCard)
                        {
                            itemCard.gameObject.SetActive(false);
                        }
                        else
                        {
                            itemCard.setDepth(card_index);
                            // player_id and card_index are declared inside the loop body, so each
                            // click handler keeps its own pair of values.
                            itemCard.show(player.ListCards[card_index].SpriteName, true, () => this.onPlayerClickCard(player_id, card_index), player.CardsArea.transform.position);
                        }
                    }
                }
                else
                {
                    foreach (CardItemController itemCard in player.ListCardItems)
                    {
                        int card_index = player.ListCardItems.IndexOf(itemCard);
                        if (card_index >= player.RemainCard)
                            itemCard.gameObject.SetActive(false);
                        else
                        {
                            itemCard.setDepth(card_index);
                            // An empty sprite name shows the card face down, so an opponent's hand
                            // is never revealed.
                            itemCard.show(string.Empty, false, null);
                        }
                    }
                }
            }
            // Card On Boards
            if (operation_response.Parameters.ContainsKey((byte)25))
            {
                int playerid = (int)operation_response[(byte)25];
                int[] cardsList = (int[])operation_response[(byte)26];

                for (int i = 0; i < cardsList.Length; i++)
                {
                    CCard card = new CCard(this.GameId, cardsList[i], i);
                    this.BoardCards.Add(card);
                }
                // Sorted before layout, so cards sit left to right in ascending order, as in
                // onPlayerGambleCards.
                SamRule.sortCards(ref this.BoardCards, false, Utils.Dir.ASCENDING);
                SamPlayerController player = (SamPlayerController)this.getPlayerById(playerid);

                // A small random offset in steps of 0.02 units keeps successive plays from lying
                // exactly on top of each other.
                int rand_x = Utils.getRandom(-5, 5);
                int rand_y = Utils.getRandom(-5, 5);
                Vector3 new_pos = gameObject.transform.position + new Vector3(0.02f * rand_x, 0.02f * rand_y, 0f);
                for (int i = 0; i < this.BoardCards.Count; i++)
                {
                    // Board cards reuse the playing seat's slots just past RemainCard, which the
                    // hand loop above hid. With RemainCard 6 and 3 board cards, slots 6, 7 and 8
                    // are used.
                    CardItemController cardItem = player.ListCardItems[player.RemainCard + i];
                    cardItem.show(this.BoardCards[i].SpriteName, true, null);
                    cardItem.gameObject.transform.position = new_pos;
                    new_pos += GameConfigs.CardOnBoardOffset;
                    cardItem.Opened = true;
                    cardItem.setDepth(this.BoardCardDepth++);
                    this.BoardCardItems.Add(cardItem);
                }
            }
            this.TurnPlayer = (SamPlayerController)this.getPlayerById(turnPlayerid);
            if (TurnPlayer == null)
            {
                Debug.Log("turn id" + turnPlayerid);
                Debug.Log("null cmnr");
            }
            // The timer is cleared for everyone, then restarted for the turn player only in
            // GAMBLE_CARD, using the countdown under key 31.
            this.doStartTurnTimer(null, 0);
            if (SubStatus == SamStatus.GAMBLE_CARD)
            {
                doStartTurnTimer(TurnPlayer, countDown);
            }
            if (TurnPlayer != null && TurnPlayer.Id == this.Mine.Id)
            {
                this.btnGambleCards.gameObject.SetActive(true);
                this.btnSkipTurn.gameObject.SetActive(false);
                // The gamble button is enabled only when SamRule finds a playable set in the hand
                // against the current board.
                var canGambleCards = SamRule.getCardsCanGamble(this.BoardCards, TurnPlayer.ListCards, null) != null;
                btnGambleCards.isEnabled = canGambleCards;
            }
            if (!(Mine.Status == PlayerStatus.VIEWING))
            {
                this.btnSortCards.SetActive(true);
            }
            // During dealing no play has been made in this round yet, so the board items built
            // above are hidden.
            if (SubStatus == SamStatus.DEAL_CARDS)
            {
                foreach (var boardCard in BoardCardItems)
                {
                    boardCard.gameObject.SetActive(false);
                }
            }
            // false places the cards at once, with no deal animation.
            StartCoroutine(doDealCards(false));
        }
        else if (SubStatus == SamStatus.START_REGISTER_KNOCK || SubStatus == SamStatus.END_REGISTER_KNOCK)
        {
            // During knock registration the board is hidden and only the local seat is moved to
            // its playing position.
            foreach (var boardCard in BoardCardItems)
            {
                boardCard.gameObject.SetActive(false);
            }
            if (this.Mine.Status != PlayerStatus.VIEWING)
            {
                for (int i = 0; i < this.ListPlayerIds.Count; i++)
                {
                    SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
                    if (player.Id == this.Mine.Id)
                    {
                        player.gameObject.transform.localPosition = GameConfigs.MinePlayerPositionWhenPlaying[this.GameId];
                        break;
                    }
                }
            }
        }
        else if (SubStatus == SamStatus.FINISHED)
        {
            
        }       
	}

	/// <summary>
	/// Resets the board state for a new game, moves the local seat into playing position and
	/// re-initialises every seat's card items before the deal arrives.
	/// </summary>
	public override void onStartGame(OperationResponse operation_response) 
	{
		base.onStartGame (operation_response);
        this.BoardCards = new List<CCard>();
        this.BoardCardItems = new List<CardItemController>();
        this.BoardCardDepth = 0;
        if (!(Mine.Status == PlayerStatus.VIEWING))
        {
            BasePlayerController mine = this.getPlayerById(Mine.Id);
            mine.gameObject.transform.localPosition = GameConfigs.MinePlayerPositionWhenPlaying[this.GameId];
            if (GameController.StraitScreen)
            {
                // On the StraitScreen layout the local seat is shifted a further 40 units left.
                mine.gameObject.transform.localPosition -= new Vector3(40f, 0f, 0f);
            }
            // The money-effect origin is cached after the seat moves, so later pay animations in
            // onEndGame start from the new spot.
            mine.MoneyEffectPosition = mine.MoneyEffect.transform.position;
            this.btnGambleCards.isEnabled = true;
        }

        for (int i = 0; i < this.ListPlayerIds.Count; i++)
        {
            SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
            for (int j = 0; j < GameConfigs.NumCardsPerPlayer[this.GameId]; j++)
            {
                CardItemController itemCard = player.ListCardItems[j];
                itemCard.init();
            }
        }
        // Raffle clicks stay refused until a START_RAFFLE turn enables them.
        CanRaffle = false;
	}

    /// <summary>
    /// Applies one server step. The phase is under key 1, and the meaning of keys 2 and up depends
    /// on that phase.
    /// </summary>
    public override void onTurn(OperationResponse operation_response)
	{
		base.onTurn (operation_response);
		SamStatus state = (SamStatus)(int)operation_response[(byte)1];

		// Buttons are reset on every step; the branches below show only the ones the new phase
		// needs.
		this.btnGambleCards.gameObject.SetActive (false);
        this.btnGambleCards.isEnabled = true;
        this.btnSkipTurn.gameObject.SetActive(false);
        this.btnRegisterKnock.SetActive (false);
        this.btnCancelRegisterKnock.SetActive (false);
        if (state == SamStatus.START_RAFFLE)
        {
            // Hands are hidden while the raffle grid is in use.
            ListCardsArea.SetActive(false);
            if (Mine.Status != PlayerStatus.VIEWING)
                CanRaffle = true;
            else
                CanRaffle = false;
            int countDown = (int)operation_response[(byte)2];
            this.doDealRaffleCard();
            this.doStartTurnTimer(null, countDown);

        }
        else if (state == SamStatus.CHOOSE_RAFFLE)
        {
            int choose = (int)operation_response[(byte)2];
            int card = (int)operation_response[(byte)3];
            int playerId = (int)operation_response[(byte)4];
            string userName = (string)operation_response[(byte)5];
            // choose is a slot index, so it must fall within the items doDealRaffleCard created
            // (0–7).
            var cardItem = ListRaffleCardItems[choose];
            var chooseCard = new CCard(this.GameId, card);
            cardItem.show(chooseCard.SpriteName, false, null, Vector3.zero);
            cardItem.onOpenCard(0.15f, 0);
            cardItem.showNameChooseCard(userName);
        }
        else if (state == SamStatus.END_RAFFLE)
        {
            // Reveals every pick at once; the arrays are read in parallel by position.
            int[] chooseCards = (int[])operation_response[(byte)3];
            int[] chooses = (int[])operation_response[(byte)2];
            int[] playerIds = (int[])operation_response[(byte)4];
            string[] chooseCardsUser = (string[])operation_response[(byte)5];
            for (int i = 0; i < chooses.Length; i++)
            {
                var cardItem = ListRaffleCardItems[chooses[i]];
                var card = new CCard(this.GameId, chooseCards[i]);
                cardItem.show(card.SpriteName, false, null, Vector3.zero);
                cardItem.onOpenCard(0.15f, 0);
                cardItem.showNameChooseCard(chooseCardsUser[i]);
            }
        }
        else if (state == SamStatus.DEAL_CARDS)
        {
            if (this.RaffleCard.transform.childCount > 0)
            {
                Utils.cleanAllChilds(this.RaffleCard);
            }
            // doDealRaffleCard only appends to this list, so clearing it here keeps the next
            // raffle's slots numbered from 0.
            if (ListRaffleCardItems.Count > 0) ListRaffleCardItems.Clear();
            // Setting DEAL_CARDS makes onPlayerClickCard ignore hand clicks until a later step
            // changes the phase.
            SubStatus = state;
            this.ListCardsArea.SetActive(true);

            BoardCardItems.Clear();
            this.doStartTurnTimer(null, 0);
            for (int i = 0; i < this.ListPlayerIds.Count; i++)
            {
                SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
                var playerId = player.Id;
                player.iconRegisterKnock0.gameObject.SetActive(false);
                player.iconRegisterKnock1.gameObject.SetActive(false);
                player.iconOneCard.gameObject.SetActive(false);
                if (player.Id == this.Mine.Id)
                {
                    int[] cards = (int[])operation_response[(byte)2];
                    player.setCards(cards);
                    player.gameObject.transform.localPosition = GameConfigs.MinePlayerPositionWhenPlaying[this.GameId];
                    foreach (CardItemController itemCard in player.ListCardItems)
                    {
                        int card_index = player.ListCardItems.IndexOf(itemCard);
                        itemCard.setDepth(card_index);
                        // Each closure keeps its own playerId and card_index because both are
                        // declared inside the loop.
                        itemCard.show(player.ListCards[card_index].SpriteName, false, () => this.onPlayerClickCard(playerId, card_index), player.CardsArea.transform.position);
                    }
                }
                else
                {
                    foreach (CardItemController itemCard in player.ListCardItems)
                    {
                        int card_index = player.ListCardItems.IndexOf(itemCard);
                        itemCard.setDepth(card_index);
                        itemCard.show(string.Empty, false, null);
                    }
                }
                // The dealer icon is switched on from key 4; an id that matches no seat is
                // skipped.
                var id_dealer = (int)operation_response[(byte)4];
                var dealer = (SamPlayerController)ListPlayers.FirstOrDefault(x => x.Id == id_dealer);
                if (dealer != null)
                {
                    dealer.iconDealer.SetActive(true);

                }
                player.CardsUsedCount = 0;
                // Every seat starts the deal holding the full card count, with no slots used.
                player.RemainCard = GameConfigs.NumCardsPerPlayer[this.GameId];
                player.setRemainCards(false);
                player.StraightSorted = false;

            }
            // The deal animation runs as a coroutine, so a finished flag under key 3 can set
            // SubStatus to FINISHED while cards are still moving.
            StartCoroutine(doDealCards(true));
            bool isFinished = (bool)operation_response[(byte)3];
            if (isFinished)
            {
                SubStatus = SamStatus.FINISHED;
            }
        }
        else if (state == SamStatus.START_REGISTER_KNOCK)
        {
            // One shared countdown (null player) for registration; only seated players get the
            // register and cancel buttons.
            int countDown = (int)operation_response[(byte)2];
            this.doStartTurnTimer(null, countDown);
            if (this.Mine.Status != PlayerStatus.VIEWING)
            {
                this.btnRegisterKnock.SetActive (true);
                this.btnCancelRegisterKnock.SetActive (true);
            }
        }
        else if (state == SamStatus.END_REGISTER_KNOCK)
        {
            this.doStartTurnTimer(null, 0);
            // Key 2 says whether someone registered; only then is key 3 read for that player's id.
            bool register = (bool)operation_response[(byte)2];
            if (register)
            {
                int id = (int)operation_response[(byte)3];
                SamPlayerController player = (SamPlayerController)getPlayerById(id);
                StartCoroutine(player.onRegisterKnock(true));
            }
        }
		else if (state == SamStatus.NEW_ROUND) 
		{
			// A new round moves straight into GAMBLE_CARD with the player under key 2 to act.
			this.SubStatus = SamStatus.GAMBLE_CARD;
			int playerid = (int)operation_response[(byte)2];
			int countDown = (int)operation_response[(byte)3];
			this.TurnPlayer = (SamPlayerController)getPlayerById (playerid);
            this.doStartTurnTimer(TurnPlayer, countDown);
			foreach (CardItemController cardItem in this.BoardCardItems)
			{
                // Old board cards are dimmed to grey and closed, and BoardCards is emptied, so the
                // next play is checked against an empty board.
                cardItem.Background.color = new Color32(100, 100, 100, 255);
                cardItem.onCloseCard(0.2f);
			}
			this.BoardCards.Clear ();
            for (int i = 0; i < ListPlayerIds.Count; i++)
            {
                BasePlayerController player = this.getPlayerByIndex(i);
                // Skip markers from the last round are cleared for every seat.
                player.iconSkipTurn.SetActive(false);
            }
            if (this.TurnPlayer.Id == this.Mine.Id)
			{
                this.btnGambleCards.gameObject.SetActive(true);
                this.btnSkipTurn.gameObject.SetActive(false);
            }
		}
		else if (state == SamStatus.GAMBLE_CARD) 
		{
			this.SubStatus = state;
			this.doStartTurnTimer (null, 0);
			int[] cardValues = (int[])operation_response[(byte)3];
            // Relies on TurnPlayer having been set by an earlier NEW_ROUND or CONTINUE_ROUND step,
            // since this step carries only the cards.
            this.onPlayerGambleCards(cardValues, this.TurnPlayer.Id == this.Mine.Id);
            int otherplayerid = (int)operation_response[(byte)4];

			// A positive id under key 4 names the other player of a knock; that player shows a
			// lost knock and the turn player a won one.
			if (otherplayerid > 0) 
			{
				SamPlayerController splayer = (SamPlayerController)getPlayerById (otherplayerid);
				splayer.setResultKnock (false);
				TurnPlayer.setResultKnock (true);
			}
            bool oneCard = (bool)operation_response[(byte)5];
            if (oneCard)
            {
                TurnPlayer.iconOneCard.SetActive(true);
            }
        }
        else if (state == SamStatus.NOT_GAMBLE_CARD)
        {
            // Shows the gamble button again; onGambleCardsClick hides it when it sends a play.
            this.btnGambleCards.gameObject.SetActive(true);
        }
        else if (state == SamStatus.CONTINUE_ROUND)
        {
            // Like NEW_ROUND but keeps the current board, and the local player may also skip.
            this.SubStatus = SamStatus.GAMBLE_CARD;
            int playerid = (int)operation_response[(byte)2];
            int countDown = (int)operation_response[(byte)3];
            this.TurnPlayer = (SamPlayerController)getPlayerById(playerid);
            this.doStartTurnTimer(TurnPlayer, countDown);
            if (this.TurnPlayer.Id == this.Mine.Id)
            {
                this.btnGambleCards.gameObject.SetActive(true);
                this.btnSkipTurn.gameObject.SetActive(true);
                var canGambleCards = SamRule.getCardsCanGamble(this.BoardCards, TurnPlayer.ListCards, null) != null;
                btnGambleCards.isEnabled = canGambleCards;
            }
        }
        else if (state == SamStatus.SKIP_TURN)
        {
            // Marks the turn player as skipping and clears the timer until the next turn step
            // names a player.
            this.TurnPlayer.onSkipTurn();
            this.doStartTurnTimer(null, 0);

        }
		else if (state == SamStatus.SPECIAL_TURN) 
		{
			// Two players settle immediately: player2's money effect flies to player1, then both
			// final balances are applied.
			TurnPlayer.stopTimer ();
			int id1 = (int)operation_response[(byte)2];
			int id2 = (int)operation_response[(byte)3];

			long balance1 = (long)operation_response[(byte)4];
			long balance2 = (long)operation_response[(byte)5];
			long result_balance1 = (long)operation_response[(byte)6];
			long result_balance2 = (long)operation_response[(byte)7];
			BasePlayerController player1 = this.getPlayerById (id1);
			BasePlayerController player2 = this.getPlayerById (id2);
			StartCoroutine (player1.setResultSpecialTurn (result_balance1));
			player2.MoneyEffect.onPay (player1.gameObject.transform.position);
			StartCoroutine (player2.setResultSpecialTurn (result_balance2));
			player1.setBalance (balance1);
			player2.setBalance (balance2);
		}
		else if (state == SamStatus.FINISHED) 
		{
			this.SubStatus = state;
			this.doStartTurnTimer (null, 0);
			
			int[][] cards_list = (int[][])operation_response[(byte)2];
			// A non-negative id under key 3 means one player played all their cards; then each
			// seat shows that win or loss instead of a rank.
			int gamble_all_cards_player_id = (int)operation_response[(byte)3];
			int[] rank_in_boards = (int[])operation_response[(byte)4];
			RemainCardType[] remain_card_types = (RemainCardType[])operation_response[(byte)5];
			int rank_type = (int)operation_response[(byte)6];
			this.doStartTurnTimer (null, 0);

			for (int i = 0; i < this.ListPlayerIds.Count; i++) 
			{
				SamPlayerController player = (SamPlayerController)getPlayerByIndex (i);
				if (gamble_all_cards_player_id >= 0) 
				{
					player.setResultGambleAllCards (player.Id == gamble_all_cards_player_id);
				} 
				else 
				{
					player.setRankInBoard (rank_in_boards [i], rank_type);
				}
				player.setResultRemainCard (remain_card_types [i]);
				player.RemainCardsArea.SetActive (false);
                if (player.Id == Mine.Id)
                {
                    // For the local seat, rank 1 plays the win sound and rank -1 the lose sound.
                    if (rank_in_boards[i] == 1)
                        SoundController.play(SoundController.Instance.Win, 1f, 1f);
                    else if (rank_in_boards[i] == -1)
                        SoundController.play(SoundController.Instance.Lose, 1f, 1f);
                }
                // The local seat and seats marked EmptyCards skip the reveal, the icon reset and
                // the status change.
                if (player.Id == this.Mine.Id || player.EmptyCards)
					continue;
				int boardPlayerIndex = this.ListPlayers.IndexOf (player);
				// Each opponent's hand from cards_list is revealed together with the seat's
				// position in ListPlayers.
				player.onOpenAllCards (cards_list [i],boardPlayerIndex);
                player.iconRegisterKnock0.gameObject.SetActive(false);
                player.iconRegisterKnock1.gameObject.SetActive(false);
                player.iconOneCard.gameObject.SetActive(false);
                player.Status = PlayerStatus.FINISHED;
            }
			// Board cards and the sort button go away once all hands are shown.
			foreach (CardItemController cardItem in this.BoardCardItems)
			{
				cardItem.gameObject.SetActive (false);
			}
			this.btnSortCards.SetActive (false);

		}
	}

    /// <summary>
    /// Lays out the dealt hands. With effect true, cards go round-robin (card i to each seat in
    /// turn), pausing 0.07 s per card. For example, 10 cards and 4 seats give 40 pauses, about 2.8
    /// s. With effect false, only the first RemainCard slots are placed instantly.
    /// </summary>
    IEnumerator doDealCards(bool effect)
    {
        if (effect)
        {
            for (int i = 0; i < GameConfigs.NumCardsPerPlayer[this.GameId]; i++)
            {
                for (int j = 0; j < this.ListPlayerIds.Count; j++)
                {
                    BasePlayerController player = this.getPlayerByIndex(j);
                    CardItemController card_item = player.ListCardItems[i];
                    card_item.init();
                    Vector3 new_pos = player.CardsArea.transform.position;
                    card_item.setDepth(i);
                    if (player.Id == this.Mine.Id)
                    {
                        // The local hand fans out by CardOnHandOffset per card; opponents' cards
                        // stack on the card area.
                        new_pos += GameConfigs.CardOnHandOffset * i;
                        card_item.onZoomIn(0.15f);
                        card_item.onMoveCard(Vector3.zero, new_pos, 0.25f, true);
                        card_item.onOpenCard(0.15f, 0.2f);
                        // Opened is cleared so the local card starts unselected.
                        card_item.Opened = false;
						SoundController.play(SoundController.Instance.DealCard, 1f, 1f);
                        
                    }
                    else
                    {
                        card_item.onMoveCard(Vector3.zero, new_pos, 0.25f, true);
                    }
                    yield return new WaitForSeconds(0.07f);
                }
            }
            // Opponents' remain-card counters appear only after every card has landed.
            for (int i = 0; i < ListPlayerIds.Count; i++)
            {
                SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
                if (player.Id != Mine.Id)
                {
                    player.RemainCardsArea.SetActive(true);
                }
            }
            if (!(Mine.Status == PlayerStatus.VIEWING))
            {
                btnSortCards.SetActive(true);
            }
        }
        else
        {
            // This branch never yields, but the method is still an iterator, so it runs only when
            // started with StartCoroutine.
            for (int i = 0; i < this.ListPlayerIds.Count; i++)
            {
                SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
                for (int j = 0; j < player.RemainCard; j++)
                { 
                    CardItemController card_item = player.ListCardItems[j];
                    card_item.init();
                    Vector3 new_pos = player.CardsArea.transform.position;
                    card_item.setDepth(j);
                    if (player.Id == this.Mine.Id)
                    {
                        new_pos += GameConfigs.CardOnHandOffset * j;
                        // The instant path sets the 1.2 scale directly, where the animated path
                        // uses onZoomIn.
                        card_item.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                        card_item.gameObject.transform.position = new_pos;
                        card_item.Opened = false;
                    }
                    else
                    {
                        card_item.gameObject.transform.position = new_pos;
                    }
                }
            }
            for (int i = 0; i < ListPlayerIds.Count; i++)
            {
                SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
                if (player.Id != Mine.Id)
                {
                    player.RemainCardsArea.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Builds eight raffle cards in a 2-row by 4-column grid: row = i % 2 and col = i / 2. For
    /// example, i = 5 gives row 1, col 2, so pos = (-150 + 200, 75 - 150) = (50, -75).
    /// </summary>
    void doDealRaffleCard()
    {
        var offset = new Vector3(-150f, 75f, 0f);
        var itemOffset = new Vector3(100f, -150f, 0f);
        for (int i = 0; i < 8; i++)
        {
            int row = i % 2;
            int col = i / 2;
            var pos = new Vector3(offset.x + itemOffset.x * col, offset.y + itemOffset.y * row, 0f);
            var go = Utils.createGO(ResourceControllers.prefabCardItem, RaffleCard, new Vector3(1f, 1f, 1f), pos);
            var cardItem = go.GetComponent<CardItemController>();
            // The position set at creation is replaced by the item's world position, which then
            // serves as the move target from the origin.
            pos = cardItem.transform.position;
            cardItem.init();
            cardItem.onMoveCard(Vector3.zero, pos, 0.25f, true);
            // Without this copy, all eight handlers would share the loop variable and see its
            // final value, 8.
            var index = i;//! giá trị đóng
            cardItem.ActionWhenClick = () => onPlayerClickRaffleCard(index);
            ListRaffleCardItems.Add(cardItem);
        }
    }

    /// <summary>
    /// Sends CHOOSE_RAFFLE with the slot index; the card itself turns up only when the server's
    /// CHOOSE_RAFFLE step arrives. Viewers get a toast instead.
    /// </summary>
    void onPlayerClickRaffleCard(int i)
    {
        if (CanRaffle)
        {
            Dictionary<byte, object> sfsObject = new Dictionary<byte, object>();
            sfsObject[(byte)1] = SamStatus.CHOOSE_RAFFLE;
            sfsObject[(byte)2] = i;
            MessageSender.MTurn(sfsObject);
        }
        else
            GameController.showToast(Localization.Get("cannot_open_card"));
    }

	/// <summary>
	/// Only the local player's hand responds. The second argument tells onSelectCards whether it is
	/// currently that player's turn.
	/// </summary>
	void onPlayerClickCard(int player_id, int card_index)
	{
		if (this.SubStatus == SamStatus.DEAL_CARDS)
			return;
		SamPlayerController player = (SamPlayerController)getPlayerById (player_id);
		if (player.Id == this.Mine.Id)
		{
			player.onSelectCards (card_index, this.TurnPlayer.Id == this.Mine.Id);
		}
	}

    /// <summary>
    /// Both buttons are hidden before sending, so one answer (true here, false in the cancel
    /// handler) goes out per registration phase.
    /// </summary>
    public void onRegisterKnockClick()
    {
        this.btnRegisterKnock.SetActive (false);
        this.btnCancelRegisterKnock.SetActive (false);
        Dictionary<byte,object> sfsObject = new Dictionary<byte, object>();
        sfsObject[(byte)1] = true;
        MessageSender.MTurn(sfsObject);
    }

    public void onCancelRegisterKnockClick()
    {
        this.btnRegisterKnock.SetActive (false);
        this.btnCancelRegisterKnock.SetActive (false);
        Dictionary<byte,object> sfsObject = new Dictionary<byte, object>();
        sfsObject[(byte)1] = false;
        MessageSender.MTurn(sfsObject);
    }

    /// <summary>
    /// Sorts only the local hand; the true argument differs from the false used after a play or a
    /// skip.
    /// </summary>
    public void onSortCardClick()
	{
        SamPlayerController mine = (SamPlayerController)getPlayerById(Mine.Id);
        mine.onSortCards(true);
        SoundController.play(SoundController.Instance.SortCard, 1f, 1f);
    }

    /// <summary>
    /// Collects the selected hand cards, checks them locally against BoardCards, and sends their
    /// type and values. The board changes only when the server's GAMBLE_CARD step calls
    /// onPlayerGambleCards.
    /// </summary>
    public void onGambleCardsClick()
	{
		if (TurnPlayer.Id != this.Mine.Id)
			return;
		List<CCard> cards = new List<CCard>();
		foreach (CCard card in TurnPlayer.ListCards) 
		{
			if (card.Selected)
				cards.Add (card);
		}

		// An invalid selection does nothing, and the buttons stay visible so the player can pick
		// again.
		if (!SamRule.canGambleCards (BoardCards, cards))
			return;
		SamCardType cardType = SamRule.getCardsType (cards);
		List<int> cards_ids = new List<int> ();
		foreach (CCard cardData in cards) {
			cards_ids.Add (cardData.Value);
		}
		Dictionary<byte, object> sfsObject = new Dictionary<byte, object>();
		sfsObject[(byte)1] = cardType;
		sfsObject[(byte)2] = cards_ids.ToArray ();
        MessageSender.MTurn(sfsObject);
		// Buttons are hidden until the server answers with a new phase.
		this.btnGambleCards.gameObject.SetActive(false);
        this.btnSkipTurn.gameObject.SetActive(false);
    }

	/// <summary>
	/// Moves a played combination onto the board. Earlier board cards are dimmed and BoardCards is
	/// rebuilt from card_values. Any exception is logged and swallowed, so onTurn carries on.
	/// </summary>
	void onPlayerGambleCards(int[] card_values = null, bool is_mine = false)
	{
		try {
			foreach (CardItemController itemCard in BoardCardItems) 
			{
				itemCard.Background.color = new Color32 (100, 100, 100, 255);
			}
			BoardCards.Clear ();

			List<CCard> remainCards = TurnPlayer.ListCards;
			List<CardItemController> remainCardItems = TurnPlayer.ListCardItems;
			int rand_x = Utils.getRandom(-5, 5);
			int rand_y = Utils.getRandom(-5, 5);
			// A small random offset in steps of 0.02 around the origin, then each card shifts by
			// CardOnBoardOffset.
			Vector3 new_pos = new Vector3(0.02f * rand_x, 0.02f * rand_y, 0f);
			if (is_mine) 
			{
				foreach (int val in card_values) {
					// Values are matched to cards in the local hand; a value that matches no held
					// card is skipped.
					var handCard = remainCards.FirstOrDefault (c => c.Value == val);
					if (handCard != null) {
						BoardCards.Add (handCard);
					}
				}
				SamRule.sortCards(ref this.BoardCards, false, Utils.Dir.ASCENDING);
				foreach (var item in BoardCards) 
				{
					var handCard = remainCards.FirstOrDefault (c => c.Value == item.Value);
					// handCard.Index picks the card item for this card, so Index must still match the
					// slot in ListCardItems; cards are removed from the list only after their slot
					// has been read.
					var cardItem = remainCardItems [handCard.Index];
					cardItem.onMoveCard (cardItem.gameObject.transform.position, new_pos, 0.25f,true);
					new_pos += GameConfigs.CardOnBoardOffset;
					cardItem.onZoomOut (0.25f);
					cardItem.Opened = true;
					cardItem.setDepth (this.BoardCardDepth++);
					this.BoardCardItems.Add (cardItem);
					remainCards.Remove (handCard);
				}
				// The hand is re-sorted so the remaining cards close the gaps left by the played
				// ones.
				TurnPlayer.onSortCards (false);
			} 
			else 
			{
				for(int i=0;i<card_values.Length;i++)
				{
					// Opponents' cards are built from the values alone, with i as their index.
					var cardBoard = new CCard(this.GameId, card_values[i], i);
					this.BoardCards.Add(cardBoard);
				}
				SamRule.sortCards(ref this.BoardCards, false, Utils.Dir.ASCENDING);
				foreach (CCard card_ob in BoardCards)
				{
					// Other players' played cards take face-down slots from the front in order, so
					// CardsUsedCount points at the next unused slot.
					CardItemController item = remainCardItems[TurnPlayer.CardsUsedCount++];
					item.show(card_ob.SpriteName, true, null);
					item.onMoveCard (item.gameObject.transform.position, new_pos, 0.25f,true);
					new_pos += GameConfigs.CardOnBoardOffset;
					item.setDepth (this.BoardCardDepth++);
					this.BoardCardItems.Add (item);
				}
				// Example: after playing 3 cards and then 2, the remaining count shown is 10 - 5 = 5.
				// A rejoin starts CardsUsedCount at 0 with the cards still held in the front slots,
				// so the count is taken from RemainCard and not from it.
				TurnPlayer.RemainCard -= card_values.Length;
				TurnPlayer.setRemainCards (true);
			}
		    
		    
            SoundController.play(SoundController.Instance.DealCard, 1f, 1f);
		} 
		catch (Exception e) 
		{
			Debug.LogError ("onPlayerGambleCards: " + e.ToString ());
		}
	}

    /// <summary>
    /// SamCardType.NONE under key 1 tells the server the turn is skipped; the local hand is
    /// re-sorted and both buttons hidden.
    /// </summary>
    public void onSkipTurnClick()
    {
        Dictionary<byte, object> sfsObject = new Dictionary<byte, object>();
        sfsObject[(byte)1] = SamCardType.NONE;
        MessageSender.MTurn(sfsObject);
        
        SamPlayerController mine = (SamPlayerController)getPlayerById(Mine.Id);
        mine.onSortCards(false);

        this.btnGambleCards.gameObject.SetActive(false);
        this.btnSkipTurn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Applies ranks and money results, animates payments, updates balances, then after wait_time
    /// seconds returns seated players to waiting and clears every seat's icons.
    /// </summary>
    public override IEnumerator onEndGame(OperationResponse operation_response)
    {
        int[] rank_in_boards = (int[])operation_response[(byte)1];
        long[] balances = (long[])operation_response[(byte)2];
        long[] result_balances = (long[])operation_response[(byte)3];
        long[] chips = (long[])operation_response[(byte)4];
        int wait_time = 0;
        List<SamPlayerController> winners = new List<SamPlayerController>();
        List<SamPlayerController> losers = new List<SamPlayerController>();
        for (int i = 0; i < rank_in_boards.Length; i++)
        {
            SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
            player.setResult(rank_in_boards[i], result_balances[i]);
            // Rank 0 counts as a winner and rank 1 as a loser; any other rank takes part in
            // neither list.
            if (rank_in_boards[i] == 0)
            {
                winners.Add(player);
            }
            else if (rank_in_boards[i] == 1)
            {
                losers.Add(player);
            }
        }
        
        if (winners != null)
        {
            wait_time = 5;
            // With exactly one winner, each loser pays toward that winner. For example, ranks [0,
            // 1, 1] make seats 1 and 2 pay seat 0.
            if (winners.Count == 1)
            {
                for (int i = 0; i < losers.Count; i++)
                {
                    SamPlayerController player = losers[i];
                    if (player.Id == winners[0].Id)
                        continue;
                    player.MoneyEffect.onPay(winners[0].gameObject.transform.position, player.MoneyEffectPosition);
                }
            }
            else
            {
                // Otherwise every player except the first loser gets a money effect from that
                // loser's cached position.
                for (int i = 0; i < rank_in_boards.Length; i++)
                {
                    SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
                    if (player.Id == losers[0].Id)
                        continue;
                    player.MoneyEffect.onPay2(losers[0].MoneyEffectPosition, player.gameObject.transform.position);
                }
            }
        }
        this.ListCardsArea.SetActive(false);
        // Viewing status is read before the wait, so a change during those seconds does not affect
        // whether onWait runs.
        var viewing = this.Mine.Status == PlayerStatus.VIEWING;
        setPlayerBalances(balances, chips);
        yield return new WaitForSeconds(wait_time);
        if (!viewing)
        {
            onWait();
        }
        // Knock, one-card and dealer icons are cleared for every seat after the wait, ready for
        // the next game.
        for (int i = 0; i < ListPlayerIds.Count; i++)
        {
            SamPlayerController player = (SamPlayerController)getPlayerByIndex(i);
            player.iconRegisterKnock0.SetActive(false);
            player.iconRegisterKnock1.SetActive(false);
            player.iconOneCard.SetActive(false);
            player.iconDealer.SetActive(false);

        }

    }
}
