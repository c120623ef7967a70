/// <summary>
/// Keeps the chosen IL category, starting at ANY. Each request steps to the next tag and then
/// notifies the splits manager.
/// </summary>
class ILCategorySelector : SingletonMonoBehaviour<ILCategorySelector>
{
    public CATEGORY_TAG category = CATEGORY_TAG.ANY;

    // the category button on the overworld
    public void RequestCategoryChange()
    {
        category = ILCategory.GetNextCategoryTag(category);
        SingletonMonoBehaviour<ILSplitsManager>.Instance.OnRequestCategoryChange();
    }
}
