using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Gives new survivors their task group priorities. Needs always come first. The first working
/// group of each new survivor is the one the fewest survivors have first, so a colony spreads over
/// the kinds of work; ties and the remaining groups go by the survivor's skill in the group, then
/// by the config order.
/// </summary>
public class TaskPriorityCalculator
{
	private IEnumerable<Survivor> newSurvivors;
	private IEnumerable<Survivor> existingSurvivors;

	public TaskPriorityCalculator(IEnumerable<Survivor> newSurvivors, IEnumerable<Survivor> existingSurvivors)
	{
		this.newSurvivors = newSurvivors;
		this.existingSurvivors = existingSurvivors;
	}

	public void SetTaskPrioritiesToNewSurvivors()
	{
		List<string> groups = TaskGroupType.AllTypes.Where(x => x != ConfigConstants.TaskGroupNeeds).ToList();

		// How many survivors have each group as their first working group.
		Dictionary<string, int> firstChoices = groups.ToDictionary(x => x, x => 0);
		foreach (Survivor survivor in existingSurvivors)
		{
			string first = GetFirstWorkGroup(survivor);
			if (first != null && firstChoices.ContainsKey(first))
			{
				firstChoices[first]++;
			}
		}

		foreach (Survivor survivor in newSurvivors)
		{
			List<string> bySkill = groups
				.OrderByDescending(x => GetGroupSkillLevel(survivor, x))
				.ThenBy(x => groups.IndexOf(x))
				.ToList();

			List<string> priorities = new List<string>();
			if (TaskGroupType.AllTypes.Contains(ConfigConstants.TaskGroupNeeds))
			{
				priorities.Add(ConfigConstants.TaskGroupNeeds);
			}

			if (bySkill.Count > 0)
			{
				// OrderBy is stable, so among equally chosen groups the skill order decides.
				string first = bySkill.OrderBy(x => firstChoices[x]).First();
				firstChoices[first]++;
				priorities.Add(first);
				priorities.AddRange(bySkill.Where(x => x != first));
			}

			survivor.SetTaskPriorities(priorities);
		}
	}

	private static string GetFirstWorkGroup(Survivor survivor)
	{
		if (survivor.TaskGroupIdsByPriority == null)
		{
			return null;
		}
		return survivor.TaskGroupIdsByPriority.FirstOrDefault(x => x != ConfigConstants.TaskGroupNeeds);
	}

	private static int GetGroupSkillLevel(Survivor survivor, string groupId)
	{
		string skillId = EntityTypeGetter<TaskGroupType>.GetEntityType(groupId).SkillId;
		return string.IsNullOrEmpty(skillId) ? 0 : survivor.Skillset.GetSkillLevel(skillId);
	}
}
