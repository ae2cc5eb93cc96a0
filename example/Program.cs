// The host example: the platform's part. It opens the applet named on the command line, then reads one user
// action a line from standard input and prints what the user sees after each.
using System;
using System.Collections.Generic;
using Welririx.Core.Security;
using Welririx.UI.Web;

namespace Welririx.Example
{
	public static class Program
	{
		/// <summary>
		/// Printed in place of the state whenever the verb is not one of those handled in Do.
		/// </summary>
		private const string m_Help =
			"open <Applet> [InitView args] | expand <node> | select <node> | menu <node> <command> | set <control> <value> |\n" +
			"run <Handler> [args] | add <grid> col=value... |\n" +
			"change <grid> <key> col=value... | delete <grid> <key> | pick <grid> <key>... | answer <button> |\n" +
			"close | show | help | quit";


		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: example <AppletClassName>");
				// Exit code 2 signals wrong usage; the loop never starts.
				return 2;
			}
			AppletRuntime runtime = new AppletRuntime(new WelririxUser());
			// The opening goes through the same dispatcher as typed lines, so its result or error
			// is printed the same way.
			Do(runtime, "open " + args[0]);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				// Blank lines and lines starting with # are skipped without echo; "quit" then ends
				// the loop before echoing.
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (line == "quit")
					break;
				Console.WriteLine("> " + line);
				Do(runtime, line);
			}
			return 0;
		}

		private static void Do(AppletRuntime runtime, string line)
		{
			List<string> words = Split(line);
			string verb = words[0];
			words.RemoveAt(0);
			try
			{
				// A missing word makes words[0] or GetRange throw inside the try, so it is printed
				// as "? message" like any runtime error.
				switch (verb)
				{
					case "open": runtime.Open(words[0], words.GetRange(1, words.Count - 1).ToArray()); break;
					case "expand": runtime.TreeAction(runtime.TreeId(), words[0], "expand"); break;
					case "select": runtime.TreeAction(runtime.TreeId(), words[0], "select"); break;
					case "menu": runtime.TreeAction(runtime.TreeId(), words[0], Rest(words, 1)); break;
					case "pick": runtime.SelectRows(words[0], words.GetRange(1, words.Count - 1).ToArray()); break;
					case "answer": runtime.Answer(words[0]); break;
					case "close": runtime.Close(); break;
					case "set": runtime.SetControl(words[0], Rest(words, 1)); break;
					case "run": runtime.Run(words[0], words.GetRange(1, words.Count - 1).ToArray()); break;
					case "add": runtime.AddRow(words[0], Cells(words, 1)); break;
					case "change": runtime.ChangeRow(words[0], words[1], Cells(words, 2)); break;
					case "delete": runtime.DeleteRow(words[0], words[1]); break;
					case "show": break;
					// Returns before Show, so an unknown verb prints only the help text.
					default: Console.WriteLine(m_Help); return;
				}
			}
			catch (Exception exception)
			{
				Console.WriteLine("? " + exception.Message);
			}
			// The state is printed after every handled verb, even one that threw, so the
			// transcript shows what the user sees.
			Console.Write(runtime.Show());
		}

		/// <summary>Words split on blanks; "double quotes" keep blanks in one word.</summary>
		private static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			bool quoted = false;
			string word = "";
			// The appended blank flushes the last word; for set name "a b" the words are set, name
			// and a b.
			foreach (char c in line + " ")
			{
				if (c == '"')
					quoted = !quoted;
				else if (c == ' ' && !quoted)
				{
					if (word.Length > 0)
						words.Add(word);
					word = "";
				}
				else
					word += c;
			}
			return words;
		}

		private static string Rest(List<string> words, int from)
		{
			// Joins with one blank, so runs of blanks between words collapse.
			return string.Join(" ", words.GetRange(from, words.Count - from).ToArray());
		}

		private static Dictionary<string, string> Cells(List<string> words, int from)
		{
			Dictionary<string, string> cells = new Dictionary<string, string>();
			for (int i = from; i < words.Count; i++)
			{
				int equals = words[i].IndexOf('=');
				// The key ends at the first '=', so col=a=b sets col to "a=b"; a repeated column
				// keeps its last value.
				cells[words[i].Substring(0, equals)] = words[i].Substring(equals + 1);
			}
			return cells;
		}
	}
}
