using UnityEngine;

/// <summary>The chips of a payment, flying to the seat that is paid.</summary>
public class MoneyEffect : MonoBehaviour
{
    public GameObject Chip;

    public void onPay(Vector3 to) { onPay2(transform.position, to); }
    public void onPay(Vector3 to, Vector3 from) { onPay2(from, to); }

    /// <summary>The engine's tween from the payer is not rebuilt: the chips show where the flight ends.</summary>
    public void onPay2(Vector3 from, Vector3 to)
    {
        Chip.transform.position = to;
        Chip.SetActive(true);
    }
}
