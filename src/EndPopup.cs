/*
 * Shows an end-of-level popup: it fades in a backdrop, plays the armature's "2work" animation,
 * then types each label in turn with its matching sound, and finally pops in a pulsing next button
 * whose press raises OnFinished after the button shrinks away.
 */
using Bone2D;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndPopup : MonoBehaviour {
    public Armature mainArmature;

    public List<Text> textGroup;
    public List<string> textStringGroup;

    public List<AudioClip> soundsGroup;

    public Image bgImage;
    public UITouchScale nextButton;

    public event System.Action OnFinished;

    public static EndPopup Show()
    {
        var prefab = Resources.Load<Transform>("EndPopup");
        var popup = GameObject.Instantiate<Transform>(prefab);
        GameObject ui = GameObject.FindGameObjectWithTag("Canvas");
        popup.SetParent(ui.transform);
        popup.localScale = Vector3.one;
        popup.localPosition = Vector3.zero;
        

        return popup.GetComponent<EndPopup>();
    }

    void Awake()
    {
        nextButton.transform.localScale = Vector3.zero;

        nextButton.onTouchClick.AddListener(OnNextClick);
    }

    // Use this for initialization
    void Start()
    {
        bgImage.DOFade(0.5f, 0.2f);

        StartAnimation();
    }

    public void StartAnimation()
    {
        mainArmature.PlayAnimation("2work", () =>
        {
            StartText();
        });
    }

    void StartText()
    {
        // Recursion ends as soon as any list runs out: with 3 labels, 3 strings and 2 clips, only
        // two labels are typed.
        if (textGroup.Count > 0 && textStringGroup.Count > 0 && soundsGroup.Count > 0)
        {
            var text = textStringGroup[0];
            var label = textGroup[0];
            var clip = soundsGroup[0];
            // Typing lasts 80% of the clip, e.g. 1.6 s for a 2 s clip after a 0.3 s delay; the
            // sound starts with the tween.
            label.DOText(text, clip.length * 0.8f).SetDelay(0.3f).OnComplete(()=> {
                StartText();
            }).OnStart(()=> {
                AudioManager.Instance.PlaySoundEffect(clip);
            });

            // Dropping the used entries moves the next set to index 0 for the recursive call.
            textGroup.RemoveAt(0);
            textStringGroup.RemoveAt(0);
            soundsGroup.RemoveAt(0);
        }
        else
        {
            nextButton.transform.DOScale(Vector3.one * 1.2f, 0.2f).OnComplete(()=> {
                nextButton.transform.DOScale(Vector3.one, 0.7f).SetLoops(-1, LoopType.Yoyo);
                Level1.LevelPageManager.Instance.PlayQuanpingsmallParticleAt(nextButton.transform);
            });
        }
    }

    void OnNextClick()
    {
        // Stops the endless yoyo loop so it cannot fight the shrink tween.
        nextButton.transform.DOKill();
        nextButton.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(()=> {
            if(OnFinished != null)
            {
                OnFinished();
            }
        });
    }

    void Update()
    {

    }
}
