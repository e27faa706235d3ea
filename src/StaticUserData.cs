/// <summary>
/// Points of the player: score is this round's, total_score the saved sum of all rounds.
/// </summary>
public static class StaticUserData {
    public static int score;
    public static int total_score;
}
