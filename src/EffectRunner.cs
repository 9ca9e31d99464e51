/*
 * Runs a timed full-screen shockwave: RunShockwaveEffect sets the material and world center,
 * Update passes that center to the shader as screen UV each frame, and OnRenderImage draws through
 * the material until RunNoEffect restores a plain copy.
 */
using UnityEngine;

public class EffectRunner : Singleton<EffectRunner>
{
    public Material shockMat;
    ScreenEffect effect;
    Material effectMat;
    Vector3 shockwaveCenter;

    public void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // effectMat is null after RunNoEffect, so the frame is copied without a material.
        if (effect == ScreenEffect.None)
        { Graphics.Blit(source, destination); return; }

        Graphics.Blit(source, destination, effectMat);
    }

    void Update()
    {
        if (effect == ScreenEffect.Shockwave)
        {
            Vector2 center = Camera.main.WorldToScreenPoint(shockwaveCenter);
            // Pixel position divided by camera size gives 0–1 UV: x 960 on a 1920-wide camera
            // becomes 0.5.
            center.x /= Camera.main.pixelWidth;
            center.y /= Camera.main.pixelHeight;

            effectMat.SetVector("_CenterUV", new Vector4(center.x, center.y));
        }
    }

    public void RunShockwaveEffect(Vector3 center, float duration)
    {
        effect = ScreenEffect.Shockwave;
        effectMat = shockMat;
        effectMat.SetFloat("_StartTime", Time.time);
        shockwaveCenter = center;

        gameObject.StopRunningFuncs();
        gameObject.RunFunc(duration, () => { RunNoEffect(); });
    }

    public void RunNoEffect()
    {
        effect = ScreenEffect.None;
        effectMat = null;
    }
}
public enum ScreenEffect
{
    None,
    Shockwave
}
