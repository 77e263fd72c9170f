/*
 * Shows up to two help pages side by side in a window panel, each built from the page prefab into
 * its own holder. While the panel is enabled, the Back key returns to the help index. The list
 * overload shows the pages without a back button. The HelpType overload also shows a back button
 * wired to the help index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HelpPanelScript : WindowPanelBaseScript 
{
    [SerializeField]
    private HelpPageScript pagePrefab;

    [SerializeField]
    private RectTransform[] pageHolders;

    [SerializeField]
    private Button backButton;

    private HelpPageScript[] pages = new HelpPageScript[2];

    protected override void OnEnable()
    {
        base.OnEnable();

        // Registering here and unregistering in OnDisable means the key handler exists only while
        // the panel is enabled.
        GameManager.Instance.InputManager.RegisterKeyPressed(KeyId.Back, GameManager.Instance.PanelManager.DisplayHelpIndex);
    }
    protected override void OnDisable()
    {
        base.OnDisable();

        GameManager.Instance.InputManager.UnregisterKeyPressed(KeyId.Back, GameManager.Instance.PanelManager.DisplayHelpIndex);
    }

    public void Initialize(string title, List<HelpPage> helpPages)
    {
        Initialize(title);
        
        // More than two pages is only logged; the loop below skips the extra pages.
        if (helpPages.Count > 2)
            Debug.LogError("Error - no support for more than 2 pages.");
        
        
        // Existing pages are destroyed first, so repeated Initialize calls do not stack pages on
        // top of each other.
        for (int i = 0; i < 2; i++)
        {
            if (pages[i] != null)
            {
                Destroy(pages[i].gameObject);
            }
        }

        for (int i = 0; i < 2 && i < helpPages.Count; i++)
        {
            var pageData = helpPages[i];
            HelpPageScript page = (HelpPageScript)Instantiate(pagePrefab);
            page.transform.SetParent(pageHolders[i]);
            page.transform.localScale = Vector3.one;
            page.Initialize(pageData);
            page.gameObject.SetActive(true);
            pages[i] = page;
        }

        // The back button is hidden here. The HelpType overload shows it again after this call
        // returns, so the order of those calls matters.
        backButton.gameObject.SetActive(false); 
        
    }

    public void Initialize(HelpType help)
    {
        Initialize(help.Title, help.HelpPages);
        backButton.gameObject.SetActive(true);
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(GameManager.Instance.PanelManager.DisplayHelpIndex);
    }
}
