/// <summary>
/// The one instance of each manager, made on first use: the quiz (cards, progress), the package
/// pool, the save games, upgrades, skills and leaderboards. Game.Init runs Quiz.Init before
/// Packages.InitPackagePool.
/// </summary>
public static class MasterManager
{
    private static Model.Quiz.QuizManager _quiz;
    private static Model.Quiz.QuizPackagePool _packages;
    private static global::GameData.GameDataManager _gameData;
    private static Model.RPG.Characters.Upgrades.UpgradeManager _upgrades;
    private static Model.RPG.Characters.Skills.SkillManager _skills;
    private static Model.Quiz.QuizLeaderboardManager _leaderboard;

    public static Model.Quiz.QuizManager Quiz
    {
        get { return _quiz ?? (_quiz = new Model.Quiz.QuizManager()); }
    }

    public static Model.Quiz.QuizPackagePool Packages
    {
        get { return _packages ?? (_packages = new Model.Quiz.QuizPackagePool()); }
    }

    public static global::GameData.GameDataManager GameData
    {
        get { return _gameData ?? (_gameData = new global::GameData.GameDataManager()); }
    }

    public static Model.RPG.Characters.Upgrades.UpgradeManager Upgrades
    {
        get { return _upgrades ?? (_upgrades = new Model.RPG.Characters.Upgrades.UpgradeManager()); }
    }

    public static Model.RPG.Characters.Skills.SkillManager Skills
    {
        get { return _skills ?? (_skills = new Model.RPG.Characters.Skills.SkillManager()); }
    }

    public static Model.Quiz.QuizLeaderboardManager Leaderboard
    {
        get { return _leaderboard ?? (_leaderboard = new Model.Quiz.QuizLeaderboardManager()); }
    }
}
