/*
 * Recolours this object's TrailRenderer every frame from the powerupNumber of the CircularEffect
 * on it or a parent. It picks one of five fixed colours and builds a gradient that holds full or
 * zero opacity, then fades out toward the trail's end.
 */
using UnityEngine;

public class CricularEffectTrail : MonoBehaviour
{

    private TrailRenderer trail;
    private int powerupNumber;
    Color[] trailColors;

    // Start is called before the first frame update
    void Start()
    {
        trailColors = new Color[] {new Color( 1f,  1f,  1f), new Color( 1f,  0f,  0f), new Color( 1f,  1f,  0f), 
                            new Color( 0f,  1f,  0f), new Color( 0f,  1f,  1f),};
        trail = GetComponent<TrailRenderer>();
        powerupNumber = 0;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateColor();
    }

    void UpdateColor(){
        powerupNumber = GetComponentInParent<CircularEffect>().powerupNumber;
        // powerupNumber must be 0 to 4, the indices of trailColors.
        var colour = trailColors[powerupNumber];
        float opacityBase;
        // Power-up 0 gets alpha 0 throughout, so the trail is invisible.
        if (powerupNumber == 0){
            opacityBase = 0f;
        } else {
            opacityBase = 1.0f;
        }

        GradientColorKey[] colorKey = new GradientColorKey[4];
        colorKey[0].color = colour;
        colorKey[0].time = 0.0f;
        colorKey[1].color = colour;
        colorKey[1].time = 0.162f;
        colorKey[2].color = colour;
        colorKey[2].time = 0.776f;
        colorKey[3].color = colour;
        colorKey[3].time = 1.0f;

        // Alpha holds at opacityBase until 0.776 of the gradient, then falls linearly to zero at
        // its end.
        GradientAlphaKey[] alphaKey = new GradientAlphaKey[3];
        alphaKey[0].alpha = opacityBase;
        alphaKey[0].time = 0.0f;
        alphaKey[1].alpha = opacityBase;
        alphaKey[1].time = 0.776f;
        alphaKey[2].alpha = 0.0f;
        alphaKey[2].time = 1.0f;

        Gradient gradient = new Gradient();
        gradient.colorKeys = colorKey;
        gradient.alphaKeys = alphaKey;

        trail.colorGradient = gradient;

    }
}
