// The start: dotnet run --project example -- SAVEFILE < EVENTS
// One event a line, as the game would send them: overworld, hover MISSION, leave, category,
// start MISSION CLEAR_CM START_CM, roll FRAMES TO_CM [boost], pick PROP COUNT, clear; # starts a comment.
using System;
using System.Collections.Generic;
using System.Globalization;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- SAVEFILE < EVENTS");
            // Exit code 2 when anything but exactly one argument, the save file path, is given; no
            // event is read.
            return 2;
        }

        // Building the game reads the save file first, so every save section holds its stored data
        // before the first event runs.
        ExampleGame game = new ExampleGame(args[0]);
        string line;
        for (int lineNo = 1; (line = Console.ReadLine()) != null; lineNo++)
        {
            // Text from the first '#' on is dropped, and the rest splits on spaces and tabs with
            // empty pieces removed; so "roll 30  12.5 # push" gives roll, 30, 12.5, and a
            // comment-only or blank line is skipped.
            string[] words = line.Split('#')[0].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;

            Action action;
            try
            {
                // Parse only builds the action without running it, so a line that fails to parse
                // leaves the game untouched.
                action = Parse(game, words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Missing words, unreadable numbers or missions, and argument errors are treated
                // like an unknown command: the line is reported on stderr with its number and
                // skipped.
                action = null;
            }
            if (action == null)
            {
                Console.Error.WriteLine("line {0}: can't read \"{1}\", skipped", lineNo, line);
                continue;
            }

            Console.WriteLine("> " + string.Join(" ", words));
            action();
            // Roll appends each new HUD delta it sees; printing and then clearing the list keeps
            // each event's output to its own deltas.
            foreach (string delta in game.deltasShown)
                Console.WriteLine("  HUD  IGT {0}", delta);
            game.deltasShown.Clear();

            // After every event the splits table is printed whenever it is showing, not only after
            // overworld events.
            List<string> table = game.SplitsTable();
            if (table != null)
                foreach (string row in table)
                    Console.WriteLine("  | " + row);
        }
        return 0;
    }

    static Action Parse(ExampleGame game, string[] words)
    {
        // The HUD exists only once some start event has run, so roll, pick and clear before then
        // are rejected as unreadable lines.
        bool inLevel = game.hud != null;
        switch (words[0])
        {
            case "overworld":
                return game.Overworld;
            case "hover":
                DefineEnum.GAMEINFO_MIS hovered = Mission(words[1]);
                return () => game.Hover(hovered);
            case "leave":
                return game.Leave;
            case "category":
                return game.Category;
            case "start":
                DefineEnum.GAMEINFO_MIS mission = Mission(words[1]);
                float clearCm = Number(words[2]), startCm = Number(words[3]);
                return () => game.Start(mission, clearCm, startCm);
            case "roll":
                int frames = int.Parse(words[1]);
                float toCm = Number(words[2]);
                bool boost = words.Length > 3 && words[3] == "boost";
                // Zero or negative frames are rejected, and so is a fourth word that is not
                // "boost": "roll 30 12 fast" is refused rather than rolled without boost.
                if (!inLevel || frames <= 0 || (words.Length > 3 && !boost))
                    return null;
                return () => game.Roll(frames, toCm, boost);
            case "pick":
                int prop = int.Parse(words[1]), count = int.Parse(words[2]);
                return inLevel ? () => game.Pick(prop, count) : (Action)null;
            case "clear":
                return inLevel ? game.Clear : (Action)null;
            default:
                return null;
        }
    }

    static DefineEnum.GAMEINFO_MIS Mission(string word)
    {
        DefineEnum.GAMEINFO_MIS mission;
        // Enum.TryParse also accepts numbers, so IsDefined is needed to refuse a number such as
        // "999" that names no mission.
        if (!Enum.TryParse(word, out mission) || !Enum.IsDefined(typeof(DefineEnum.GAMEINFO_MIS), mission))
            throw new FormatException("no mission " + word);
        return mission;
    }

    static float Number(string word)
    {
        // The invariant culture makes "12.5" read as twelve and a half whatever the machine's
        // locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
