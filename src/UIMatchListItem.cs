/*
 * One match entry in a list, refreshed by updateUnlockedState. Unlocked entries show the match
 * type and white gray-star slots. Locked ones show the lock with the number of stars needed to
 * unlock. In both cases StarCount is then loaded from the saved stars for the current big level
 * and this index.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatchListItem : MonoBehaviour
{
    public int index;
    public Toggle toggle;
    public Text matchType;
    public Text fieldName;
    public GameObject[] stars;
    public Image[] grayStars;
    public Image lockImage;

    public bool unlockedState;

    private int starCount;

    // Use this for initialization
    void Start()
    {
        this.enabled = false;
    }

    public void updateUnlockedState(bool unlocked,int unlockStarNum)
    {
        unlockedState = unlocked;
        lockImage.gameObject.SetActive(!unlocked);
        // The toggle is made interactable even for locked entries.
        toggle.interactable = true;
        this.Selected = false;
		if (unlocked)
		{
			fieldName.gameObject.SetActive(false);
			matchType.gameObject.SetActive(true);

			foreach (Image item in grayStars)
			{
				item.gameObject.SetActive(true);
				item.color = Color.white;
			}
		}
		else
		{
			lockImage.transform.Find("Text").GetComponent<Text>().text = unlockStarNum.ToString();
			fieldName.gameObject.SetActive(false);
			matchType.gameObject.SetActive(false);

            foreach (Image item in grayStars)
			{
				item.gameObject.SetActive(false);
			}
		}
		this.StarCount = LocalDB.getSubLevelStar(XGlobal.curBigLv, index);
    }

    public bool Selected
    {
        set
        {
        }
    }

    public int StarCount
    {
        get
        {
            return starCount;
        }

        set
        {
            starCount = value;

            // Needs at least three star objects. A count of 2 shows stars 0 and 1 and hides star
            // 2, and any count above 3 shows all three.
            stars[0].SetActive(starCount > 0);
            stars[1].SetActive(starCount > 1);
            stars[2].SetActive(starCount > 2);
        }
    }
}
