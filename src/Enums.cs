// The game's global enums. The tutorial steps are saved as ints and advanced by adding 1, so each
// track's values are consecutive, Step1 first and Complete last.

public enum LevelMode
{
    ScoreAttack,
    TimeTrial,
    Hangman,
    TileBlast,
    WordLength,
    BuddyTiles,
    Infinite,
    None,
    NONE = None
}

public enum TileType
{
    Normal,
    DoubleWord,
    TripleWord,
    Bomb,
    Fire,
    Ice,
    Streak,
    Lightning
}

public enum PowerType
{
    StartOfGame,
    FinalHint,
    HammerPower,
    TopicWords,
    SmallBombs,
    ExtraMoves
}

public enum PowerUpType
{
    Hint,
    Shuffle,
    Swap
}

public enum PowerUpPackSize
{
    Small,
    Medium,
    Large,
    One
}

public enum GridSize
{
    FourByFour,
    FiveByFive,
    SixBySix,
    SevenBySeven,
    EightByEight
}

public enum LetterState
{
    NotUsed,
    Using,
    Used,
    Complete
}

public enum TutorialLoginScreen { Step1, Complete }
public enum TutorialHints { Step1, Complete }
public enum TutorialSwaps { Step1, Complete }
public enum TutorialShuffles { Step1, Complete }
public enum TutorialScoreAttack { Step1, Complete }
public enum TutorialHangman { Step1, Complete }
public enum TutorialTimeTrial { Step1, Complete }
public enum TutorialBuddyTiles { Step1, Complete }
public enum TutorialFirstLevel { Step1, Step2, Step3, Step4, Step5, Step6, Step7, Complete }
public enum TutorialWordLength { Step1, Step2, Step3, Step4, Step5, Complete }
public enum TutorialActivePower { Step1, Step2, Step3, Step4, Complete }
/// <summary>
/// Step6 sits between the definition and the word list (InGameScreen advances twice after Step5).
/// </summary>
public enum TutorialTopicWords { Step1, Step2, Step3, Step4, Step5, Step6, Complete }
/// <summary>
/// Step5 sits between the two advances around the wardrobe tutorial modal.
/// </summary>
public enum TutorialCharacterPowers { Step1, Step2, Step3, Step4, Step4a, Step5, Complete }
