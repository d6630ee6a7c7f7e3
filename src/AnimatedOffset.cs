using UnityEngine;

public class AnimatedOffset : MonoBehaviour {

	/// <summary>
	/// Frames are counted from the elapsed time and wrap within totalCells, so totalCells must be
	/// above zero; colNumber and rowNumber shift every frame by that many cells.
	/// </summary>
	public int colCount = 4;
	public int rowCount = 4;
    public int rowNumber = 0;
    public int colNumber = 0;
    public int totalCells = 4;
	public int fps = 10;
    public bool onlyOne;

	Vector2 offset;
    float currentTime = 0;
	
	/// <summary>
	/// Restarts the animation from its first cell each time the component is enabled.
	/// </summary>
	void OnEnable()
	{
		currentTime = 0f;
        this.enabled = true;
	}

	// Update is called once per frame
	void Update () {
		SetSpriteAnimation(colCount, rowCount, rowNumber, colNumber, totalCells, fps);
	}

    void SetSpriteAnimation(int colCount, int rowCount, int rowNumber, int colNumber, int totalCells, int fps)
    {
        // Calculate index
        currentTime += Time.deltaTime;
        // Example: fps 10 after 0.35 s gives index 3.
        int index = (int)((currentTime) * fps);
        // With onlyOne, the last frame that was drawn stays on screen and nothing more is set.
        if (onlyOne && index >= totalCells)
            return;

        index = index % totalCells;
        // Size of every cell
        float sizeX = 1.0f / colCount;
        float sizeY = 1.0f / rowCount;
        Vector2 size = new Vector2(sizeX, sizeY);

        // split into horizontal and vertical index
        var uIndex = index % colCount;
        // Example: colCount 4 and index 6 give uIndex 2 and vIndex 1.
        var vIndex = index / colCount;

        // build offset
        // v coordinate is the bottom of the image in opengl so we need to invert.
		float offsetX = (uIndex+colNumber) * size.x;
		// Example: rowCount 4 and vIndex 1 give 0.75 - 0.25 = 0.5.
		float offsetY = (1.0f - size.y) - (vIndex + rowNumber) * size.y;
		Vector2 offset = new Vector2 (offsetX, offsetY);


        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
    }
}
