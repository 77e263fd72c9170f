using UnityEngine;

/// <summary>
/// Clickable map marker that follows its taskforce's world position.
/// </summary>
public class TaskforceScript : MonoBehaviour, IClickHandler {
	private SpriteRenderer spriteRenderer;

	private Taskforce taskforce;
	private Collider2D myCollider;

    // Awake method. Gets the sprite renderer component and sets its sorting order.
    private void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = ZPositions.TaskForce;
	}

    // Update method. Called for every frame.
    // If taskforce isn't null, the transform follows the taskforce's world position.
	private void Update() {
		if (taskforce != null) {
			// Followed every frame because the taskforce moves independently of this object.
			transform.position = taskforce.WorldPosition;
		}
	}
	
    // Create method. Instantiates the prefab under the map and initializes it.
    public static TaskforceScript Create (Taskforce taskforce, RegionMapScript mapScript) {
        TaskforceScript newTaskforce = Instantiate(prefab) as TaskforceScript;
		newTaskforce.gameObject.name = "Taskforce " + taskforce.Id;

		// Keeps the world position while parented to the map.
		newTaskforce.transform.SetParent(mapScript.transform, true);

        newTaskforce.Initialize(taskforce);

		return newTaskforce;
	}
    
    // Initialize method
    // Stores the taskforce, sets its sprite from the SpriteManager,
    // replaces any existing collider with a new PolygonCollider2D fitting the sprite
    // and moves to the taskforce's world position.
    public void Initialize(Taskforce taskforce) {
        this.taskforce = taskforce;
		
		spriteRenderer.sprite = GameManager.Instance.SpriteManager.GetSprite(taskforce.Sprite);

		// get new collider for Taskforce
		myCollider = GetComponent<Collider2D>();
		if (myCollider != null) {
			// Replaced because a polygon collider fits the sprite it is added with, and the sprite
			// is set just above.
			Destroy(myCollider);
		}
		myCollider = gameObject.AddComponent<PolygonCollider2D>();

		// set to the world position of the Taskforce object
		transform.position = taskforce.WorldPosition;
	}

    // Click handler. Returns false if the click was already handled,
    // otherwise passes the taskforce to the SelectionManager and returns true.
    public bool Clicked(bool previouslyHandled) {
        if (previouslyHandled) {
			// Declines clicks already taken by a handler earlier in the click order.
			return false;
		}
        GameManager.Instance.SelectionManager.TaskforceClicked(taskforce);

        return true;
	}

	public Taskforce Taskforce {
		get {
			return taskforce;
		}
	}

	public int ClickHandleOrder {
		get {
			return ZPositions.ClickOrderCombatant;
		}
	}

    private static TaskforceScript prefab {
        get { return ResourceLoader<TaskforceScript>.GetLoader(StringConstants.PrefabsDir).GetResource("TaskforcePrefab"); }
    }
}
