/*
 * Checks the Leitner card pool and the quiz package helpers around it without running the game.
 * Pools are filled through AddCardToPool, then answers go through UpdateStats and move cards
 * between proficiency boxes; the tests check box counts, fill limits, a save and load through a
 * temp file, and the random draws. The smaller classes check text formatting in the V1 loader,
 * side comparison in QuizMediaCompound and TopicList.Merge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model.Quiz;
using Model.Quiz.QuizSelection;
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

            // Each right answer moves the card up one box, from box 0 to 1 and then to 2.
            pool.UpdateStats(card, true);
            Assert.Equal(1, pool.GetNumCardsAtProficiency(1));
            pool.UpdateStats(card, true);
            Assert.Equal(1, pool.GetNumCardsAtProficiency(2));
            Assert.False(pool.IsUntested(card));

            // One wrong answer sends it straight back to box 0, which then holds all 3 cards
            // again.
            pool.UpdateStats(card, false);
            Assert.Equal(0, pool.GetNumCardsAtProficiency(2));
            Assert.Equal(3, pool.GetNumCardsAtProficiency(0));

            for (int i = 0; i < 10; i++)
                pool.UpdateStats(card, true);
            // Ten more right answers would pass the top, but the card stays in the last box.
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
            // After Reset, asking for 2 adds 2 of the 4 cards; asking for 9 adds only the 2 that
            // are left, and a third call adds none.
            Assert.Equal(2, pool.AddMinimumQuizcards(2, 4).Length);
            Assert.Equal(2, pool.AddMinimumQuizcards(9, 4).Length);
            Assert.Empty(pool.AddMinimumQuizcards(9, 4));
        }

        [Fact]
        public void ProgressFileReadsBackTheSame()
        {
            var pool = PoolWith(4);
            // Each card gets a different history (one right, two wrong, two right, card 1
            // untested), so the compared stats are not all alike.
            pool.UpdateStats(new QuizcardId(0), true);
            pool.UpdateStats(new QuizcardId(2), false);
            pool.UpdateStats(new QuizcardId(2), false);
            pool.UpdateStats(new QuizcardId(3), true);
            pool.UpdateStats(new QuizcardId(3), true);

            // A fresh GUID in the name keeps runs apart; the finally block deletes the file even
            // when an assert fails.
            string path = Path.Combine(Path.GetTempPath(), "cardpool-" + Guid.NewGuid() + ".dgp");
            try
            {
                pool.SaveQuizcardPoolProgress(path);
                var loaded = new LeitnerQuizcardPool();
                Assert.True(loaded.LoadQuizcardPoolProgress(path));

                // Each stats entry is reduced to one line of its counters and weight, so the two
                // lists are compared by value.
                Func<QuizcardStats, string> show = s => $"{(int)s.cardIndex} {s.tested} {s.correct} {s.correctRun} {s.Weight}";
                Assert.Equal(pool.GetQuizcardStatsList().Select(show), loaded.GetQuizcardStatsList().Select(show));
                Assert.Equal(pool.GetScoreText(), loaded.GetScoreText());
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
                // Card 0 was just answered and cards 3 and 4 were never added, so only 1 or 2 may
                // come; 50 draws make a stray draw likely to show.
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

    public class QuizPackageTests
    {
        /// <summary>The V1 loader with one text of the given format index read.</summary>
        private class FormatLoader : QuizPackageLoaderV1
        {
            public string Format(string format, string text)
            {
                // The subclass fills the loader's protected package and format lists by hand and
                // then runs only the formatting step.
                _package = new QuizPackage();
                _package.Texts.Add(text);
                _formats.Add(format);
                _indexFormat.Add(1);
                FinalizePackageFormatTexts();
                return _package.Texts[0];
            }
        }

        [Fact]
        public void AFormattedTextWithMoreCommasThanPlaceholdersKeepsTheRestAtTheEnd()
        {
            // The comma-separated parts fill the placeholders in order: a and b give a = b.
            Assert.Equal("a = b", new FormatLoader().Format("{} = {}", "a,b"));
            // With four parts and two placeholders, c and d stay joined by their comma and go
            // straight after the last filled part, giving bc,d.
            Assert.Equal("a = bc,d", new FormatLoader().Format("{} = {}", "a,b,c,d"));
        }

        [Fact]
        public void ASideWithoutTextMatchesOnlyASideWithoutText()
        {
            // CurrentPackage is static, so the old package is kept here and put back in finally.
            QuizPackage package = QuizMediaCompound.CurrentPackage;
            QuizMediaCompound.CurrentPackage = new QuizPackage();
            try
            {
                QuizMediaCompound.CurrentPackage.Texts.Add("cat");
                // Index 0 points at the text cat, so that side differs from one with -1 in the
                // same place.
                Assert.False(QuizMediaCompound.Equals(new QuizMediaCompound(0, -1, -1), new QuizMediaCompound(-1, -1, -1)));
                Assert.True(QuizMediaCompound.Equals(new QuizMediaCompound(-1, -1, 0), new QuizMediaCompound(-1, -1, 0)));
            }
            finally
            {
                QuizMediaCompound.CurrentPackage = package;
            }
        }
    }

    public class TopicListTests
    {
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

            // Remote's topics come first, then the ones only imported has; each package key is the
            // prefix joined to the id.
            Assert.Equal(new[] { "Science", "Quizlet" }, merged._topics.Keys);
            Assert.Equal(new[] { "[DGP:a", "[quizlet:8" }, merged._topics["Science"]._packages.Keys);
            // Package b sits under Science and then Space, with its title as the value.
            Assert.Equal("B", merged._topics["Science"]._topics["Space"]._packages["[DGP:b"]);
            Assert.Equal("Nine", merged._topics["Quizlet"]._packages["[quizlet:9"]);
            // Remote's own Science topic still holds one package, so Merge leaves its inputs as
            // they were.
            Assert.Single(remote.GetTopicList._topics["Science"]._packages);
            // A null first list is accepted, and the result counts 2 from imported alone.
            Assert.Equal(2, TopicList.Merge(null, imported).GetCount());
        }
    }
}
