/*
 * Links the scene to the game server. Awake stores the controller in Instance, which showToast and
 * MessageSender use. OnOperationResponse hands each response to the current board by operation
 * code, and codes not handled in the switch are ignored.
 */
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>The scene's link to the game server: sends through the Photon peer and hands each response to the current board.</summary>
public class GameController : MonoBehaviour
{
    /// <summary>True on a portrait screen.</summary>
    public static bool StraitScreen;
    public static GameController Instance;
    public static BaseBoardController CurrentBoard;
    public PhotonPeer Peer = new PhotonPeer();
    public UILabel lblToast;

    void Awake()
    {
        Instance = this;
    }

    public static void showToast(string text)
    {
        Instance.lblToast.text = text;
        Instance.lblToast.gameObject.SetActive(true);
    }

    public void OnOperationResponse(OperationResponse operationResponse)
    {
        switch ((OperationCode)operationResponse.OperationCode)
        {
            case OperationCode.BOARD_INFOS:
                CurrentBoard.onBoardInfosResponse(operationResponse);
                break;
            case OperationCode.START_GAME:
                CurrentBoard.onStartGame(operationResponse);
                break;
            case OperationCode.TURN:
                CurrentBoard.onTurn(operationResponse);
                break;
            case OperationCode.END_GAME:
                // onEndGame is an iterator, so it is started as a coroutine on the board; calling
                // it directly would run none of its body.
                CurrentBoard.StartCoroutine(CurrentBoard.onEndGame(operationResponse));
                break;
        }
    }
}
