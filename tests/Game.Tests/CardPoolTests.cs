using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Model.Quiz;
using Model.Quiz.QuizSelection;
using Tools.IO;
using Xunit;

namespace Game.Tests
{
    public class CardPoolTests
    {
        private static LeitnerQuizcardPool PoolWith(int cards)
        {
            var pool = new LeitnerQuizcardPool();
            for (int i = 0; i < cards; i++)
                Assert.NotNull(pool.AddCardToPool(cards));
            return pool;
        }

        [Fact]
        public void RightAnswerPromotesAndWrongAnswerDropsToTheFirstBox()
        {
            var pool = PoolWith(3);
            var card = new QuizcardId(1);
            Assert.True(pool.IsUntested(card));
            Assert.Equal(3, pool.GetNumCardsAtProficiency(0));

            pool.UpdateStats(card, true);
            Assert.Equal(1, pool.GetNumCardsAtProficiency(1));
            pool.UpdateStats(card, true);
            Assert.Equal(1, pool.GetNumCardsAtProficiency(2));
            Assert.False(pool.IsUntested(card));

            pool.UpdateStats(card, false);
            Assert.Equal(0, pool.GetNumCardsAtProficiency(2));
            Assert.Equal(3, pool.GetNumCardsAtProficiency(0));

            for (int i = 0; i < 10; i++)
                pool.UpdateStats(card, true);
            Assert.Equal(1, pool.GetNumCardsAtProficiency(LeitnerQuizcardPool.NumBoxes - 1));
        }

        [Fact]
        public void AddCardToPoolGivesEachCardOnceThenNull()
        {
            var pool = new LeitnerQuizcardPool();
            var ids = new List<int>();
            QuizcardId id;
            while ((id = pool.AddCardToPool(4)) != null)
                ids.Add((int)id);
            Assert.Equal(new[] { 0, 1, 2, 3 }, ids);
            Assert.Equal(4, pool.Count);

            pool.Reset();
            Assert.Equal(2, pool.AddMinimumQuizcards(2, 4).Length);
            Assert.Equal(2, pool.AddMinimumQuizcards(9, 4).Length);
            Assert.Empty(pool.AddMinimumQuizcards(9, 4));
        }

        [Fact]
        public void ProgressFileReadsBackTheSame()
        {
            var pool = PoolWith(4);
            pool.UpdateStats(new QuizcardId(0), true);
            pool.UpdateStats(new QuizcardId(2), false);
            pool.UpdateStats(new QuizcardId(2), false);
            pool.UpdateStats(new QuizcardId(3), true);
            pool.UpdateStats(new QuizcardId(3), true);

            string path = Path.Combine(Path.GetTempPath(), "cardpool-" + Guid.NewGuid() + ".dgp");
            try
            {
                pool.SaveQuizcardPoolProgress(path);
                var loaded = new LeitnerQuizcardPool();
                Assert.True(loaded.LoadQuizcardPoolProgress(path));

                Func<QuizcardStats, string> show = s => $"{(int)s.cardIndex} {s.tested} {s.correct} {s.correctRun} {s.Weight}";
                Assert.Equal(pool.GetQuizcardStatsList().Select(show), loaded.GetQuizcardStatsList().Select(show));
                Assert.Equal(pool.GetScoreText(), loaded.GetScoreText());
                Assert.False(loaded.LoadQuizcardPoolProgress(path + ".missing"));
                Assert.Equal(0, loaded.Count);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DrawsOnlyPoolCardsAndAvoidsTheLastAsked()
        {
            var pool = new LeitnerQuizcardPool();
            Assert.Null(pool.GetRandomIndex(0, false));
            pool.AddCardToPool(5);
            pool.AddCardToPool(5);
            pool.AddCardToPool(5);
            pool.UpdateStats(new QuizcardId(0), true);
            for (int i = 0; i < 50; i++)
            {
                int drawn = (int)pool.GetRandomIndex(1, false);
                Assert.InRange(drawn, 1, 2);
            }
            // The questions of one quiz differ while the pool holds enough cards, the last asked among them.
            for (int i = 0; i < 20; i++)
            {
                QuizcardId[] quiz = { pool.GetRandomIndex(0, false), pool.GetRandomIndex(1, false), pool.GetRandomIndex(2, false) };
                Assert.Equal(3, quiz.Distinct().Count());
            }
        }
    }

    public class TopicListTests
    {
        private static string WriteContentList(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid() + ".dgp");
            MethodInfo encode = typeof(DecoderEncoder).GetMethod("Encode", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public,
                null, new[] { typeof(string), typeof(byte[]), typeof(int) }, null);
            encode.Invoke(null, new object[] { path, Encoding.UTF8.GetBytes(text), 1234 });
            return path;
        }

        [Fact]
        public void ContentListGivesTopicsPackagesVersionsAndLeaderboards()
        {
            string path = WriteContentList(
                "# topic path|id|name|version|leaderboard\n" +
                "Languages/Spanish|es1|Spanish basics|3|spanish\n" +
                "Languages/Spanish|es2|Spanish verbs|1|\n" +
                "Science|planets|The planets|2\n" +
                "|capitals|Capitals|1|capitals\n" +
                "broken line\n");
            try
            {
                var list = new TopicList();
                Dictionary<string, int> versions = list.ReadFile("[DGP:", path, 1234);

                Assert.Equal(new Dictionary<string, int> { { "[DGP:es1", 3 }, { "[DGP:es2", 1 }, { "[DGP:planets", 2 }, { "[DGP:capitals", 1 } }, versions);
                Assert.Equal("Spanish verbs", list.GetPackages["[DGP:es2"]);
                Assert.True(list.ContainsPackage("[DGP:planets"));

                TopicList.TopicEntry root = list.GetTopicList;
                Assert.Equal(new[] { "Languages", "Science" }, root._topics.Keys);
                Assert.Equal(new[] { "[DGP:capitals" }, root._packages.Keys);
                Assert.Equal(3, root.GetCount());
                TopicList.TopicEntry spanish = root._topics["Languages"]._topics["Spanish"];
                Assert.Equal(new[] { "[DGP:es1", "[DGP:es2" }, spanish._packages.Keys);
                Assert.Null(spanish._topics);

                Assert.Equal("spanish", list.GetPackageLeaderboard("[DGP:es1"));
                Assert.Equal(string.Empty, list.GetPackageLeaderboard("[DGP:es2"));
                Assert.Equal(string.Empty, list.GetPackageLeaderboard("[quizlet:7"));

                list.Clear();
                Assert.Empty(list.GetPackages);
                Assert.Equal(0, list.GetTopicList.GetCount());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MergeJoinsBothListsWithoutChangingThem()
        {
            var remote = new TopicList();
            remote.AddTopic("[DGP:", "a", "A", new List<string> { "Science" });
            remote.AddTopic("[DGP:", "b", "B", new List<string> { "Science", "Space" });
            var imported = new TopicList();
            imported.AddTopic("[quizlet:", "9", "Nine", new List<string> { "Quizlet" });
            imported.AddTopic("[quizlet:", "8", "Eight", new List<string> { "Science" });

            TopicList.TopicEntry merged = TopicList.Merge(remote, imported);

            Assert.Equal(new[] { "Science", "Quizlet" }, merged._topics.Keys);
            Assert.Equal(new[] { "[DGP:a", "[quizlet:8" }, merged._topics["Science"]._packages.Keys);
            Assert.Equal("B", merged._topics["Science"]._topics["Space"]._packages["[DGP:b"]);
            Assert.Equal("Nine", merged._topics["Quizlet"]._packages["[quizlet:9"]);
            Assert.Single(remote.GetTopicList._topics["Science"]._packages);
            Assert.Equal(2, TopicList.Merge(null, imported).GetCount());
        }
    }
}
