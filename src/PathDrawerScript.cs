/*
 * Draws a textured line from each selected, moving survivor through its remaining path tiles, with
 * a sprite on the final tile. Selection events add or remove survivors in selectedSurvivors, and
 * only Survivor combatants count. Update redraws every selected survivor each frame: UpdatePath
 * creates missing markers through DisplayPath and removes them through HidePath when the path is
 * empty or the survivor's map script is gone. pathMarkers and destinationMarkers gain and lose an
 * entry for a combatant together.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Vectrosity;

public class PathDrawerScript : MonoBehaviour {
	[SerializeField]
	protected Texture pathTexture;
	
	[SerializeField]
	private Sprite destinationSprite;

	
	private Dictionary<ICombatant, VectorLine> pathMarkers = new Dictionary<ICombatant, VectorLine>();
	private Dictionary<ICombatant, SpriteRenderer> destinationMarkers = new Dictionary<ICombatant, SpriteRenderer>();
	private HashSet<ICombatant> selectedSurvivors = new HashSet<ICombatant>();

	/// <summary>
	/// Read and parsed from display metadata on every access.
	/// </summary>
	private static float PathLineWidth { get { return float.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataPathWidth)); } }

	void Awake() {
		EventDispatch.onCombatantSelection += CombatantSelected;
	}

	void OnDestroy() {
		EventDispatch.onCombatantSelection -= CombatantSelected;
	}

	void Update() {
		// UpdatePath can remove entries from selectedSurvivors, and changing a HashSet while
		// looping over it throws, so the loop runs over a copy.
		List<ICombatant> selectedSurvivorCopy = new List<ICombatant>(selectedSurvivors);
		foreach (ICombatant combatant in selectedSurvivorCopy) {
			UpdatePath(combatant);
		}
	}

	private void CombatantSelected(ICombatant combatant, bool selected) {
		if (!(combatant is Survivor)) {
			return;
		}
		if (selected) {
			// A survivor that is not moving gets no markers here, but stays in selectedSurvivors,
			// so Update draws its path once it starts moving.
			DisplayPath(combatant);
			selectedSurvivors.Add(combatant);
		} else { 
			HidePath(combatant);
			selectedSurvivors.Remove(combatant);
		}
	}

	private void DisplayPath(ICombatant combatant) {
		if (!combatant.Moving) {
			return;
		}
		if (pathMarkers.ContainsKey(combatant)) {
			return;
		}
		var path = combatant.Path;
		if (path.Count == 0) {
			return;
		}
		Vector3[] pointPositions = new Vector3[2]; //Have to define 2 initially, else will throw exceptions			
		VectorLine line = VectorLine.SetLine3D(Color.white, pointPositions);			
		line.texture = pathTexture;
		line.lineWidth = PathLineWidth;
		line.continuousTexture = true;
		line.textureScale = (float)pathTexture.width / pathTexture.height;
		line.rectTransform.GetComponent<Renderer>().sortingOrder = ZPositions.DestinationIndicator;
		pathMarkers[combatant] = line;

		SpriteRenderer destMarker = new GameObject("Destination " + combatant.Name).AddComponent<SpriteRenderer>();
		destMarker.sprite = destinationSprite;
		destMarker.sortingOrder = ZPositions.DestinationIndicator;
		destMarker.transform.SetParent(transform, true);
		destinationMarkers[combatant] = destMarker;

		// Fills in the real points at once; the recursion stops because pathMarkers now holds this
		// combatant, so UpdatePath does not call DisplayPath again.
		UpdatePath(combatant);
	}

	private void UpdatePath(ICombatant combatant) {
		CombatantScript combatantScript = GameManager.Instance.RegionMapScript.GetSurvivorScript(combatant.Uid);
		// GetSurvivorScript logs an error and returns null for an unknown Uid; the survivor is
		// then dropped from selection entirely.
		if (combatantScript == null || combatantScript.gameObject == null) {
			HidePath(combatant);
			selectedSurvivors.Remove(combatant);
			return;
		}
		List<MapPosition> path = combatant.Path;
		if (path == null || path.Count == 0) {
			HidePath(combatant);
			return;
		}
		if (!pathMarkers.ContainsKey(combatant)) {
			DisplayPath(combatant);
		}
		// DisplayPath adds nothing for a combatant that is not moving, so markers can still be
		// missing here.
		if (!pathMarkers.ContainsKey(combatant) || pathMarkers[combatant] == null || destinationMarkers[combatant] == null) {
			return;
		}
		VectorLine line = pathMarkers[combatant];
		MapPosition lastPathPosition = path[path.Count - 1];
		// Point 0 is the survivor's current spot and points 1..n are the path tiles, so a 3-tile
		// path needs 4 points.
		while (line.points3.Count > path.Count + 1) {
			line.points3.RemoveAt(line.points3.Count - 1);
		}
		while (line.points3.Count < path.Count + 1) {
			line.points3.Add(Vector3.zero);
		}
		// The survivor's own position is treated as a tile corner, giving it the same (0.5, 0.1)
		// offset as the path tiles; the Vector2 cast sets its z to 0 to match them.
		line.points3[0] = (Vector2)RegionMapScript.ToTileSurvivorFeet(combatantScript.transform.position);
		for (int i = 0; i < path.Count; i++) {
			line.points3[i + 1] = RegionMapScript.ToTileSurvivorFeet(path[i]);
		}
		line.Draw3D();
		destinationMarkers[combatant].transform.position = RegionMapScript.ToTileSurvivorFeet(lastPathPosition);
	}

	private void HidePath(ICombatant combatant) {
		if (pathMarkers.ContainsKey(combatant)) {
			VectorLine line = pathMarkers[combatant];
			pathMarkers.Remove(combatant);
			// The entry is removed before Destroy, which clears the local reference through ref.
			VectorLine.Destroy(ref line);
		}
		if (destinationMarkers.ContainsKey(combatant)) {
			Destroy(destinationMarkers[combatant].gameObject);
			destinationMarkers.Remove(combatant);
		}
	}
}
