/*
 * Each test writes a playlist into a fresh temporary folder and checks the parser's results. Two
 * tests run Main there with console output captured, then inspect the printed lines and any files
 * under a stations subfolder. The third calls ParseM3U directly on the written file. RunMain swaps
 * the process-wide working directory and Console.Out, so its calls must not run concurrently.
 */
using System;
using System.IO;
using Xunit;

// Main works in the current directory and writes to Console: these tests stay in one class so they never overlap.
public class M3UParserTests
{
    static string NewFolder(string playlist)
    {
        // A unique folder per test keeps station files from one test out of another's counts.
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "list.m3u"), playlist);
        return dir;
    }

    static string RunMain(string dir, params string[] args)
    {
        string cwd = Directory.GetCurrentDirectory();
        TextWriter console = Console.Out;
        var output = new StringWriter();
        try
        {
            Directory.SetCurrentDirectory(dir);
            Console.SetOut(output);
            M3UParser.Main(args);
        }
        finally
        {
            // Restoring in finally keeps a throwing Main from leaving later tests redirected.
            Console.SetOut(console);
            Directory.SetCurrentDirectory(cwd);
        }
        return output.ToString();
    }

    [Fact]
    public void Main_WritesAFilePerEntryUnderStations()
    {
        // The entries cover a plain title, one with slash and colon, one made only of dots that is
        // expected to be skipped, and two titles reduced to the same name.
        string dir = NewFolder("#EXTM3U\n#EXTINF:-1,Radio Paradise - 320 kbits\nhttp://stream.example/rp\n" +
            "#EXTINF:180, Jazz/FM: smooth\nhttp://jazz.example/live\n#EXTINF:-1,..\nhttp://dots.example/\n" +
            "#EXTINF:-1,Radio Paradise - 128 kbits\nhttp://stream.example/rp128\n");

        string output = RunMain(dir, "list.m3u");

        Assert.Contains("Title: Radio Paradise , File: http://stream.example/rp", output);
        Assert.Contains("Title: JazzFM, File: http://jazz.example/live", output);
        Assert.Contains("Skipped title: .., File: http://dots.example/", output);
        string stations = Path.Combine(dir, "stations");
        Assert.Equal(3, Directory.GetFileSystemEntries(stations).Length);
        Assert.Equal("http://stream.example/rp" + Environment.NewLine, File.ReadAllText(Path.Combine(stations, "Radio Paradise ")));
        // The duplicate name is expected to gain a " (2)" suffix, so four entries give the three
        // files counted above.
        Assert.Equal("http://stream.example/rp128" + Environment.NewLine, File.ReadAllText(Path.Combine(stations, "Radio Paradise  (2)")));
        Assert.Equal("http://jazz.example/live" + Environment.NewLine, File.ReadAllText(Path.Combine(stations, "JazzFM")));
        // GetFiles lists files only, so this checks that nothing but the playlist lands at the
        // folder's top level.
        Assert.Equal(new[] { Path.Combine(dir, "list.m3u") }, Directory.GetFiles(dir));
    }

    [Fact]
    public void Main_WithoutArgument_AsksForThePlaylist()
    {
        string dir = NewFolder("");

        Assert.Contains("Please provide the M3U file as an argument.", RunMain(dir));
        Assert.False(Directory.Exists(Path.Combine(dir, "stations")));
    }

    [Fact]
    public void ParseM3U_ReadsDurationTitleAndPath()
    {
        // Expected: the URL before any EXTINF yields no entry, the comma inside "Song, live" stays
        // in the title, and "#EXTINF:abc" gives duration -1 and title "Unknown".
        string dir = NewFolder("#EXTM3U\nhttp://orphan.example/\n#EXTINF:42,Song, live\na.mp3\n#EXTINF:abc\n#comment\nb.mp3\n");

        var entries = M3UParser.ParseM3U(Path.Combine(dir, "list.m3u"));

        Assert.Equal(2, entries.Count);
        Assert.Equal((42, "Song, live", "a.mp3"), (entries[0].Duration, entries[0].Title, entries[0].FilePath));
        Assert.Equal((-1, "Unknown", "b.mp3"), (entries[1].Duration, entries[1].Title, entries[1].FilePath));
    }
}
