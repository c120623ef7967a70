/// <summary>
/// Checks one run each physics tick. It disqualifies the run at most once, keeping the game time of
/// the first invalid tick. Completion is recomputed every tick or latched at the first success, as
/// the category decides.
/// </summary>
class RunState
{
    static PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;

    private ILCategory category;

    public bool completed = false;
    public bool dq = false;
    public GameTime dqTime = null;

    public RunState(CATEGORY_TAG category)
    {
        this.category = ILCategory.GetCategoryInstance(category);
    }

    public void AfterPhysicsTick()
    {
        if (!dq && !category.CheckValidity())
        {
            dq = true;
            dqTime = gameplay.CurrentGameTime();
        }

        // some categories are only complete while the goal still holds
        if (category.ReEnforceCompletion())
            completed = category.CheckCompleted();
        else if (!completed)
            completed = category.CheckCompleted();
    }
}
