/*
 * At start, gives a UI Image's material the rect's height-to-width ratio, and lets callers set the
 * alpha of the material's two shader colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatternBackground : MonoBehaviour {

	// Use this for initialization
	void Start () {
        var rt = GetComponent<RectTransform>();
        var rectSize = rt.rect.size;
        // E.g. a 1080 by 1920 rect gives 1920/1080 ≈ 1.78.
        var aspect = rectSize.y / rectSize.x;
        var material = GetComponent<Image>().material;
        material.SetFloat("Aspect", aspect);
    }

    public void SetAlpha(float val)
    {
        var material = GetComponent<Image>().material;
        var bgColor = material.GetVector("_BGColor");
        var frontColor = material.GetVector("_FrontColor");
        bgColor.w = val;
        frontColor.w = val;
        material.SetVector("_BGColor", bgColor);
        material.SetVector("_FrontColor", frontColor);
    }
}
