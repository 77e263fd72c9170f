using System.Linq;

/// <summary>
/// Run-time state of one research (a ResearchType): researched or not, available, affordable. A
/// Research made with a null id is an empty cell of the research grid (IsNull, no Type).
/// </summary>
public class Research : IIdentifiable, IDisplayName
{
    private string researchTypeId;

    public Research(string researchTypeId)
    {
        this.researchTypeId = researchTypeId;
    }

    public string Id
    {
        get { return researchTypeId; }
    }

    public bool IsNull
    {
        get { return researchTypeId == null; }
    }

    public ResearchType Type
    {
        get { return IsNull ? null : EntityTypeGetter<ResearchType>.GetEntityType(researchTypeId); }
    }

    public string DisplayName
    {
        get { return IsNull ? string.Empty : Type.Name; }
    }

    public bool IsResearched
    {
        get { return !IsNull && Type.IsResearched; }
    }

    /// <summary>
    /// The required research is done (or all research is unlocked for debugging).
    /// </summary>
    public bool ResearchAvailable
    {
        get { return !IsNull && (Type.ResearchAvailable || GameManager.UNLOCK_ALL_RESEARCH); }
    }

    public bool CostsAvailable
    {
        get { return !IsNull && Type.CostsAvailable; }
    }

    /// <summary>
    /// Takes the costs from the stock only if all of them are there.
    /// </summary>
    public bool RemoveCosts()
    {
        return GameState.Instance.inventory.RemoveItems(Type.Costs, false);
    }

    /// <summary>
    /// Marks the research done. Its unlocks (buildings, crafts, commands) and effects follow from
    /// researchedTechnologies, whose change event the build, craft and effect code listen to.
    /// </summary>
    public void FinishedResearch()
    {
        if (IsNull || IsResearched)
        {
            return;
        }

        GameState.Instance.researchedTechnologies.Add(new MyString(researchTypeId));
        NotificationCenter.InfoLog(string.Format("{0} researched", Type.Name));
        AnalyticsManager.Instance.LogResearchedTech(researchTypeId);

        if (EntityTypeGetter<ResearchType>.GetAllEntities().All(type => type.IsComingSoon || type.IsResearched))
        {
            GameState.Instance.achievementsManager.SetAchievement(AchievementsManager.AchievementIdAllResearch);
        }
    }
}
