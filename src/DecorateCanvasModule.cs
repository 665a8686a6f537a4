/*
 * Lets the player decorate a picture. Update turns a held mouse over colliders on decoLayerMask
 * into strokes on baseDecorateItem.mainPaint. Public button handlers change the pen color,
 * background and pattern, and spawn draggable stickers. Each handler takes its choice from the
 * button's index under its parent. It passes that index to an int overload, which loads a numbered
 * PNG from StreamingAssets or sets a display index on a slot of baseDecorateItem. Stickers live
 * under baseDecorateItem.stickerContainer and are kept only when dropped on
 * baseDecorateItem.paintArea. ClearAll asks for confirmation, then resets the three choices to
 * their default indexes and removes strokes and stickers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DecorateCanvasModule : MonoBehaviour
{
    /// <summary>
    /// Layers used for every hit test here, both painting and sticker drag and drop, and, through
    /// its bit position, for the stickers' sorting layer.
    /// </summary>
    public LayerMask decoLayerMask;

    /// <summary>
    /// Supplies the paint surface, background and pattern displays, their slots, the sticker
    /// container and the paint area; every handler reads it, so it must be set before any input
    /// arrives.
    /// </summary>
    public BaseDecorateItem baseDecorateItem;
    /// <summary>
    /// Pen palette indexed directly by ChangePenColor, so indexes must run from 0 to 14.
    /// </summary>
    Color32[] penColors = new Color32[]{
        new Color32(255,61,0,255),
        new Color32(77,255,0,255),
        new Color32(148,0,215,255),
        new Color32(255,130,0,255),
        new Color32(255,220,47,255),
        new Color32(0,150,255,255),
        new Color32(255,25,217,255),
        new Color32(120,41,0,255),
        new Color32(120,0,71,255),
        new Color32(0,230,197,255),
        new Color32(255,83,185,255),
        new Color32(244,83,255,255),
        new Color32(164,83,255,255),
        new Color32(83,96,255,255),
        new Color32(83,181,255,255),
    };

    /// <summary>
    /// Palette index applied by ClearAll.
    /// </summary>
    public int defaultPenColorIndex = 0;
    
    /// <summary>
    /// Background index applied by ClearAll, passed unchanged to the path or the slot.
    /// </summary>
    public int defaultBgColorIndex = 14;
    [Space]
    [Header("使用颜色路径替换颜色图片")]
    public string baseColorPath;
    [Header("使用材质更改颜色")]
    public Material colorMat;
    /// <summary>
    /// Pattern index applied by ClearAll; -1 clears the pattern.
    /// </summary>
    public int defaultPatternIndex = -1;
    [Space]
    [Header("使用Pattern路径替换")]
    public string patternPath;
    [Space]
    [Header("Sticker图片路径")]
    public string stickerPath;

    /// <summary>
    /// Gates only the drawing in Update; the buttons work either way.
    /// </summary>
    [Space(2)]
    public bool allowPaint;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
        // Painting stops while an IapPopUp instance exists.
        if (IapPopUp.Instance == null && allowPaint)
        {
            if (Input.GetMouseButton(0))
            {
                // The mouse position is converted to world space through the main camera, then
                // tested against colliders on decoLayerMask.
                var colliders = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), decoLayerMask);
                // Moving off the layer ends the current stroke, so the next touch on the layer
                // starts a new line instead of joining across the gap.
                if (colliders == null || colliders.Length == 0)
                {
                    baseDecorateItem.mainPaint.EndDraw();
                    return;
                }
                baseDecorateItem.mainPaint.Drawing(Input.mousePosition);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                baseDecorateItem.mainPaint.EndDraw();
            }
        }
    }

    public void ChangePenColor(GameObject go)
    {
        // The button's position among its siblings selects the palette entry, so the button order
        // must match penColors.
        int index = DisplayGameObjects.GetIndexInParent(go);
        ChangePenColor(index);
    }

    void ChangePenColor(int index, bool sound = true)
    {
        // Picking a color also switches the painter back to line drawing, whatever paint type was
        // set before.
        baseDecorateItem.mainPaint.paintType = RenderTexturePainter.PaintType.DrawLine;
        baseDecorateItem.mainPaint.penColor = penColors[index];

        // ClearAll passes false so that a reset makes no sound.
        if (sound)
        {
            GamePageManager.gamePageInstance.PlayRandomSound();
        }
    }

    public void ChangeBgColor(GameObject go)
    {
        int index = DisplayGameObjects.GetIndexInParent(go);
        ChangeBgColor(index);
    }
    public void ChangeBgColor(HSV hsv, bool sound = true)
    {

        // Hue, saturation and value go to the shared material's shader properties; without a
        // material only the sound plays.
        if (colorMat != null)
        {
            colorMat.SetFloat("_Hue", hsv.h);
            colorMat.SetFloat("_Saturation", hsv.s);
            colorMat.SetFloat("_Value", hsv.v);
        }
        if (sound)
        {
            GamePageManager.gamePageInstance.PlayRandomSound();
        }
    }

    public void ChangeBgColor(int index, bool sound = true)
    {
        // A color path takes priority over the slot. With a path "Bg/" and index 3, "Bg/3.png" is
        // loaded from StreamingAssets, and the sprite swaps when the coroutine's callback runs,
        // not when this method returns.
        if (!string.IsNullOrEmpty(baseColorPath))
        {
            string spritePath = baseColorPath + index + ".png";
            StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, spritePath, (obj) =>
            {
                baseDecorateItem.baseDisplay.sprite = obj;
            }));
        }
        else if (baseDecorateItem.colorSlot != null)
        {
            // Without a path, the slot shows the display at the same index.
            baseDecorateItem.colorSlot.displayIndex = index;
        }

        if (sound)
        {
            GamePageManager.gamePageInstance.PlayRandomSound();
        }
    }

    /// <summary>
    /// Index -1 clears the pattern sprite (or hides the slot's displays) and returns early with no sound.
    /// </summary>
    void ChangePattern(int index, bool sound = true)
    {
        if (!string.IsNullOrEmpty(patternPath))
        {
            if (index == -1)
            {
                baseDecorateItem.pattern.sprite = null;
                return;
            }
            else
            {
                // Pattern files are numbered one above the button index, so index 0 loads
                // patternPath + "1.png"; background and sticker files use the index unchanged.
                string spritePath = patternPath + (index + 1) + ".png";
                StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, spritePath, (obj) =>
                {
                    baseDecorateItem.pattern.sprite = obj;
                }));
            }
        }
        else if (baseDecorateItem.patternSlot != null)
        {
            if (index == -1)
            {
                baseDecorateItem.patternSlot.displayIndex = -1;
                return;
            }
            else
            {
                // The slot takes zero-based indexes with no shift.
                baseDecorateItem.patternSlot.displayIndex = index;
            }
        }

        if (sound)
        {
            GamePageManager.gamePageInstance.PlayRandomSound();
        }

    }

    public void ChangePattern(GameObject go)
    {
        int index = DisplayGameObjects.GetIndexInParent(go);
        ChangePattern(index);
    }

    public void AddSticker(GameObject go)
    {

        // At 20 stickers the error sound plays and nothing is added.
        if (baseDecorateItem.stickerContainer.childCount >= 20)
        {
            AudioManager.Instance.PlaySoundEffect("UI/Error",1,0.2f);
            return;
        }

        GamePageManager.gamePageInstance.PlayRandomSound();

        int index = DisplayGameObjects.GetIndexInParent(go);
        // Final sticker scale; both drag handlers below reset the sticker to it.
        float scale = 0.8f;
        Image stickerImage = go.transform.Find("Icon").GetComponent<Image>();
        // The new object is named after the button icon's sprite.
        GameObject newGo = new GameObject(stickerImage.sprite.name);
        newGo.transform.parent = baseDecorateItem.stickerContainer;
        newGo.transform.localPosition = new Vector3(0, 1, -0.2f);
        // Starts at zero scale and pops to full size over 0.3 s with an overshooting ease.
        newGo.transform.localScale = Vector3.one * scale * 0;
        newGo.transform.DOScale(Vector3.one * scale, 0.3f).SetEase(Ease.OutBack);

        SpriteRenderer sr = newGo.AddComponent<SpriteRenderer>();
        // With a sticker path, the sprite arrives later from StreamingAssets as stickerPath +
        // index + ".png"; otherwise the button icon's sprite is reused at once.
        if (!string.IsNullOrEmpty(stickerPath))
        {
            string spritePath = stickerPath + index + ".png";
            StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, spritePath, (obj) =>
            {
                sr.sprite = obj;
            }));
        }
        else
        {
            sr.sprite = stickerImage.sprite;
        }
        // The sorting layer is the one named like the layer in decoLayerMask.
        sr.sortingLayerName = LayerMask.LayerToName((int)Mathf.Log(decoLayerMask, 2));
        sr.sortingOrder = 0;

        BoxCollider2D col = newGo.AddComponent<BoxCollider2D>();
        // A trigger, so the collider serves the drag and overlap tests without pushing other
        // bodies.
        col.isTrigger = true;

        SpriteDrag drager = newGo.AddComponent<SpriteDrag>();
        drager.dragCheckUGUI = false;
        drager.dragOffsetZ = -1f;
        drager.isDragOriginPoint = true;
        drager.dragOffset = new Vector2(-0.25f, 0.25f);
        drager.OnEndDragAction += (obj) =>
        {
            // Dropping undoes the wobble scale applied while the sticker was off the area.
            obj.transform.localScale = Vector3.one * scale;
            // Uses the same overlap test as during the drag, at the sticker's own position; a drop
            // away from paintArea removes the sticker.
            var colliders = Physics2D.OverlapPointAll(obj.transform.position, decoLayerMask);
            bool onPaintArea = false;
            foreach (var item in colliders)
            {
                if (item == baseDecorateItem.paintArea)
                {
                    onPaintArea = true;
                    break;
                }
            }
            if (!onPaintArea)
            {
                Transform temp = obj.transform;
                Object.Destroy(obj);
                temp.DOScale(Vector3.zero, scale).SetEase(Ease.InBack).OnComplete(() =>
            {
                Object.Destroy(temp.gameObject);

            });
            }

        };

        // Previous mouse position for this sticker, captured by the drag closure; it starts at
        // zero, so the first drag event compares against the screen origin.
        Vector3 mousePrePos = Vector3.zero;
        drager.OnDragAction += (obj) =>
        {
            var xOffset = Input.mousePosition.x - mousePrePos.x;
            // Moves of 0.01 pixels or less leave the facing unchanged; leftward movement flips the
            // sprite and rightward movement unflips it.
            if (Mathf.Abs(xOffset) > 0.01f)
            {
                if (xOffset < 0)
                {
                    drager.spriteRender.flipX = true;
                }
                else
                {
                    drager.spriteRender.flipX = false;
                }
            }
            mousePrePos = Input.mousePosition;
            var colliders = Physics2D.OverlapPointAll(obj.transform.position, decoLayerMask);
            bool onPaintArea = false;
            foreach (var item in colliders)
            {
                if (item == baseDecorateItem.paintArea)
                {
                    onPaintArea = true;
                    break;
                }
            }
            // Over the paint area the sticker is white at normal scale. Off the area it turns
            // grey, and each drag event adds Sin(frameCount) * 0.1 to its scale; frame 1, for
            // example, adds about 0.084. The result is a jitter that a return to the area or a
            // drop resets.
            if (onPaintArea)
            {
                obj.transform.localScale = Vector3.one * scale;
                sr.color = Color.white;
            }
            else
            {
                float scaleX = Mathf.Sin(Time.frameCount) * 0.1f;
                drager.transform.localScale += new Vector3(scaleX, scaleX, 0);
                sr.color = Color.gray;
            }
        };

    }

    public void ClearAll()
    {
        // Shows a confirmation dialog with its text made 5 points larger.
        ConfirmPopUpController popUp = ConfirmPopUpController.CreateAlert();
        popUp.txtInfo.fontSize += 5;
        popUp.Show("Delete it?", (bValue) =>
        {
            if (bValue)
            {
                // The defaults are applied without sound.
                ChangeBgColor(defaultBgColorIndex,false);
                ChangePenColor(defaultPenColorIndex,false);
                ChangePattern(defaultPatternIndex,false);
                baseDecorateItem.mainPaint.ClearCanvas();
                
                // Destroy is deferred to the end of the frame, so the children can be destroyed
                // while the container is being enumerated.
                foreach (Transform item in baseDecorateItem.stickerContainer)
                {
                    Destroy(item.gameObject);
                }
            }
        });
    }

    /// <summary>
    /// Carries the three values that ChangeBgColor(HSV) writes to colorMat.
    /// </summary>
    public class HSV
    {
        public float h;
        public float s;
        public float v;

        public HSV(float _h, float _s, float _v)
        {
            h = _h;
            s = _s;
            v = _v;
        }
    }

}
