using System.Reflection;

public abstract class GameStateBase : UnityEngine.MonoBehaviour
{
    #region public functions

    // Returns the eGameStateType of this game state
    public eGameStateType GetGameStateType()
    {
        // Use reflection to get attributes of this class
        GameStateTypeAttribute[] attributes = this.GetType().GetCustomAttributes(typeof(GameStateTypeAttribute), false) as GameStateTypeAttribute[];

        // If we got some attributes, return the game type of the first one
        if (attributes.Length > 0)
        {
            // Only the first matching attribute counts. Inherited attributes are ignored because
            // the inherit flag is false.
            return attributes[0].gameStateType;
        }

        // Otherwise return a None
        return eGameStateType.None;
    }

	// Called when this game state is re-established as the focus after it no longer was the focus
	public virtual void OnFocusStart() {}
	
	// Called every frame while this game state is the focus
	public virtual void OnFocusUpdate() {}
	
	// Called when this game state is no longer the focus state
	public virtual void OnFocusEnd() {}

	// Called when this game state becomes active
	public virtual void OnActiveStart() {}
	
	// Called every frame while this game state is active
	public virtual void OnActiveUpdate() {}
	
	// Called when to game state becomes inactive
	public virtual void OnActiveEnd() {}
    #endregion

    #region protected functions
    protected UIPanel[] GetScenePanelList()
    {
        UIRoot uiRoot = GameRoot.UIRootMain;
        // Passing true includes inactive panels, so hidden panels can still be found by name.
        UIPanel[] panels = uiRoot.GetComponentsInChildren<UIPanel>(true);
        return panels;
    }

    protected UIPanel GetScenePanelByName(string panelName)
    {
        UIPanel foundPanel = null;

        UIPanel[] panels = GetScenePanelList();

        foreach (UIPanel panel in panels)
        {
            if (panel.name == panelName)
            {
                foundPanel = panel;
                break;
            }
        }

        // The first panel with a matching name wins. The result is null if none matches.
        return foundPanel;
    }
    #endregion
}
