/*
 * Splits a console command into arguments on spaces, keeping double-quoted spans as single trimmed
 * arguments; e.g. say "hello there" now gives say, hello there and now.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class ConsoleUtilities
{
	public static string[] SplitArgs(string command)
	{
		var initialQuote = command.IndexOf('"');
		if(initialQuote < 0)
			return command.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
		else
		{
			List<string> toRet = new List<string>();
			bool inQuote = false;
			toRet.AddRange(command.Substring(0, initialQuote).Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries));
			StringBuilder sb = new StringBuilder();
			for(int i = initialQuote; i < command.Length; i++)
			{
				if (command[i] == '"')
				{
					if (inQuote)
					{
						int argLen = i - initialQuote;
						if (argLen > 0)
							toRet.Add(command.Substring(initialQuote, argLen).Trim());
						inQuote = false;
					}
					else
					{
						// The argument starts after the opening quote; an empty pair of quotes or
						// an unclosed quote adds nothing.
						initialQuote = i + 1; //ignore the quote itself
						inQuote = true;
					}
				}
				else if(!inQuote)
				{
					if (command[i] == ' ')
					{
						if(sb.Length > 0)
							toRet.Add(sb.ToString().Trim());
						sb.Length = 0;
					}
					else
						sb.Append(command[i]);
				}
			}

			if (sb.Length > 0)
				toRet.Add(sb.ToString().Trim());

			return toRet.ToArray();
		}
	}
}
