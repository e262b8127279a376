/*
 * Singleton tooltip that points at a world position: Show pauses the game, fills in and sizes the
 * window and plays its open animation, while Hide or a click on the border unpauses and plays it
 * in reverse. Start registers the instance, so Show and Hide do nothing before it runs. While the
 * window is active, Update keeps it anchored by projecting the target onto the UI and picking the
 * corner and arrow that keep it on screen.
 */
#region References
using UnityEngine;
#endregion

/// <summary>
/// Helper script responsible for showing a tooltip window. This is a singleton.
/// </summary>

public class UIGameTooltip : MonoBehaviour
{
    static UIGameTooltip mInstance;

    public Animation windowAnimation;
    public Transform panel;
    public UILabel titleLabel;
    public UILabel textLabel;
    public UISprite backTitle;
    public UISprite backBorder;
    public UISprite backTiled;
    public UISprite arrowTL;
    public UISprite arrowTR;
    public UISprite arrowBL;
    public UISprite arrowBR;
    public Transform topLeft;
    public Transform topRight;
    public Transform bottomLeft;
    public Transform bottomRight;

    UICamera mCam;
    /// <summary>
    /// Border height as authored, used to shift bottom-anchored placements by how much taller the
    /// content made the window.
    /// </summary>
    float mInitialBgSize;
    float mContentSize;
    /// <summary>
    /// Y position given to the bottom arrows so they sit at the bottom of the resized border.
    /// </summary>
    float mBottomArrowY;
    Vector3 mTarget = Vector3.zero;
    bool mIsShown = false;

    static public bool isShown { get { return mInstance != null && mInstance.mIsShown; } }

    static public void Show (Vector3 worldPos, string titleText, string bodyText, Color titleColor)
    { if (mInstance != null) mInstance.ShowTooltip(worldPos, titleText, bodyText, titleColor); }

    static public void Hide () { if (mInstance != null) mInstance.HideTooltip(); }

    void Start ()
    {
        mInstance = this;
        mInitialBgSize = backBorder.height;
        NGUITools.SetActive(windowAnimation.gameObject, false);
    }

    void ShowTooltip (Vector3 worldPos, string titleText, string bodyText, Color titleColor)
    {
        // Hiding first lets a new tooltip replace a shown one without pausing twice, since
        // HideTooltip only acts while shown.
        HideTooltip();
        GameManager.Pause();

        if (GamePrefabs.instance.notifySound != null)
            NGUITools.PlaySound(GamePrefabs.instance.notifySound);

        mTarget = worldPos;
        titleLabel.text = titleText;
        textLabel.text = bodyText;

        var textSize = textLabel.printedSize;
        // The border grows with the text; e.g. text 100 pixels tall gives a border 146 high, and
        // the bottom arrows go to -126.
        backBorder.height = Mathf.RoundToInt(textSize.y) + 46;
        mContentSize = backBorder.height;

        var padding = backBorder.border;
        backTiled.height = Mathf.RoundToInt(textSize.y + padding.y + padding.w) + 18;

        // The title background keeps its own alpha while taking the new hue; the arrows then use
        // the same hue at 0.76 alpha.
        titleColor.a = backTitle.color.a;
        backTitle.color = titleColor;
        titleColor.a = 0.76f;

        arrowBL.color = titleColor;
        arrowBR.color = titleColor;
        arrowTL.color = titleColor;
        arrowTR.color = titleColor;

        mBottomArrowY = -(backBorder.height - 20f);

        Reposition();

        mIsShown = true;
        ActiveAnimation.Play(windowAnimation, null,
            AnimationOrTween.Direction.Forward,
            AnimationOrTween.EnableCondition.EnableThenPlay,
            AnimationOrTween.DisableCondition.DisableAfterReverse);

        // The collider lets a click on the border close the tooltip; HideTooltip disables it
        // again.
        NGUITools.AddWidgetCollider(backBorder.gameObject);

        if (backBorder.collider != null)
            backBorder.collider.enabled = true;

        UIEventListener.Get(backBorder.gameObject).onClick = CloseTooltip;
    }

    void CloseTooltip (GameObject go) { HideTooltip(); }

    void HideTooltip ()
    {
        if (mIsShown)
        {
            if (GamePrefabs.instance.transitionSound != null)
                NGUITools.PlaySound(GamePrefabs.instance.transitionSound);

            mIsShown = false;
            GameManager.Unpause();

            if (backBorder.collider != null)
                backBorder.collider.enabled = false;

            ActiveAnimation.Play(windowAnimation, null,
                AnimationOrTween.Direction.Reverse,
                AnimationOrTween.EnableCondition.DoNothing,
                AnimationOrTween.DisableCondition.DisableAfterReverse);
        }
    }

    void Update ()
    {
        if (NGUITools.GetActive(windowAnimation.gameObject))
        {
            Reposition();
        }
    }

    void Reposition ()
    {
        if (mCam == null) mCam = UICamera.FindCameraForLayer(gameObject.layer);
        if (mCam == null)  return;

        // Clamping to the viewport keeps the tooltip on screen when the target lies outside the
        // camera view.
        Vector3 pos = Camera.main.WorldToViewportPoint(mTarget);
        pos.x = Mathf.Clamp01(pos.x);
        pos.y = Mathf.Clamp01(pos.y);

        Vector3 screen = mCam.cachedCamera.ViewportToScreenPoint(pos);
        // Scaling by pixelSizeAdjustment turns screen pixels into UI root units; only the first UI
        // root is used.
        screen *= UIRoot.list[0].pixelSizeAdjustment;
        screen.x = Mathf.RoundToInt(screen.x);
        screen.y = Mathf.RoundToInt(screen.y);
        transform.localPosition = screen;

        // The target's screen quarter picks the anchor corner, so the window always extends toward
        // the screen center: right from the left half, up from the lower half.
        if (pos.x < 0.5f)
        {
            arrowTR.enabled = false;
            arrowBR.enabled = false;

            if (pos.y < 0.5f)
            {
                Vector3 v = -bottomLeft.localPosition;
                // Lower placements add the growth in height so the resized window's bottom still
                // meets the target.
                v.y += mContentSize - mInitialBgSize;
                panel.localPosition = v;
                v = arrowBL.cachedTransform.localPosition;
                v.y = mBottomArrowY;
                arrowBL.cachedTransform.localPosition = v;
                arrowBL.enabled = true;
                arrowTL.enabled = false;
            }
            else
            {
                panel.localPosition = -topLeft.localPosition;
                arrowTL.enabled = true;
                arrowBL.enabled = false;
            }
        }
        else
        {
            arrowTL.enabled = false;
            arrowBL.enabled = false;

            if (pos.y < 0.5f)
            {
                Vector3 v = -bottomRight.localPosition;
                v.y += mContentSize - mInitialBgSize;
                panel.localPosition = v;
                v = arrowBR.cachedTransform.localPosition;
                v.y = mBottomArrowY;
                arrowBR.cachedTransform.localPosition = v;
                arrowBR.enabled = true;
                arrowTR.enabled = false;
            }
            else
            {
                panel.localPosition = -topRight.localPosition;
                arrowTR.enabled = true;
                arrowBR.enabled = false;
            }
        }
    }
}
