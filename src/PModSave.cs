/*
 * Reads and writes the mod's save file as named sections, each owned by a manager that parses and
 * produces its own body text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

class PModSave : SingletonMonoBehaviour<PModSave>
{
    public interface SaveFileSectionManager
    {
        void InitNewSection();
        void ParseSectionBody(string[] bodyLines);
        string ToSectionBody();
    }

    /// <summary>
    /// A relative path is resolved against the process's working directory.
    /// </summary>
    public string saveFilePath = "PModSave.txt";

    // one section per manager, under a header line of its name
    private Dictionary<string, SaveFileSectionManager> sections =
        new Dictionary<string, SaveFileSectionManager>
        {
            { "[IL_STATS]", SingletonMonoBehaviour<ILStatsManager>.Instance },
            { "[PB_HISTORY]", SingletonMonoBehaviour<PBHistoryManager>.Instance },
            { "[IL_SPLITS]", SingletonMonoBehaviour<ILSavedSplits>.Instance },
        };

    public void ReadSaveFile()
    {
        Dictionary<string, List<string>> bodies = new Dictionary<string, List<string>>();
        if (File.Exists(saveFilePath))
        {
            List<string> body = null;
            foreach (string line in File.ReadAllLines(saveFilePath))
            {
                // A line equal to a known header starts a new body. Lines before the first header
                // are ignored, and a repeated header replaces the earlier body.
                if (sections.ContainsKey(line))
                    bodies[line] = body = new List<string>();
                else if (body != null)
                    body.Add(line);
            }
        }

        foreach (var section in sections)
        {
            // A section absent from the file, or a missing file, gets InitNewSection, so every
            // manager starts with usable data.
            if (bodies.ContainsKey(section.Key))
                section.Value.ParseSectionBody(bodies[section.Key].ToArray());
            else
                section.Value.InitNewSection();
        }
    }

    public void WriteSaveFile()
    {
        // Each section is written as its header line followed by its body; a multi-line body
        // spreads over several lines, which ReadSaveFile gathers back under that header.
        File.WriteAllLines(saveFilePath, sections.SelectMany(s => new string[] { s.Key, s.Value.ToSectionBody() }));
    }
}
