/*
 * Sets the AspectRatioFitter on this object at startup to fit inside its parent using the
 * configured aspect.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRatioController : MonoBehaviour
{

    private AspectRatioFitter ratio;
    public float aspect;


    void Awake()
    {
        ratio = GetComponent<AspectRatioFitter>();
        ratio.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        ratio.aspectRatio = aspect;
    }
}
