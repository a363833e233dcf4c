/// <summary>
/// A null tags array counts as having no tags; otherwise tag is found by a linear equality search.
/// </summary>
public static class TagUtil
{
    public static bool hasTag(ItemTag tag, ItemTag[] tags)
    {
        return tags != null && System.Array.IndexOf(tags, tag) >= 0;
    }
}
