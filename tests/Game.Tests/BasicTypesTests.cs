using System.Collections.Generic;
using System.IO;
using System.Linq;
using MathExtension;
using Tools;
using Tools.IO;
using Xunit;

namespace Game.Tests
{
    public class ValueClampMaxTests
    {
        [Fact]
        public void AddClampsToZeroAndMaxAndReportsTheRealChange()
        {
            var v = new ValueClampMax(2, 3);
            var events = new List<(int asked, int real)>();
            v.HandleValueChanged += (asked, real) => events.Add((asked, real));

            Assert.Equal(1, v.Add(5));
            Assert.Equal(3, v.Current);
            Assert.Equal(-3, v.Add(-10));
            Assert.Equal(0, v.Current);
            Assert.Equal(0, v.Add(-2));
            Assert.Equal(new[] { (5, 1), (-10, -3), (-2, 0) }, events);
        }

        [Fact]
        public void IncreaseMaxRaisesOnlyTheMaximumEventAndSetValueIsSilent()
        {
            var v = new ValueClampMax(3, 3);
            int valueEvents = 0;
            var maxEvents = new List<(int, int)>();
            v.HandleValueChanged += (a, b) => valueEvents++;
            v.HandleMaximumChanged += (a, b) => maxEvents.Add((a, b));

            v.IncreaseMax(1);
            Assert.Equal((3, 4), (v.Current, v.Max));
            Assert.Equal(new[] { (1, 1) }, maxEvents);

            v.SetValue(7, 5);
            Assert.Equal((5, 5), (v.Current, v.Max));
            Assert.Equal(0, valueEvents);
        }
    }

    public class Int2Tests
    {
        [Fact]
        public void DirectionsRunNorthEastSouthWestThenTheDiagonals()
        {
            Assert.Equal(new int2(0, 1), int2.GetDirection(int2.DirectionName.N));
            Assert.Equal(new int2(1, 0), int2.GetDirection(int2.DirectionName.E));
            Assert.Equal(new int2(0, -1), int2.GetDirection(int2.DirectionName.S));
            Assert.Equal(new int2(-1, 0), int2.GetDirection(int2.DirectionName.W));
            // Index 4 and up face 45 degrees past index*90: NE, SE, SW, NW.
            Assert.Equal(new[] { new int2(1, 1), new int2(1, -1), new int2(-1, -1), new int2(-1, 1) }, int2.Directions.Skip(4));
            Assert.Equal(int2.zero, int2.GetDirection(int2.DirectionName.End8Nib));
        }

        [Fact]
        public void OppositesAndHorizontal()
        {
            Assert.Equal(int2.DirectionName.S, int2.GetNESWOppositeDirection(int2.DirectionName.N));
            Assert.Equal(int2.DirectionName.W, int2.GetNESWOppositeDirection(int2.DirectionName.E));
            Assert.Equal(int2.DirectionName.SW, int2.GetNESWOppositeDirection(int2.DirectionName.NE));
            Assert.True(int2.IsDirectionHorizontal(int2.DirectionName.E));
            Assert.True(int2.IsDirectionHorizontal(int2.DirectionName.W));
            Assert.False(int2.IsDirectionHorizontal(int2.DirectionName.N));
        }

        [Theory]
        [InlineData(5, 1, 1, 0)]
        [InlineData(-1, -4, 0, -1)]
        [InlineData(2, -1, 1, -1)]
        [InlineData(0, 0, 0, 0)]
        public void NearestDirectionPicksTheClosestOfEight(int x, int y, int dx, int dy)
        {
            Assert.Equal(new int2(dx, dy), new int2(x, y).NearestDirection());
        }
    }

    public class UniqueIDTests
    {
        [Fact]
        public void WrittenByBigEndianWriterReadsBackEqual()
        {
            var id = new UniqueID(0x0102030405060708UL, 0x1112131415161718UL);
            var stream = new MemoryStream();
            new BigEndianWriter(stream).Write(id);
            stream.Position = 0;
            var back = new BigEndianReader(stream).ReadUniqueID();
            Assert.Equal(id, back);
            Assert.True(id == back);
        }
    }

    public class GamePrefsTests
    {
        [Fact]
        public void PrefsSurviveFinishAndInit()
        {
            // The preference file lies in the data folder: use an empty one of our own.
            string before = UnityEngine.Application.DataFolder;
            string folder = Path.Combine(Path.GetTempPath(), "prefs-test-" + System.Guid.NewGuid().ToString("N"));
            UnityEngine.Application.DataFolder = folder;
            try
            {
                var file = new Model.Game.InitAndPreferenceFile();
                file.Init();
                Assert.True(file.IsNotCurrentVersion);
                GamePrefs.SetInt("test.int", 5);
                GamePrefs.SetString("test.string", "German");
                file.Finish();

                GamePrefs.SetInt("test.int", 7);
                GamePrefs.SetString("test.string", "English");
                var again = new Model.Game.InitAndPreferenceFile();
                again.Init();

                Assert.Equal(5, GamePrefs.GetInt("test.int"));
                Assert.Equal("German", GamePrefs.GetString("test.string"));
                Assert.False(again.IsNotCurrentVersion);
                Assert.Equal(Model.Game.InitAndPreferenceFile.CurrentVersion, again.Version);
            }
            finally
            {
                UnityEngine.Application.DataFolder = before;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DeleteKeyStartsWithRemovesOnlyItsPrefix()
        {
            GamePrefs.SetInt("Monster.German.Maki", 1);
            GamePrefs.SetInt("Monster.English.Maki", 1);
            GamePrefs.SetString("Language", "German");

            GamePrefs.DeleteKeyStartsWith("Monster.German");

            Assert.Equal(0, GamePrefs.GetInt("Monster.German.Maki"));
            Assert.Equal(1, GamePrefs.GetInt("Monster.English.Maki"));
            Assert.Equal("German", GamePrefs.GetString("Language"));
            Assert.Equal("-", GamePrefs.GetString("Monster.German.Maki", "-"));
        }
    }

    public class RandomExtTests
    {
        [Fact]
        public void OneSeedGivesOneSequence()
        {
            var a = new RandomExt(1234);
            var b = new RandomExt(1234);
            var first = Enumerable.Range(0, 50).Select(i => a.Next(100)).ToList();
            Assert.Equal(first, Enumerable.Range(0, 50).Select(i => b.Next(100)).ToList());
            var c = new RandomExt(99);
            Assert.NotEqual(first, Enumerable.Range(0, 50).Select(i => c.Next(100)).ToList());
        }

        [Fact]
        public void PermutationWithASeedIsRepeatableAndComplete()
        {
            var p = MathTools.CreateRandomPermutation(20, new RandomExt(7));
            Assert.Equal(p, MathTools.CreateRandomPermutation(20, new RandomExt(7)));
            Assert.Equal(Enumerable.Range(0, 20), p.OrderBy(i => i));
        }
    }
}
