/*
 * Centers this object's RectTransform horizontally midway between two anchor transforms in world
 * space, keeping its own y and z.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UICenterBetween : MonoBehaviour
{
    [SerializeField]
    private RectTransform leftAnchor;

    [SerializeField]
    private RectTransform rightAnchor;


    [Tooltip("Set to only use center feature, when contraint left is right to left anchor. Keep null to ignore.")]
    [SerializeField]
    private RectTransform constraintLeft;

    private RectTransform rectTransformToCenter;

    public void  Start()
    {
        // Runs once immediately and again 0.1 seconds later through Invoke, which finds the method
        // by name, so renaming Invalidate breaks the second pass.
        Invalidate();
        Invoke("Invalidate",0.1f);
    }

 

    public void Invalidate()
    {
        if (leftAnchor == null)
        {

            Debug.LogWarning("Invalidate failed, leftAnchor is null");
            return;
        }
        if (rightAnchor == null)
        {

            Debug.LogWarning("Invalidate failed, rightAnchor is null");
            return;
        }

        if (rectTransformToCenter == null)
            rectTransformToCenter = GetComponent<RectTransform>();

        if (rectTransformToCenter == null)
        {
            Debug.LogWarning("Invalidate failed, rectTransformToCenter is null");
            return;
        }

        // Centering is skipped unless constraintLeft lies strictly to the right of leftAnchor.
        if (constraintLeft != null)
        {
            if (constraintLeft.position.x <= leftAnchor.position.x)
                return;
        }

        // For example, anchors at x 100 and 300 give width 200 and center 200.
        float w = rightAnchor.transform.position.x - leftAnchor.transform.position.x;
        float centerX = leftAnchor.transform.position.x + w / 2;
        rectTransformToCenter.position = new Vector3(centerX, rectTransformToCenter.position.y, rectTransformToCenter.position.z);
    }
}
