using System.Collections;
using UnityEngine;

/// <summary>
/// Jigsaw close-up: each piece is a tool whose collider is its place; dropped there it locks, and
/// the last one finishes the popup like the other second popups.
/// </summary>
public class JigsawSecondPopController : BasePopUp
{
    public CollisionTriggerTool[] pieces;

    [Space]
    public ParticleSystem doneParticle;

    int m_Placed;

    void Awake()
    {
        foreach (var piece in pieces)
        {
            var p = piece;
            p.onHoverCollisionsEvt.AddListener(() =>
            {
                OnPieceHover(p);
            });
        }
    }

    void OnPieceHover(CollisionTriggerTool piece)
    {
        CommonToolLogicManager.Instance.HandleMoveToTarget(piece, () =>
        {
            piece.RemoveCurrentCollider();
            if (++m_Placed == pieces.Length)
            {
                BlockLayer.Show("BlockLayer2");
                StartCoroutine(Complete());
            }
        });
    }

    IEnumerator Complete()
    {
        if (doneParticle)
            doneParticle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        yield return new WaitForSeconds(1.5f);
        var gameName = name.Substring(0, name.IndexOf("Popup"));
        BlockLayer.Remove(0f);
        onCloseEvent.AddListener(() =>
        {
            GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + gameName + "Done", this);
        });
        Close();
    }
}
