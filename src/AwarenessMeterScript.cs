/*
 * Shows the base region's awareness as a 0–100 percent slider and its daily growth as a text
 * label, fed by the AwarenessManager's events once Initialize supplies the manager. After that,
 * event subscriptions follow enable and disable, and each enable repaints both values. The region
 * listener lives from Start to OnDestroy instead of following the enable state, so the meter can
 * turn itself back on when the base region is shown again.
 */
using UnityEngine;
using UnityEngine.UI;

public class AwarenessMeterScript : MonoBehaviour
{
    [SerializeField] private MySliderScript slider;
    [SerializeField] private Text awarenessGrowthLabel;
    private AwarenessManager awarenessManager;

    private void Awake()
    {
        slider.Initialize(0f, 100f, ConfigUtils.AwarenessBarColors);
        slider.colorChangeValue = 0.5f;
        slider.valueFormat = "{0}%";
    }

    private void OnEnable()
    {
        if (awarenessManager != null)
        {
            awarenessManager.onAwarenessChanged += AwarenessChanged;
            awarenessManager.onAwarenessGrowthChanged += AwarenessGrowthChanged;
            AwarenessChanged();
            AwarenessGrowthChanged(awarenessManager.AwarenessGrowthNormalizedPercent);
        }
    }

    private void OnDisable()
    {
        if (awarenessManager != null)
        {
            awarenessManager.onAwarenessChanged -= AwarenessChanged;
            awarenessManager.onAwarenessGrowthChanged -= AwarenessGrowthChanged;
        }
    }

    private void Start()
    {
        EventDispatch.onRegionChanged += DisplayedRegionChanged;
    }

    private void OnDestroy()
    {
        EventDispatch.onRegionChanged -= DisplayedRegionChanged;
    }

    public void Initialize(AwarenessManager awarenessManager)
    {
        this.awarenessManager = awarenessManager;
        awarenessManager.onAwarenessChanged += AwarenessChanged;
        awarenessManager.onAwarenessGrowthChanged += AwarenessGrowthChanged;
        AwarenessChanged();
        AwarenessGrowthChanged(awarenessManager.AwarenessGrowthNormalizedPercent);
    }

    private void AwarenessChanged()
    {
        // Maps the normalized level onto the 0–100 slider range; 0.37 becomes 37 and reads as 37%.
        slider.Value = awarenessManager.AwarenessLevelNormalized * 100;
    }

    private void AwarenessGrowthChanged(float growthRateNormalized)
    {
        // Scales by 60 * 24 before rounding: a normalized rate of 0.01 gives 14.4, which shows as
        // 14.
        var growthRatePerDay = Mathf.RoundToInt(growthRateNormalized * 60 * 24);
        awarenessGrowthLabel.text = TextUtils.GetText(TextUtils.KeyAwarenessGrowth, true, growthRatePerDay);
    }

    private void DisplayedRegionChanged(Region region)
    {
        // Any region other than the base region hides the meter.
        if (region.Id == RegionManager.BaseRegionId)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
