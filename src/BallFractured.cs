using UnityEngine;
using System.Collections;

/// <summary>
/// Shatter effect spawned as a child of a defeated ball; it scatters the child fragments, fades
/// them out, then destroys the parent ball.
/// </summary>
public class BallFractured : MonoBehaviour
{
    void Start()
    {
        //adiciona velocidades aleatorias pros fragmentos
        SetFragmentsProperties();
        //comeca a apagar os fragmentos
        StartCoroutine(ParticleFadeOut());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //faz os fragmentos se moverem iniciando com x e y aleatórios
    void SetFragmentsProperties()
    {
        //obtem a cor do pai, no caso a bola
        Color color = GetComponentInParent<SpriteRenderer>().color;
        // Every direct child is taken as a fragment and must carry both a Rigidbody2D and a
        // SpriteRenderer.
        foreach (Transform child in transform) {
            float forceX;
            float maxSpeed = 1000;

            //gera duas variaveis aleatorias que são aplicadas a um cubo filho como uma forca em seu rigidbody
            forceX = (Random.value - 0.5f) * maxSpeed;
            // Each axis gets a force in [-500, 500), so fragments fly in any direction with varied
            // strength.
            float forceY = (Random.value - 0.5f) * maxSpeed;
            child.gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(forceX, forceY));

            //aplica a cor aos fragmentos
            child.gameObject.GetComponent<SpriteRenderer>().color = color;
        }
    }

    //coroutine que faz os fragmentos ficarem transparentes
    IEnumerator ParticleFadeOut()
    {
        bool notchanged = false;
        float fadeSpeed = 0.8f;

        // Loops once per frame until a whole pass finds no fragment still above the alpha
        // threshold.
        while(!notchanged)
        {
            bool stillFading = false;
            foreach(Transform child in transform)
            {
                Color color = child.gameObject.GetComponent<SpriteRenderer>().color;
                if(color.a > 0.01f)
                {
                    // At fadeSpeed 0.8 a fragment goes from alpha 1 to about 0.01 in roughly 1.24
                    // seconds, independent of frame rate.
                    child.gameObject.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, color.a - Time.deltaTime * fadeSpeed);
                    stillFading = true;
                }
                else if (color.a != 0)
                {
                    // Snaps the leftover alpha to exactly 0, because subtracting deltaTime can
                    // stop just above zero.
                    child.gameObject.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0);
                }
            }

            if(!stillFading)
                notchanged = true;
            

            yield return null;
        }

        //ao final destroi o objeto da particula
        Debug.Log("destroyed: "+transform.parent.gameObject.name);
        // Destroys the parent, so this effect must be instantiated under the ball; it also removes
        // this object.
        Destroy(transform.parent.gameObject);
    }
}
