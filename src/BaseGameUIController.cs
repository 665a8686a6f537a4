/*
 * Builds and drives the in-level UI. On Awake it finds its buttons, left and bottom tool bars and
 * icon groups by scene name or child path. A coroutine then waits for
 * GamePageManager.gamePageInstance, wires every UGUIDrag tool's events, waits for preloading, adds
 * configured icon groups, and wires the first-bar buttons and icons. User actions on tools, bar
 * buttons and icons go to gamePageInstance.baseGameViewController through SendMessage, with method
 * names built from GameObject names, so renaming a scene object changes which handler runs.
 * Runtime calls swap the first bar for an icon group on the second bar, loop a guide hand, pop up
 * step and share buttons with DOTween, and slide components sideways by a fixed 7.68-unit offset.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseGameUIController : MonoBehaviour
{
    /// <summary>
    /// These references are filled in Awake, not in the Inspector; any object that is not found
    /// leaves its field null.
    /// </summary>
    [HideInInspector]
    public RectTransform btnHome;

    [HideInInspector]
    public RectTransform btnStore;

    [HideInInspector]
    public RectTransform btnMoregame;

    [HideInInspector]
    public RectTransform btnShare;

    [HideInInspector]
    public RectTransform btnPrev;

    [HideInInspector]
    public RectTransform btnNext;

    [HideInInspector]
    public RectTransform firstBar;

    [HideInInspector]
    public RectTransform secondBar;

    [HideInInspector]
    public RectTransform m_SecondContent;

    [HideInInspector]
    public RectTransform handTip;

    [HideInInspector]
    public RectTransform handClickTip;

    [HideInInspector]
    public RectTransform bottomFirstBar;

    [HideInInspector]
    public RectTransform bottomSecondBar;

    [HideInInspector]
    public RectTransform m_BottomSecondContent;

    [HideInInspector]
    public ToolAppearHand toolAppearHand;

    /// <summary>
    /// The looping guide-hand sequence; ShowHandTip kills the previous one before building a new
    /// one, and HideHandTip kills it.
    /// </summary>
    Sequence m_HandTipQue;

    [Header("【自动查找Canvas下所有UGUIDrag】")]
    public UGUIDrag[] tools;

    /// <summary>
    /// Parent of the left-side icon groups; ClearSecondBarContent returns groups here, and
    /// configured groups are created under it.
    /// </summary>
    Transform secondIconParent;
    Transform secondIconParentBottom;

    [Header("【自动查找LayoutGroup")]
    public List<HorizontalOrVerticalLayoutGroup> SecondIcons = new List<HorizontalOrVerticalLayoutGroup>();
    /// <summary>
    /// Anchored X positions for the left bars: 80 when shown and -130 when slid out; both bars hide
    /// to the same -130.
    /// </summary>
    float firstBarStayPosX = 80;
    float secondBarStayPosX = 80;
    float barHidePosX = -130;

    /// <summary>
    /// Buttons inside the first bar's scroll content; they are found in Awake and wired in
    /// SetupFirstBarButtons.
    /// </summary>
    public Button[] firstBarButtons;

    protected virtual void Awake()
    {
        // Prev and Next start hidden at scale zero, so ShowPrevStepBtn, ShowNextStepBtn and
        // ShowPrevBtn can scale them up to one; the others stay as placed.
        btnPrev = SetupReference<RectTransform>("PrevBtn", false);
        btnShare = SetupReference<RectTransform>("ShareBtn");//默认显示
        btnNext = SetupReference<RectTransform>("NextBtn", false);
        btnStore = SetupReference<RectTransform>("StoreBtn");//默认显示
        btnMoregame = SetupReference<RectTransform>("MoreBtnInGame");//默认显示
        btnHome = SetupReference<RectTransform>("HomeBtn");//默认显示

        toolAppearHand = SetupReference<ToolAppearHand>("ToolAppearHand");//默认显示

        // Unlike the bars below, these two are looked up without a null check, so the HandUITip
        // and HandClickTip children must exist.
        handTip = transform.Find("HandUITip").GetComponent<RectTransform>();
        handClickTip = transform.Find("HandClickTip").GetComponent<RectTransform>();

        Transform trFirstbar = transform.Find("Left_Anchor/FirstBar");
        if (trFirstbar)
        {
            firstBar = trFirstbar.GetComponent<RectTransform>();
            // The first ScrollRect under FirstBar supplies the content whose buttons become
            // first-bar buttons; they get handlers only after preloading finishes.
            firstBarButtons = trFirstbar.GetComponentInChildren<ScrollRect>().content.GetComponentsInChildren<Button>();
        }

        Transform trSecondBar = transform.Find("Left_Anchor/SecondBar");
        if (trSecondBar)
        {
            secondBar = trSecondBar.GetComponent<RectTransform>();
        }
        if (secondBar)
        {
            // The second bar's content is where ShowSecondBar re-parents the chosen icon group.
            Transform content = secondBar.Find("ScrollBar/Viewport/Content");
            if (content)
            {
                m_SecondContent = content.GetComponent<RectTransform>();
            }
        }

        secondIconParent = transform.Find("Left_Anchor/SecondIcons");
        if (secondIconParent != null)
        {
            SecondIcons.AddRange(secondIconParent.GetComponentsInChildren<HorizontalOrVerticalLayoutGroup>());
        }

        Transform trBottomFirstbar = transform.Find("Bottom_Anchor/FirstBar");
        if (trBottomFirstbar)
        {
            bottomFirstBar = trBottomFirstbar.GetComponent<RectTransform>();
        }

        Transform trBottomSecondBar = transform.Find("Bottom_Anchor/SecondBar");
        if (trBottomSecondBar)
        {
            bottomSecondBar = trBottomSecondBar.GetComponent<RectTransform>();
        }
        if (bottomSecondBar)
        {
            Transform content = bottomSecondBar.Find("ScrollBar/Viewport/Content");
            if (content)
            {
                m_BottomSecondContent = content.GetComponent<RectTransform>();
            }
        }
        secondIconParentBottom = transform.Find("Bottom_Anchor/SecondIcons");
        if (secondIconParentBottom != null)
        {
            SecondIcons.AddRange(secondIconParentBottom.GetComponentsInChildren<HorizontalOrVerticalLayoutGroup>());
        }
        // Passing true includes tools that are currently inactive.
        tools = transform.GetComponentsInChildren<UGUIDrag>(true);

        // Wiring runs in a coroutine because it must wait until the page manager instance exists
        // and has preloaded.
        StartCoroutine(SetupToolsAndSecondIcons());
    }

    /// <summary>
    /// Searches the whole scene by name with GameObject.Find rather than under this object, so the
    /// target must be active and uniquely named. If nothing is found it returns default(T), which
    /// is null for components. With active false it sets scale zero and deactivates the object, the
    /// starting state the button Show methods scale up from.
    /// </summary>
    T SetupReference<T>(string tName, bool active = true)
    {
        GameObject go = GameObject.Find(tName);
        if (go)
        {
            T t = go.GetComponent<T>();

            if (!active) //默认第一次隐藏
            {
                go.transform.localScale = Vector3.zero;
                go.SetActive(false);
            }

            return t;
        }

        return default(T);
    }

    void Start()
    {
    }

    /// <summary>
    /// Tools are wired as soon as the page instance exists, but icon groups are collected only
    /// after preLoaded. First-bar buttons and icons are wired at the following frame end, once
    /// SecondIcons holds every group, so configured groups also get click handlers.
    /// </summary>
    IEnumerator SetupToolsAndSecondIcons()
    {
        while (GamePageManager.gamePageInstance == null)
        {
            yield return null;
        }

        SetupAllTools();

        while (!GamePageManager.gamePageInstance.preLoaded)
        {
            yield return null;
        }

        if (GamePageManager.gamePageInstance.dyCreateSecondIconConfig != null)
        {
            foreach (var item in GamePageManager.gamePageInstance.dyCreateSecondIconConfig)
            {
                // Null config entries are skipped; each other entry gets the shared cached sprites
                // and creates a group under the left icon parent, which then joins SecondIcons.
                if (item == null)
                {
                    continue;
                }
                item.cachedSprites = BasePageManager.cachedSprite;
                var iconGroup = DyIcons.CreateIcons(item, secondIconParent);
                SecondIcons.Add(iconGroup.GetComponent<HorizontalOrVerticalLayoutGroup>());
            }
        }
        yield return new WaitForEndOfFrame();
        SetupFirstBarButtons();
        SetupSecondIcons();

    }
    void SetupAllTools()
    {
        SetUpAllDragTools();
    }

    /// <summary>
    /// Registers each tool in the view controller's allToolsDic under its GameObject name, then
    /// routes its components' events to view-controller methods named after it. The stem is the
    /// name minus its last four characters: a tool named SoapTool gives Soap, so handlers are
    /// OnToolSoapStart, OnToolSoapEnd, OnToolSoapHover, OnToolSoapHoverOut, OnToolSoapClick and
    /// OnSoapComplete. A name shorter than four characters makes Substring throw.
    /// </summary>
    protected void SetUpAllDragTools()
    {
        string levelFlag = "Level" + GamePageManager.gamePageInstance.currentLevelIndex;
        string codes = string.Empty;
        string toolSetupCodes = @"#region 工具组
";
        codes += toolSetupCodes;
        foreach (var tool in tools)
        {
            if (GamePageManager.gamePageInstance.baseGameViewController.allToolsDic.ContainsKey(tool.name))
            {
                Debug.LogError("already contains key: " + tool.name);
                // A duplicate name is logged and skipped; the remaining tools are still wired.
                continue;
            }
            GamePageManager.gamePageInstance.baseGameViewController.allToolsDic.Add(tool.name, tool);

            // The tool's current parent is stored as its dragging parent node before any drag
            // starts.
            tool.dragingParentNode = tool.transform.parent;
            BaseTool baseTool = tool.GetComponent<BaseTool>();
            CollisionTriggerTool cTool = tool.GetComponent<CollisionTriggerTool>();
            UIToolCompleteCheck checkTool = tool.GetComponent<UIToolCompleteCheck>();
            FoamTool fTool = tool.GetComponent<FoamTool>();
            FoamCleanTool fcTool = tool.GetComponent<FoamCleanTool>();
            ScribbleTool sTool = tool.GetComponent<ScribbleTool>();
            ScribbleCleanTool scTool = tool.GetComponent<ScribbleCleanTool>();

            var toolMethodName = tool.name.Substring(0, tool.name.Length - 4);
            string hoverMethodName = string.Empty;
            string clickMethodName = string.Empty;

            // Click handlers exist only for check tools flagged clickTool. SendMessage without
            // options logs an error when the view controller has no matching method.
            if (checkTool)
            {
                GamePageManager.gamePageInstance.baseGameViewController.checkTools.Add(checkTool);
                if (checkTool.clickTool)
                {
                    clickMethodName = "OnTool" + toolMethodName + "Click";
                }
                if (!string.IsNullOrEmpty(clickMethodName))
                {
                    checkTool.OnClickToolClick.AddListener(() =>
                     {
                         GamePageManager.gamePageInstance.baseGameViewController.SendMessage(clickMethodName, checkTool);
                     });
                }
            }
            // Start and end each send a tool-specific message and then the shared OnToolsStart or
            // OnToolsEnd, neither requiring a receiver. The argument is the tool's
            // CollisionTriggerTool component, which is null when the tool has none.
            if (baseTool)
            {
                string toolStartMethodName = "OnTool" + toolMethodName + "Start";
                baseTool.onToolStart.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(toolStartMethodName, cTool, SendMessageOptions.DontRequireReceiver);
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage("OnToolsStart", cTool, SendMessageOptions.DontRequireReceiver);
                });

                string toolEndMethodName = "OnTool" + toolMethodName + "End";
                baseTool.onToolEnd.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(toolEndMethodName, cTool, SendMessageOptions.DontRequireReceiver);
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage("OnToolsEnd", cTool, SendMessageOptions.DontRequireReceiver);
                });

                // Every BaseTool uses the same hand tip, taken from
                // gamePageInstance.baseGameUIController, as its dragHideTip.
                baseTool.dragHideTip = GamePageManager.gamePageInstance.baseGameUIController.handTip.gameObject;
            }
            // Hover requires a receiver, while hover-out does not.
            if (cTool)
            {
                hoverMethodName = "OnTool" + toolMethodName + "Hover";
                cTool.startDragSoundPath = "UI/tools_picked";
                cTool.onHoverCollisionsEvt.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(hoverMethodName, cTool);
                });
                string hoverOutMethodName = "OnTool" + toolMethodName + "HoverOut";
                cTool.onHoverOutCollisionsEvt.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(hoverOutMethodName, cTool, SendMessageOptions.DontRequireReceiver);
                });
                // Video-locked tools get an id built from level and name, for example
                // Level2_tool_SoapTool when currentLevelIndex is 2.
                if (cTool.lockType == BaseTool.LockType.Video)
                {
                    cTool.id = levelFlag + "_tool_" + cTool.name;
                }
            }
            // All four completion components send the same On…Complete name, so a tool carrying
            // more than one of them reaches one handler from each.
            if (fTool)
            {
                string methodName = "On" + toolMethodName + "Complete";
                fTool.onAddComplete.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, fTool);
                });
            }
            if (fcTool)
            {
                string methodName = "On" + toolMethodName + "Complete";
                fcTool.onCleanComplete.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, fcTool);
                });
            }
            if (sTool)
            {
                string methodName = "On" + toolMethodName + "Complete";
                sTool.OnCheckComplete.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, sTool);
                });
            }
            if (scTool)
            {
                string methodName = "On" + toolMethodName + "Complete";
                scTool.OnCheckComplete.AddListener(() =>
                {
                    GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName, scTool);
                });
            }
        }
    }
    /// <summary>
    /// Each button sends On plus its name minus the last four characters plus Click, passing the
    /// Button; a button named DressIcon sends OnDressClick.
    /// </summary>
    void SetupFirstBarButtons()
    {
        string codes = string.Empty;
        string buttonToolSetupCodes = @"#region Button工具组
";
        codes += buttonToolSetupCodes;
        foreach (var btnTool in firstBarButtons)
        {
            var toolName = btnTool.name.Substring(0, btnTool.name.Length - 4);
            string buttonOnClickMethodName = "On" + toolName + "Click";
            btnTool.onClick.AddListener(() =>
            {
                GamePageManager.gamePageInstance.baseGameViewController.SendMessage(buttonOnClickMethodName, btnTool);
            });
        }
    }
    /// <summary>
    /// Does nothing when there are no groups; otherwise secondBar must exist with a
    /// SecondScrollView. The close button hides the bar, and every group starts inactive until
    /// ShowSecondBar picks it.
    /// </summary>
    void SetupSecondIcons()
    {
        if (SecondIcons.Count > 0)
        {
            secondBar.GetComponent<SecondScrollView>().closeBtn.GetComponent<UITouchScale>().onTouchClick.AddListener(() =>
            {
                HideSecondBar();
            });
            foreach (var icons in SecondIcons)
            {
                icons.gameObject.SetActive(false);
                // A group named HairIcons gives OnChangeHair, since its last five characters are
                // dropped.
                string changeMethodName = "OnChange" + icons.name.Substring(0, icons.name.Length - 5);
                foreach (Transform item in icons.transform) //设置二级按钮事件
                {

                    // Every direct child of a group needs a ToolIconButton. A click first sends
                    // the change message with the button's GameObject, then plays the second bar's
                    // close animation.
                    ToolIconButton btn = item.GetComponent<ToolIconButton>();
                    btn.onClickEvent.RemoveAllListeners();//移除二级图标原先的事件
                    btn.onClickEvent.AddListener(() =>
                    {
                        GamePageManager.gamePageInstance.baseGameViewController.SendMessage(changeMethodName, btn.gameObject);
                    });
                    btn.onClickEvent.AddListener(() =>
                    {
                        //点击二级按钮立刻关闭
                        secondBar.GetComponent<SecondScrollView>().CloseBtnAnimation();
                    });

                }
            }
        }
    }
    /// <summary>
    /// 解锁
    /// </summary>
    public virtual void UnlockToolsAndDecoras()
    {
        // Walks every group in SecondIcons and calls Unlock(false) on each ToolIconButton inside
        // it, inactive ones included.
        foreach (var icons in SecondIcons)
        {
            UnlockToolIcons(icons.GetComponent<RectTransform>());
        }
    }
    void UnlockToolIcons(Transform icons)
    {
        if (icons)
        {
            foreach (var toolIconBtn in icons.GetComponentsInChildren<ToolIconButton>(true))
            {
                toolIconBtn.Unlock(false);
            }
        }
    }
    #region 引导
    /// <summary>
    /// hide ui hand tip
    /// </summary>
    public void HideHandTip()
    {
        // Kills the looping sequence before hiding, so it does not keep moving or fading the
        // hidden hand.
        m_HandTipQue.Kill();
        handTip.gameObject.DOKill();
        handTip.gameObject.SetActive(false);
    }
    /// <summary>
    /// show ui hand tip animation
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <param name="during"></param>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during)
    {
        // Each call restarts from scratch. One cycle is a 0.2 s fade-in, the move over during
        // seconds with OutSine, a 0.2 s fade-out and a 0.2 s pause; it then restarts at startPos
        // until HideHandTip or the next call. With during 3, a cycle lasts 3.6 s.
        m_HandTipQue.Kill();
        handTip.gameObject.DOKill();
        handTip.gameObject.SetActive(true);
        handTip.GetComponentInChildren<Image>().color = Color.white;
        handTip.position = startPos;
        // Making it the last sibling draws it above the other children of its parent.
        handTip.transform.SetAsLastSibling();
        m_HandTipQue = DOTween.Sequence();
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(1, 0.2f));
        m_HandTipQue.Append(handTip.DOMove(endPos, during).SetEase(Ease.OutSine));
        m_HandTipQue.Append(handTip.GetComponentInChildren<Image>().DOFade(0, 0.2f));
        m_HandTipQue.AppendInterval(0.2f);
        m_HandTipQue.SetLoops(-1, LoopType.Restart);
        m_HandTipQue.Play();
    }
    /// <summary>
    /// hide hand click tip
    /// </summary>
    public void HideHandClickTip()
    {
        handClickTip.gameObject.SetActive(false);
    }
    /// <summary>
    /// show hand click tip in the canvas
    /// </summary>
    /// <param name="pos"></param>
    public void ShowHandClickTip(Vector3 pos)
    {
        // Placed in world space with no animation, above its siblings; it stays shown until
        // HideHandClickTip.
        handClickTip.transform.SetAsLastSibling();
        handClickTip.transform.position = pos;
        handClickTip.gameObject.SetActive(true);
    }
    /// <summary>
    /// 根据不同的关卡游戏里面的UI显示的动画
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator ShowUI(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
        // After the delay, Store, Home and More drop to anchored Y -70 with OutBack over 0.2 s,
        // staggered by 0.1 s. Share moves with Store and is optional, unlike the other three.
        btnStore.DOAnchorPosY(-70, 0.2f).SetEase(Ease.OutBack);
        btnHome.DOAnchorPosY(-70, 0.2f).SetDelay(0.1f).SetEase(Ease.OutBack);
        btnMoregame.DOAnchorPosY(-70, 0.2f).SetDelay(0.2f).SetEase(Ease.OutBack);
        if (btnShare)
        {
            btnShare.DOAnchorPosY(-70, 0.2f).SetEase(Ease.OutBack);
        }
    }
    public void HideFirstBar()
    {
        // Killing running tweens first stops an earlier show tween from finishing and pulling the
        // bar back; the bar is deactivated only after it reaches -130.
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/tray_out");
        firstBar.DOAnchorPosX(barHidePosX, 0.4f).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });
    }
    public void ShowFirstBar(System.Action callBack = null)
    {
        // Activated before the tween so it is visible while sliding. After a 0.9 s delay it slides
        // to 80 over 0.4 s, then calls callBack if one was given.
        firstBar.gameObject.SetActive(true);
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
        firstBar.DOAnchorPosX(firstBarStayPosX, 0.4f).SetDelay(0.9f).OnComplete(() =>
        {
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    public void ShowSecondBar(string barName)
    {
        // Compares GameObject names exactly, and nothing happens if none match. If several match,
        // each is shown in turn and each call clears the previous group.
        foreach (var sBar in SecondIcons)
        {
            if (sBar.name == barName)
            {
                ShowSecondBar(sBar.GetComponent<RectTransform>());
            }
        }
    }
    public void ShowSecondBar(int index)
    {
        // The index follows SecondIcons order; an out-of-range index throws.
        ShowSecondBar(SecondIcons[index].GetComponent<RectTransform>());
    }
    /// <summary>
    /// Timeline from the call: the block layer goes up at once and the first bar slides out from
    /// 0.4 s to 0.8 s. The second bar slides in from 1.0 s to 1.4 s, then removes the block layer.
    /// The group rises from half its height to anchored Y 0 between 1.4 s and 2.15 s.
    /// </summary>
    public void ShowSecondBar(RectTransform bar)
    {
        BlockLayer.Show("BlockLayer2");
        // Any group already on the bar is sent back first, so only the chosen one sits in the
        // content.
        ClearSecondBarContent();
        firstBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1, 0.4f);
        firstBar.DOAnchorPosX(barHidePosX, 0.4f).SetDelay(0.4f).SetEase(Ease.InBack).OnComplete(() =>
        {
            firstBar.gameObject.SetActive(false);
        });

        secondBar.gameObject.SetActive(true);
        bar.gameObject.SetActive(true);
        bar.SetParent(m_SecondContent);
        bar.localScale = Vector3.one;
        // A group 200 high starts at Y 100, and the content is resized to 200 high and scrolled
        // back to the origin.
        bar.anchoredPosition = new Vector2(0, bar.sizeDelta.y * 0.5f);
        m_SecondContent.sizeDelta = new Vector2(m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
        m_SecondContent.anchoredPosition = Vector2.zero;
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 1f);
        secondBar.DOAnchorPosX(secondBarStayPosX, 0.4f).SetDelay(1).OnComplete(() =>
        {
            BlockLayer.Remove(0);
        });
        bar.DOKill();
        bar.DOAnchorPosY(0, 0.75f).SetDelay(1.4f).SetEase(Ease.InOutSine);
    }

    public void HideSecondBar(bool showFirstBar = true)
    {
        // Returns when no group is on the bar, which also guarantees that GetChild(0) below finds
        // a child.
        if (m_SecondContent.childCount == 0)
            return;
        BlockLayer.Show("BlockLayer2");
        secondBar.DOKill();
        AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1, 0.4f);
        secondBar.DOAnchorPosX(barHidePosX, 0.4f).SetDelay(0.4f).OnComplete(() =>
        {
            // Runs once the bar has slid out and turns off every toggle in each group.
            // allowSwitchOff is enabled only for this reset, so the ToggleGroup lets all toggles
            // be off, then it is restored.
            foreach (Transform item in m_SecondContent)
            {
                var toggleGroup = item.GetComponent<ToggleGroup>();
                toggleGroup.allowSwitchOff = true;
                foreach (Transform child in item)
                {
                    Toggle toggle = child.GetComponent<Toggle>();
                    toggle.isOn = false;
                }
                toggleGroup.allowSwitchOff = false;
            }
            secondBar.gameObject.SetActive(false);
            secondBar.Find("CloseBtn").gameObject.SetActive(false);
        });
        // When the first bar returns, the block layer stays until it has slid back in; otherwise
        // it is removed at once.
        if (showFirstBar)
        {
            firstBar.gameObject.SetActive(true);
            firstBar.DOKill();
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.9f);
            firstBar.DOAnchorPosX(firstBarStayPosX, 0.4f).SetDelay(0.9f).OnComplete(() =>
            {
                BlockLayer.Remove(0);
            });
        }
        else
        {
            BlockLayer.Remove(0);
        }

        // This runs immediately, before the slide-out ends, so the group is still the content's
        // first child. A group named HairIcons sends OnHairConfirmed, and no receiver is required.
        Transform previousTran = m_SecondContent.GetChild(0);
        string secondConfirmMethodName = "On" + previousTran.name.Substring(0, previousTran.name.Length - 5) + "Confirmed";
        GamePageManager.gamePageInstance.baseGameViewController.SendMessage(secondConfirmMethodName, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Moves every group on the second bar back under the left icon parent and deactivates it.
    /// </summary>
    private void ClearSecondBarContent()
    {
        if (m_SecondContent.childCount > 0)
        {
            foreach (RectTransform item in m_SecondContent)
            {
                item.SetParent(secondIconParent);
                item.anchoredPosition = new Vector2(2000f, 2000f);//避免出现动画效果
                item.gameObject.SetActive(false);
            }
        }
    }

    public T ShowSecondPopup<T>(string prefabName, Transform startPos)
    {
        // Passes straight through to BasePopUp.Show with the same prefab name and start transform.
        return BasePopUp.Show<T>(prefabName, startPos);
    }

    public void ShowNextStepBtn(System.Action clickCallBack)
    {
        // Returns early if the button is already showing, so the earlier callback is not replaced.
        // Otherwise it plays a particle effect at the button, scales it up from zero, and keeps
        // touch disabled until the 0.5 s scale ends.
        if (btnNext != null)
        {
            if (btnNext.gameObject.activeSelf)
                return;
            var particleOnBtn = btnNext.GetComponentInChildren<ParticleSystem>();
            GamePageManager.gamePageInstance.PlayQuanpingsmallParticleAt(btnNext.transform.position, false);
            btnNext.gameObject.SetActive(true);
            var nextTouch = btnNext.GetComponent<UITouchScale>();
            nextTouch.enabled = false;
            btnNext.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                nextTouch.enabled = true;
                if (particleOnBtn)
                {
                    particleOnBtn.Play();
                }
            });
            nextTouch.onTouchClick.RemoveAllListeners();
            // One-shot: a click disables touch, hides the button, and resets its scale to zero for
            // the next show. It then runs the callback, drops its own listeners and stops the
            // button's particles.
            nextTouch.onTouchClick.AddListener(() =>
            {
                nextTouch.enabled = false;
                btnNext.gameObject.SetActive(false);
                btnNext.transform.localScale = Vector3.zero;
                if (clickCallBack != null)
                {
                    clickCallBack();
                }
                nextTouch.onTouchClick.RemoveAllListeners();
                if (particleOnBtn)
                {
                    particleOnBtn.Stop();
                }
            });
        }
    }

    public void ShowPrevStepBtn(System.Action clickCallBack)
    {
        // Same pattern as ShowNextStepBtn, but without particle effects.
        if (btnPrev != null)
        {
            if (btnPrev.gameObject.activeSelf)
                return;
            btnPrev.gameObject.SetActive(true);
            var prevTouch = btnPrev.GetComponent<UITouchScale>();
            prevTouch.enabled = false;
            btnPrev.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                prevTouch.enabled = true;
            });
            prevTouch.onTouchClick.RemoveAllListeners();
            prevTouch.onTouchClick.AddListener(() =>
            {
                prevTouch.enabled = false;
                btnPrev.gameObject.SetActive(false);
                btnPrev.transform.localScale = Vector3.zero;
                if (clickCallBack != null)
                {
                    clickCallBack();
                }
                prevTouch.onTouchClick.RemoveAllListeners();
            });
        }
    }
    public void ShowShareBtn()
    {
        // No active check and no listener change here; touch is disabled only during the scale-up.
        if (btnShare != null)
        {
            var shareTouch = btnShare.GetComponent<UITouchScale>();
            shareTouch.enabled = false;


            btnShare.gameObject.SetActive(true);
            btnShare.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                shareTouch.enabled = true;
            });
        }
    }

    public void ShowPrevBtn()
    {
        // Shows the previous button without touching its listeners, so any click handler it
        // already has stays in place.
        if (btnPrev != null && !btnPrev.gameObject.activeSelf)
        {
            var prevTouch = btnPrev.GetComponent<UITouchScale>();
            prevTouch.enabled = false;
            btnPrev.gameObject.SetActive(true);
            btnPrev.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                prevTouch.enabled = true;
            });
        }
    }
    #endregion

    public static void SetupTransform<T>(T t, bool forceRight = false) where T : Component
    {
        // Moves t right by 7.68 world units, or left when it sits at negative X and forceRight is
        // false; at x -1 it ends at -8.68, at x 1 at 8.68.
        float moveslength = 7.68f;

        if (t.transform.position.x < 0 && !forceRight)
        {
            moveslength = -moveslength;
        }
        t.transform.position += new Vector3(moveslength, 0, 0);
    }
    public static Tweener ShowTransform<T>(T t, System.Action callback = null, bool sound = true) where T : Component
    {
        // Plays tray_in unless sound is false, activates t, and moves it 7.68 units relative: left
        // when x is above 3.84, otherwise right. From 7.68 or from -7.68 it lands at 0. The tween
        // is returned so callers can chain or kill it; callback runs on completion.
        if (sound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/tray_in");
        }
        t.gameObject.SetActive(true);
        float moveslength = 7.68f;

        if (t.transform.position.x > moveslength / 2)
        {
            moveslength = -moveslength;
        }
        return t.transform.DOMoveX(moveslength, 0.7f).SetEase(Ease.OutBack).SetRelative().OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }
    public static Tweener HideTransform<T>(T t, System.Action callback = null, bool sound = true, bool forceLeft = false) where T : Component
    {
        // Moves t 7.68 units with InBack, left when x is negative or forceLeft is set and
        // otherwise right, so from 0 it goes to 7.68. Unlike ShowTransform, it does not change the
        // active state.
        if (sound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/tray_out");
        }

        float moveslength = 7.68f;

        if (t.transform.position.x < 0 || forceLeft)
        {
            moveslength = -moveslength;
        }

        return t.transform.DOMoveX(moveslength, 0.7f).SetEase(Ease.InBack).SetRelative().OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// 展示工具的提示
    /// </summary>
    /// <param name="t">tool</param>
    public void ShowCollisionTriggerToolHandTip<T>(T t) where T : Component
    {
        // Returns silently when t has no CollisionTriggerTool or the tool has no colliders.
        // Otherwise the hand loops from the tool to its first collider, taking 3 s per move.
        CollisionTriggerTool tool = t.GetComponent<CollisionTriggerTool>();
        if (tool == null)
        {
            return;
        }
        if (tool.colliders == null)
        {
            return;
        }
        if (tool.colliders.Length == 0)
        {
            return;
        }
        ShowHandTip(tool.transform.position, tool.colliders[0].transform.position, 3);
    }

    public void ShowToolWithHand(string toolName)
    {
        // Looks the tool up by GameObject name in allToolsDic, as registered in SetUpAllDragTools.
        // A missing tool or a missing ToolAppearHand is only logged, and both can be logged
        // together.
        var allTools = GamePageManager.gamePageInstance.baseGameViewController.allToolsDic;
        UGUIDrag currentTool;
        allTools.TryGetValue(toolName, out currentTool);
        if (toolAppearHand && currentTool)
        {
            toolAppearHand.Show(currentTool.GetComponent<RectTransform>());
        }
        else
        {
            if (!toolAppearHand)
            {
                Debug.LogError("no toolhand exists!");
            }
            if (!currentTool)
            {
                Debug.LogError("no tool named: " + toolName + "exists!");
            }
        }
    }
}
