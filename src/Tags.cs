/// <summary>
/// Tags naming the IL categories and the score kinds.
/// </summary>
public enum CATEGORY_TAG
{
    ANY,
    NO_BOOST,
    MAX_SIZE,
    MAX_OBJECTS,
    MIN_OBJECT_TYPES
}

public enum SCORE_TAG
{
    TIME,
    SIZE,
    MIN_COUNT,
    MAX_COUNT
}
