using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// Stores directory elements in a SortedList keyed by Name with invariant-culture
	/// case-insensitive comparison, so lookups ignore case and enumeration follows sorted name
	/// order. Indexed access throws for an unknown name, while Contains and TryGet only report.
	/// Select filters names through Matcher, a recursive backtracking wildcard matcher.
	/// </summary>
	internal class DirectoryElementExtendedEnumerable<T> : IDirectoryElementExtendedEnumerableInternal<T> where T : IDirectoryElement
	{
		private readonly SortedList<string, T> m_SortedList = 
			new SortedList<string, T>(0, StringComparer.InvariantCultureIgnoreCase);

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_SortedList.Values.GetEnumerator();
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return m_SortedList.Values.GetEnumerator();
		}


		T IDirectoryElementExtendedEnumerable<T>.this[string name]
		{
			get 
			{
				T archiveItem;
				if (!m_SortedList.TryGetValue(name, out archiveItem))
				{
					// A missing name throws ArgumentOutOfRangeException rather than returning the
					// default of T.
					throw new ArgumentOutOfRangeException("name", string.Format("File \"{0}\" is not found in the archive.", name));
				}

				return archiveItem;
			}
		}

		bool IDirectoryElementExtendedEnumerable<T>.Contains(string name)
		{
			return m_SortedList.ContainsKey(name);
		}

		bool IDirectoryElementExtendedEnumerable<T>.TryGet(string name, out T archiveItem)
		{
			return m_SortedList.TryGetValue(name, out archiveItem);
		}

		/// <summary>
		/// Because this is an iterator, the null check and all matching run only when the result is
		/// first enumerated.
		/// </summary>
		public IEnumerable<T> Select(string pattern)
		{
			if (pattern == null)
			{
				throw new ArgumentNullException("pattern");
			}

			// Trailing whitespace is ignored, and an empty or all-whitespace pattern yields
			// nothing at all.
			pattern = pattern.TrimEnd();
			if (pattern.Length == 0)
			{
				yield break;
			}

			var matcher = new Matcher(pattern);
			foreach (string name in m_SortedList.Keys)
			{
				if (matcher.IsMatching(name))
				{
					yield return m_SortedList[name];					
				}
			}
		}


		void IDirectoryElementExtendedEnumerableInternal<T>.Add(T archiveItem)
		{
			m_SortedList.Add(archiveItem.Name, archiveItem);
		}

		bool IDirectoryElementExtendedEnumerableInternal<T>.IsEmpty
		{
			get 
			{
				return m_SortedList.Count == 0;
			}
		}


		/// <summary>
		/// Keeps the current name in fields during one IsMatching call and clears them in finally
		/// afterwards.
		/// </summary>
		internal class Matcher
		{
			private readonly string m_Pattern;
			private string m_String;
			private readonly int m_PatternLength;
			private int m_StringLength;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="pattern">A pattern. Consists of ordinary characters, ? and *.</param>
			public Matcher(string pattern)
			{
				if (pattern == null)
				{
					throw new ArgumentNullException("pattern");
				}

				m_Pattern = pattern;
				m_PatternLength = pattern.Length;
			}

			/// <summary>
			/// Returns true if the string specified matches the pattern.
			/// </summary>
			public bool IsMatching(string name)
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}

				m_String = name;
				m_StringLength = name.Length;

				try
				{
					return IsMatching(0, 0);
				}
				finally
				{
					m_String = string.Empty;
					m_StringLength = 0;
				}
			}

			/// <summary>
			/// '*' matches any run of characters, including none; '?' matches zero or one
			/// character, so "a?c" matches both "ac" and "abc". Other pattern characters match one
			/// name character, ignoring case.
			/// </summary>
			private bool IsMatching(int nameIndex, int patternIndex)
			{
				bool isPatternExhausted = m_PatternLength == patternIndex;

				// When the name is used up but the pattern is not, control falls through so that a
				// trailing '*' or '?' can still match nothing, while a literal character fails.
				if (m_StringLength == nameIndex)
				{
					if (isPatternExhausted)
					{
						return true;
					}
				}

				if (isPatternExhausted)
				{
					return false;
				}

				char patternChar = m_Pattern[patternIndex];
				switch (patternChar)
				{
				case '*':
					// Tries every possible end of the run. For "*.x" against "a.x", i = 0 fails on
					// '.' versus 'a', and i = 1 matches ".x".
					for (int i = nameIndex; i <= m_StringLength; ++i)
					{
						if (IsMatching(i, patternIndex + 1))
						{
							return true;
						}
					}

					return false;

				case '?':
					if (IsMatching(nameIndex, patternIndex + 1))
					{
						return true;
					}

					if (nameIndex < m_StringLength && IsMatching(nameIndex + 1, patternIndex + 1))
					{
						return true;
					}

					return false;

				default:
					if (nameIndex < m_StringLength)
					{
						if (StringComparer.InvariantCultureIgnoreCase.Equals(
							m_String[nameIndex].ToString(CultureInfo.InvariantCulture),
							patternChar.ToString(CultureInfo.InvariantCulture)) &&
							IsMatching(nameIndex + 1, patternIndex + 1))
						{
							return true;
						}
					}

					return false;
				}
			}
		}
	}
}
