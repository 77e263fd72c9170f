using UnityEngine;
using System;

/// <summary>
/// Dresses and arms a survivor's 3D model and swaps its weapon while a task is performed.
/// </summary>
public class SurvivorDisplayHandler {
	private Survivor survivor;
	private CombatantScript3D script;
	private Transform hairPlaceholder;
	private Transform rightHandPlaceholder;
	private Transform leftHandPlaceholder;
	private Transform shirtPlaceholder;
	private Transform pantsPlaceholder;

	private Renderer shirtRenderer;
	private Renderer bodyRenderer;
	private Renderer pantsRenderer;
	private Renderer shoesRenderer;

    private string currentWeaponPrefabName; 
	private GameObject currentWeaponObject = null;

	private TaskBase task = null;


    // Constructor
    // Looks up the placeholders in the model:
    //   - hairPlaceholder < name contains "locator_hair"
    //   - rightHandPlaceholder < name contains "righthand_placeholder"
    //   - leftHandPlaceholder < name contains "lefthand_placeholder"
    //   - shirtPlaceholder < survivor.Type.ModelName + "_shirt"
    //   - pantsPlaceholder < survivor.Type.ModelName + "_pants"
    // and the shoes and body renderers.
    // It then sets the clothing models, creates the hair and hat objects,
    // sets the colors and the weapon prefab.
    // When the survivor is currently performing a task, TaskStarted is called.
    public SurvivorDisplayHandler(Survivor survivor, CombatantScript3D script) {
		this.survivor = survivor;
		this.script = script;

		// Placeholders are matched by lower-cased name; if several match, the last one found wins.
		foreach (var transform in script.Model.GetComponentsInChildren<Transform>()) {
			if (transform.name.ToLower().Contains("locator_hair")) {
				hairPlaceholder = transform;
			}
			else if (transform.name.ToLower().Contains("righthand_placeholder")) {
				rightHandPlaceholder = transform;
			}
			else if (transform.name.ToLower().Contains("lefthand_placeholder")) {
				leftHandPlaceholder = transform;
			}
			else if (transform.name.ToLower() == (survivor.Type.ModelName + "_shirt")) {
				shirtPlaceholder = transform;
			}
			else if (transform.name.ToLower() == (survivor.Type.ModelName + "_pants")) {
				pantsPlaceholder = transform;
			}
		}

		foreach (var renderer in script.Model.GetComponentsInChildren<Renderer>()) {
			if (renderer.name.ToLower().Contains("shoes")) {
				shoesRenderer = renderer;
			}
			else if (renderer.name.ToLower().Contains("body")) {
				bodyRenderer = renderer;
			}
		}

		CheckNullPlaceholder(hairPlaceholder, "hairPlaceholder");
		CheckNullPlaceholder(rightHandPlaceholder, "rightHandPlaceholder");
		CheckNullPlaceholder(leftHandPlaceholder, "leftHandPlaceholder");
		CheckNullPlaceholder(shirtPlaceholder, "shirtPlaceholder");
		CheckNullPlaceholder(pantsPlaceholder, "pantsPlaceholder");

		SetClothingModel(shirtPlaceholder, survivor.ShirtModel, survivor.ShirtTexture, out shirtRenderer);
		SetClothingModel(pantsPlaceholder, survivor.PantsModel, survivor.PantsTexture, out pantsRenderer);

		// The hat uses the hair placeholder as well, always tinted gray.
		CreateHairObject(survivor.HairPrefab, survivor.HairColor);
        CreateHairObject(survivor.HatPrefab, Color.gray);

		SetColor(bodyRenderer, survivor.BodyColor);
		SetColor(shirtRenderer, survivor.ShirtColor);
		SetColor(pantsRenderer, survivor.PantsColor);
		SetColor(shoesRenderer, survivor.ShoesColor);

		SetWeaponPrefab();

		if (survivor.StateMachine != null && survivor.StateMachine.ActiveState is SurvivorStatePerformTask) {
			TaskStarted();
		}
	}
	
	private void CreateHairObject(string prefabName, Color color)
    {
        if (string.IsNullOrEmpty(prefabName))
        {
            return;
        }

        // Prefabs that cannot be loaded are skipped without an error.
        GameObject prefab = ResourceLoader<GameObject>.GetLoader("Prefabs/Characters/Hair").GetResource(prefabName, true);
        if (prefab == null)
        {
            return;
        }
        GameObject hairObject = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		hairObject.transform.SetParent(hairPlaceholder);
		hairObject.transform.localPosition = Vector3.zero;
		hairObject.transform.localRotation = Quaternion.identity;

		Renderer renderer = hairObject.GetComponent<Renderer>();
		renderer.sortingLayerName = "Default";
		// Registered with the script so hair and hat are handled together with the model's other
		// renderers.
		script.RendererList.Add(renderer);
		SetColor(renderer, color);
	}

    // CheckNullPlaceholder
    // If the placeholder is missing, an error message is logged.
	private void CheckNullPlaceholder(Transform placeholder, string name) {
		if (placeholder == null) {
			Debug.LogErrorFormat("{0} can't find placeholder: {1}", script.name, name);
		}
	}

    // SetClothingModel
    // Activates only the child of the placeholder named after the model and the
    // active clothing, returns its renderer and sets its texture.
    // A warning is logged if more than one such child is found,
    // an error if none is found.
	public void SetClothingModel(Transform placeHolder, string activeName, string textureName, out Renderer renderer) {
		renderer = null;

		int clothes = 0;
		for (int i = 0; i < placeHolder.childCount; i++) {
			var child = placeHolder.GetChild(i);
			// Every other child under the placeholder is deactivated so only one clothing model
			// shows.
			child.gameObject.SetActive(child.name == (survivor.Type.ModelName + "_" + activeName));

			if (child.name == (survivor.Type.ModelName + "_" + activeName)) {
				renderer = child.GetComponent<Renderer>();
				// Texture name is model, clothing and texture joined by "_"; an empty texture name
				// still gives a non-empty name here.
				SetTexture(renderer, GetTexture(survivor.Type.ModelName + "_" + activeName + "_" + textureName));
				
				clothes++;
			}
		}

		if (clothes > 1) {
			Debug.LogWarning("Found more than one clothing of type: " + (survivor.Type.ModelName + "_" + activeName));
		}
		else if (clothes == 0) {
            Debug.LogError("Can't find clothing: " + (survivor.Type.ModelName + "_" + activeName));
		}
	}

    // SetWeaponPrefab
    // Sets the survivor's own weapon unless a task is in progress.
	public void SetWeaponPrefab ()
    {
		// While a task has started its work weapon is shown, so the survivor's own weapon waits
		// until TaskEnded.
		if (task == null || !task.IsStarted) {
			var weaponPrefabName = survivor.WeaponPrefab;
			SetWeaponPrefab(weaponPrefabName, survivor.WeaponHand == "right");
		}
	}

    // SetWeaponPrefab overload
    // If the prefab name is unchanged, nothing happens.
    // The current weapon object is destroyed and its renderers removed.
    // The new weapon prefab is loaded, instantiated under the hand placeholder
    // (rotated for the right hand), and its renderers are set up and registered.
	public void SetWeaponPrefab (string newWeaponPrefabName, bool rightHand) {
		// An unchanged name keeps the current object; a null or empty name only removes the
		// weapon.
		if (newWeaponPrefabName == currentWeaponPrefabName) {
			return;
		}
		if (currentWeaponObject != null) {
			foreach (var renderer in currentWeaponObject.GetComponentsInChildren<Renderer>()) {
				// Removed from the renderer list before destruction so the script keeps no
				// destroyed renderers.
				script.RendererList.Remove(renderer);
			}
			UnityEngine.Object.Destroy(currentWeaponObject);
			currentWeaponObject = null;
			currentWeaponPrefabName = null;
		}

		if (!string.IsNullOrEmpty(newWeaponPrefabName)) {
			var prefab = ResourceLoader<GameObject>.GetLoader("Prefabs/Weapons").GetResource(newWeaponPrefabName);
			if (prefab != null) {
				currentWeaponPrefabName = newWeaponPrefabName;

				// Right-hand weapons are turned 180 degrees about z to mirror the left-hand pose.
				var rotation = rightHand ? new Vector3(0, 0, 180) : Vector3.zero;

				currentWeaponObject = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
				currentWeaponObject.transform.SetParent(GetWeaponPlaceholder(rightHand));
				currentWeaponObject.transform.localPosition = Vector3.zero;
				currentWeaponObject.transform.localEulerAngles = rotation;

				foreach (var renderer in currentWeaponObject.GetComponentsInChildren<Renderer>()) {
					renderer.sortingLayerName = "Default";
					renderer.sortingOrder = ZPositions.TileContentMin;
					script.RendererList.Add(renderer);
					// Matches the current visibility so a weapon swapped in while hidden stays
					// hidden.
					renderer.enabled = script.IsVisible;
				}
			}
		}
	}

    // OnDestroy method
    // Unsubscribes from the task events.
	public void OnDestroy () {
		if (task != null) {
			task.onTaskStarted -= TaskStarted;
			task.onTaskEnded -= TaskEnded;
		}
	}

	public Vector2 GetShootAnimationSourcePosition (Vector2 defaultVal) {
		var weaponPlaceholder = GetWeaponPlaceholder(survivor.WeaponHand == "right");
		var tipPlaceholder = Utils.FindChildWithName(weaponPlaceholder, "placeholder_barreltip");

		// Falls back to the caller's position when the weapon has no "placeholder_barreltip"
		// child.
		return tipPlaceholder == null ? defaultVal : (Vector2)tipPlaceholder.position;
	}

    // SetTaskCallbacks Method
    // - If the survivor's task is the current task, nothing happens.
    // - The handlers are detached from the previous task.
    // - If the new task is not null, TaskStarted and TaskEnded handlers are attached,
    //   and TaskStarted or TaskEnded is called depending on whether the task has started.
	public void SetTaskCallbacks() {
		var survivorTask = survivor.Task;
		// Called repeatedly; unchanged tasks keep their existing subscriptions so handlers are not
		// attached twice.
		if (task == survivorTask) {
			return;
		}

		if (task != null) {
			task.onTaskStarted -= TaskStarted;
			task.onTaskEnded -= TaskEnded;
		}

		task = survivorTask;

		if (task != null) {
			task.onTaskStarted += TaskStarted;
			task.onTaskEnded += TaskEnded;

			if (task.IsStarted) {
				TaskStarted();
			}
			else {
				// Calling TaskEnded for an unstarted task resets the animation and restores the
				// own weapon.
				TaskEnded();
			}
		}
	}

    // Returns the right or left hand placeholder.
	private Transform GetWeaponPlaceholder(bool rightHand) {
        var weaponPlaceholder = rightHand ? rightHandPlaceholder : leftHandPlaceholder;
        return weaponPlaceholder;
	}


    // Loads the texture with the given name, or returns null for an empty name.
    private Texture2D GetTexture(string textureName) {
		if (string.IsNullOrEmpty(textureName)) {
			return null;
		}
		return ResourceLoader<Texture2D>.GetLoader("Prefabs/Survivors/Textures").GetResource(textureName);
	}

    // SetTexture Method. Sets the main texture of the renderer's material.
	private void SetTexture(Renderer renderer, Texture2D texture) {
		renderer.material.mainTexture = texture;
	}

    // SetColor Method. Sets the color of the renderer's material.
	private void SetColor(Renderer renderer, Color color) {
		renderer.material.SetColor("_Color", color);
	}

    // TaskStarted method. Handler of the task's start.
    // Sets the task's work weapon unless it is the default,
    // starts the work animation and faces the task's position.
    private void TaskStarted()
    {
        if (task != null)
        {
            // "~default~" keeps the weapon the survivor already holds.
            if (task.WorkWeaponPrefab != "~default~")
            {
                // Work weapons are always held in the right hand.
                SetWeaponPrefab(task.WorkWeaponPrefab, true);
            }
            script.CombatantAnimator.SetBool(task.WorkAnimation, true);
            script.UpdateDirection((Vector2)RegionMapScript.ToTileCenter(RegionMapScript.ToWorldPosition(task.FacingPosition)));
        }
    }

    // TaskEnded method. Handler of the task's end.
    // Stops the work animation and restores the survivor's own weapon.
    private void TaskEnded()
    {
        // Only reached with a task set, from SetTaskCallbacks or the task's own event.
        script.CombatantAnimator.SetBool(task.WorkAnimation, false);
        SetWeaponPrefab();
    }
}
