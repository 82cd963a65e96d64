using System;
using UnityEngine;

/// <summary>The card-item prefab's script: one card on the table, face up or showing its back.</summary>
public class CardItemController : MonoBehaviour
{
    public const string BackSpriteName = "card_back";

    public UISprite Background;
    public UILabel lblName;
    public Action ActionWhenClick;
    /// <summary>The card is played to the board and takes no more clicks.</summary>
    public bool Opened;
    string spriteName;

    public void init()
    {
        Background.color = Color.white;
        transform.localScale = new Vector3(1f, 1f, 1f);
        lblName.text = string.Empty;
        Opened = false;
    }

    /// <summary>An empty spriteName shows the card's back; a position other than zero places the card.</summary>
    public void show(string spriteName, bool opened, Action onClick, Vector3 position = default(Vector3))
    {
        this.spriteName = spriteName;
        turn(opened);
        ActionWhenClick = onClick;
        if (position != Vector3.zero)
            transform.position = position;
        gameObject.SetActive(true);
    }

    public void showNameChooseCard(string name)
    {
        lblName.text = name;
    }

    public void setDepth(int depth)
    {
        Background.depth = depth;
    }

    void OnClick()
    {
        if (!Opened && ActionWhenClick != null)
            ActionWhenClick();
    }

    void turn(bool faceUp)
    {
        Background.spriteName = faceUp && !string.IsNullOrEmpty(spriteName) ? spriteName : BackSpriteName;
    }

    // The engine's tweens are not rebuilt: each effect leaves the card as it ends.
    public void onMoveCard(Vector3 from, Vector3 to, float time, bool worldSpace)
    {
        if (worldSpace)
            transform.position = to;
        else
            transform.localPosition = to;
    }

    public void onOpenCard(float time, float delay) { turn(true); }
    public void onCloseCard(float time) { turn(false); }
    public void onZoomIn(float time) { transform.localScale = new Vector3(1.2f, 1.2f, 1f); }
    public void onZoomOut(float time) { transform.localScale = new Vector3(1f, 1f, 1f); }
}
