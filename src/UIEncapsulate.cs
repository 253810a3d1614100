/*
 * Resizes a sprite to surround a centered container's total bounds plus padding, optionally raised
 * to a minimum size, one frame after Reposition is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIEncapsulate : UIWidgetContainer {

    public UISprite SpriteToStretch;
    public UICenteredContainer EncapsulatedContainer;
    public Vector2 padding;
    public Vector2 MinimumSize = Vector2.zero;

    [ContextMenu("Execute")]
    public void Reposition()
    {
        if (SpriteToStretch != null && EncapsulatedContainer != null)
        {
            StartCoroutine(RepositionNextFrame());
        }
    }

    private IEnumerator RepositionNextFrame()
    {
        yield return null; // wait a frame for game objects to be built
        // Padding is added on both sides: a bounds width of 100 with padding.x 10 gives 120.
        float width = EncapsulatedContainer.TotalBounds.size.x + padding.x * 2;
        float height = EncapsulatedContainer.TotalBounds.size.y + padding.y * 2;
        // A zero MinimumSize turns clamping off; otherwise a minimum of (150, 40) lifts a width of
        // 120 to 150.
        if(MinimumSize != Vector2.zero){
            width = Mathf.Max(MinimumSize.x, width);
            height = Mathf.Max(MinimumSize.y, height);
        }
        SpriteToStretch.width = Mathf.RoundToInt(width);
        SpriteToStretch.height = Mathf.RoundToInt(height);
    }

}
