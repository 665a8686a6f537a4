/*
 * Full-screen loading overlay built from the LoadingMask prefab in Resources. Show parents it
 * under the object tagged Canvas and stores both callbacks. On Start the mask fades in over 0.2
 * seconds and fires OnShow. The display image then fills over stayTime and shrinks away, OnHide
 * fires, and the mask fades out and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class LoadingMask : MonoBehaviour
{
    public Image maskImage;

    public Image displayImage;

    public float stayTime = 2f;

    public event Action OnShow;
    public event Action OnHide;

    public static LoadingMask Show(Action onshow, Action onhide)
    {
        Transform newTransform =
            GameObject.Instantiate(Resources.Load<Transform>("LoadingMask"));
        // An active object tagged Canvas must exist, or container is null and SetParent throws.
        GameObject container = GameObject.FindGameObjectWithTag("Canvas");

        newTransform.SetParent(container.transform);
        newTransform.localScale = Vector3.one;
        newTransform.localPosition = Vector3.zero;
        LoadingMask mask = newTransform.GetComponent<LoadingMask>();
        // Assigning replaces any existing handlers; this is allowed because the events belong to
        // this class.
        mask.OnShow = onshow;
        mask.OnHide = onhide;
        return mask;
    }

    void Start()
    {
        Show();
    }

    void Show()
    {
        maskImage.DOFade(1f, 0.2f).OnComplete(()=> {
            if (OnShow != null)
            {
                OnShow();
            }

            StartCoroutine(Wait());

        } );
    }

    IEnumerator Wait()
    {
        DOTween.To(() => displayImage.fillAmount, (fill) => displayImage.fillAmount = fill, 1, stayTime);
        // The fill tween and this wait both use stayTime, so the image is full when Hide starts.
        yield return new WaitForSeconds(stayTime);
        Hide();
    }

    void Hide()
    {
        displayImage.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(
        () => {
            if (OnHide != null)
            {
                OnHide();
            }

            maskImage.DOFade(0f, 0.1f).OnComplete(
            () => {

                Destroy(gameObject);
            });
        });
    }

    void Update()
    {

    }
}
