using UnityEngine;

public class AnimatedTexture : MonoBehaviour {


	public int uvAnimationTileX = 4;
	public int uvAnimationTileY = 4;
	public float framesPerSecond = 10f;
    public float waitASeconds = 2f;
    public AudioClip thisAudioClip;

    private float prevTimeToWait;
	private int index;
    private bool canDel;
	private Vector2 size;
	private Vector2 offset;
	//UV animation
	private float uIndex;
	private float vIndex;
	private Material thisMat;
	private float prevTime;
    private bool canUpdate;
	
	
	
	/// <summary>
	/// Until the wait ends, the last tile is shown. With a 4×4 sheet, index 15 gives offset (0.75,
	/// 0).
	/// </summary>
	void Start () {
		size = new Vector2();
		offset = new Vector2();

        thisMat = renderer.material;

		index = 0;

        prevTimeToWait = Time.time;

		//find out how frequent to change the index
		UpdateAnimation(uvAnimationTileX * uvAnimationTileY - 1);
		
	}
	
	
	
	/// <summary>
	/// Update animation frame
	/// </summary>
	private void UpdateAnimation(int index) {

		//get specific size for my image wrt the actual size and number of animation frames in width and height
		size.x = 1f/uvAnimationTileX;
		size.y = 1f/uvAnimationTileY;

		//split into horizontal and vertical index
		uIndex = index % uvAnimationTileX;
		// Integer division picks the row. For index 6 on 4 columns, the row is 1.
		vIndex = index/uvAnimationTileX;

		//build offset
		//v coordinate is the bottom of the image in opengl so we need to invert.
		offset.x = uIndex * size.x;
		// Row 0 is the top strip. With 4 rows, row 0 gives y = 0.75.
		offset.y = (1.0f - size.y) - vIndex * size.y;

        //do it
		thisMat.SetTextureOffset("_MainTex", offset );
		thisMat.SetTextureScale("_MainTex", size );
	}


	void Update () {

        if (!canUpdate)
        {
            // Waits waitASeconds from Start, then starts frame timing and plays the clip once.
            // soundBar 10 gives volume 1.
            if (prevTimeToWait + waitASeconds < Time.time)
            {
                canUpdate = true;
                prevTime = Time.time;
                GuiController.soundSource.PlayOneShot(thisAudioClip, GuiController.soundBar / 10f);
            }

            return;
        }

        // Frame follows elapsed time. At 10 fps, 0.35 s gives frame 3.
        index = (int)((Time.time - prevTime) * framesPerSecond);
        
        index = index % (uvAnimationTileX * uvAnimationTileY);

        // The object is removed only when an Update lands on the last frame. A skipped last frame
        // wraps round and the sheet plays again.
        if (index ==  uvAnimationTileX * uvAnimationTileY - 1)
        {
            Destroy(gameObject);
        }
        UpdateAnimation(index);
	
	}
	
	
	
}
