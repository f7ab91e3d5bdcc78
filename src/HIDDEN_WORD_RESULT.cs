/// <summary>
/// Hit outcomes; NO_HIT is 0, and the rest count up from 1.
/// </summary>
public enum HIDDEN_WORD_RESULT
{
    NO_HIT = 0,
    NORMAL_HIT,
    HEAD_SHOT,
    MULTI_SHOT,
    MULTI_SHOT_DUPLICATE,
}
