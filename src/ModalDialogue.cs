/*
 * Shows queued modal dialogues one at a time. ShowInformational and ShowChoice only enqueue a
 * ModalData. Update starts the next dialogue when the root is inactive, and Show builds the
 * header, content objects and buttons. A scale tween opens the panel, and the buttons stay
 * non-interactable until it finishes. A click runs the caller's callback and then Hide, whose
 * closing tween shows the next queued dialogue or deactivates the root. Confirm and cancel presses
 * are routed to whichever buttons are active and interactable.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;



public class ModalDialogue : Singleton<ModalDialogue>
{
    public float TweenTime = 0.3f;
    public GameObject Root;
    public Transform ScaleTweenTarget;
    public TMP_Text HeaderText;

    public Transform ContentsParent;
    [Header("Buttons")]
    public TMP_Text ConfirmText;
    public Button ConfirmButton;

    public TMP_Text CancelText;
    public Button CancelButton;

    public TMP_Text OkText;
    public Button OkButton;

    [Header("Prefabs")]
    public TMP_Text TextPrefab;
    public Image ImagePrefab;
    public FancyUIVideoPlayer VideoPrefab;

    /// <summary>
    /// The constructors set exactly one field, but inspector data may set several at once. The
    /// implicit conversions let callers pass strings, sprites or clips directly into the params
    /// arrays.
    /// </summary>
    [System.Serializable]
    public class Content
    {
        [TextArea]
        public string Text;
        public Sprite Image;
        public VideoClip Video;

        public Content(string text)
        {
            this.Text = text;
            this.Image = null;
            this.Video = null;
        }

        public Content(Sprite image)
        {
            this.Text = null;
            this.Image = image;
            this.Video = null;
        }

        public Content(VideoClip video)
        {
            this.Video = video;
            this.Image = null;
            this.Text = null;
        }

        public static implicit operator Content(string text) => new Content(text);
        public static implicit operator Content(Sprite image) => new Content(image);
        public static implicit operator Content(VideoClip video) => new Content(video);
    }

    [System.Serializable]
    public class ModalData
    {
        public string Header;
        public Content[] Contents;

        public string ConfirmText;
        /// <summary>
        /// These are delegates, which Unity does not serialize, so callbacks exist only on data
        /// built in code.
        /// </summary>
        public UnityAction OnConfirm;
        public string CancelText;
        public UnityAction OnCancel;

        public DisplayVariant DisplayType;
    }

    public enum DisplayVariant
    {
        Information = 1,
        Choice = 2,
    }
    /// <summary>
    /// Created in Start and read in Update for confirm and cancel presses.
    /// </summary>
    UIActionSet Controls;
    /// <summary>
    /// Holds the clones made for the current dialogue; they are destroyed when the next dialogue is
    /// shown.
    /// </summary>
    List<GameObject> contents = new List<GameObject>();

    private Queue<ModalData> ModalQueue = new Queue<ModalData>();

    /// <summary>
    /// Stays true while a dialogue is closing and between queued dialogues, because the root is
    /// deactivated only when the queue is empty.
    /// </summary>
    public bool IsShowing { get { return Root.activeSelf; } }

    /// <summary>
    /// The templates are deactivated so that only their activated clones appear.
    /// </summary>
    private void Start()
    {
        TextPrefab.gameObject.SetActive(false);
        ImagePrefab.gameObject.SetActive(false);
        VideoPrefab.gameObject.SetActive(false);
        Root.gameObject.SetActive(false);
        Controls = UIActionSet.Create();
    }

    /// <summary>
    /// Does not display immediately; the dialogue appears on a later Update once earlier dialogues
    /// have closed.
    /// </summary>
    public void ShowInformational(string header, string confirmText, UnityAction onConfirm, params Content[] contents)
    {
        var data = new ModalData();
        data.Header = header;
        data.ConfirmText = confirmText;
        data.Contents = contents;
        data.OnConfirm = onConfirm;
        data.DisplayType = DisplayVariant.Information;
        ModalQueue.Enqueue(data);
    }

    public void ShowChoice(string header, string confirmText, UnityAction onConfirm, string cancelText, UnityAction onCancel, params Content[] contents)
    {
        var data = new ModalData();
        data.Header = header;
        data.ConfirmText = confirmText;
        data.OnConfirm = onConfirm;
        data.CancelText = cancelText;
        data.OnCancel = onCancel;
        data.Contents = contents;
        data.DisplayType = DisplayVariant.Choice;
        ModalQueue.Enqueue(data);
    }

    /// <summary>
    /// Buttons are disabled until the open tween completes, so input during the animation cannot
    /// close the dialogue early.
    /// </summary>
    private void Show(ModalData data)
    {
        ConfirmButton.interactable = false;
        CancelButton.interactable = false;
        OkButton.interactable = false;
        Root.gameObject.SetActive(true);
        ScaleTweenTarget.transform.localScale = Vector3.zero;
        ScaleTweenTarget.transform.DOScale(1, TweenTime).OnComplete(() =>
        {
            ConfirmButton.interactable = true;
            CancelButton.interactable = true;
            OkButton.interactable = true;
        });

        // Clear our existing contents
        foreach (var content in contents)
        {
            // Destroy takes effect at the end of the frame, but the list is cleared right away so
            // new clones are tracked on their own.
            Destroy(content);
        }
        contents.Clear();

        HeaderText.text = data.Header;
        // An entry with several fields set produces one object per field, in text, image, video
        // order.
        foreach (var content in data.Contents)
        {
            // Text Content
            if (!string.IsNullOrEmpty(content.Text))
            {
                var text = Instantiate(TextPrefab);
                text.text = content.Text;
                // SetParent keeps the world transform by default, which changes the local scale,
                // so the scale is reset to one afterwards.
                text.transform.SetParent(ContentsParent);
                text.gameObject.SetActive(true);
                text.transform.localScale = Vector3.one;
                contents.Add(text.gameObject);
            }

            // Image Content
            if (content.Image != null)
            {
                var image = Instantiate(ImagePrefab);
                image.sprite = content.Image;
                image.transform.SetParent(ContentsParent);
                image.gameObject.SetActive(true);
                image.transform.localScale = Vector3.one;
                contents.Add(image.gameObject);
            }

            // Video Content
            if (content.Video != null)
            {
                var video = Instantiate(VideoPrefab);
                video.transform.SetParent(ContentsParent);
                video.gameObject.SetActive(true);
                video.transform.localScale = Vector3.one;
                contents.Add(video.gameObject);
                // Called after activation, because a coroutine cannot start on an inactive object.
                video.PlayVideo(content.Video);
            }
        }


        switch (data.DisplayType)
        {
            case DisplayVariant.Information:
                {
                    OkButton.gameObject.SetActive(true);
                    OkText.text = data.ConfirmText;
                    // The buttons are reused across dialogues, so listeners are cleared each time.
                    // The caller's callback runs before Hide.
                    OkButton.onClick.RemoveAllListeners();
                    OkButton.onClick.AddListener(data.OnConfirm);
                    OkButton.onClick.AddListener(Hide);
                    ConfirmButton.gameObject.SetActive(false);
                    CancelButton.gameObject.SetActive(false);
                    OkButton.Select();
                    break;
                }
            case DisplayVariant.Choice:
                {
                    ConfirmButton.gameObject.SetActive(true);
                    ConfirmText.text = data.ConfirmText;
                    ConfirmButton.onClick.RemoveAllListeners();
                    ConfirmButton.onClick.AddListener(data.OnConfirm);
                    ConfirmButton.onClick.AddListener(Hide);
                    CancelButton.gameObject.SetActive(true);
                    CancelText.text = data.CancelText;
                    CancelButton.onClick.RemoveAllListeners();
                    CancelButton.onClick.AddListener(data.OnCancel);
                    CancelButton.onClick.AddListener(Hide);
                    OkButton.gameObject.SetActive(false);
                    ConfirmButton.Select();
                    break;
                }
        }
    }

    /// <summary>
    /// Buttons go non-interactable at once, so repeated presses during the close tween are ignored.
    /// </summary>
    private void Hide()
    {
        ConfirmButton.interactable = false;
        CancelButton.interactable = false;
        OkButton.interactable = false;
        ScaleTweenTarget.transform.DOScale(0, TweenTime)
            .OnComplete(ShowNext);
    }

    /// <summary>
    /// Called by Hide's tween and by Update. The root stays active between queued dialogues, and
    /// each new one reopens from scale zero.
    /// </summary>
    private void ShowNext()
    {
        if (ModalQueue.Count > 0)
        {
            var modalData = ModalQueue.Dequeue();
            Show(modalData);
            return;
        }
        Root.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts a dialogue only when the root is inactive. While one is open or closing, queued items
    /// wait for Hide's tween to call ShowNext.
    /// </summary>
    private void Update()
    {
        if (Root.activeSelf == false && ModalQueue.Count > 0)
        {
            ShowNext();
        }

        if (Root.activeSelf)
        {
            // Ok and Confirm share the Confirm action; each variant activates only one of them.
            if (OkButton.interactable && OkButton.gameObject.activeSelf && Controls.Confirm.WasPressed)
            {
                OkButton.onClick.Invoke();
            }
            if (ConfirmButton.interactable && ConfirmButton.gameObject.activeSelf && Controls.Confirm.WasPressed)
            {
                ConfirmButton.onClick.Invoke();
            }
            if (CancelButton.interactable && CancelButton.gameObject.activeSelf && Controls.Cancel.WasPressed)
            {
                CancelButton.onClick.Invoke();
            }
        }
    }
}
