using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>What every game's table does: its seats, the local user and the server's common messages.</summary>
public class BaseBoardController : MonoBehaviour
{
    /// <summary>One seat controller per seat; seat i holds the player ListPlayerIds[i].</summary>
    public List<BasePlayerController> ListPlayers;
    public GameObject ListCardsArea;
    public GameCode GameId { get; set; }
    public bool Inited { get; set; }
    public List<int> ListPlayerIds = new List<int>();
    public UserInfo Mine { get; set; }

    void Start()
    {
        GameController.CurrentBoard = this;
    }

    protected virtual void init() { }

    /// <summary>
    /// Seats the players that the response lists: keys 1 to 4 hold their ids, names, balances and
    /// statuses in seat order, key 5 the local user's id.
    /// </summary>
    public virtual void onBoardInfosResponse(OperationResponse operation_response)
    {
        init();
        ListPlayerIds = ((int[])operation_response[(byte)1]).ToList();
        string[] names = (string[])operation_response[(byte)2];
        long[] balances = (long[])operation_response[(byte)3];
        PlayerStatus[] statuses = (PlayerStatus[])operation_response[(byte)4];
        Mine = new UserInfo { Id = (int)operation_response[(byte)5], Status = PlayerStatus.VIEWING };
        for (int i = 0; i < ListPlayers.Count; i++)
        {
            BasePlayerController player = ListPlayers[i];
            player.gameObject.SetActive(i < ListPlayerIds.Count);
            if (i >= ListPlayerIds.Count)
                continue;
            player.Id = ListPlayerIds[i];
            player.Status = statuses[i];
            player.lblName.text = names[i];
            player.setBalance(balances[i]);
            if (player.Id == Mine.Id)
                Mine.Status = player.Status;
        }
    }

    public virtual void onStartGame(OperationResponse operation_response)
    {
        foreach (int id in ListPlayerIds)
            getPlayerById(id).Status = PlayerStatus.PLAYING;
        if (Mine.Status != PlayerStatus.VIEWING)
            Mine.Status = PlayerStatus.PLAYING;
    }

    public virtual void onTurn(OperationResponse operation_response) { }

    /// <summary>The end of a game; GameController starts it as a coroutine.</summary>
    public virtual IEnumerator onEndGame(OperationResponse operation_response)
    {
        yield break;
    }

    public BasePlayerController getPlayerById(int id)
    {
        int index = ListPlayerIds.IndexOf(id);
        return index < 0 ? null : ListPlayers[index];
    }

    public BasePlayerController getPlayerByIndex(int index)
    {
        return ListPlayers[index];
    }

    /// <summary>Stops the player's turn timer, then runs seconds on it; with no player, on every seated player.</summary>
    protected void doStartTurnTimer(BasePlayerController player, int seconds)
    {
        var players = player != null ? new List<BasePlayerController> { player } : ListPlayerIds.Select(getPlayerById).ToList();
        foreach (BasePlayerController timed in players)
        {
            timed.stopTimer();
            if (seconds > 0)
                timed.startTimer(seconds);
        }
    }

    protected void setPlayerBalances(long[] balances, long[] chips)
    {
        for (int i = 0; i < balances.Length; i++)
            getPlayerByIndex(i).setBalance(balances[i]);
    }

    /// <summary>After a game: the timers stop, the cards and results go, and the seats wait for the next game.</summary>
    protected void onWait()
    {
        doStartTurnTimer(null, 0);
        foreach (int id in ListPlayerIds)
        {
            BasePlayerController player = getPlayerById(id);
            player.Status = PlayerStatus.WAITING;
            player.iconSkipTurn.SetActive(false);
            player.lblResult.gameObject.SetActive(false);
            foreach (CardItemController item in player.ListCardItems)
                item.gameObject.SetActive(false);
        }
        if (Mine.Status != PlayerStatus.VIEWING)
            Mine.Status = PlayerStatus.WAITING;
    }
}
