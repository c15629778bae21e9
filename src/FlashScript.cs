/*
 * Shows a full-white GUI texture that fades linearly to transparent over two seconds, once at
 * start with a sound and again whenever Flash is called.
 */
using UnityEngine;

public class FlashScript : MonoBehaviour
{
    const float timeout = 2f;
    float counter;

    public void Flash()
    {
        counter = 0f;
        guiTexture.color = new Color(1, 1, 1, 1);
    }

	// Use this for initialization
    void Start()
    {
        counter = 0f;
        audio.Play();
	}
    
    // Update is called once per frame
    void Update()
    {
        if (counter > timeout)
        {
            guiTexture.color = new Color(1, 1, 1, 0);
        }
        else
        {
            counter += Time.deltaTime;
            // At counter 0.5 the alpha is 0.75.
            guiTexture.color = new Color(1, 1, 1, 1 - counter / timeout);
        }
    }
}
