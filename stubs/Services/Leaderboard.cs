// Stands in for the platform leaderboard service: keeps each board's best submitted score in a file under Cloud.folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PlatformServices
{
    public static class Leaderboard
    {
        static string FilePath => Path.Combine(Cloud.folder, "leaderboard.txt");

        static SortedDictionary<string, long> Read()
        {
            var boards = new SortedDictionary<string, long>();
            if (File.Exists(FilePath))
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int i = line.LastIndexOf(' ');
                    if (i > 0 && long.TryParse(line.Substring(i + 1), out long v)) boards[line.Substring(0, i)] = v;
                }
            return boards;
        }

        public static void Submit(string boardId, long score)
        {
            var boards = Read();
            if (boards.TryGetValue(boardId, out long best) && best >= score) return;
            boards[boardId] = score;
            Directory.CreateDirectory(Cloud.folder);
            File.WriteAllLines(FilePath, boards.Select(b => b.Key + " " + b.Value));
        }

        public static string Dump()
        {
            var boards = Read();
            return boards.Count == 0 ? "(no scores)" : string.Join("\n", boards.Select(b => b.Key + ": " + b.Value));
        }
    }
}
