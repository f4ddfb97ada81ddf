using UnityEngine;
using UnityEngine.UI;

public class AspectRatioCorrector : MonoBehaviour
{
    public Camera cam;
    public float	referenceSize,	//height size at referenceAspect
					inflexSize;	//height size at inflexAspect
	public int	startingWidth, 		//width of starting aspect ratio
				startingLength,		//length of starting aspect ratio
				inflexWidth, 		//width of inflex aspect ratio
				inflexLength;		//length of inflex aspect ratio
    public UnityEngine.UI.CanvasScaler canvasScaler;
	
	void Start()
	{
	}

    // Update is called once per frame
    void Update()
    {
        float aspect = (float)Screen.width/(float)Screen.height;
		float	start = (float)startingWidth/(float)startingLength, 		//start aspect
						end = (float)inflexWidth/(float)inflexLength;		//end aspect
		// Proportion is 0 at the starting aspect and 1 at the inflex aspect. Lerp clamps it, so
		// the size always stays between referenceSize and inflexSize.
		float proportion = (aspect - start) / (end - start);
		float newSize = Mathf.Lerp(referenceSize, inflexSize, proportion);

		if (cam.orthographicSize != newSize)
		{
            // At exactly the inflex aspect the canvas match is left unchanged.
            if (aspect > end)
            {
                canvasScaler.matchWidthOrHeight = 1;
            }
            else if (aspect < end)
            {
                canvasScaler.matchWidthOrHeight = 0;
            }
            cam.orthographicSize = newSize;
        }
    }
}
