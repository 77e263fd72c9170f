/*
 * Wires the button to toggle the game menu, removing runtime listeners first so the toggle is
 * added only once.
 */
using UnityEngine;

public class GameMenuButtonScript : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Button button;

    private void Awake()
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(ToggleMenu);
    }

    private void ToggleMenu()
    {
        GameManager.Instance.PanelManager.ToggleGameMenu();
    }
}
