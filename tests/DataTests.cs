using System.IO;
using System.Linq;
using Xunit;

public class DataTests
{
	static T RoundTrip<T>(T value, T into = null) where T : class
	{
		MemoryStream stream = new MemoryStream();
		new DataBuilder().Serialize(stream, value);
		stream.Position = 0;
		return (T)new DataBuilder().Deserialize(stream, into, typeof(T));
	}

	[Fact]
	public void RootWithPlayDataAndPackagesReadsBackFieldByField()
	{
		Data.Root root = new Data.Root
		{
			data = new Data.PlayData { key = "player" },
			classic = new[]
			{
				new Data.Package { index = 1, mazes = new[] { new Data.Level { seed = 1, width = 2, beginIndex = 1, endIndex = 2, mazeStr = "05101210", key = "a" } } },
				new Data.Package { index = 2, mazes = new[] { new Data.Level { seed = 2, width = 1, mazeStr = "15" }, new Data.Level { seed = 3, endIndex = 7 } } },
			},
		};

		Assert.Equivalent(root, RoundTrip(root), strict: true);
	}

	[Fact]
	public void NullLevelsAreDroppedAndEmptyFieldsReadBackAsDefaults()
	{
		Data.Package read = RoundTrip(new Data.Package { mazes = new[] { new Data.Level { seed = 7 }, null, new Data.Level { key = "k" } } });

		Assert.Equal(new[] { 7, 0 }, read.mazes.Select(level => level.seed));
		Assert.Equal("k", read.mazes[1].key);
		Assert.Null(read.mazes[1].mazeStr);
		Assert.Equal(0, read.index);
		Assert.NotNull(RoundTrip(new Data.Root { data = null }).data);
	}

	[Fact]
	public void ReadingIntoAPackageAppendsAfterItsMazes()
	{
		Data.Package into = new Data.Package { mazes = new[] { new Data.Level { seed = 1 } } };

		Data.Package read = RoundTrip(new Data.Package { mazes = new[] { new Data.Level { seed = 2 }, new Data.Level { seed = 3 } } }, into);

		Assert.Same(into, read);
		Assert.Equal(new[] { 1, 2, 3 }, read.mazes.Select(level => level.seed));
	}
}
