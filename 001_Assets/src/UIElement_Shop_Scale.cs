using UnityEngine;

public class UIElement_Shop_Scale : MonoBehaviour
{
	// Use this for initialization
	void Start () 
    {
        float curScreenDifference = (float)Screen.width / (float)Screen.height;

        if (curScreenDifference < 1.77f)
        {
            float scale = (curScreenDifference) / 1.77f;

            // Shrinks uniformly on screens narrower than 1.77 width-to-height; for 4:3, 1.333 /
            // 1.77 ≈ 0.75. It runs once in Start, so a later resolution change is not applied.
            transform.localScale = new Vector3(transform.localScale.x * scale, transform.localScale.y * scale,
                transform.localScale.z * scale);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
