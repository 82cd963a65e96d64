/*
 * Holds a seat's state and widgets: id, status, card items and labels. The timer and results are
 * shown just by setting label text and toggling the labels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A seat of the table.</summary>
public class BasePlayerController : MonoBehaviour
{
    public int Id;
    public PlayerStatus Status;
    public List<CardItemController> ListCardItems = new List<CardItemController>();
    public GameObject CardsArea;
    public MoneyEffect MoneyEffect;
    public Vector3 MoneyEffectPosition;
    public GameObject iconSkipTurn;
    public UILabel lblName;
    public UILabel lblBalance;
    public UILabel lblTimer;
    public UILabel lblResult;

    public void startTimer(int seconds)
    {
        lblTimer.text = seconds.ToString();
        lblTimer.gameObject.SetActive(true);
    }

    public void stopTimer()
    {
        lblTimer.gameObject.SetActive(false);
    }

    public void setBalance(long balance)
    {
        lblBalance.text = balance.ToString();
    }

    /// <summary>
    /// As a coroutine, it shows the signed amount, waits three seconds, then hides the result
    /// label.
    /// </summary>
    public IEnumerator setResultSpecialTurn(long money)
    {
        showMoney(money);
        yield return new WaitForSeconds(3f);
        lblResult.gameObject.SetActive(false);
    }

    protected void showMoney(long money)
    {
        // The format gives 5000 as "+5000", -5000 as "-5000" and 0 as "0".
        showResult(money.ToString("+#;-#;0"));
    }

    protected void showResult(string text)
    {
        lblResult.text = text;
        lblResult.gameObject.SetActive(true);
    }
}
