/*
 * Shows an environmental haze layer and subscribes to region and graphics change events for as
 * long as it exists. A region change hides it on the world region. A graphics change shows or
 * hides it from the environment-effects setting.
 */
using UnityEngine;

public class HazeScript : MonoBehaviour 
{
    [SerializeField]
    private Renderer renderer;
    
    private void Start()
    {
        EventDispatch.onRegionChanged += DisplayedRegionChanged;
        DisplayedRegionChanged(GameManager.Instance.DisplayedRegion);
        
        renderer.sortingOrder = ZPositions.Haze;
        
        // Each handler sets the active state on its own terms, so whichever ran last decides
        // whether the haze is visible.
        GraphicsChanged();
        EventDispatch.onGraphicsChanged += GraphicsChanged;
    }
    
    /// <summary>
    /// The events are accessed through the class, so the handlers are removed here; otherwise they
    /// would keep calling into the destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        EventDispatch.onRegionChanged -= DisplayedRegionChanged;
        EventDispatch.onGraphicsChanged -= GraphicsChanged;
    }
    
    private void DisplayedRegionChanged(Region region)
    {
        if (region.Id == RegionManager.WorldRegionId)
            gameObject.SetActive(false);
        else
            gameObject.SetActive(true);
    }
    
    private void GraphicsChanged()
    {
        bool show = SettingsPanelScript.SavedEnvEffects;
        gameObject.SetActive(show);
    }
}
