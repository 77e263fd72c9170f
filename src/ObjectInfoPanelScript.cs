/*
 * Shows a region object type with its stats. When the type has a blueprint, it also shows a build
 * area with required research, costs, size and a build button. Without a blueprint, the build
 * area's canvas groups are made invisible and non-interactive, and the type's first default sprite
 * is shown. RefreshDisplay enables the build button only when both research and costs are
 * available, and BuildClicked checks both again before closing and entering placement mode.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel displaying object information
/// </summary>
public class ObjectInfoPanelScript : InfoPanelBase<RegionObjectType>
{
	[SerializeField]
	private Image objectImage;
	[SerializeField]
	private Text statsText;
	[SerializeField]
	private CanvasGroup[] buildAreaCanvasGroups;
	[SerializeField]
	private Button buildButton;
	[SerializeField]
	private Text buildButtonText;
	[SerializeField]
	private Text dimensionsText;

	private BlueprintType blueprint;

	public override void Initialize(RegionObjectType obj)
	{
		base.Initialize(obj);

		blueprint = item.BlueprintType;

		statsText.text = item.GetDisplayPropertiesStr();

		if (blueprint == null)
		{
			foreach (CanvasGroup group in buildAreaCanvasGroups)
			{
				group.alpha = 0;
				group.interactable = false;
				group.blocksRaycasts = false;
			}

			objectImage.sprite = GameManager.Instance.SpriteManager.GetSprite(obj.DefaultSprite[0], false);
		}
		else
		{
			objectImage.sprite = GameManager.Instance.SpriteManager.GetSprite(blueprint.Sprite, false);

			foreach (CanvasGroup group in buildAreaCanvasGroups)
			{
				group.alpha = 1;
				group.interactable = true;
				group.blocksRaycasts = true;
			}

			PopulateResearchRequired(blueprint.ResearchRequired);
			PopulateCosts(blueprint.Costs);
			buildButton.SetOnClick(() => BuildClicked());
		}
	}

	protected override void RefreshDisplay()
	{
		base.RefreshDisplay();

		if (blueprint != null)
		{
			// Green marks research that is already available and red marks research that is
			// missing.
			requiredResearchText.color = blueprint.ResearchAvailable ? ConfigUtils.DarkGreenColor : ConfigUtils.RedColor;

			dimensionsText.text = string.Format("{0} x {1}", item.Width, item.Height);

			buildButton.interactable = blueprint.ResearchAvailable && blueprint.CostsAvailable;
			buildButtonText.color = buildButton.interactable ? Color.black : ConfigUtils.ColorDisabledText;
		}
	}

	protected void BuildClicked()
	{
		if (blueprint != null && blueprint.CostsAvailable && blueprint.ResearchAvailable)
		{
			// onClose is cleared before Close so the close callback does not run when the panel
			// closes to start placement.
			onClose = null;
			Close();

			// The blueprint is looked up again by id in the game state instead of using the held
			// instance.
			GameManager.Instance.BuildingPlacer.EnterPlacementMode(GameState.Instance.Blueprints.GetById(blueprint.Id));
		}
	}
}
