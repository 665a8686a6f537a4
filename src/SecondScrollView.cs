using DG.Tweening;
using UnityEngine;

public class SecondScrollView : MonoBehaviour
{
    public RectTransform closeBtn;

    /// <summary>
    /// Pops the close (confirm) button in, so a picked icon can be confirmed at once.
    /// </summary>
    public void CloseBtnAnimation()
    {
        closeBtn.gameObject.SetActive(true);
        closeBtn.DOKill();
        closeBtn.localScale = Vector3.zero;
        closeBtn.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }
}
