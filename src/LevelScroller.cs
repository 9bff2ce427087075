/*
 * Builds a horizontal carousel with one level element per unlocked level, or one per level once
 * all are completed. Start creates the elements and snaps to the newest level, which sets
 * hasInitialized. Each frame, Update then finds the element nearest the center marker, publishes
 * its level in RESULT and, when not dragging, lerps the panel toward it. Selecting a level passes
 * RESULT + 1 to LevelManager as the scene index.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelScroller : MonoBehaviour {

	public UIManager uiManager;
	public RectTransform scrollingPanel;
	private GameObject[] levels;
	public GameObject levelsPrefab;
	public RectTransform center;

	public Text levelLabel;

	int StartingIndex;
	int previousSelectedLevel;

	bool hasInitialized;

	public float snapSpeed;
	private float[] distReposition;

	private float[] distance;

	private int minElementsNum_INDEX;

	private int elementLength;
	/// <summary>
	/// The 1-based level number of the element closest to the center; OnSelectLevel turns it into
	/// the scene index RESULT + 1.
	/// </summary>
	public static int RESULT; //Contains the current level

	bool dragging; //contains information for dragging event

	LevelManager levelManager;

	AudioSource audioSource;

	public GameObject ScrollingTutorialBubble;

	void Awake()
	{
		levelManager = GameObject.Find ("Level Manager").GetComponent<LevelManager>();
		audioSource = GetComponent<AudioSource> ();
		hasInitialized = false;
	}

	// Use this for initialization
	void Start () {
        // With N levels completed, N + 1 elements are shown, so 3 completed gives 4; at the cap
        // only NUMBEROFLEVELS are shown.
        if (StatsManager.LEVELS_COMPLETED != LevelManager.NUMBEROFLEVELS)
            levels = new GameObject[StatsManager.LEVELS_COMPLETED + 1];
        else
            levels = new GameObject[LevelManager.NUMBEROFLEVELS];

		InitializeLevels ();

		dragging = false;

		elementLength = levels.Length;

		distance = new float[elementLength];
		distReposition = new float[elementLength];

		previousSelectedLevel = 0;
	}

	// Update is called once per frame
	void Update () {
		if (hasInitialized) {
			
			for (int i = 0; i < levels.Length; i++) {
				distReposition [i] = center.position.x - levels [i].GetComponent<RectTransform> ().position.x;
				distance [i] = Mathf.Abs (distReposition [i]);
			}

			float minDistance = Mathf.Min (distance);

			// On ties, the last equidistant element wins. The panel then lerps once each frame.
			for (int i = 0; i < levels.Length; i++) {
				// Exact equality holds because minDistance is taken from this same array.
				if (minDistance == distance [i]) {
					minElementsNum_INDEX = i;
					RESULT = levels [minElementsNum_INDEX].GetComponent<Levels>().levelIndex;
					ChangeLevels (RESULT);
				}
			}
			if (!dragging) {
				// The panel's target x is the negative of the element's anchored x, so an element
				// at 300 pulls the panel toward -300.
				if (minElementsNum_INDEX <= levels.Length -1)
					ScrollingElements (-levels [minElementsNum_INDEX].GetComponent<RectTransform> ().anchoredPosition.x);
			}
		}
	}

	void ScrollingElements(float position)
	{
		// The lerp factor deltaTime * snapSpeed closes that fraction of the remaining gap each
		// frame; a factor of 0.1 closes 10%.
		float newX = Mathf.Lerp (scrollingPanel.anchoredPosition.x, position, Time.deltaTime * snapSpeed);
		Vector2 newPosition = new Vector2 (newX, scrollingPanel.anchoredPosition.y);
		scrollingPanel.anchoredPosition = newPosition;
	}

	void InitializeLevels()
	{
		dragging = true; //set to true so that we can snap to starting element
        if (StatsManager.LEVELS_COMPLETED != LevelManager.NUMBEROFLEVELS)
        {
            for (int i = 0; i < StatsManager.LEVELS_COMPLETED + 1; i++)
            {
                // Elements start 150 units apart; SetParent with false keeps that offset as the
                // local position inside the panel.
                GameObject newElement = Instantiate(levelsPrefab, new Vector3(i * 150, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
                newElement.transform.SetParent(scrollingPanel, false);
                newElement.transform.localScale = new Vector3(1, 1, 1);
                newElement.GetComponent<Levels>().levelIndex = i + 1;
                levels[i] = newElement;
            }
        }
        else
        {
            for (int i = 0; i < LevelManager.NUMBEROFLEVELS; i++)
            {
                GameObject newElement = Instantiate(levelsPrefab, new Vector3(i * 150, 0, 0), Quaternion.Euler(new Vector3(0, 0, 0)));
                newElement.transform.SetParent(scrollingPanel, false);
                newElement.transform.localScale = new Vector3(1, 1, 1);
                newElement.GetComponent<Levels>().levelIndex = i + 1;
                levels[i] = newElement;
            }
        }

        minElementsNum_INDEX = StatsManager.LEVELS_COMPLETED; //use to set starting element clamp index
		StartingIndex = StatsManager.LEVELS_COMPLETED; //Start index should always be the players most recent level
		SnapToStartingElement (StartingIndex);
	}

	/*
	 * This is the process of changing levels (handling text, stats and sound)
	 */
	void ChangeLevels(int level)
	{	
		// Only a change of level updates the label and stats UI and plays the sound, so Update can
		// call this every frame without repeating them.
		if (previousSelectedLevel != level) {
			previousSelectedLevel = level;
			levelLabel.text = level.ToString();
			uiManager.InitializeStatUI (level);
			audioSource.volume = AudioScript.SFX_LEVEL;
			audioSource.Play ();
		} else {
			return;
		}
	}

	//Use this to set the starting level (level 1 or latest level or any given value from LevelsPanelHandler.cs)
	public void SnapToStartingElement(int element)
	{
        float posX = 0;

        // At the cap there is no next level, so child element - 1 is used and the level shown is
        // element itself; otherwise child element shows level element + 1.
        if (element == LevelManager.NUMBEROFLEVELS)
        {
            posX = scrollingPanel.transform.GetChild(element - 1).localPosition.x;
            uiManager.HandleMoonComplete(element);
            uiManager.HandleChapters(element);
            ChangeLevels(element);
        }
        else
        {
            posX = scrollingPanel.transform.GetChild(element).localPosition.x;
            uiManager.HandleMoonComplete(element + 1);
            uiManager.HandleChapters(element + 1);
            ChangeLevels(element + 1);
        }

		Vector2 newPos = new Vector2 (-posX, scrollingPanel.anchoredPosition.y);
		// Set directly rather than lerped, so the carousel opens already on the chosen level.
		scrollingPanel.anchoredPosition = newPos; 

		Debug.Log ("hasInitialized after initialization: " + hasInitialized);

		dragging = false; // can drag now. Disable dragging because we just wanted to snap to starting element

		hasInitialized = true;
	}

	public void OnDrag()
	{
		dragging = true;
	}

	public void OnReleaseDrag()
	{
		// Shows the next tutorial hint while the FIRST_TIME step is below 4; selecting a level
		// sets it to 4.
		if (PlayerPrefs.GetInt ("FIRST_TIME") < 4) {
			ScrollingTutorialBubble.transform.GetChild (0).GetComponent<Text> ().text = "TAP THE MOON TO SELECT LEVEL";
			ScrollingTutorialBubble.GetComponent<Animator>().Play("Enter_Tut3", -1, 0f);
		}

		dragging = false;
		uiManager.HandleChapters (RESULT);
		uiManager.HandleMoonComplete (RESULT);
	}

	public void OnSelectLevel()
	{
		//No lives left
		if (StatsManager.LIVES == 0) {
			uiManager.HandleNotEnoughLives ();
			return;
		}

		if (PlayerPrefs.GetInt ("FIRST_TIME") != 4) {
			PlayerPrefs.SetInt ("FIRST_TIME", 4);
			ScrollingTutorialBubble.SetActive (false);
		}
		// The scene index is one past the level number, so level 5 loads build index 6.
		LevelManager.SCENE_INDEX_TO_CHANGE = RESULT + 1; 
		levelManager.SelectLevel ();
	}
		
}
