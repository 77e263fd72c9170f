/*
 * Lets the user edit one survivor's appearance. Initialize fills each selector with the options of
 * the survivor's type and its current values. It wires callbacks that write each choice back into
 * the survivor, mark it dirty and redraw the preview. Shirt and pants options are model and
 * texture pairs joined with '~' and split again when one is picked. Changes are batched, so the
 * appearance-changed event fires only when the panel loads another survivor or is disabled while
 * the dirty flag is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Behavior for the survivor appearance customization panel.
/// </summary>
public class SurvivorCustomizationPanelScript : WindowPanelBaseScript
{
	[SerializeField] private SurvivorSlabScript survivorSlab;

	[SerializeField] private Image hatImage;
	[SerializeField] private Image shirtImage;
	[SerializeField] private Image pantsImage;
	[SerializeField] private Image shoesImage;

	[SerializeField] private SettingsSelectionScript hairSelection;
	[SerializeField] private SettingsSelectionScript faceSelection;
	[SerializeField] private SettingsSelectionScript hatSelection;
	[SerializeField] private SettingsSelectionScript shirtSelection;
	[SerializeField] private SettingsSelectionScript pantsSelection;

	[SerializeField] private ColorSelectionButtonScript hairColorSelection;
	[SerializeField] private ColorSelectionButtonScript bodyColorSelection;
	[SerializeField] private ColorSelectionButtonScript shirtColorSelection;
	[SerializeField] private ColorSelectionButtonScript pantsColorSelection;
	[SerializeField] private ColorSelectionButtonScript shoesColorSelection;

	[SerializeField] private RenameSurvivorScript nameInput;

	/// <summary>
	/// Parent under which each new color selector instance is placed.
	/// </summary>
	[SerializeField] private RectTransform colorSelectionPlaceholder;

	[SerializeField] private ColorSelectionScript colorSelectionPrefab;

	[SerializeField] private Button randomButton;

	/// <summary>
	/// Invoked if one of the fields is changed from the original value.
	/// </summary>
	public event Action<Survivor> onSurvivorAppearanceChanged;

	/// <summary>
	/// The Survivor to be described.
	/// </summary>
	private Survivor survivor;

	/// <summary>
	/// The currently open color selector.
	/// </summary>
	private ColorSelectionScript colorSelector;

	/// <summary>
	/// True if the survivor has been updated since the last time we dispatched.
	/// </summary>
	private bool dirtyFlag;

	protected override void OnEnable()
	{
		base.OnEnable();
		// Paired with the unsubscribe in OnDisable, so selecting a survivor elsewhere retargets
		// the panel only while it is enabled.
		EventDispatch.onCombatantSelection += CombatantSelected;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		EventDispatch.onCombatantSelection -= CombatantSelected;
		// Flushes edits made before the panel closed, so they are reported even though no other
		// survivor was loaded.
		if (dirtyFlag)
		{
			DispatchAppearanceChanged();
		}

		if (colorSelector != null)
		{
			colorSelector.Close();
		}
	}

	/// <summary>
	/// Initializes the panel for the given survivor, dispatching any pending changes of the previous one.
	/// </summary>
	public void Initialize(Survivor survivor)
	{
		// Runs before the survivor field is overwritten, so the event carries the previously
		// edited survivor, not the new one.
		if (dirtyFlag)
		{
			DispatchAppearanceChanged();
		}

		Initialize(survivor.Name);
		this.survivor = survivor;
		// Cleared so that loading values into the selectors is not counted as a change.
		dirtyFlag = false;

		SurvivorType type = survivor.Type;

		InitializeSelection(hairSelection, type.HairPrefabs, survivor.HairPrefab, HairChanged);
		InitializeSelection(faceSelection, type.FaceNames, survivor.FaceName, FaceChanged);

		// Every model is paired with every texture in model-major order; 2 models and 3 textures
		// give 6 options.
		string[] shirtOptions = GetModelsAndTextures(type.ShirtModels, type.ShirtTextures);
		string[] pantsOptions = GetModelsAndTextures(type.PantModels, type.PantTextures);

		InitializeSelection(hatSelection, type.HatPrefabs, survivor.HatPrefab, HatChanged);
		// The current value is joined the same way so it matches one of the option strings.
		InitializeSelection(shirtSelection, shirtOptions, JoinModelAndTexture(survivor.ShirtModel, survivor.ShirtTexture), ShirtChanged);
		InitializeSelection(pantsSelection, pantsOptions, JoinModelAndTexture(survivor.PantsModel, survivor.PantsTexture), PantsChanged);

		hairColorSelection.Initialize(survivor.HairColor, HairColorChanged, this);
		bodyColorSelection.Initialize(survivor.BodyColor, BodyColorChanged, this);
		shirtColorSelection.Initialize(survivor.ShirtColor, ShirtColorChanged, this);
		pantsColorSelection.Initialize(survivor.PantsColor, PantsColorChanged, this);
		shoesColorSelection.Initialize(survivor.ShoesColor, ShoesColorChanged, this);

		// The end-edit callback is detached while the stored name is written and reattached
		// afterwards, so loading the name does not run NameChanged.
		nameInput.SetOnEndEdit(null);
		nameInput.characterLimit = 11;
		nameInput.text = this.survivor.Name;
		nameInput.characterLimit = 10;
		nameInput.SetOnEndEdit(NameChanged);

		// Body color saturation is limited to the range 0 to 0.1.
		bodyColorSelection.minS = 0f;
		bodyColorSelection.maxS = .1f;

		randomButton.SetOnClick(RandomClicked);
	}

	/// <summary>
	/// Opens the color selector for the desired color. If one is already open, closes it before opening the new selection.
	/// </summary>
	public void OpenColorSelection(Action<Color> onColorChanged, Color startColor, float minS, float maxS)
	{
		if (colorSelector != null)
		{
			colorSelector.Close();
		}

		// SetParent keeps the world transform by default, which can alter the local scale, so
		// scale is reset to one afterwards.
		colorSelector = Instantiate(colorSelectionPrefab);
		colorSelector.transform.SetParent(colorSelectionPlaceholder);
		colorSelector.transform.localScale = Vector3.one;

		colorSelector.Initialize(onColorChanged, startColor, minS, maxS);
	}

	/// <summary>
	/// Initializes the passed selection using the array of options. Automatically generates labels.
	/// Applies the onChange action to the selection object after it initializes, so initial value will not call this action.
	/// </summary>
	protected void InitializeSelection(SettingsSelectionScript selection, string[] options, string selected, Action<string> onChange)
	{
		string[] labels = new string[options.Length];
		for(int i = 0; i < options.Length; ++i)
		{
			// Labels are 1-based positions; three options get "1", "2" and "3".
			labels[i] = (i + 1).ToString();
		}

		selection.Initialize(options, labels, selected, onChange);
	}

	protected override void RefreshDisplay()
	{
		base.RefreshDisplay();

		survivorSlab.Initialize(survivor, new UnityActions(), null);

		// A null or empty hat prefab hides the hat icon instead of looking up a sprite.
		if (string.IsNullOrEmpty(survivor.HatPrefab))
		{
			hatImage.gameObject.SetActive(false);
		}
		else
		{
			hatImage.gameObject.SetActive(true);
			hatImage.sprite = GameManager.Instance.SpriteManager.GetSprite(string.Format("icon_{0}_color1", survivor.HatPrefab));
		}

		// The icon sprite name combines the model name with the shirt model and texture, and the
		// image is tinted with the shirt color.
		shirtImage.sprite = GameManager.Instance.SpriteManager.GetSprite(string.Format("icon_{0}_{1}_{2}", survivor.ModelName, survivor.ShirtModel, survivor.ShirtTexture));
		shirtImage.color = survivor.ShirtColor;

		pantsImage.sprite = GameManager.Instance.SpriteManager.GetSprite(string.Format("icon_{0}_{1}_{2}", survivor.ModelName, survivor.PantsModel, survivor.PantsTexture));
		pantsImage.color = survivor.PantsColor;

		shoesImage.color = survivor.ShoesColor;
	}

	private void CombatantSelected(ICombatant combatant, bool selected)
	{
		// Deselection events are ignored, so the panel keeps showing the last selected survivor.
		if (!selected)
		{
			return;
		}

		if (combatant is Survivor)
		{
			// Initialize first dispatches any pending changes of the previous survivor.
			Initialize(combatant as Survivor);
			RefreshDisplay();
		}
	}

	private void DispatchAppearanceChanged()
	{
		// Null when no listener is subscribed; the flag is still cleared below, so the changes are
		// not reported later.
		if (onSurvivorAppearanceChanged != null)
		{
			onSurvivorAppearanceChanged(survivor);
		}

		dirtyFlag = false;
	}


	#region Appearance Callbacks

	private void HairChanged(string newId)
	{
		// Every appearance callback follows this pattern: update the survivor, mark it dirty, then
		// redraw.
		survivor.HairPrefab = newId;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void FaceChanged(string newId)
	{
		survivor.FaceName = newId;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void HatChanged(string newId)
	{
		survivor.HatPrefab = newId;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void ShirtChanged(string newId)
	{
		string model;
		string texture;
		// Splitting reverses JoinModelAndTexture: "a~b" gives model "a" and texture "b".
		SplitModelAndTexture(newId, out model, out texture);

		survivor.ShirtModel = model;
		survivor.ShirtTexture = texture;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void PantsChanged(string newId)
	{
		string model;
		string texture;
		SplitModelAndTexture(newId, out model, out texture);

		survivor.PantsModel = model;
		survivor.PantsTexture = texture;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void HairColorChanged(Color color)
	{
		survivor.HairColor = color;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void BodyColorChanged(Color color)
	{
		survivor.BodyColor = color;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void ShirtColorChanged(Color color)
	{
		survivor.ShirtColor = color;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void PantsColorChanged(Color color)
	{
		survivor.PantsColor = color;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void ShoesColorChanged(Color color)
	{
		survivor.ShoesColor = color;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private void NameChanged(string newName)
	{
		// An empty name is rejected by writing the stored name back into the field.
		if (newName.Length == 0)
		{
			// Don't accept empty names - force revert.
			nameInput.text = survivor.Name;
			return;
		}

		survivor.Rename(newName);
		// The window title is kept in step with the new name.
		titleLabel.text = newName;
		dirtyFlag = true;

		RefreshDisplay();
	}

	private string[] GetModelsAndTextures(string[] models, string[] textures)
	{
		// The result length is the product of the two lengths, so an empty models or textures
		// array gives an empty array.
		string[] combined = new string[models.Length * textures.Length];
		int i = 0;

		foreach (string model in models)
		{
			foreach (string texture in textures)
			{
				combined[i] = JoinModelAndTexture(model, texture);
				++i;
			}
		}

		return combined;
	}

	private string JoinModelAndTexture(string model, string texture)
	{
		return string.Format("{0}~{1}", model, texture);
	}

	private void SplitModelAndTexture(string joined, out string model, out string texture)
	{
		// Only the first two pieces are used.
		string[] parts = joined.Split('~');

		model = parts[0];
		texture = parts[1];
	}

	private void RandomClicked()
	{
		survivor.RandomizeAppearance();
		// Reloads every selector from the randomized values. If earlier edits were pending, this
		// dispatches once for them. Initialize then clears the flag, so it is set again below to
		// report the randomization.
		Initialize(survivor);
		dirtyFlag = true;
		RefreshDisplay();
	}

	#endregion
}
