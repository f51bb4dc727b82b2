using System.Collections.Generic;
using UnityEngine;

public sealed class Localization
{
    public SystemLanguage language;
    private Dictionary<string, string> dict;



    public Localization(Dictionary<string, string> dict, SystemLanguage language)
	{
        this.dict = dict;
        this.language = language;
    }

    /// <summary>
    /// Returns null for a missing key, which lets callers fall back to another table.
    /// </summary>
    public string localizedString(string key)
	{
        if (dict.ContainsKey(key))
            return dict[key];
        return null;
    }
}

class LocalizationParser
{
	private struct Pair
	{
		public string key;
		public string value;
	}

	private bool inComment;



	/// <summary>
	/// Returns null for blank, comment-only or malformed lines. Quotes cannot be escaped: the key
	/// runs up to the second quote and the value lies between the third and fourth, so text after
	/// the fourth is ignored. For example, "title" "Hello" x gives key title and value Hello.
	/// </summary>
	private Pair? parseLine(int lineNumber, string line, string filename)
	{
		// Splitting on '\n' leaves a trailing '\r' on every line of a file with CRLF endings.
		if (line.Length > 0 && line[line.Length - 1] == '\r') {
			line = line.Substring(0, line.Length - 1);
		}
		if (line == string.Empty) {
			return null;
		}

		int i;

		// Check if this an end of a block comment
		if (inComment) {
			if ((i = line.IndexOf("*/")) >= 0) {
				line = line.Substring(i + "*/".Length);
				inComment = false;
			} else {
				return null;
			}
		}

		// Remove // and /* */ comments
		else {
			// A // anywhere, even inside quotes, cuts off the rest of the line.
			if ((i = line.IndexOf("//")) >= 0) {
				line = line.Substring(0, i);
			}

			while ((i = line.IndexOf("/*")) >= 0) {
				int j;
				if ((j = line.IndexOf("*/", i + "/*".Length)) >= 0) {
					line = line.Substring(0, i) + line.Substring(j + "*/".Length);
				} else {
					line = line.Substring(0, i);
					inComment = true;
					break;
				}
			}
		}

		// Check if empty line
		if (line.Replace(" ", string.Empty).Replace("\t", string.Empty).Length == 0) {
			return null;
		}
		// A space or tab before the opening quote counts as an error.
		if (line[0] != '\"') {
			Debug.Log("Error in " + filename + " on line " + lineNumber + ": Must start with \"");
			return null;
		}

		int keyEnd = line.IndexOf('\"', 1);
		if (keyEnd == -1) {
			Debug.Log("Error in " + filename + " on line " + lineNumber + ": Missing first string end");
			return null;
		}
		// valueStart is the position just after the second opening quote, so a -1 from IndexOf turns into
		// 0.
		int valueStart = line.IndexOf('\"', keyEnd + 1) + 1;
		if (valueStart == 0) {
			Debug.Log("Error in " + filename + " on line " + lineNumber + ": Missing second string start");
			return null;
		}
		int valueEnd = line.IndexOf('\"', valueStart);
		if (valueEnd == -1) {
			Debug.Log("Error in " + filename + " on line " + lineNumber + ": Missing second string end");
			return null;
		}

		string key = line.Substring(1, keyEnd - 1);
		string value = line.Substring(valueStart, valueEnd - valueStart);
		return new Pair {
			key = key,
			value = value,
		};
	}

	private Pair[] parseLines(string[] lines, string filename)
	{
		inComment = false;

		List<Pair> pairs = new List<Pair>();

		int max = lines.Length;
		for (int i = 0; i < max; i++) {
			string line = lines[i];

			Pair? result = parseLine(i + 1, line, filename);
			if (result != null) {
				pairs.Add(result.Value);
			}
		}

		return pairs.ToArray();
	}

	/// <summary>
	/// Loads the text resource by name and parses it. A stray '\r' at the line ends is handled per
	/// line, and the unclosed-comment warning is checked only after the whole file is parsed.
	/// </summary>
	public static Localization parseLanguageFile(string filename, SystemLanguage language)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();

		LocalizationParser parser = new LocalizationParser();
		TextAsset file = Resources.Load<TextAsset>(filename);
		string[] lines = file.text.Split('\n');
		Pair[] pairs = parser.parseLines(lines, filename);

		foreach (Pair pair in pairs) {
			dict[pair.key] = pair.value;
			if (language == SystemLanguage.Russian) {
				dict[pair.key] = dict[pair.key].ToUpper();
			}
		}

		if (parser.inComment) {
			Debug.Log("Warning in " + filename + ": Missing comment end");
		}

		return new Localization(dict, language);
	}
}
