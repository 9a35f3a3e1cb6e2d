/*
 * Sizes and positions a sliced sprite child named LabelBackground so it covers the child UILabel
 * plus margins. It is recomputed every frame from the label's scale, relative size and pivot.
 */
using UnityEngine;

public class LabelBackgroundController : MonoBehaviour
{
    UILabel label;
    UISprite background;
    public Vector3 positionOffset;
    public float horizontalMargin = 10.0f;
    public float verticalMargin = 0.0f;

    void Awake()
    {
        GetReferences();
        // The centre pivot is what the +0.5/-0.5 pivot conversion in Update assumes.
        if (background != null)
            background.pivot = UIWidget.Pivot.Center;
    }

    void GetReferences()
    {
        label = GetComponentInChildren<UILabel>();
        Transform backgroundTransform = Utilities.FindInChildren(transform, "LabelBackground");
        if (backgroundTransform != null)
            background = backgroundTransform.GetComponent<UISlicedSprite>();
    }

    void Update()
    {
        // The lookup is retried every frame until both the label and the background are found.
        if (label == null || background == null)
        {
            GetReferences();
            return;
        }
        
        int newLines = Utilities.CharacterUseCount(label.processedText, '\n');

        Vector3 baseScale = label.transform.localScale;
        // For example, a label x scale of 20 with relativeSize.x 5 gives a width of 100, plus
        // horizontalMargin 10, for a total of 110.
        Vector3 scale = new Vector3(baseScale.x * label.relativeSize.x + horizontalMargin, baseScale.y * label.relativeSize.y + verticalMargin, 1.0f);
        // On multi-line text, negative font spacing makes the box taller by half that spacing;
        // below, the box is moved down by a quarter of it.
        if (newLines >= 1 && label.font.verticalSpacing < 0)
        {
            scale.y -= label.font.verticalSpacing * 0.5f;
        }
        background.transform.localScale = scale;

        Vector2 offset = label.pivotOffset;
        // Converts the label's pivot offset into the offset of its centre: an offset of (0,0)
        // becomes (0.5,-0.5), which is then scaled by the label's size.
        Vector3 ourPivotOffset = new Vector3(offset.x, offset.y, 0) + new Vector3(0.5f, -0.5f, 0);
        ourPivotOffset.x *= label.relativeSize.x * baseScale.x;
        ourPivotOffset.y *= label.relativeSize.y * baseScale.y;
        
        background.transform.position = label.transform.position;
        background.transform.localPosition = background.transform.localPosition + ourPivotOffset + positionOffset;
        if (newLines >= 1 && label.font.verticalSpacing < 0)
        {
            Utilities.SetLocalY(background.transform, Utilities.GetLocalY(background.transform) + label.font.verticalSpacing * 0.25f);
        }
    }
}
