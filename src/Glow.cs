/*
 * Fades a copy of a nation's sprite in and out as a highlight. CreateGlowFor builds the copy and
 * picks the mode. Update then either pulses without end, or runs one fade-in, hold and fade-out
 * and destroys the object.
 */
using UnityEngine;

public class Glow : MonoBehaviour
{

    SpriteRenderer sprite;
    float time;
    float alpha;
    float velocity = 0.8f;
    bool dir;
    bool glowOnce;

    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (glowOnce)
        {
            // At velocity 0.8, each 0.5 of time takes about 0.625 s. The sprite fades in up to
            // 0.5, holds until 1 and fades out until 1.25. For example, time 1.1 gives alpha 1 -
            // 0.1/0.25 = 0.6.
            time += Time.deltaTime * velocity;
            
            if (time <= 0.5f)
            {
                alpha = time / 0.5f;
            }
            else if (time > 0.5f && time <= 1)
            {
                alpha = 1;
            }
            else if (time > 1 && time <= 1.25)
            {
                alpha = 1 - ((time - 1) / 0.25f);
            }
            else
            {
                alpha = 0;
                Destroy(this.gameObject);
            }

            sprite.color = new Color(1, 1, 1, alpha);
        }
        else
        {
            if (dir)
            {
                time += Time.deltaTime * velocity;
            }
            else
            {
                time -= Time.deltaTime * velocity;
            }

            // Time bounces between 0 and 0.5. Starting at time 0 with dir false, the first frame
            // goes below 0, clamps to 0 and flips dir to rising. One full pulse takes 1.0/0.8 =
            // 1.25 s.
            if (time >= 0.5f)
            {
                time = 0.5f;
                dir = !dir;
            }
            else
            {
                if (time <= 0)
                {
                    time = 0;
                    dir = !dir;
                }
            }

            alpha = time / 0.5f;

            sprite.color = new Color(1, 1, 1, alpha);
        }
    }

    public static GameObject CreateGlowFor(Nation nation)
    {
        return CreateGlowFor(nation, false);
    }

    public static GameObject CreateGlowFor(Nation nation, bool glowOnce)
    {
        if (nation == null)
            return null;

        GameObject glow = new GameObject("Glow ");

        // The -0.01 z offset keeps the glow off the nation sprite's exact depth. The glow starts
        // fully transparent so Update can fade it in.
        glow.transform.position = nation.transform.position + new Vector3(0, 0, -0.01f);
        SpriteRenderer sprRend = glow.AddComponent<SpriteRenderer>();
        SpriteRenderer sprNation = nation.GetComponent<SpriteRenderer>();
        sprRend.sprite = sprNation.sprite;
        sprRend.color = new Color(1,1,1,0);

        Glow glowScript = glow.AddComponent<Glow>();
        glowScript.glowOnce = glowOnce;

        return glow;
    }
}
