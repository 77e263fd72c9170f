/*
 * Identifiable record of one status icon for a combat unit: an id, an image name and a callback
 * that builds hover text when asked.
 */
using System;

public class CombatUnitStatusDisplay : IIdentifiable {
    public string Id { get; private set; }
    
    public string statusImage;
    public Func<string> getHover;
    
    public CombatUnitStatusDisplay(string id, string statusImage, Func<string> getHover) {
        this.Id = id;
        this.statusImage = statusImage;
        this.getHover = getHover;
    }
}
