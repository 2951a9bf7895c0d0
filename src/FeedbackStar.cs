/*
 * Shows one feedback star button that lights the stars up to its rating and reports the rating to
 * GamerFeedback when clicked.
 */
using UnityEngine;

public enum FbStarType
{
    unselected,
    one,
    two,
    three,
    Max
}

public class FeedbackStar : MonoBehaviour
{
    public FbStarType starType;
    public tk2dSprite[] listStars;

    public GamerFeedback gamerFb;

	// Use this for initialization
	void Start ()
    {
        // For example, starType two whitens listStars[0] and [1], and unselected whitens none.
        for (int i = 1; i <= (int)starType; ++i)
        {
            listStars[i - 1].color = Color.white;
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Clicked()
    {
        if (null != gamerFb)
            gamerFb.StarClicked((int)starType);
    }
}
