/*
 * Reads the M3U playlist named by the first command-line argument and writes one text file per
 * entry into a "stations" folder, each holding that entry's path line. ParseM3U pairs each #EXTINF
 * line with the next non-blank, non-# line. Main then builds a file name from the title and keeps
 * names unique within the run, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

public class M3UParser
{
    public class M3UEntry
    {
        public string Title { get; set; }
        public int Duration { get; set; }
        public string FilePath { get; set; }
    }

    public static List<M3UEntry> ParseM3U(string filePath)
    {
        var entries = new List<M3UEntry>();
        var lines = File.ReadAllLines(filePath);
        M3UEntry currentEntry = null;
        foreach (var line in lines)
        {
            if (line.StartsWith("#EXTINF:"))
            {
                // Skips the eight characters of "#EXTINF:" and splits once, so commas inside the
                // title survive. "#EXTINF:x,Radio One" gives duration -1 and title "Radio One";
                // with no comma the title is "Unknown".
                var parts = line.Substring(8).Split(',', 2);
                int duration;
                currentEntry = new M3UEntry
                {
                    Duration = int.TryParse(parts[0], out duration) ? duration : -1,
                    Title = parts.Length > 1 ? parts[1] : "Unknown"
                };
            }
            else if (!line.StartsWith("#") && !string.IsNullOrWhiteSpace(line))
            {
                // A path with no pending #EXTINF is dropped, and a second #EXTINF before any path
                // replaces the first.
                if (currentEntry != null)
                {
                    currentEntry.FilePath = line.Trim();
                    entries.Add(currentEntry);
                    currentEntry = null;
                }
            }
        }
        return entries;
    }


    /// <summary>
    /// Removes only one leading space, which the comma split usually leaves.
    /// </summary>
    private static string RemoveFirstSpace(string str)
    {
        if (!string.IsNullOrEmpty(str) && str[0] == ' ')
            return str.Substring(1);
        return str;
    }

    public static void Main(string[] args)
    {
        Console.WriteLine("M3U converter (c) 2025 by Jane Doe");

        if (args.Length == 0)
        {
            Console.WriteLine("Please provide the M3U file as an argument.");
            return;
        }

        var entries = ParseM3U(args[0]);

        if (!Directory.Exists("stations"))
        {
            Directory.CreateDirectory("stations");
        }

        var usedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var entry in entries)
        {
            string title = RemoveFirstSpace(entry.Title.Replace("/", ""));
            string pattern = "\\d+ kbits"; // Regex pattern to match "<number> kbits"
            string withoutKbits = Regex.Replace(title, pattern, "");

            char[] delimiters = { '-', '@', ':', '&' };
            // Keeps the first non-empty piece: "Radio One - 128 kbits" becomes "Radio One - ",
            // then "Radio One " with its trailing space. If no piece remains, the text stays
            // unchanged.
            string[] nameParts = withoutKbits.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            foreach (var namePart in nameParts)
            {
                withoutKbits = namePart;
                break;
            }

            string fileName = withoutKbits;
            // Suffixes start at " (2)", so a repeated name becomes "Radio One  (2)".
            for (int i = 2; usedNames.Contains(fileName); i++)
                fileName = $"{withoutKbits} ({i})";
            // Appending the separator stops a sibling folder such as "stations2" from passing the
            // prefix check, so names resolving outside "stations" are skipped.
            string stationsDir = Path.GetFullPath("stations").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string outputPath = Path.GetFullPath(Path.Combine("stations", fileName));
            if (!outputPath.StartsWith(stationsDir, StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine($"Skipped title: {fileName}, File: {entry.FilePath}");
                continue;
            }

            // Recorded only after the check, so skipped names reserve nothing. An existing file of
            // that name is overwritten.
            usedNames.Add(fileName);
            using (StreamWriter writer = new StreamWriter(outputPath))
            {
                writer.WriteLine(entry.FilePath);
            }

            Console.WriteLine($"Title: {fileName}, File: {entry.FilePath}");
        }
    }
}
