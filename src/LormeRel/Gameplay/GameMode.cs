namespace LormeRel.Gameplay
{
    /// <summary>
    /// The kinds of round; the values are saved as ints, so the order must stay.
    /// </summary>
    public enum GameMode
    {
        Classic,
        Battle,
        Solo
    }
}
