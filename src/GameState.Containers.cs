using System;

public partial class GameState
{
    /// <summary>
    /// Adds one item per configured type of T, in the types' listed order, made by create from the
    /// type id; a filter, when given, keeps only the types it accepts.
    /// </summary>
    private void FillContainer<I, T>(MyContainer<I> container, Func<string, I> create, Func<T, bool> filter)
        where I : IIdentifiable
        where T : TypeBase, IIdentifiable, new()
    {
        foreach (T type in EntityTypeGetter<T>.GetAllEntities())
        {
            if (filter == null || filter(type))
            {
                container.Add(create(type.Id));
            }
        }
    }
}
