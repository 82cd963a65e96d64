/*
 * Stands in for the engine's scene. It builds the GameObject tree with every inspector field set:
 * the controller, sound, the general board with its jackpot, the card prefab, and the Sâm board
 * with buttons and five seats. It then loads the root. Respond packs key/value pairs into an
 * OperationResponse for GameController, which routes it to GameController.CurrentBoard; Turn adds
 * the status under key 1 first. CurrentBoard is set only in the board's Start, so responses make
 * sense only once the constructor has loaded the scene.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The host's part: builds the scene that the engine would load, with every field that the inspector
/// sets, starts it, and hands over the game server's responses and the player's clicks.
/// </summary>
public class TableScene
{
    /// <summary>
    /// Has one position per seat; the loop indexes it up to Game.MaxPlayerInBoard, so it needs at
    /// least that many entries. Seat 0 is at the bottom.
    /// </summary>
    static readonly Vector3[] SeatPositions =
    {
        new Vector3(0f, -0.8f, 0f), new Vector3(0.9f, 0f, 0f), new Vector3(0.5f, 0.7f, 0f), new Vector3(-0.5f, 0.7f, 0f), new Vector3(-0.9f, 0f, 0f)
    };

    public readonly GameObject Root = new GameObject("Scene");
    public readonly GameController Controller;
    public readonly SamBoardController Board;
    public readonly GameObject JackPot;

    /// <summary>
    /// Every field is set before Root.Load at the end, because the Awake and Start methods read
    /// them. For example, GeneralBoardController.Awake records the JackPot position.
    /// </summary>
    public TableScene()
    {
        Controller = Add<GameController>(Root, "GameController");
        // Starts hidden; GameController.showToast sets the text and activates it.
        Controller.lblToast = Add<UILabel>(Controller.gameObject, "lblToast", false);
        SoundController sound = Add<SoundController>(Root, "SoundController");
        sound.gameObject.AddComponent<AudioSource>();
        sound.DealCard = new AudioClip { name = "DealCard" };
        sound.SortCard = new AudioClip { name = "SortCard" };
        sound.Win = new AudioClip { name = "Win" };
        sound.Lose = new AudioClip { name = "Lose" };
        GeneralBoardController general = Add<GeneralBoardController>(Root, "GeneralBoard");
        JackPot = general.JackPot = Child(general.gameObject, "JackPot");
        // Set before loading, so GeneralBoardController.Awake stores (0.8, 0.8, 0) as the position
        // ResetPosJackPot returns to.
        JackPot.transform.localPosition = new Vector3(0.8f, 0.8f, 0f);

        var prefab = new GameObject("CardItem");
        CardItemController cardItem = prefab.AddComponent<CardItemController>();
        cardItem.Background = Add<UISprite>(prefab, "Background");
        // Begins on the back sprite, so an item shows its back until show or onOpenCard turns it.
        cardItem.Background.spriteName = CardItemController.BackSpriteName;
        cardItem.lblName = Add<UILabel>(prefab, "lblName");
        // Registered as the prefab the scripts instantiate for cards.
        ResourceControllers.prefabCardItem = prefab;

        Board = Add<SamBoardController>(Root, "SamBoard");
        GameObject board = Board.gameObject;
        Board.ListCardsArea = Child(board, "ListCardsArea");
        Board.RaffleCard = Child(board, "RaffleCard");
        // Button creates each button inactive, so Click ignores it until the board shows it.
        Board.btnSortCards = Button(board, "btnSortCards", Board.onSortCardClick).gameObject;
        Board.btnRegisterKnock = Button(board, "btnRegisterKnock", Board.onRegisterKnockClick).gameObject;
        Board.btnCancelRegisterKnock = Button(board, "btnCancelRegisterKnock", Board.onCancelRegisterKnockClick).gameObject;
        Board.btnGambleCards = Button(board, "btnGambleCards", Board.onGambleCardsClick);
        Board.btnSkipTurn = Button(board, "btnSkipTurn", Board.onSkipTurnClick);
        Board.ListRaffleCardItems = new List<CardItemController>();
        Board.ListRemainCardsArea = new List<GameObject>();
        Board.ListLabelRemainCards = new List<UILabel>();
        Board.ListPlayers = new List<BasePlayerController>();
        // Seat i, RemainCards i and its label are added at the same index, keeping
        // Board.ListPlayers, ListRemainCardsArea and ListLabelRemainCards aligned.
        for (int i = 0; i < Game.MaxPlayerInBoard; i++)
        {
            SamPlayerController seat = Add<SamPlayerController>(board, "Seat" + i);
            GameObject go = seat.gameObject;
            go.transform.localPosition = SeatPositions[i];
            seat.CardsArea = Child(go, "CardsArea");
            seat.MoneyEffect = Add<MoneyEffect>(go, "MoneyEffect");
            // Hidden until MoneyEffect.onPay2 places and shows it.
            seat.MoneyEffect.Chip = Child(seat.MoneyEffect.gameObject, "Chip", false);
            seat.iconSkipTurn = Child(go, "iconSkipTurn", false);
            seat.iconRegisterKnock0 = Child(go, "iconRegisterKnock0");
            seat.iconRegisterKnock1 = Child(go, "iconRegisterKnock1");
            seat.iconOneCard = Child(go, "iconOneCard");
            seat.iconDealer = Child(go, "iconDealer", false);
            seat.lblName = Add<UILabel>(go, "lblName");
            seat.lblBalance = Add<UILabel>(go, "lblBalance");
            // The timer and result labels start hidden; startTimer and showResult activate them.
            seat.lblTimer = Add<UILabel>(go, "lblTimer", false);
            seat.lblResult = Add<UILabel>(go, "lblResult", false);
            GameObject remainCards = Child(board, "RemainCards" + i);
            Board.ListRemainCardsArea.Add(remainCards);
            Board.ListLabelRemainCards.Add(Add<UILabel>(remainCards, "lblRemainCards"));
            Board.ListPlayers.Add(seat);
        }
        // Runs last, once the whole tree is wired.
        Root.Load();
    }

    public List<OperationRequest> Sent { get { return Controller.Peer.Sent; } }

    public SamPlayerController Seat(int index)
    {
        // The cast holds because every seat built above is a SamPlayerController.
        return (SamPlayerController)Board.ListPlayers[index];
    }

    /// <summary>Hands the client a response of the game server, its parameters given as key, value, key, value...</summary>
    public void Respond(OperationCode code, params object[] parameters)
    {
        var response = new OperationResponse { OperationCode = (byte)code };
        // Each key is unboxed with (int), so keys must be boxed ints; a byte or enum key would
        // throw. An odd count fails on parameters[i + 1], and a repeated key keeps its last value.
        for (int i = 0; i < parameters.Length; i += 2)
            response.Parameters[(byte)(int)parameters[i]] = parameters[i + 1];
        Controller.OnOperationResponse(response);
    }

    public void Turn(SamStatus state, params object[] parameters)
    {
        // Key 1 holds the status as an int. For example, Turn(SamStatus.SKIP_TURN) sends only {1:
        // 10}.
        var all = new List<object> { 1, (int)state };
        all.AddRange(parameters);
        Respond(OperationCode.TURN, all.ToArray());
    }

    /// <summary>The player's click, which NGUI delivers only to what is shown.</summary>
    public static void Click(GameObject widget)
    {
        // activeInHierarchy is also false when any parent is inactive, so hidden buttons and cards
        // take no clicks.
        if (widget.activeInHierarchy)
            widget.SendMessage("OnClick");
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        // Parenting happens first, so the object's active state is set inside its parent.
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject parent, string name, bool active = true) where T : Component, new()
    {
        return Child(parent, name, active).AddComponent<T>();
    }

    static UIButton Button(GameObject parent, string name, Action onClick)
    {
        // Buttons start hidden, like NGUI widgets the board reveals.
        UIButton button = Add<UIButton>(parent, name, false);
        button.onClick = onClick;
        return button;
    }
}
