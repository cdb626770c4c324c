/*
 * Unit checks of small game types, each built directly with no running game: clamping in
 * ValueClampMax and its two events, the int2 direction helpers, a UniqueID written by the
 * big-endian writer and read back, prefix deletion in GamePrefs, and seeded permutations from
 * RandomExt.
 */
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
            // Starts at 2 of a maximum of 3. Add(5) would reach 7, is clamped to 3 and returns 1;
            // Add(-10) from 3 stops at 0 and returns -3; Add(-2) at 0 returns 0.
            var v = new ValueClampMax(2, 3);
            var events = new List<(int asked, int real)>();
            v.HandleValueChanged += (asked, real) => events.Add((asked, real));

            Assert.Equal(1, v.Add(5));
            Assert.Equal(3, v.Current);
            Assert.Equal(-3, v.Add(-10));
            Assert.Equal(0, v.Current);
            Assert.Equal(0, v.Add(-2));
            // The event gets the asked change and the real change, and it is raised even when
            // nothing changed, as the (-2, 0) entry shows.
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

            // A value of 7 above the new maximum 5 is stored as 5, and no value event is raised.
            v.SetValue(7, 5);
            Assert.Equal((5, 5), (v.Current, v.Max));
            Assert.Equal(0, valueEvents);
        }
    }

    public class Int2Tests
    {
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
            // Every byte of the two halves differs, so a swapped byte order or swapped halves
            // would not read back equal.
            var id = new UniqueID(0x0102030405060708UL, 0x1112131415161718UL);
            var stream = new MemoryStream();
            new BigEndianWriter(stream).Write(id);
            stream.Position = 0;
            var back = new BigEndianReader(stream).ReadUniqueID();
            Assert.Equal(id, back);
        }
    }

    public class GamePrefsTests
    {
        [Fact]
        public void DeleteKeyStartsWithRemovesOnlyItsPrefix()
        {
            GamePrefs.SetInt("Monster.German.Maki", 1);
            GamePrefs.SetInt("Monster.English.Maki", 1);
            GamePrefs.SetString("Language", "German");

            // Only keys that begin with this prefix are removed; a deleted int then reads as 0,
            // and a deleted string gives the default passed in.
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
        public void PermutationWithASeedIsRepeatableAndComplete()
        {
            var p = MathTools.CreateRandomPermutation(20, new RandomExt(7));
            // The same seed 7 must give the same order, and sorting it must give each of 0 to 19
            // exactly once.
            Assert.Equal(p, MathTools.CreateRandomPermutation(20, new RandomExt(7)));
            Assert.Equal(Enumerable.Range(0, 20), p.OrderBy(i => i));
        }
    }
}
