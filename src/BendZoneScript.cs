using UnityEngine;

/// <summary>
/// Destroys its own game object once it has existed a little over 0.2 seconds of frame time.
/// </summary>
public class BendZoneScript : MonoBehaviour
{
    const float timeout = 0.2f;
    float counter;
	
	// Use this for initialization
	void Start ()
	{
        counter = 0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
        counter += Time.deltaTime;
        if (counter > timeout)
        {
            Destroy(gameObject);
        }
	}
}
