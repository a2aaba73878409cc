/*
 * Scrolls a window across this renderer's main texture. The window shows a width fraction of the
 * texture horizontally, and its left edge moves by hertz UV units per second.
 */
using UnityEngine;

public class TexturePan : MonoBehaviour
{
    public float hertz;

    private float head;

    private float tail;

    public float width = 0.125f;

    private void Start()
    {
        if (this.width <= 0f || this.width >= 1f)
        {
            Debug.LogWarning("Texture Pan width must be greater than 0 but less than 1");
        }
        this.tail = 0f;
        this.head = this.width;
    }

    private void Update()
    {
        float step = this.hertz * Time.deltaTime;
        this.head += step;
        this.tail += step;
        Vector2 offset = new Vector2(this.tail, 0f);
        Vector2 scale = new Vector2(this.width, 1f);
        // Renderer.material gives this renderer its own material instance, so materials shared
        // with other objects are not changed.
        base.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
        base.GetComponent<Renderer>().material.SetTextureScale("_MainTex", scale);
    }
}
