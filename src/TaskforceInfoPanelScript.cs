/*
 * Lists a taskforce's survivors in a window; clicking a row selects that survivor, and the recall
 * button calls Recall on the taskforce.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskforceInfoPanelScript : ListWindowBaseScript<Survivor, SurvivorSlabScript>
{
	[SerializeField]
	private ButtonWithHover recallButton;
	private SurvivorSlabScript _slabPrefab;
    private Taskforce taskforce;

	public TaskforceInfoPanelScript()
		: base()
	{
	}

	protected override SurvivorSlabScript SlabPrefab
	{
		get
		{
			if (_slabPrefab == null)
			{
				_slabPrefab = ResourceLoader<SurvivorSlabScript>.GetLoader(StringConstants.PrefabsDir).
				     GetResource("SurvivorPanelSlabPrefab");
			}

			return _slabPrefab;
		}
	}

	public void Initialize(Taskforce taskforce)
	{
        // The taskforce itself serves as the list's container of survivors.
        base.Initialize(taskforce, TextConstants.Taskforce);
        this.taskforce = taskforce;

		// Clearing listeners first stops repeated Initialize calls from stacking recall handlers.
		recallButton.onClick.RemoveAllListeners();
		recallButton.onClick.AddListener(RecallTaskforce);
		recallButton.hoverText = TextConstants.Recall;
	}

    protected override UnityEngine.Events.UnityAction GetOnClick(Survivor item)
    {
        return delegate
        {
			GameManager.Instance.SelectionManager.SelectCombatant(item);
        };
    }

	private void RecallTaskforce()
	{
		taskforce.Recall();
	}
}
