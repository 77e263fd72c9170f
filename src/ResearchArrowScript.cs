using UnityEngine;

/// <summary>
/// The arrow from a research to the research that needs it, drawn by the UiArrowScript it carries
/// from the centre of one slab to the centre of the other.
/// </summary>
public class ResearchArrowScript : MonoBehaviour
{
    [SerializeField]
    private UiArrowScript arrow;

    /// <summary>
    /// background is the scaled research background; the arrow's length is corrected by its scale.
    /// </summary>
    public void Initialize(ResearchSlabScript from, ResearchSlabScript to, Transform background)
    {
        Vector2 centre = new Vector2(0.5f, 0.5f);
        arrow.Initialize(from.GetComponent<RectTransform>(), centre, to.GetComponent<RectTransform>(), centre, background);
    }
}
