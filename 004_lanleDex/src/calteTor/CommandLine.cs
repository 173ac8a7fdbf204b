namespace calteTor {
	using System;

	/// <summary>
	/// Non-instantiable class for parsing command lines.
	/// </summary>
	/// <remarks>
	/// Because it is possible to create a command line string with multiple spaces between parameters, which will be interpreted by the OS as a single space,
	/// this class erases those extra spaces.
	/// Quoted strings are not parsed as command line directives.
	/// </remarks>
	public static class CommandLine {
		/// <summary>
		/// Given a command line string, returns a string array where unquoted whitespaces are used to delimit the quoted string array elements.
		/// </summary>
		/// <param name="command">String to be parsed.</param>
		/// <returns>Array of parameters in <i>command</i>, delimited by unquoted space.</returns>
		public static string[] ParseCommand(string command) {
			// command must not be null. Spaces inside quotes become '\0' so the collapsing and
			// splitting below leave them alone.
			bool instring = false; // do we know that we're in a quoted (and therefore to be ignored) string?
			char[] cstr = command.ToCharArray();
			for(int i = 0; i < cstr.Length; ++i) {
				switch(cstr[i]) {
					case '"':
						instring = !instring;
						break;
					case ' ':
						if(instring) cstr[i] = '\0'; // use null char for easy replacement
						break;
				}
			}
			command = new string(cstr);

			// Only unquoted runs still hold real spaces, so only they shrink to one.
			while(command.Contains("  ")) { // rather inefficient way of removing multiple whitespaces
				command = command.Replace("  ", " ");
			}

			string[] parts = command.Split(' ');
			for(int i = 0; i < parts.Length; ++i) { // iterate through parameters, removing quotes
				// Restored only after Split, so quoted spaces never act as delimiters.
				parts[i] = parts[i].Replace('\0', ' '); // restore quoted whitespace
				if(parts[i].Length > 1 && parts[i].StartsWith("\"") && parts[i].EndsWith("\"")) { // if we're still viewing a fully quoted string
					parts[i] = parts[i].Substring(1, parts[i].Length - 2); // remove quotes
				}

				// deal with extra quotes
				parts[i] = parts[i].Replace("\"\"", "\"");
			}
			return parts;
		}
	} 
}
