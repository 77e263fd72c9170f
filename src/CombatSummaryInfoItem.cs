/*
 * Holds the image, caption and hover text of one combat summary entry; the background image stays
 * null when the three-argument constructor is used. Id is the constant "0" for every instance.
 */
using UnityEngine;

public class CombatSummaryInfoItem : IIdentifiable
{
    public string imageName;
    public string imageText;
    public string hoverText;
    public string backgroundImageName;

    public CombatSummaryInfoItem(string imageName, string imageText, string hoverText)
    {
        this.imageName = imageName;
        this.imageText = imageText;
        this.hoverText = hoverText;
    }

    public CombatSummaryInfoItem(string imageName, string imageText, string hoverText, string backgroundImageName)
    {
        this.imageName = imageName;
        this.imageText = imageText;
        this.hoverText = hoverText;
        this.backgroundImageName = backgroundImageName;
    }

    public string Id
    {
        get { return "0"; }
    }
}
