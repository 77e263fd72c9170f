/*
 * Shows one command as a button slab with its sprite and shortcut label, registering the shortcut
 * with the input manager on Initialize and unregistering it on destroy. A shortcut press runs the
 * click action only while the button is interactable. Ability commands show their costs through
 * the panel manager on hover instead of the base hover text.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CommandButtonScript : SlabBase, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text shortcutLabel;
    [SerializeField]
    private Image backgroundImage;

    private Button button;
    private CommandButton command;

    /// <summary>
    /// Enabled is backed by the child Button's interactable flag; setting it also recolours the
    /// image to the button's normal or disabled colour through Refresh.
    /// </summary>
    public override bool Enabled
    {
        get
        {
            return button.interactable;
        }
        set
        {
            button.interactable = value;
            Refresh();
        }
    }

    protected override string HoverText
    {
        get
        {
            return command.HoverLabel;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        button = GetComponentInChildren<Button>();
    }

    protected override void OnDestroy()
    {
        // command is assigned only after Initialize accepts the content, and the shortcut is
        // registered right after, so unregistering happens only for a registered shortcut.
        if (command != null)
        {
            GameManager.Instance.InputManager.UnregisterKeyPressed(command.Shortcut, ShortcutPressed);
        }
        base.OnDestroy();
    }

    protected void Update()
    {

    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clearing costs on disable removes any cost display left by an ability hover when the
        // button goes away without a pointer exit.
        GameManager.Instance.PanelManager.ClearCosts();
    }

    public override void Refresh()
    {
        image.color = Enabled ? button.colors.normalColor : button.colors.disabledColor;
    }

    public override void Initialize(object obj, UnityActions actions, params object[] properties)
    {
        base.Initialize(obj, actions, properties);
        // Content of the wrong type is logged and leaves command unset, so no sprite, label or
        // shortcut is set up.
        if (!(obj is CommandButton)) {
            Debug.LogError("command is not CommandButton, but " + obj.GetType().ToString());
            return;
        }
        command = obj as CommandButton;
        image.sprite = GameManager.Instance.SpriteManager.GetSprite(command.SpriteName);
        shortcutLabel.text = KeyBindingUtils.GetKeyDisplayStr(command.Shortcut);
        GameManager.Instance.InputManager.RegisterKeyPressed(command.Shortcut, ShortcutPressed);
    }

    public void SetBgRotation(Vector3 rotation, Vector3 position)
    {
        backgroundImage.transform.eulerAngles = rotation;
        backgroundImage.transform.localPosition = position;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Delegate showing of abilities to panel manager (we want cost indicators too)
        if (command is AbilityCommandButton)
        {
            var ct = (command as AbilityCommandButton).Ability;
            var hoverText = ct.FullDescription;
            GameManager.Instance.PanelManager.DisplayCosts(ct.Costs, ct.Name, hoverText).HideRightClickText();
        }
        else
        {
            base.OnPointerEnter(eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (command is AbilityCommandButton)
        {
            GameManager.Instance.PanelManager.ClearCosts();
        }
        else
        {
            base.OnPointerExit(eventData);
        }
    }

    private void ShortcutPressed()
    {
        // Shortcut presses do not go through the Button, so the interactable check is repeated
        // here.
        if (actions.onClick != null && Enabled)
        {
            actions.onClick();
        }
    }
}
