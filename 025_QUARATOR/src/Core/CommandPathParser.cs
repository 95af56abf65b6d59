/*
 * Splits a command line into the program to run and its arguments, treating text between double
 * quotes as one token and keeping the quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUARATOR.Core
{
    public class CommandPathParser
    {
        public CommandPathParser(string command)
        {
            Tokenize(command);
        }
        public String FileName { get; private set; }

        public String Arguments { get; private set; }

        /// <summary>
        /// Spaces outside quotes end a token and are dropped, so runs of spaces collapse; a closing
        /// quote also ends a token. For "C:\My App\a.exe"  -x  -y, FileName is the quoted path with
        /// its quotes and Arguments is "-x -y". An unclosed quote keeps the rest of the line in one
        /// token, and an empty command leaves both properties empty.
        /// </summary>
        private void Tokenize(string command)
        {
            FileName = string.Empty;
            Arguments = string.Empty;
            List<string> tokens = new List<string>();
            StringBuilder token = new StringBuilder();
            bool inComment = false;

            foreach (char c in command)
            {
                bool addToTokenList = false;
                bool addToToken = true;

                if (c == '\"')
                {
                    if (inComment)
                    {
                        inComment = false;
                        addToTokenList = true;
                    }
                    else
                    {
                        inComment = true;
                    }
                }

                if (c == ' ' && inComment == false)
                {
                    addToToken = false;
                    addToTokenList = true;
                }

                if (addToToken)
                {
                    token.Append(c);
                }

                if (addToTokenList && token.Length > 0)
                {
                    tokens.Add(token.ToString());
                    token.Clear();
                }
            }
            if (token.Length > 0)
            {
                tokens.Add(token.ToString());
            }

            if (tokens.Count > 0)
            {
                token.Clear();
                FileName = tokens[0];
                // Arguments are rejoined with one space between tokens, so the original spacing is
                // not kept.
                for (int i = 1; i < tokens.Count; i++)
                {
                    if (token.Length > 0) token.Append(' ');
                    token.Append(tokens[i]);
                }

                Arguments = token.ToString();

            }
        }
    }
}
