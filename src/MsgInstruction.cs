/*
 * Pages through localized instructions inside a MessageBox on the same object. An index into a
 * fixed list of eight text keys is moved by Prev and Next, and each move starts ShowNewMsg.
 * ShowNewMsg slides the panel off one side, swaps in the translated text, slides it back from the
 * other side, and then shows or hides the previous, next and done buttons to suit the page. Done
 * sends MenuHandler a message chosen by whether a mobile number is stored, then closes the box.
 */
using UnityEngine;
using System.Collections;

public class MsgInstruction : MonoBehaviour {
    /// <summary>
    /// Static, so other code sets it before the popup opens, and it fills the {0} placeholder on
    /// the fourth page.
    /// </summary>
    public static int amountToPay = 0;

    private int instructionIndex = 0;
    private MessageBox msgBox;
    private string[] listInstructions = new string[] { 
        "BKASH_INSTR1",
        "BKASH_INSTR2",
        "BKASH_INSTR3",
        "BKASH_INSTR4",
        "BKASH_INSTR5",
        "BKASH_INSTR6",
        "BKASH_INSTR7",
        "BKASH_INSTR_DONE"
    };
    public GameObject msgPanel;
    private float orthoSizeX;

    public tk2dUIItem buttonPrev;
    public tk2dUIItem buttonNext;
    public tk2dUIItem buttonDone;

    private void Awake() {
        this.msgBox = GetComponent<MessageBox>();

        // Half the visible width in world units, used to push the panel just past the screen edge.
        orthoSizeX = (float)Screen.width * Camera.main.orthographicSize / (float)Screen.height;
    }

    // Use this for initialization
    void Start () {
        instructionIndex = 0;
        buttonPrev.gameObject.SetActive(false);
        buttonDone.gameObject.SetActive(false);

        // The first page appears in place without sliding.
        StartCoroutine(ShowNewMsg(0, false));
    }// Start
	
	// Update is called once per frame
	void Update () {
	
	}// Update

    private IEnumerator ShowNewMsg(float posX, bool animate) {
        msgPanel.gameObject.SetActive(false);
        // The panel stays hidden while a language choice is pending, and this check runs once per
        // frame.
        while (MenuHandler.bLanguageSelectPending) {
            yield return null;
        }
        msgPanel.gameObject.SetActive(true);

        if (animate) {
            // The panel slides out to posX in 0.4 s, and the 0.5 s wait lets the slide finish
            // before it jumps to -posX, so the new page enters from the opposite side.
            LeanTween.moveX(msgPanel.gameObject, posX, 0.4f);
            yield return new WaitForSeconds(0.5f);
            
            Vector3 pos = msgPanel.transform.position;
            pos.x = -posX;
            msgPanel.transform.position = pos;
        }

        string msg = Language.Get(this.listInstructions[this.instructionIndex]);
        // Index 3 is the fourth page, the one that takes the amount.
        if (3 == this.instructionIndex) {
            msg = string.Format(msg, MsgInstruction.amountToPay.ToString());
        }
        // When the current language is BN, the digits are converted after the amount has been
        // inserted.
        if (Language.CurrentLanguage() == LanguageCode.BN) msg = BanglaANSI.ASCIItoUnicodeDigits(msg);

        TextMesh txtBangla = this.msgBox.textMessage.GetComponentInChildren<TextMesh>();
        // Destroys a child TextMesh left under the message text before the new text is shown.
        if (null != txtBangla) Destroy(txtBangla.gameObject);

        LocalTextSetter.ShowLocalizedText(this.msgBox.textMessage, msg);

        if (animate) {
            LeanTween.moveX(msgPanel.gameObject, 0, 0.4f);
        } else {
            Vector3 pos = msgPanel.transform.position;
            pos.x = 0;
            msgPanel.transform.position = pos;
        }
        
        if (0 == this.instructionIndex) {
            this.buttonPrev.gameObject.SetActive(false);
        } else {
            this.buttonPrev.gameObject.SetActive(true);
        }

        // The last page swaps Next for Done.
        if (this.listInstructions.Length - 1 == this.instructionIndex) {
            this.buttonNext.gameObject.SetActive(false);
            this.buttonDone.gameObject.SetActive(true);
        } else {
            this.buttonNext.gameObject.SetActive(true);
            this.buttonDone.gameObject.SetActive(false);
        }
    }

    private void PrevClicked() {
        // Clicks during a slide are ignored, which keeps the index and the panel position in step.
        if (LeanTween.isTweening(msgPanel.gameObject)) return;

        if (0 == this.instructionIndex) return;

        this.instructionIndex--;
        InstructionIndexUpdated(false, true);
    }

    private void NextClicked() {
        if (LeanTween.isTweening(msgPanel.gameObject)) return;

        if (this.listInstructions.Length - 1 == this.instructionIndex) return;

        this.instructionIndex++;
        InstructionIndexUpdated(true, true);
    }

    private void InstructionIndexUpdated(bool indexIncreased, bool animate) {
        // Moving forward passes a negative x, so the old page exits left and the new one arrives
        // from the right, at 1.2 times the half-width.
        StartCoroutine(ShowNewMsg((orthoSizeX * 1.2f) * (indexIncreased ? -1 : 1), animate));
    }

    /// <summary>
    /// Calling Cancelled last runs MessageBox's exit animation after MenuHandler has been notified.
    /// </summary>
    void DoneClicked() {
        if (string.IsNullOrEmpty(MenuHandler.strUserMobNum)) {
            MenuHandler.instance.SendMessage("bKashInstructionShown");
        } else {
            MenuHandler.instance.SendMessage("MobileNumGiven");
        }
        this.msgBox.Cancelled();
    }
}// Class
