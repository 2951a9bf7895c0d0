/*
 * Drives a popup built from the MessageBox resource prefab. ShowMessageBox instantiates it,
 * optionally shows a picture, fills texts and button targets through SetMessageBox, and plays a
 * sound chosen by the event. Awake scales the box to the camera and points an unwired cancel
 * button at Cancelled. Cancelled disables the colliders, slides the edge items out and lifts the
 * panel 2 units. Update then waits for that tween, drops the box below the screen, and hides or
 * destroys it by bDisableDuringDestroy. OnEnable restores the panel and colliders so a hidden box
 * can be shown again, and AnimateItems slides the edge items in to the home positions SaveInitPos
 * recorded.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageBox : MonoBehaviour {
    public tk2dTextMesh textMessage;
    public tk2dTextMesh textTitle;
    public tk2dUIItem buttonAccept;
    public tk2dUIItem buttonCancel;

    public AudioClip acSuccess;
    public AudioClip acFail;
    public AudioClip acGameOver;

    [HideInInspector]
    public Transform thisTransform;
    /// <summary>
    /// Set by Cancelled and cleared by Update once the exit animation has brought the box to or
    /// below y = 0.
    /// </summary>
    private bool isDestroying = false;
    /// <summary>
    /// When true, the closed box is deactivated instead of destroyed, so its owner can reuse it.
    /// </summary>
    public bool bDisableDuringDestroy;
    public tk2dSprite spritePic;

    public static List<int> listPopupZs = new List<int>();

    private BoxCollider[] allColliders;

    public Transform panelTransform;

    private void Awake() {
        this.thisTransform = transform;

        // The box is sized for an orthographic size of 5, so a camera size of 7.5 scales it by
        // 1.5.
        float scale = Camera.main.orthographicSize / 5f;
        Vector3 tmpScale = thisTransform.localScale;
        tmpScale *= scale;
        thisTransform.localScale = tmpScale;

        if (null != spritePic) {
            spritePic.gameObject.SetActive(false);
        }

        if (null != goRay) {
            goRay.SetActive(false);
        }

        if (null != buttonCancel) {
            // The defaults are only filled in when the prefab leaves the cancel button without a
            // target or a method name.
            if (null == buttonCancel.sendMessageTarget || string.IsNullOrEmpty(buttonCancel.SendMessageOnClickMethodName)) {
                buttonCancel.sendMessageTarget = gameObject;
                buttonCancel.SendMessageOnClickMethodName = "Cancelled";
            }
        }
    }

    public static MessageBox ShowMessageBox(MessageBoxEvent mbEvent, string title, string msg, string acceptButtonText = "", GameObject target = null, string acceptMethod = "", string cancelMethod = "", Texture texPic = null) {
        // The returned box is already active and populated, and callers may change it further, for
        // example with HideAllButtons.
        MessageBox mBox = ((GameObject)Instantiate(Resources.Load("MessageBox"))).GetComponent<MessageBox>();

        if (null != texPic) {
            mBox.spritePic.gameObject.SetActive(true);
            // The sprite's bounds are read before the texture is applied, so the picture is fitted
            // to the sprite's original size.
            Vector3 nativeSize = mBox.spritePic.GetBounds().size;

            GameUtil.UserImageUpdated(texPic, mBox.spritePic.gameObject,
                                            new Vector2(nativeSize.x, nativeSize.y));
        }

        mBox.SetMessageBox(title, msg, acceptButtonText, target, acceptMethod, cancelMethod);

        // Each event plays its clip only if the box has an AudioSource, that clip is assigned and
        // sound is enabled, and any other event value plays nothing.
        switch (mbEvent) {
            case MessageBoxEvent.Success:
                if (null != mBox.audio && null != mBox.acSuccess && GameController.soundEnabled) mBox.audio.PlayOneShot(mBox.acSuccess);
                break;

            case MessageBoxEvent.Failed:
                if (null != mBox.audio && null != mBox.acFail && GameController.soundEnabled) mBox.audio.PlayOneShot(mBox.acFail);
                break;

            case MessageBoxEvent.GameOver:
                if (null != mBox.audio && null != mBox.acGameOver && GameController.soundEnabled) mBox.audio.PlayOneShot(mBox.acGameOver);
                break;
        }

        return mBox;
    }

    void Start() {

	}

    public List<GameObject> listLeftItems;
    public List<GameObject> listRightItems;
    public List<GameObject> listTopItems;
    public List<GameObject> listBottomItems;

    /// <summary>
    /// Each home-position list is filled in the same order as its item list, so index i in both
    /// refers to the same object.
    /// </summary>
    private List<Vector3> listLeftItemInitPos = new List<Vector3>();
    private List<Vector3> listRightItemInitPos = new List<Vector3>();
    private List<Vector3> listTopItemInitPos = new List<Vector3>();
    private List<Vector3> listBottomItemInitPos = new List<Vector3>();
    private bool bInitPosSaved = false;
    public GameObject goRay;

    private void SaveInitPos() {
        // The home positions are recorded only once, so a later call made while the items sit
        // offscreen or mid-tween cannot overwrite them.
        if (bInitPosSaved) return;

        bInitPosSaved = true;

        for (int i = 0; i < listLeftItems.Count; i++) {
            Vector3 tmp = listLeftItems[i].transform.position;
            listLeftItemInitPos.Add(tmp);
        }

        for (int i = 0; i < listRightItems.Count; i++) {
            Vector3 tmp = listRightItems[i].transform.position;
            listRightItemInitPos.Add(tmp);
        }

        for (int i = 0; i < listTopItems.Count; i++) {
            Vector3 tmp = listTopItems[i].transform.position;
            listTopItemInitPos.Add(tmp);
        }

        for (int i = 0; i < listBottomItems.Count; i++) {
            Vector3 tmp = listBottomItems[i].transform.position;
            listBottomItemInitPos.Add(tmp);
        }
    }

    void Update() {
        // Acts only when no LeanTween tween is running on this object, which staggers the two
        // stages of the exit.
        if (isDestroying && !LeanTween.isTweening(gameObject)) {
            Vector3 tmpPos = null == panelTransform ? thisTransform.position : panelTransform.position;
            // While the panel, or the box when there is no panel, is still above 0, the whole box
            // tweens down to -1.5 times the orthographic size (-7.5 at size 5). Once it is at or
            // below 0, it is finished.
            if (tmpPos.y > 0) {
                LeanTween.moveY(gameObject, -Camera.main.orthographicSize * 3 / 2, 0.2f);
            } else {
                isDestroying = false;
                if (this.bDisableDuringDestroy) gameObject.SetActive(false);
                else {
                    GameObject.Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Greedy word wrap: strTmp1 holds the current line, and when a word pushes it past
    /// maxCharPerLine a newline is emitted and the same word is retried on an empty line. For
    /// example, with a limit of 10, "aaa bbb cccc" returns "aaa bbb\n cccc", with the space carried
    /// onto the new line. A word alone on its line is accepted even when it is longer than the
    /// limit. Only single spaces separate words, so double spaces yield empty words.
    /// </summary>
    public static string GetLinedMsg(string msg, int maxCharPerLine) {
        int ctr = 0;
        string[] allWords = msg.Split(new char[] { ' ' });
        string strReturn = string.Empty;
        string strTmp1 = string.Empty;
        while (ctr < allWords.Length) {
            strTmp1 += (0 < ctr ? " " : string.Empty) + allWords[ctr];
            // The TrimStart check recognizes a word that already stands alone on its line, so the
            // retry cannot loop forever.
            if (maxCharPerLine < strTmp1.Length && strTmp1.TrimStart(' ') != allWords[ctr]) {
                strTmp1 = string.Empty;
                strReturn += "\n";
            }
            else {
                strReturn += (0 < ctr ? " " : string.Empty) + allWords[ctr];
                // An embedded newline restarts the length count from the text after the first
                // newline in that word.
                if (allWords[ctr].Contains("\n")) {
                    string[] tmp = allWords[ctr].Split(new char[] { '\n' });
                    if (1 < tmp.Length) {
                        strTmp1 = tmp[1];
                    }
                }
                ctr++;
            }
        }

        return strReturn;
    }

    /// <summary>
    /// Swaps the accept button for an instance of the FbLoginButton prefab at the same position and
    /// parent, keeping the click target and method. Call it after SetMessageBox, because it copies
    /// the wiring that exists at that moment.
    /// </summary>
    public void SetFbLoginButton() {
        Vector3 pos = buttonAccept.transform.position;
        tk2dUIItem newButton = ((GameObject)Instantiate(Resources.Load("FbLoginButton"), pos, Quaternion.identity)).GetComponent<tk2dUIItem>();
        newButton.transform.parent = buttonAccept.transform.parent;
        newButton.sendMessageTarget = buttonAccept.sendMessageTarget;
        newButton.SendMessageOnClickMethodName = buttonAccept.SendMessageOnClickMethodName;
        Destroy(buttonAccept.gameObject);
        buttonAccept = newButton;
    }

    /// <summary>
    /// The accept button goes to target.acceptMethod only when both are given, and otherwise it
    /// closes the box. The cancel button follows the same rule with cancelMethod.
    /// </summary>
    public void SetMessageBox(string title, string msg, string acceptButtonText = "", GameObject target = null, string acceptMethod = "", string cancelMethod = "") {
        LocalTextSetter.ShowLocalizedText(textTitle, title);
        LocalTextSetter.ShowLocalizedText(textMessage, msg);

        // When a picture is shown, the message is set 0.28 units below the box centre and the
        // accept button drops 1 unit to make room.
        if (spritePic.gameObject.activeSelf) {
            Vector3 targetPos = textMessage.transform.position;
            targetPos.y = thisTransform.position.y - 0.28f;
            textMessage.transform.position = targetPos;

            targetPos = buttonAccept.transform.position;
            targetPos.y -= 1.0f;
            buttonAccept.transform.position = targetPos;
        }

        LocalTextSetter.ShowLocalizedText(this.textMessage, msg);

        tk2dTextMesh newTextMesh = buttonAccept.GetComponentInChildren<tk2dTextMesh>();
        if (null != newTextMesh && null != acceptButtonText && 0 < acceptButtonText.Length) {
            LocalTextSetter.ShowLocalizedText(newTextMesh, acceptButtonText);
        }

        if (null != target && null != acceptMethod && 0 < acceptMethod.Length) {
            buttonAccept.sendMessageTarget = target;
            buttonAccept.SendMessageOnClickMethodName = acceptMethod;
        } else {
            buttonAccept.sendMessageTarget = gameObject;
            buttonAccept.SendMessageOnClickMethodName = "Cancelled";
        }

        if (null == cancelMethod || 0 == cancelMethod.Length || null == target) {
            buttonCancel.sendMessageTarget = gameObject;
            buttonCancel.SendMessageOnClickMethodName = "Cancelled";
        } else {
            buttonCancel.sendMessageTarget = target;
            buttonCancel.SendMessageOnClickMethodName = cancelMethod;
        }

        // Recorded after the shifts above, so the home positions match the final layout.
        SaveInitPos();
    }

    /// <summary>
    /// Undoes the state left by Cancelled when a deactivated box is shown again. allColliders stays
    /// null until the first Cancelled call.
    /// </summary>
    private void OnEnable() {
        if (null != panelTransform) {
            Vector3 tmp = panelTransform.localPosition;
            tmp.y = 0;
            panelTransform.localPosition = tmp;
        }

        if (null != allColliders) {
            foreach (BoxCollider aCollider in allColliders) {
                aCollider.enabled = true;
            }
        }
    }

    public void AnimateItems() {
        SaveInitPos();

        // Half the visible width in world units: at 1920x1080 with size 5 this is about 8.89, so
        // items placed at twice that start fully offscreen.
        float orthoSizeX = (float) Screen.width * Camera.main.orthographicSize / (float) Screen.height;
        for (int i = 0; i < listLeftItems.Count; i++) {
            Vector3 tmpPos = listLeftItems[i].transform.position;
            tmpPos.x = -orthoSizeX * 2;
            listLeftItems[i].transform.position = tmpPos;
            LeanTween.moveX(listLeftItems[i], listLeftItemInitPos[i].x, 0.5f);
        }

        for (int i = 0; i < listRightItems.Count; i++) {
            Vector3 tmpPos = listRightItems[i].transform.position;
            tmpPos.x = orthoSizeX * 2;
            listRightItems[i].transform.position = tmpPos;
            LeanTween.moveX(listRightItems[i], listRightItemInitPos[i].x, 0.5f);
        }

        for (int i = 0; i < listTopItems.Count; i++) {
            Vector3 tmpPos = listTopItems[i].transform.position;
            tmpPos.y = Camera.main.orthographicSize * 2;
            listTopItems[i].transform.position = tmpPos;
            LeanTween.moveY(listTopItems[i], listTopItemInitPos[i].y, 0.5f);
        }

        for (int i = 0; i < listBottomItems.Count; i++) {
            Vector3 tmpPos = listBottomItems[i].transform.position;
            tmpPos.y = -Camera.main.orthographicSize * 2;
            listBottomItems[i].transform.position = tmpPos;
            LeanTween.moveY(listBottomItems[i], listBottomItemInitPos[i].y, 0.5f);
        }
    }

    /// <summary>
    /// The reverse of AnimateItems: edge items leave toward their offscreen sides in 0.3 s, and
    /// their home positions are kept for the next show.
    /// </summary>
    private void AnimateBack() {
        float orthoSize = Camera.main.orthographicSize;
        float orthoSizeX = (float)Screen.width * Camera.main.orthographicSize / (float)Screen.height;

        for (int i = 0; i < listLeftItems.Count; i++) {
            LeanTween.moveX(listLeftItems[i], -orthoSizeX * 2, 0.3f);
        }

        for (int i = 0; i < listRightItems.Count; i++) {
            LeanTween.moveX(listRightItems[i], orthoSizeX * 2, 0.3f);
        }

        for (int i = 0; i < listTopItems.Count; i++) {
            LeanTween.moveY(listTopItems[i], orthoSize * 2, 0.3f);
        }

        for (int i = 0; i < listBottomItems.Count; i++) {
            LeanTween.moveY(listBottomItems[i], -orthoSize * 2, 0.3f);
        }
    }

    public void Cancelled() {
        // We are already gone
        if (!gameObject.activeSelf) return;

        // Disabling every child collider blocks further clicks while the box animates away, and
        // OnEnable turns them back on.
        allColliders = gameObject.GetComponentsInChildren<BoxCollider>();
        if (null != allColliders) {
            foreach (BoxCollider aCollider in allColliders) {
                aCollider.enabled = false;
            }
        }

        AnimateBack();

        isDestroying = true;

        // The panel, or the whole box if there is none, rises 2 units in 0.2 s, and Update
        // continues the exit from there.
        LeanTween.moveY(null == this.panelTransform ? gameObject : this.panelTransform.gameObject, thisTransform.position.y + 2, 0.2f);
    }

    public void HideAllButtons() {
        buttonAccept.gameObject.SetActive(false);
        buttonCancel.gameObject.SetActive(false);
    }
}
