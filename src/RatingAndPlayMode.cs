/// <summary>
/// Ratings rise in declared order, so &gt;= compares star counts; PlayMode follows.
/// </summary>
public enum Rating { notCompleted, oneStar, twoStars, threeStars };

public enum PlayMode { classic, levelEditor }
