/*
 * Draws one map tile of a region and keeps that drawing in step with its RegionTile model. Create
 * instantiates the prefab, and Initialize positions it, builds the fog mask, terrain layers and
 * decorations once, then subscribes Redraw and SetVisibility to the tile's change events;
 * OnDestroy removes those subscriptions. Redraw updates the collider, fog and minimap, then puts
 * the highest-priority object's sprite, plus its extra sprites, on the contents renderer. Hovering
 * and selection both go through SetHighlight, which outlines a rectangular object on the tile and
 * listens for that object's removal. SetPosition derives each sprite's z from its world y.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class RegionTileScript : MonoBehaviour, IClickHandler, IRightClickHandler
{
    /// <summary>
    /// SetPosition multiplies world y by this to get z; for example y = 2.5 gives z = 250. It is a
    /// static field, so a change applies to every tile positioned after it.
    /// </summary>
    public static float YToZRatio = 100;

    [SerializeField]
    private SpriteRenderer fogMaskObject;

    [SerializeField]
    private SpriteRenderer terrainMaskSprite;

    [SerializeField]
    private SpriteRenderer contentsSprite;

    [SerializeField]
    private SpriteRenderer minimapColorPrefab;

    [SerializeField]
    private SpriteRenderer minimapIconPrefab;

    [SerializeField]
    private GameObject[] noisePrefabs;

    [SerializeField]
    private TileCoverMarker coverCanvasPrefab;

    [SerializeField]
    private int[] noiseSizes;

    [SerializeField]
    private RuntimeAnimatorController singleStateAnimation;

    [SerializeField]
    private GameObject highlightPrefab;

    private RegionTile tile;
    private TaskIndicatorScript taskObj;
    /// <summary>
    /// Created on first DrawCover and reused after that; RemoveCover destroys it and clears this
    /// reference.
    /// </summary>
    private TileCoverMarker coverObj;

    private Collider2D myCollider;

    /// <summary>
    /// Extra sprite objects for the object now shown on contentsSprite, keyed by ExtraSprite, so
    /// SetObjectSprite can keep the ones still wanted and destroy the rest.
    /// </summary>
    private Dictionary<ExtraSprite, GameObject> extraSpriteInstances = new Dictionary<ExtraSprite, GameObject>();

    /// <summary>
    /// One container for all decoration sprites, so destroying it removes every decoration at once.
    /// </summary>
    private Transform decorationsParent;

    private SpriteRenderer grid;

    /// <summary>
    /// Non-null while a puddle is shown; RenderBlood checks it so that only one puddle is ever
    /// created.
    /// </summary>
    private BloodPuddleScript bloodPuddle;

    private SpriteRenderer minimapIconSprite;
    private SpriteRenderer minimapColorSprite;

    private TextMesh positionText;

    private static string _minimapDarkColor;

    private GameObject highlightObj;
    private SpriteRenderer highlightSprite;
    /// <summary>
    /// The object the current highlight outlines, compared with objects reported as removed.
    /// </summary>
    private RegionObject highlightedObj;

    /// <summary>
    /// While true, SetHighlight(false) leaves the highlight in place, so it outlasts the mouse
    /// leaving the tile.
    /// </summary>
    private bool selected;

    public RegionTile Tile
    {
        get
        {
            return tile;
        }
    }

    public int ClickHandleOrder
    {
        get
        {
            return ZPositions.ClickOrderTile;
        }
    }

    private static RegionTileScript Prefab
    {
        get
        {
            // Calls Resources.Load on every read and caches nothing.
            return Resources.Load<RegionTileScript>("Prefabs/RegionTilePrefab");
        }
    }

    private static string MinimapDarkColor
    {
        get
        {
            // The value is cached only once it is non-empty, so an empty metadata value is fetched
            // again on every call.
            if (string.IsNullOrEmpty(_minimapDarkColor))
            {
                _minimapDarkColor = ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataColorMinimapUnexplored);
            }
            return _minimapDarkColor;
        }
    }

    /// <summary>
    /// Runs during Instantiate, before Create calls Initialize, so positionText and myCollider are
    /// already set when SetVisibility and Initialize use them.
    /// </summary>
    void Awake()
    {
        positionText = GetComponentInChildren<TextMesh>();
        myCollider = GetComponent<Collider2D>();

        if (!GameManager.SHOW_POSITIONS)
        {
            positionText.gameObject.SetActive(false);
        }

        // The fog mask stays hidden unless Initialize finds a fog-of-war region or a world tile.
        fogMaskObject.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        tile.onDisplayChange -= Redraw;
        tile.onVisibilityChange -= SetVisibility;
    }

    void OnMouseEnter()
    {
        // No hover highlight appears in combat mode or while the pointer is over a UI element.
        if (GameManager.Instance.IsCombatMode || EventSystem.current.IsPointerOverGameObject())
        {
            return;
        }

        SetHighlight(true);
    }

    void OnMouseExit()
    {
        SetHighlight(false);
    }

    void OnDisable()
    {
        // selected is cleared first, because SetHighlight(false) keeps the highlight while the
        // tile is selected.
        selected = false;
        SetHighlight(false);
    }

    public static RegionTileScript Create(RegionTile tile)
    {
        var tileScript = Instantiate(Prefab);
        tileScript.Initialize(tile);
        return tileScript;
    }

    public void Redraw()
    {
        SetVisibility();
        RenderContents();
    }

    public void DrawCover()
    {
        // The overlay is created once, parented at local offset (0.5, 0.5). Later calls only copy
        // the tile's current cover percent.
        if (coverObj == null)
        {
            coverObj = Instantiate(coverCanvasPrefab);
            coverObj.transform.SetParent(transform, true);
            coverObj.transform.localPosition = new Vector3(0.5f, 0.5f, 0);
        }

        coverObj.CoverPercent = tile.CoverPercent;
    }

    public void RemoveCover()
    {
        if (coverObj != null)
        {
            Destroy(coverObj.gameObject);
            coverObj = null;
        }
    }

    public void DrawTask(TaskBase task)
    {
        // Destroys any existing indicator first, so a tile shows at most one task indicator.
        RemoveTask();
        taskObj = TaskIndicatorScript.Create(this, task);
    }

    public void RemoveTask()
    {
        if (taskObj != null)
        {
            Destroy(taskObj.gameObject);
        }
    }

    public bool Clicked(bool previouslyHandled)
    {
        // If an earlier handler already took the click, this does nothing and returns false.
        // Otherwise it selects the tile and returns true to mark the click as handled.
        if (previouslyHandled)
        {
            return false;
        }

        GameManager.Instance.SelectionManager.SelectTile(Tile);
        return true;
    }

    public bool RightClicked(bool previouslyHandled)
    {
        if (previouslyHandled)
        {
            return false;
        }

        GameManager.Instance.TileRightClicked(Tile);
        return true;
    }

    public void DisplayDistance(float distance)
    {
        // Shows two decimals, so 3.14159 becomes "3.14". It turns the label on even when
        // SHOW_POSITIONS hid it in Awake.
        positionText.text = distance.ToString("0.00");
        positionText.gameObject.SetActive(true);
    }

    public void SetSelected(bool selected)
    {
        this.selected = selected;
        SetHighlight(selected);
    }

    private void Initialize(RegionTile tile)
    {
        this.tile = tile;
        // World tiles use fogMaskMaterial and fog-of-war region tiles use the inverted material.
        // Either way the mask gets a random sandstorm sprite.
        if (tile.Region.IsFogOfWar || tile.IsWorld)
        {
            fogMaskObject.gameObject.SetActive(true);
            fogMaskObject.sharedMaterial = tile.IsWorld ? GameManager.Instance.fogMaskMaterial : GameManager.Instance.fogMaskMaterialInverted;
            fogMaskObject.sortingOrder = ZPositions.FogMask;
            var spriteIndex = UnityEngine.Random.Range(0, ConfigUtils.SandstormSprites.Length);
            fogMaskObject.sprite = GameManager.Instance.SpriteManager.GetSprite(ConfigUtils.SandstormSprites[spriteIndex]);
        }

        gameObject.name = string.Format("Tile ({0},{1})", tile.position.x, tile.position.y);

        Vector3 visPosition = RegionMapScript.ToWorldPosition(tile.position.x, tile.position.y);
        transform.localPosition = visPosition;
        // SetPosition rewrites the world position just set, keeping x and y and setting z from y.
        SetPosition(transform, transform.position);

        positionText.text = tile.position.ToString();
        // The first draw happens before the event subscriptions below, so later model changes
        // trigger redraws only through Redraw and SetVisibility.
        SetVisibility();
        RenderContents();
        SetDisplay();

        tile.onDisplayChange += Redraw;
        tile.onVisibilityChange += SetVisibility;

        // The tile border is created only when SHOW_GRID is on, and at most once per tile.
        if (GameManager.SHOW_GRID && grid == null)
        {
            grid = new GameObject("Grid").AddComponent<SpriteRenderer>();

            grid.sprite = GameManager.Instance.SpriteManager.GetSprite("tileborder");
            grid.transform.SetParent(transform, false);
            grid.sortingOrder = ZPositions.Grid;
        }
    }

    private void SetVisibility()
    {
        // Tiles never seen lose their collider, so they get no clicks or mouse hover.
        myCollider.enabled = tile.VisibleOrSeen;
        if (tile.IsWorld)
        {
            if (tile.Visible)
            {
                fogMaskObject.gameObject.SetActive(false);
            }
            else
            {
                fogMaskObject.gameObject.SetActive(true);
            }
        }
        else if (tile.Region.IsFogOfWar)
        {
            // In fog-of-war regions the mask's alpha is 1 - DarkenAmount, so 0.25 gives 0.75. At 1
            // or more the mask is hidden. Tiles that are neither world tiles nor in such a region
            // leave the mask as it is.
            if (tile.DarkenAmount < 1)
            {
                fogMaskObject.gameObject.SetActive(true);
                float alpha = tile.DarkenAmount;
                if (tile.IsWorld)
                {
                    alpha = 1;
                }
                fogMaskObject.color = new Color(fogMaskObject.color.r, fogMaskObject.color.g, fogMaskObject.color.b, (1 - alpha));
            }
            else
            {
                fogMaskObject.gameObject.SetActive(false);
            }
        }

        SetupMinimap();
    }

    private void SetDisplay()
    {
        // Returning here also skips the terrain layers, the fog overlay and the decorations below.
        if (!Tile.shouldRenderBg)
        {
            terrainMaskSprite.gameObject.SetActive(false);
            return;
        }

        terrainMaskSprite.gameObject.SetActive(true);

        // Each terrain type owns a band of TileBackgroundLayers sorting slots, offset by its
        // SortingOrder. Masks, clear masks and display sprites take fixed indices inside that
        // band.
        terrainMaskSprite.sortingOrder = ZPositions.TileBackground + (tile.TerrainType.SortingOrder * ZPositions.TileBackgroundLayers) + ZPositions.TileBackgroundMaskIndex;
        terrainMaskSprite.sharedMaterial = GameManager.Instance.fogMaskMaterial;
        var spriteIndex = UnityEngine.Random.Range(0, ConfigUtils.SandstormSprites.Length);
        terrainMaskSprite.sprite = GameManager.Instance.SpriteManager.GetSprite(ConfigUtils.SandstormSprites[spriteIndex]);
        var allTypes = TerrainType.AllTypes;
        // Loops over every terrain type, not only this tile's. A terrain sprite covers scaleH by
        // scaleV tiles, so only tiles whose coordinates are multiples of those sizes create it.
        // For example, a 512x256 px texture at 64 ppu is 8x4 tiles: tile (16,4) draws it and
        // (17,4) does not.
        foreach (var type in allTypes)
        {
            var t = EntityTypeGetter<TerrainType>.GetEntityType(type);
            var sprite = GameManager.Instance.SpriteManager.GetSprite(t.Sprite);
            int scaleH = Mathf.RoundToInt(sprite.texture.width / sprite.pixelsPerUnit);
            int scaleV = Mathf.RoundToInt(sprite.texture.height / sprite.pixelsPerUnit);

            if (tile.position.x % scaleH == 0 && tile.position.y % scaleV == 0)
            {
                var mask = new GameObject(string.Format("Clear {0} ({1},{2})", tile.TerrainType.Id, tile.position.x, tile.position.y)).AddComponent<SpriteRenderer>();
                // The clear mask uses the clear material with a fully transparent color. The
                // display sprite below uses the fog material at a higher index in the same band.
                mask.sharedMaterial = GameManager.Instance.fogMaskClearMaterial;
                mask.sprite = sprite;
                mask.color = new Color(0, 0, 0, 0);
                mask.sortingOrder = ZPositions.TileBackground + (t.SortingOrder * ZPositions.TileBackgroundLayers) + ZPositions.TileBackgroundClearMaskIndex;
                mask.transform.SetParent(transform);
                mask.transform.localPosition = Vector3.zero;
                mask.transform.localScale = Vector3.one;

                var tS = new GameObject(string.Format("Terrain {0} ({1},{2})", tile.TerrainType.Id, tile.position.x, tile.position.y)).AddComponent<SpriteRenderer>();
                tS.sharedMaterial = GameManager.Instance.fogMaterial;
                tS.sprite = sprite;
                tS.sortingOrder = ZPositions.TileBackground + (t.SortingOrder * ZPositions.TileBackgroundLayers) + ZPositions.TileBackgroundDisplayIndex;
                tS.transform.SetParent(transform);
                tS.transform.localPosition = Vector3.zero;
                tS.transform.localScale = Vector3.one;
            }
        }

        // A generated fog overlay is drawn only when the region has no map sprite name. It uses
        // the same tiling rule, with the "fogofwar" sprite.
        if (tile.Region.IsFogOfWar && string.IsNullOrEmpty(tile.Region.MapSpriteName))
        {
            var sprite = GameManager.Instance.SpriteManager.GetSprite("fogofwar");
            int scaleH = Mathf.RoundToInt(sprite.texture.width / sprite.pixelsPerUnit);
            int scaleV = Mathf.RoundToInt(sprite.texture.height / sprite.pixelsPerUnit);

            if (tile.position.x % scaleH == 0 && tile.position.y % scaleV == 0)
            {
                var mask = new GameObject("FogClearMask").AddComponent<SpriteRenderer>();
                mask.sharedMaterial = GameManager.Instance.fogMaskClearMaterial;
                mask.transform.SetParent(transform);
                mask.transform.localPosition = Vector3.zero;
                mask.sprite = sprite;
                mask.sortingOrder = ZPositions.FogMaskClear;

                var fog = new GameObject("FogSprite").AddComponent<SpriteRenderer>();
                fog.sharedMaterial = GameManager.Instance.fogMaterial;
                fog.transform.SetParent(transform);
                fog.transform.localPosition = Vector3.zero;
                fog.sprite = sprite;
                fog.sortingOrder = ZPositions.Fog;
            }
        }

        if (decorationsParent != null)
        {
            // Any earlier decorations are removed before new ones are built.
            Destroy(decorationsParent.gameObject);
        }

        if (!tile.HasDecorations)
        {
            return;
        }

        decorationsParent = new GameObject("Decorations").transform;
        // Parenting under terrainMaskSprite makes the decorations hide along with the terrain
        // mask.
        decorationsParent.SetParent(terrainMaskSprite.transform, false);

        for (int i = 0; i < tile.DecorationPositions.Length; i++)
        {
            var deco = new GameObject("Tile Deco").AddComponent<SpriteRenderer>();
            // Decorations on DecoObscure terrain take TileContentMin, the same order obscuring
            // objects use.
            deco.sortingOrder = tile.TerrainType.DecoObscure ? ZPositions.TileContentMin : ZPositions.TileDecoration;
            string decoName = tile.DecorationSprites[i];
            deco.sprite = GameManager.Instance.SpriteManager.GetSprite(decoName, true);

            // For multi-site decos
            if (deco.sprite == null)
            {
                deco.sprite = GameManager.Instance.SpriteManager.GetSprite(decoName + "_0");
            }

            deco.transform.SetParent(decorationsParent);
            deco.transform.localPosition = new Vector3(tile.DecorationPositions[i].x, tile.DecorationPositions[i].y, 0);
            // Keeps the decoration's world x and y and sets its z from y.
            SetPosition(deco.transform, deco.transform.position);
        }
    }

    private void RenderContents()
    {
        SetupMinimap();

        // Priority order is building, then world object, then region object, then resource. Each
        // counts only if ShouldRenderAt accepts this tile. The resource branch passes the null and
        // render checks to SetObjectSprite, which clears the sprite when they fail.
        if (tile.Building != null && tile.Building.ShouldRenderAt(tile.position))
        {
            SetObjectSprite(contentsSprite, tile.Building, ZPositions.TileFloorContent);
        }
        else if (tile.WorldObject != null && tile.WorldObject.ShouldRenderAt(tile.position))
        {
            SetObjectSprite(contentsSprite, tile.WorldObject, ZPositions.TileNonObscuringContent);
        }
        else if (tile.RegionObject != null && tile.RegionObject.ShouldRenderAt(tile.position))
        {
            SetObjectSprite(contentsSprite, tile.RegionObject, ZPositions.TileNonObscuringContent);
        }
        else
        {
            SetObjectSprite(contentsSprite, tile.Resource, ZPositions.TileResource);
        }

        // Decorations are removed once the tile holds any object. Nothing here rebuilds them.
        if (tile.Objects.Count > 0 && decorationsParent != null)
        {
            Destroy(decorationsParent.gameObject);
        }

        RenderBlood();
    }

    private void SetupMinimap()
    {
        string spriteColor = GetMinimapColor();
        CreateMinimapColor(spriteColor);

        string spriteName = GetMinimapSprite();
        CreateMinimapSprite(spriteName);
    }

    private void SetObjectSprite(SpriteRenderer renderer, RegionObject obj, int nonObscuringOrder)
    {
        if (obj == null || !obj.ShouldRenderAt(tile.position))
        {
            renderer.sprite = null;
            return;
        }

        var sprites = GameManager.Instance.SpriteManager.GetSprites(obj.Sprite);

        if (sprites.Length == 0)
        {
            renderer.sprite = null;
            return;
        }

        // If the current sprite is already one of the object's variants, the method returns at
        // once. The random pick stays stable across redraws, but the position, tint and extra
        // sprites below are not refreshed either.
        if (sprites.Contains(renderer.sprite))
        {
            return;
        }

        renderer.sprite = sprites.GetRandomElement();
        renderer.sortingOrder = obj.Type.IsObscuring ? ZPositions.TileContentMin : nonObscuringOrder;
        renderer.gameObject.name = obj.Name;

        // The sprite is placed at the parent tile's position plus the object's offset, with z
        // derived from the resulting y.
        SetPosition(renderer.transform, (Vector2)renderer.transform.parent.position + obj.Offset);

        // A rotated object turns 90 degrees about z and is then shifted right by its type's
        // Height; a Height of 2 moves it 2 units.
        renderer.transform.localEulerAngles = new Vector3(0, 0, obj.Rotation ? 90 : 0);

        // Realign when rotated
        renderer.transform.position = new Vector3(renderer.transform.position.x + (obj.Rotation ? obj.Type.Height : 0), renderer.transform.position.y, renderer.transform.position.z);

        // The color is reset to white when there is no tint, so a tint left by an earlier object
        // does not carry over.
        if (obj.Tint != null)
        {
            renderer.color = (Color)obj.Tint;
        }
        else
        {
            renderer.color = Color.white;
        }

        // Remove unwanted instances
        foreach (var currentSprite in extraSpriteInstances.Keys.ToList())
        {
            if (!obj.Type.ExtraSprites.Contains(currentSprite))
            {
                Destroy(extraSpriteInstances[currentSprite]);
                extraSpriteInstances.Remove(currentSprite);
            }
        }

        // Add sprite instances
        foreach (var sprite in obj.Type.ExtraSprites)
        {
            if (!extraSpriteInstances.ContainsKey(sprite))
            {
                // Only sprites that are not already present are created, so existing instances are
                // reused across objects that share them.
                extraSpriteInstances[sprite] = CreateExtraSprite(renderer.transform, sprite, obj, nonObscuringOrder);
            }
        }
    }

    /// <summary>
    /// The position is a fraction of the object's size. For a 2x3 object, Position (0.5, 1) gives
    /// local (1, 3), with z taken from RelativeZPosition. It is parented to the contents renderer,
    /// so it moves and rotates with it.
    /// </summary>
    private GameObject CreateExtraSprite(Transform parentTransform, ExtraSprite extraSprite, RegionObject obj, int nonObscuringOrder)
    {
        var extraSpriteRenderer = new GameObject(extraSprite.Sprite).AddComponent<SpriteRenderer>();
        extraSpriteRenderer.sortingOrder = extraSprite.IsObscuring ? ZPositions.TileContentMin : nonObscuringOrder;
        extraSpriteRenderer.sprite = GameManager.Instance.SpriteManager.GetSprite(extraSprite.Sprite);
        extraSpriteRenderer.transform.SetParent(parentTransform);
        extraSpriteRenderer.transform.localScale = Vector3.one;
        extraSpriteRenderer.transform.localPosition = new Vector3(extraSprite.Position.x * obj.Type.Width,
                                                                  extraSprite.Position.y * obj.Type.Height,
                                                                  extraSprite.RelativeZPosition);

        return extraSpriteRenderer.gameObject;
    }

    private void RenderBlood()
    {
        if (bloodPuddle != null)
        {
            return;
        }

        if (Tile.BloodPuddle != null)
        {
            // The puddle gets BloodDestroyed as its callback and is parented to this tile.
            bloodPuddle = BloodPuddleScript.Create(Tile.BloodPuddle, BloodDestroyed);
            bloodPuddle.transform.SetParent(transform);
        }
    }

    private void BloodDestroyed()
    {
        // The model's puddle is cleared before the reference is dropped, so the next RenderBlood
        // does not create it again.
        Tile.ClearBloodPuddle();
        Destroy(bloodPuddle.gameObject);
        bloodPuddle = null;
    }

    private void SetPosition(Transform t, Vector2 position)
    {
        t.position = new Vector3(position.x, position.y, position.y * YToZRatio);
    }

    private void CreateMinimapSprite(string spriteName)
    {
        // An empty name removes the icon, and the same name as the shown sprite keeps it
        // unchanged.
        if (string.IsNullOrEmpty(spriteName))
        {
            DestroyMinimapSprite();
            return;
        }

        if (minimapIconSprite != null && spriteName == minimapIconSprite.sprite.name)
        {
            return;
        }

        if (minimapIconSprite == null)
        {
            minimapIconSprite = Instantiate(minimapIconPrefab);
            minimapIconSprite.transform.SetParent(transform, true);
            minimapIconSprite.transform.localScale = Vector3.one;
            minimapIconSprite.sortingOrder = ZPositions.TileContentMin;
        }

        minimapIconSprite.sprite = GameManager.Instance.SpriteManager.GetSprite(spriteName);
        // The icon is offset by half its texture size in units; 64x32 px at 32 ppu gives (1, 0.5).
        minimapIconSprite.transform.localPosition = new Vector2(((minimapIconSprite.sprite.texture.width) / 2f) / minimapIconSprite.sprite.pixelsPerUnit,
                                                               ((minimapIconSprite.sprite.texture.height) / 2f) / minimapIconSprite.sprite.pixelsPerUnit);
        minimapIconSprite.gameObject.name = spriteName;
    }

    private string GetMinimapSprite()
    {
        // Order is building, region object, resource; a world object is not consulted for the
        // icon.
        if (tile.Building != null && tile.Building.ShouldRenderAt(tile.position) && tile.Building.Type.MinimapSprite != null)
        {
            return tile.Building.Type.MinimapSprite;
        }

        if (tile.RegionObject != null && tile.RegionObject.ShouldRenderAt(tile.position) && tile.RegionObject.Type.MinimapSprite != null)
        {
            return tile.RegionObject.Type.MinimapSprite;
        }

        if (tile.Resource != null && tile.Resource.ShouldRenderAt(tile.position) && tile.Resource.Type.MinimapSprite != null)
        {
            return tile.Resource.Type.MinimapSprite;
        }

        return null;
    }

    private void DestroyMinimapSprite()
    {
        if (minimapIconSprite != null)
        {
            Destroy(minimapIconSprite.gameObject);
            minimapIconSprite = null;
        }
    }

    private void CreateMinimapColor(string color)
    {
        // An empty color removes the color sprite. Otherwise it is created once at the tile origin
        // and recolored from the parsed string.
        if (string.IsNullOrEmpty(color)) {
            DestroyMinimapColor();
            return;
        }

        if (minimapColorSprite == null) {
            minimapColorSprite = Instantiate(minimapColorPrefab);
            minimapColorSprite.gameObject.name = "MinimapColor";
            minimapColorSprite.transform.SetParent(transform, true);
            minimapColorSprite.transform.localPosition = Vector2.zero;
            minimapColorSprite.transform.localScale = Vector3.one;
            minimapColorSprite.sortingOrder = ZPositions.TileBackground;
        }

        minimapColorSprite.color = ConfigUtils.ParseColor(color);
    }

    private void DestroyMinimapColor() {
        if (minimapColorSprite != null)
        {
            Destroy(minimapColorSprite.gameObject);
            minimapColorSprite = null;
        }
    }

    private string GetMinimapColor()
    {
        // Never-seen tiles show the configured unexplored color. Otherwise the building's color
        // wins, then the region object's, then the terrain's.
        if (!tile.VisibleOrSeen)
        {
            return MinimapDarkColor;
        }

        if (tile.Building != null && tile.Building.MinimapColor != null)
        {
            return tile.Building.MinimapColor;
        }

        if (tile.RegionObject != null && tile.RegionObject.MinimapColor != null)
        {
            return tile.RegionObject.MinimapColor;
        }

        return tile.TerrainType.MinimapColor;
    }

    // Only show color if any tile is set/discovered
    private string GetObjectColor(RegionObject obj)
    {
        // Returns null when the color is empty. Otherwise it returns the color as soon as any of
        // the object's tiles is visible or seen, and null if none is.
        if (string.IsNullOrEmpty(obj.MinimapColor)) {
            return null;
        }

        foreach (var objTile in obj.Tiles)
        {
            if (objTile.VisibleOrSeen) {
                return obj.MinimapColor;
            }
        }

        return null;
    }

    private void SetHighlight(bool isOn)
    {
        if (isOn)
        {
            // Already highlighting, so nothing is created twice.
            if (highlightSprite != null)
            {
                return;
            }

            RectangulareRegionObject rectObj = null;

            // The first RectangulareRegionObject among the region object, building and resource is
            // outlined. If none of them is rectangular, nothing is shown.
            if (tile.RegionObject is RectangulareRegionObject)
            {
                rectObj = tile.RegionObject as RectangulareRegionObject;
            }
            else if (tile.Building is RectangulareRegionObject)
            {
                rectObj = tile.Building as RectangulareRegionObject;
            }
            else if (tile.Resource is RectangulareRegionObject)
            {
                rectObj = tile.Resource as RectangulareRegionObject;
            }

            if (rectObj != null)
            {
                highlightSprite = new GameObject("Highlight").AddComponent<SpriteRenderer>();
                highlightSprite.transform.SetParent(transform, true);
                highlightSprite.transform.localScale = Vector3.one;
                // The highlight copies the object's sprite, placed at its bottom-left tile plus
                // its offset, and is tinted with the configured area-select color through the
                // highlight material.
                highlightSprite.transform.position = RegionMapScript.ToWorldPosition(rectObj.BottomLeft) + new Vector3(rectObj.Offset.x, rectObj.Offset.y, 0);
                highlightSprite.sprite = GameManager.Instance.SpriteManager.GetSprite(rectObj.Sprite);
                highlightSprite.color = ConfigUtils.ParseColor(ConfigUtils.DisplayMetadata.GetValue("displaymetadata.color.areaselectobjecthighlight"));
                highlightSprite.sharedMaterial = GameManager.Instance.spriteHighlightMaterial;
                highlightSprite.sortingOrder = ZPositions.DarkenDisplay;

                highlightedObj = rectObj;
                // The subscription is added only while a highlight exists and is removed when that
                // highlight is destroyed, so the handler is registered at most once.
                RegionObjectManager.regionObjectRemoved += RegionObjectDestroyed;
            }
        }
        else if (!selected && highlightSprite != null)
        {
            Destroy(highlightSprite.gameObject);
            highlightSprite = null;
            highlightedObj = null;
            RegionObjectManager.regionObjectRemoved -= RegionObjectDestroyed;
        }
    }

    private void RegionObjectDestroyed(Region region, RegionObject obj)
    {
        // Removal of the outlined object clears the selection and drops the highlight; removals of
        // any other object are ignored.
        if (obj == highlightedObj)
        {
            selected = false;
            SetHighlight(false);
        }
    }
}
