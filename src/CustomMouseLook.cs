/*
 * Sets the camera's pitch from vertical mouse movement, clamped to minimumY..maximumY, and adds
 * three effects: jitter while IsShaking, a speed-scaled bob of this camera and GunCamera while
 * IsRockig and grounded, and a kick that Hit starts and Update fades out over hitTimeout.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class CustomMouseLook : MonoBehaviour
{
    public bool IsShaking = false;
    public bool IsRockig = false;
    public GameObject GunCamera;
    public GameObject BloodFlash;
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;

    public float minimumX = -360F;
    public float maximumX = 360F;

    public float minimumY = -60F;
    public float maximumY = 60F;

    float rotationY = 0F;


    float hitAmount = 20;
    float hitTimer;
    const float hitTimeout = 1f;

    public void Hit()
    {
        // The integer overload makes the kick a whole number of degrees from -10 to 9.
        hitAmount = Random.Range(-10, 10);
        BloodFlash.GetComponent<BloodScript>().Hit();

        hitTimer = 0f;
    }

    void Update()
    {
        hitTimer += Time.deltaTime;

        // The upper bound is excluded, so the jitter is -2 to 1 degrees of pitch per frame.
        int shakeDir = IsShaking ? Random.Range(-2, 2) : 0;

        if (IsRockig)
        {
            CharacterController cc = transform.parent.GetComponent<CharacterController>();
            if (cc.isGrounded)
            {
                Vector3 v = cc.velocity;
                // Speed is capped at 4, so volumeFactor runs from 0 to 1 and scales both footstep
                // volume and bob size; at speed 2 it is 0.5.
                float vm = Mathf.Min(v.magnitude, 4f);
                float volumeFactor = vm / 4;
                transform.parent.audio.volume = volumeFactor;

                Vector3 newPos = transform.localPosition;

                newPos.x = (Mathf.Sin(Time.time * 8) * 0.2f * volumeFactor);
                newPos.y = 0.9f - Mathf.Abs(Mathf.Sin(Time.time * 8)) * 0.3f * volumeFactor;

                transform.localPosition = newPos;


                newPos = GunCamera.transform.localPosition;

                newPos.x = (Mathf.Sin(Time.time * 8) * 0.01f * volumeFactor);
                newPos.y = -Mathf.Abs(Mathf.Sin(Time.time * 8)) * 0.01f * volumeFactor;

                GunCamera.transform.localPosition = newPos;
            }
        }

        rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
        rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);

        float h = 0f;

        if (hitTimer < hitTimeout)
        {
            // Linear fade: hitAmount 8 at hitTimer 0.25 gives 8 * 0.75 = 6 degrees on both pitch
            // and roll.
            h = hitAmount * (1 - hitTimer / hitTimeout);
        }

        transform.localEulerAngles = new Vector3((-rotationY) + shakeDir + h,
                                                transform.localEulerAngles.y,
                                                h);
    }

    void Start()
    {
        // Make the rigid body not change rotation
        hitTimer = hitTimeout;
        if (rigidbody)
            rigidbody.freezeRotation = true;
    }
}
