/*
 * Shows a minimap of the displayed region and uses it as a camera control. When the region
 * changes, the panel hides itself for the world region. Otherwise it centers and sizes an
 * orthographic camera over the region, then crops the image's UV rect and offsets its rect so the
 * map keeps the region's aspect inside the container. Presses and drags are mapped from
 * image-local coordinates to world positions: the left button moves the main camera, and the right
 * button forwards a visible or seen tile to the game manager. It subscribes to region changes in
 * Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Panel displaying the minimap
/// </summary>
public class MinimapPanelScript : MonoBehaviour, IDragHandler, IPointerDownHandler
{
	[SerializeField]
	private RectTransform minimapContainer;
	[SerializeField]
	private RawImage minimapImage;
	[SerializeField]
	private Camera minimapCamera;

	private RectTransform minimapImageRectTransform;
	private Region region;


	private void Awake()
	{
		minimapImageRectTransform = minimapImage.GetComponent<RectTransform>();
		EventDispatch.onRegionChanged += DisplayedRegionChanged;
	}

	void OnDestroy()
	{
		EventDispatch.onRegionChanged -= DisplayedRegionChanged;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// find localpoint
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(minimapImageRectTransform, eventData.pressPosition, eventData.pressEventCamera, out localPoint);

		// The local point is relative to the image's pivot. Dividing by the size and adding 0.5
		// maps it to 0..1 across a centre-pivoted image; for example, 25 units right of centre on
		// a 100-wide image gives 0.75.
		Vector2 mapPoint = new Vector2(localPoint.x / minimapImageRectTransform.rect.width + 0.5f, localPoint.y / minimapImageRectTransform.rect.height + 0.5f);
		// The world extent is taken from the position of the last tile, so a map coordinate of 1
		// lands on the far corner tile.
		Vector2 worldSize = (Vector2)RegionMapScript.ToWorldPosition(region.SizeX - 1, region.SizeY - 1);
		Vector2 worldPoint = new Vector2(mapPoint.x * worldSize.x, mapPoint.y * worldSize.y);

		if (eventData.button == PointerEventData.InputButton.Left)
		{
			GameManager.Instance.MainCamera.Reposition((Vector3)worldPoint, true);
		}

		if (eventData.button == PointerEventData.InputButton.Right)
		{
			// A null tile does nothing, and tiles that are neither visible nor seen ignore right
			// clicks.
			RegionTile tile = region.GetTile(RegionMapScript.ToMapPosition(worldPoint));
			if (tile != null && tile.VisibleOrSeen)
			{
				GameManager.Instance.TileRightClicked(tile);
			}
		}
	}

	/// <summary>
	/// Uses the current pointer position rather than the press position, so the camera follows the
	/// drag; right-button drags do nothing here.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			// find localpoint
			Vector2 localPoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(minimapImageRectTransform, eventData.position, eventData.pressEventCamera, out localPoint);

			Vector2 mapPoint = new Vector2(localPoint.x / minimapImageRectTransform.rect.width + 0.5f, localPoint.y / minimapImageRectTransform.rect.height + 0.5f);
			Vector2 worldSize = (Vector2)RegionMapScript.ToWorldPosition(region.SizeX - 1, region.SizeY - 1);
			Vector2 worldPoint = new Vector2(mapPoint.x * worldSize.x, mapPoint.y * worldSize.y);

			GameManager.Instance.MainCamera.Reposition((Vector3)worldPoint, false);
		}
	}

	public void DisplayedRegionChanged(Region region)
	{
		this.region = region;

		if (!ShouldMinimapActivate(region))
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);

			// Centers the minimap camera on the region and fits its size so the whole region
			// lies inside the texture, whichever side is the limiting one.
			minimapCamera.transform.position = new Vector3((float)region.SizeX / 2, (float)region.SizeY / 2, minimapCamera.transform.position.z);
			float textureAspect = (float)minimapImage.mainTexture.width / (float)minimapImage.mainTexture.height;
			// For example, a 40x20 region on a 2:1 texture gives max(20 / 2, 40 / 2 / 2) = 10.
			minimapCamera.orthographicSize = Mathf.Max((float)region.SizeY / 2, (float)region.SizeX / 2 / textureAspect);
			ResizeMinimap();
		}
	}

	public static bool ShouldMinimapActivate(Region region)
	{
		// The world region never shows the minimap; every other region does.
		return region.Id != RegionManager.WorldRegionId;
	}

	private void ResizeMinimap()
	{

		float cameraAspect = (float)minimapImage.mainTexture.width / (float)minimapImage.mainTexture.height;
		float imageAspect = (float)region.SizeX / (float)region.SizeY;

		// Crops the texture so it matches the region aspect; e.g. a 1:2 region on a 1:1 texture
		// gives width 0.5 and shift 0.25, a 2:1 region gives height 0.5 and shift 0.25.
		float i_c_aspect = imageAspect / cameraAspect;
		float uv_shift = (1 - i_c_aspect) / 2f;

		if (i_c_aspect <= 1f)
			minimapImage.uvRect = new Rect(uv_shift, 0f, i_c_aspect, 1f);
		else
			minimapImage.uvRect = new Rect(0f, (1f - 1f / i_c_aspect) / 2f, 1f, 1f / i_c_aspect);

		float full_size = minimapContainer.rect.width;
		Debug.Log("FullSize: " + full_size);
		// The container width is the full size for both axes: the longer region side fills it and
		// the shorter side is inset by equal offsets. For example, width 200 and a 2:1 region give
		// offsetMin.y 50 and offsetMax.y -50, leaving a height of 100 when the image stretches to
		// the container.
		if (region.SizeX >= region.SizeY)
		{
			minimapImageRectTransform.offsetMin = new Vector2(0, (full_size - full_size / imageAspect) / 2);
			minimapImageRectTransform.offsetMax = new Vector2(0, (full_size / imageAspect - full_size) / 2);
		}
		else
		{
			minimapImageRectTransform.offsetMin = new Vector2((full_size - full_size * imageAspect) / 2, 0);
			minimapImageRectTransform.offsetMax = new Vector2((full_size * imageAspect - full_size) / 2, 0);
		}

	}
}
