/// <summary>
/// A split is reached when its condition holds; SizeSplit's holds once the current diameter is at
/// least its size in cm, and its id is that size as text.
/// </summary>
abstract class SplitCondition
{
    protected static PModGameplay gameplay = SingletonMonoBehaviour<PModGameplay>.Instance;

    public string id;

    public abstract bool ConditionMet();
}

class SizeSplit : SplitCondition
{
    int size; // cm

    public SizeSplit(int size)
    {
        this.size = size;
        id = size.ToString();
    }

    public override bool ConditionMet()
    {
        return gameplay.CurrentDiameter() >= size;
    }
}
