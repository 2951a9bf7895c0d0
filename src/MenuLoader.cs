/*
 * Checks at intervals whether this build may run, and once access is granted, loads a level in the
 * background and shows its progress. Update polls every frame. After nextBuildAccessCheckTime
 * passes in beta mode, it starts a web request, then scans the reply for a line whose first
 * comma-separated column equals betaId. A match grants access and schedules the next check 300
 * seconds later. Otherwise a message box shows a network or denial text, and the unchanged check
 * time lets the next frame start a new request. The request, grant flag and check time are static,
 * so they outlive this instance.
 */
using UnityEngine;
using System.Collections;

public class MenuLoader : MonoBehaviour {
	
	/// <summary>
	/// Static, so other code can choose the level before this loader runs.
	/// </summary>
	public static int levelToLoad = 1; // the level we want to load
	public tk2dUIProgressBar loadProgressBar; // reference to the progress bar that we will update as loading progresses
	private AsyncOperation async = null; // when loading a scene asynchronously in Unity, you are returned an "AsyncOperation" instance

    public static bool isBetaBuild = true;
    public static string betaId = "YOUR_BETA_ID";

    private void Start() {
        // Makes Cancelled hide the access box instead of destroying it, so a later failed check
        // can show it again with SetActive.
        msgBuildAccess.bDisableDuringDestroy = true;
    }

    private bool bDataLoadStarted;

    private static WWW www;
    private static bool bBuildAccessGranted = false;
    private static float nextBuildAccessCheckTime;
    public MessageBox msgBuildAccess;

    private void Update() {
        if (Time.time > nextBuildAccessCheckTime) {
            if (isBetaBuild) {
                if (null == www) {
                    // The t parameter changes between calls, for example 10 * 0.5 + 42.3 gives 47.
                    www = new WWW("http://builds.example/blocks_access.txt?t=" + (int) (10f * Random.value + Time.time));
                }
                else {
                    if (www.isDone) {
                        bBuildAccessGranted = false;
                        // Splitting on CRLF as well as LF handles either line ending, and
                        // StringSplitOptions.None keeps empty lines, which simply never match.
                        string[] contentLines = www.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
                        for (int ctr = 0; ctr < contentLines.Length; ctr++) {
                            string[] allColumns = contentLines[ctr].Split(new string[] { "," }, System.StringSplitOptions.None);
                            // Split always returns at least one element, so the match rests on
                            // exact, case-sensitive equality of the first column.
                            if (allColumns.Length > 0 && allColumns[0].Equals(betaId)) {
                                bBuildAccessGranted = true;
                                // Closes a denial box left open by an earlier failed check.
                                if (msgBuildAccess.gameObject.activeSelf) msgBuildAccess.Cancelled();
                                nextBuildAccessCheckTime = Time.time + 300;
                                break;
                            }
                        }

                        if (!bBuildAccessGranted && null != msgBuildAccess) {
                            msgBuildAccess.gameObject.SetActive(true);
                            // A non-empty error means the request itself failed, so the
                            // connectivity text is chosen over the denial text.
                            if (www.error != null && 0 < www.error.Length) {
                                msgBuildAccess.textMessage.text = MessageBox.GetLinedMsg("Please check your internet access and restart this application to complete the verification process.", 32);
                                msgBuildAccess.textMessage.Commit();
                            }
                            else {
                                msgBuildAccess.textMessage.text = MessageBox.GetLinedMsg("You are not allowed to use this build. Email beta@builds.example for details.", 32);
                                msgBuildAccess.textMessage.Commit();
                            }
                        }
                        // Clearing the finished request lets the next due check create a fresh
                        // one.
                        www = null;
                    }
                }
            }
            else {
                // Non-beta builds skip the request and are granted at once, and the grant is
                // re-applied every 300 seconds.
                bBuildAccessGranted = true;
                if (msgBuildAccess.gameObject.activeSelf) msgBuildAccess.Cancelled();
                nextBuildAccessCheckTime = Time.time + 300;
            }
        }

        if (bBuildAccessGranted) {
            // This instance field makes the load start only once per loader, even though the grant
            // stays true on every frame.
            if (!bDataLoadStarted) {
                bDataLoadStarted = true;
                this.loadProgressBar.gameObject.SetActive(true);
                this.loadProgressBar.Value = 0;

                StartCoroutine(this.LoadData());
            }

            // async stays null until LoadData has called LoadLevelAsync, and its progress runs
            // from 0 to 1.
            if (null != async && loadProgressBar.gameObject.activeSelf) {
                this.loadProgressBar.Value = async.progress;
            }
        }
        
    }

    IEnumerator LoadData() {
		
		// begin preloading the data to the level
		async = Application.LoadLevelAsync (levelToLoad);
		
		if (async != null) async.allowSceneActivation=true;
		
		// wait for it to load fully
		yield return async;

        // Runs only after the yield on async returns, that is, once the level has loaded.
        GameObject.Destroy(gameObject);
	}
	
}
