/*
 * Animates the map page's buttons and keeps the sound toggle tied to the stored audio preference.
 * ShowSkipBtn and HideSkipBtn serve the intro. ShowUI drops the top buttons and sets up the
 * toggle, and OnAudioChange saves each change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MapUIController : MonoBehaviour
{
    public Toggle btnSound;
    public RectTransform btnHome;
    public RectTransform btnMoregame;
    public RectTransform btnStore;
    public RectTransform btnSkip;

    private Sequence m_HandTipQue;

    public void Init()
    {
    }

    public void ShowSkipBtn()
    {
        btnSkip.gameObject.SetActive(true);
        btnSkip.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
    }

    public void HideSkipBtn()
    {
        btnSkip.gameObject.SetActive(false);
    }

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.1f);

        // Home, sound and store drop 0.2 seconds apart, each with its rope sound at its delay.
        btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f);

        (btnSound.transform as RectTransform).DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.2f);

        btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.4f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0.4f);

        // "audio" defaults to 1 (sound on); the toggle is on when sound is muted, which is stored
        // as 0.
        int audio = PlayerPrefs.GetInt("audio", 1);
        btnSound.GetComponent<Toggle>().isOn = audio == 0;
        // The listener is added after isOn is set, so applying the stored value does not trigger
        // OnAudioChange.
        btnSound.GetComponent<Toggle>().onValueChanged.AddListener(OnAudioChange);

    }

    void OnAudioChange(bool flag)
    {
        AudioManager.Instance.PlaySoundEffect("UI/button_common", 1f);

        btnSound.GetComponent<Toggle>().isOn = flag;
        PlayerPrefs.SetInt("audio", flag ? 0 : 1);
        // Turning the toggle on gives 0 both in the preference and as listener volume, silencing
        // all audio.
        AudioListener.volume = (flag ? 0 : 1);
        PlayerPrefs.Save();
    }
}
