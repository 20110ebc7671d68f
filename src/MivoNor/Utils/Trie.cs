using System.Collections.Generic;

namespace MivoNor.Utils
{
    /// <summary>
    /// A letter tree of the dictionary's words. It ignores case: words and queries are lower-cased.
    /// Nodes live in parallel lists (first child, next sibling), which keeps a large dictionary small.
    /// </summary>
    public class Trie
    {
        private readonly List<char> letter = new List<char> { '\0' };
        private readonly List<int> firstChild = new List<int> { -1 };
        private readonly List<int> nextSibling = new List<int> { -1 };
        private readonly List<bool> isWord = new List<bool> { false };

        public void Insert(string word)
        {
            if (string.IsNullOrEmpty(word)) { return; }
            int node = 0;
            foreach (char raw in word)
            {
                char c = char.ToLowerInvariant(raw);
                int next = Child(node, c);
                if (next < 0)
                {
                    next = letter.Count;
                    letter.Add(c);
                    firstChild.Add(-1);
                    nextSibling.Add(firstChild[node]);
                    isWord.Add(false);
                    firstChild[node] = next;
                }
                node = next;
            }
            isWord[node] = true;
        }

        public void InsertRange(List<string> words)
        {
            foreach (string word in words) { Insert(word); }
        }

        public bool IsValidWord(string word)
        {
            int node = Find(word);
            return node > 0 && isWord[node];
        }

        /// <summary>
        /// True when some word starts with prefix (a whole word counts).
        /// </summary>
        public bool IsValidPrefix(string prefix)
        {
            return Find(prefix) > 0;
        }

        private int Find(string text)
        {
            if (string.IsNullOrEmpty(text)) { return -1; }
            int node = 0;
            foreach (char c in text)
            {
                node = Child(node, char.ToLowerInvariant(c));
                if (node < 0) { return -1; }
            }
            return node;
        }

        private int Child(int node, char c)
        {
            for (int n = firstChild[node]; n >= 0; n = nextSibling[n])
            {
                if (letter[n] == c) { return n; }
            }
            return -1;
        }
    }
}
