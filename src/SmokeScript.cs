/*
 * Switches an exhaust particle system among three presets (default, drift, burn) by rewriting
 * start size, lifetime and alpha while keeping the current RGB. The sorting order is exposed so
 * the smoke can be layered with other sprites.
 */
using UnityEngine;

public class SmokeScript : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem exhaust;

    [SerializeField]
    private ParticleSystemRenderer exhaustRender;

    /// <summary>
    /// Base ranges: size 0.1 to 0.3 and lifetime 0.1 to 0.4 seconds; the drift and burn presets
    /// widen them by fixed offsets.
    /// </summary>
    private float d_minSizeDrift = 0.1f;

    private float d_maxSizeDrift = 0.3f;

    private float d_minLifeTime = 0.1f;

    private float d_maxLifeTime = 0.4f;

    // Use this for initialization
    private void Start()
    {
    }

    public void SetLayer(int layer)
    {
        exhaustRender.sortingOrder = layer;
    }

    public int GetLayer()
    {
        return exhaustRender.sortingOrder;
    }

    public void SetSizeDrift()
    {
        // Drift preset gives size 0.1 to 0.6.
        ParticleSystem.MinMaxCurve minMaxSize = new ParticleSystem.MinMaxCurve(d_minSizeDrift, d_maxSizeDrift + .3f);

        // MainModule is a view struct; setting its properties writes straight to the particle
        // system, so the copy need not be assigned back.
        ParticleSystem.MainModule start = exhaust.main;
        // Drift lifetime runs 0.3 to 0.9 seconds.
        ParticleSystem.MinMaxCurve minMaxLifetime =
            new ParticleSystem.MinMaxCurve(d_minLifeTime + 0.2f, d_maxLifeTime + .5f);
        // Reads the constant color and replaces only alpha, so the tint set on the asset stays.
        start.startColor = new Color(start.startColor.color.r, start.startColor.color.g, start.startColor.color.b, 0.6784314f);
        start.startSize = minMaxSize;
        start.startLifetime = minMaxLifetime;
    }

    public void SetSizeGotBurn()
    {
        // Recentres the emitter on its parent before the burn look is applied.
        transform.localPosition = Vector3.zero;
        // Burn preset gives size 0.3 to 0.7 and lifetime 0.1 to 1.1 seconds, with a fainter alpha
        // of about 0.22.
        ParticleSystem.MinMaxCurve minMaxSize =
            new ParticleSystem.MinMaxCurve(d_minSizeDrift + 0.2f, d_maxSizeDrift + 0.4f);

        ParticleSystem.MainModule start = exhaust.main;
        ParticleSystem.MinMaxCurve minMaxLifetime = new ParticleSystem.MinMaxCurve(d_minLifeTime, d_maxLifeTime + .7f);

        start.startSize = minMaxSize;
        start.startLifetime = minMaxLifetime;
        start.startColor = new Color(start.startColor.color.r, start.startColor.color.g, start.startColor.color.b, 0.22352941f);
    }

    public void SetSizeDefaul()
    {
        // Restores the base ranges and the alpha that drift also uses.
        ParticleSystem.MinMaxCurve minMaxSize = new ParticleSystem.MinMaxCurve(d_minSizeDrift, d_maxSizeDrift);

        ParticleSystem.MainModule start = exhaust.main;
        ParticleSystem.MinMaxCurve minMaxLifetime = new ParticleSystem.MinMaxCurve(d_minLifeTime, d_maxLifeTime);
        start.startColor = new Color(start.startColor.color.r, start.startColor.color.g, start.startColor.color.b, 0.6784314f);
        start.startSize = minMaxSize;
        start.startLifetime = minMaxLifetime;
    }
}
