/*
 * Window for one selected enemy, showing its name as title, its icon, its description and a health
 * bar. Initialize subscribes to the enemy's info-change event so that the health bar updates.
 * ClearSubscriptions drops that subscription when the window is initialized again and when it is
 * disabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel that displays information about selected enemies.
/// Displays enemy description and current health.
/// </summary>
public class SelectedEnemyInfoScript : WindowPanelBaseScript
{
    [SerializeField]
    private Text description;
    [SerializeField]
    private Image creatureImage;
    [SerializeField]
    private MySliderScript health;

    private Enemy displayedObject;

    protected override void OnDisable()
    {
        base.OnDisable();
        ClearSubscriptions();
    }

    public bool Initialize(Enemy obj)
    {
        // A null enemy returns false and leaves the current enemy and its subscription as they
        // were.
        if (obj == null)
        {
            return false;
        }

        Initialize(obj.Name);

        // The old enemy is unsubscribed before the new one is stored; otherwise the old enemy's
        // changes would keep refreshing this window.
        ClearSubscriptions();

        displayedObject = obj;
        displayedObject.onInfoDisplayChanged += DisplayInfoChanged;

        if (creatureImage != null)
        {
            creatureImage.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObject.Type.IconSprite, false);
        }

        description.text = displayedObject.Type.Description;
        // The bar's range, from 0 to MaxHealth, is set only here; refreshes update only its value.
        health.Initialize(0f, displayedObject.MaxHealth, ConfigUtils.RedGreenBarColors);
        RefreshDisplay();
        return true;
    }

    private void ClearSubscriptions()
    {
        if (displayedObject != null)
        {
            displayedObject.onInfoDisplayChanged -= DisplayInfoChanged;
        }
        displayedObject = null;
    }

    private void DisplayInfoChanged()
    {
        RefreshDisplay();
    }

    protected override void RefreshDisplay()
    {
        base.RefreshDisplay();

        // This reads displayedObject, so it needs a successful Initialize first.
        health.Value = displayedObject.Health;
    }
}
