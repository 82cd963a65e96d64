using UnityEngine;

/// <summary>The widgets that every table shares, the jackpot among them.</summary>
public class GeneralBoardController : MonoBehaviour
{
    static GeneralBoardController instance;
    public GameObject JackPot;
    Vector3 jackPotPosition;

    void Awake()
    {
        instance = this;
        jackPotPosition = JackPot.transform.localPosition;
    }

    /// <summary>Moves the jackpot; "center" is the centre of the table.</summary>
    public static void SetPosJackPot(string position)
    {
        if (position == "center")
            instance.JackPot.transform.localPosition = Vector3.zero;
    }

    public static void ResetPosJackPot()
    {
        instance.JackPot.transform.localPosition = instance.jackPotPosition;
    }
}
