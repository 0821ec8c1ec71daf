/*
 * Pages through the children of the PageList child, showing one page at a time and hiding the
 * previous or next button at either end.
 */
using UnityEngine;

public class HowToPlayViewController : MonoBehaviour {

    private int index;
    private int max;
    private RectTransform pageList;

    public GameObject prevButton;
    public GameObject nextButton;

	// Use this for initialization
	void Start () 
    {
	}
    void OnEnable()
    {
        pageList = transform.GetComponent<RectTransform>().FindChild("PageList").GetComponent<RectTransform>();

        max = pageList.childCount;
        // Starting at -1 lets nextPage move to the first page and set the buttons. For example,
        // with three pages the previous button is hidden and the next button is shown.
        index = -1;
        this.nextPage();
    }

    void OnDisable()
    {
    }

	// Update is called once per frame
	void Update () {
	}

    public void prevPage()
    {
        index--;

        this.checkButton();
        // Clamped to the first page, so pressing previous on page 0 keeps page 0 shown.
        if (index <= 0) { index = 0; }


        for (int i = 0; i < max; ++i)
        {
            // Only the child at index stays active; every other page is turned off.
            pageList.GetChild(i).gameObject.SetActive(pageList.GetChild(i) == pageList.GetChild(index));
        }
    }

    public void nextPage()
    {
        index++;
        this.checkButton();

        if (index > max - 1) { index = max - 1; }

        for (int i = 0; i < max; ++i)
        {
            pageList.GetChild(i).gameObject.SetActive(pageList.GetChild(i) == pageList.GetChild(index));
        }



    }

    private void checkButton()
    {
        if (index <= 0)
        {
            this.prevButton.SetActive(false);
        }
        else
        {
            this.prevButton.SetActive(true);
        }


        // Next is hidden on the last page, for example at index 2 of three pages.
        if (index >= max - 1)
        {
            this.nextButton.SetActive(false);
        }
        else
        {
            this.nextButton.SetActive(true);
        }
    }
}
