using UnityEngine;

public class BloodScript : MonoBehaviour
{
    public const float HitDamage = .2f;

    public float Damage;

    public void Hit(bool falling = false)
    {
        Damage += HitDamage;
        if (!falling)
        {
            audio.Play();
        }
    }
	
	// Update is called once per frame
	void Update ()
	{
        // Negative damage is reset to zero first; otherwise it decays by 0.1 per second.
        if (Damage < 0) Damage = 0;
        else Damage -= Time.deltaTime / 10;
        // Death screen loads once damage passes 0.8, so five quick hits at 0.2 each, as four only
        // reach it and decay takes some back.
        if (Damage > .8f)
        {
            Application.LoadLevel("DeathScene");
        }

        if (Damage > 0)
            guiTexture.color = new Color(0.5f, 0, 0, Damage);
        else guiTexture.color = new Color(0.5f, 0, 0, 0);
	}
}
