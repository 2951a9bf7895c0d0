using UnityEngine;

/// <summary>
/// Click handlers for the payment choice box. Each sets the transaction type and then closes the
/// box.
/// </summary>
public class PayOpt : MonoBehaviour {
    private MessageBox msgBox;

    private void Awake() {
        this.msgBox = GetComponent<MessageBox>();
    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Set before closing, so the coin store knows the transaction type once the box is gone.
    /// </summary>
    void PayIntlCardClicked() {
        CoinStore.instance.IsIntlTransaction = true;
        msgBox.Cancelled();
    }

    void PayBKashClicked() {
        CoinStore.instance.IsIntlTransaction = false;

        // Old users might not have any mobile number stored
        if (string.IsNullOrEmpty(MenuHandler.strUserMobNum)) {
            // Called directly here, while DoneClicked in MsgInstruction reaches it through
            // SendMessage.
            MenuHandler.instance.bKashInstructionShown();
        }

        msgBox.Cancelled();
    }
}
