/*
 * Asks a yes/no question: CreateAlert opens the popup, and Show sets the message and result
 * callback. A button records the answer and closes the popup, and the close event delivers the
 * answer.
 */
using System;
using UnityEngine.UI;

/// <summary>
/// Two-button question; the answer (true for yes) is given after the popup has closed.
/// </summary>
public class ConfirmPopUpController : BasePopUp
{
    public Text txtInfo;
    public Button btnYes;
    public Button btnNo;

    Action<bool> m_OnResult;
    /// <summary>
    /// Stays false if the popup closes without a button press.
    /// </summary>
    bool m_Result;

    public static ConfirmPopUpController CreateAlert()
    {
        return Show<ConfirmPopUpController>("ConfirmPopUp");
    }

    void Awake()
    {
        btnYes.onClick.AddListener(() => Answer(true));
        btnNo.onClick.AddListener(() => Answer(false));
        onCloseEvent.AddListener(() =>
        {
            if (m_OnResult != null)
                m_OnResult(m_Result);
        });
    }

    public void Show(string msg, Action<bool> onResult)
    {
        if (txtInfo)
            txtInfo.text = msg;
        m_OnResult = onResult;
    }

    void Answer(bool result)
    {
        m_Result = result;
        // Close ignores repeat calls, so a second click cannot change the reported answer.
        Close();
    }
}
