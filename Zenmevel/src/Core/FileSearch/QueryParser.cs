/*
 * Splits a search string into free-text words, quoted phrases, key:value pairs, path groups and an
 * optional scope. Parse walks the string once, passing a ParserState by ref to helpers that
 * advance the position and add to the result. A word ending in a slash or backslash joins the
 * current group, which EndCurrentPathSegment closes at spaces, at other terms and at the end of
 * input. A leading - or ! negates a term only at the start of a space-separated segment.
 */
using System.Collections.Generic;

namespace Zenmevel.Core.FileSearch;

/// <summary>
/// Text is set for the two raw kinds, Key and Value for KeyValue; the other fields stay null.
/// </summary>
class SearchTerm
{
    public SearchResultKind Type { get; }
    public string? Text { get; }
    public string? Key { get; }
    public string? Value { get; }
    public bool IsNegated { get; }
    
    SearchTerm(
        SearchResultKind type,
        string? text,
        string? key,
        string? value,
        bool isNegated)
    {
        Type = type;
        Text = text;
        Key = key;
        Value = value;
        IsNegated = isNegated;
    }

    public static SearchTerm CreateText(string text, bool isNegated)
    {
        return new SearchTerm(SearchResultKind.RawString, text, null, null, isNegated);
    }
    
    public static SearchTerm CreatePhrase(string text, bool isNegated)
    {
        return new SearchTerm(SearchResultKind.QuotedRawString, text, null, null, isNegated);
    }

    public static SearchTerm KeyValue(string key, string value, bool isNegated)
    {
        return new SearchTerm(SearchResultKind.KeyValue, null, key, value, isNegated);
    }
}

class ParsedQuery
{
    public List<SearchTerm> Terms { get; } = new ();
    /// <summary>
    /// Each inner list holds consecutive path components; a component without a following separator
    /// becomes a text term instead, so "foo/bar baz" gives Groups [[foo]] and Terms bar and baz.
    /// </summary>
    public List<List<string>> Groups { get; } = new ();
    
    public string? Scope { get; set; }
}

static class QueryParser
{
    public static ParsedQuery Parse(string s)
    {
        var state = new ParserState
        {
            input = s,
            query = new ParsedQuery(),
            group = new List<string>(),
            position = 0,
            length = s.Length,
        };
        // True at the start and after each space; only then do - and ! mean negation, so in "a/-b"
        // the word is "-b".
        var parsingSegmentPrefix = true;

        while (state.position < state.length)
        {
            var c = s[state.position];

            if (IsSpace(c))
            {
                EndCurrentPathSegment(ref state);
                parsingSegmentPrefix = true;
                ++state.position;
                continue;
            }

            if (IsSeparator(c))
            {
                EndCurrentPathSegment(ref state);
                parsingSegmentPrefix = false;
                ++state.position;
                continue;
            }
            
            // A colon the word readers did not consume, such as a leading one, is skipped and also
            // ends the prefix, so in ":-x" the '-' is kept as part of the word.
            if (c == ':')
            {
                parsingSegmentPrefix = false;
                ++state.position;
                continue;
            }

            var not = false;
            if (parsingSegmentPrefix && (c == '-' || c == '!'))
            {
                // A lone - or ! before a space or at the end is dropped.
                if (state.position + 1 >= state.length || IsSpace(s[state.position + 1]))
                {
                    ++state.position;
                    continue;
                }

                not = true;
                ++state.position;
                c = s[state.position];
            }

            parsingSegmentPrefix = false;
            
            if (c == '"')
            {
                // An unclosed quote takes the rest of the input; an empty phrase adds no term but
                // still closes the current group.
                var quotePos = s.IndexOf('"', state.position + 1);
                var p = quotePos < 0
                    ? s.Substring(state.position + 1)
                    : s.Substring(state.position + 1, quotePos - state.position - 1);
                state.position = quotePos < 0 ? state.length : quotePos + 1;
                
                EndCurrentPathSegment(ref state);

                if (p.Length > 0)
                    state.query.Terms.Add(SearchTerm.CreatePhrase(p, not));
                
                continue;
            }

            var start = state.position;
            while (state.position < state.length && !IsDelimiter(s[state.position]))
                ++state.position;
            
            var ss = s.Substring(start, state.position - start);
            // Happens when the character after a negation sign is itself a delimiter, as in "-/";
            // the next pass handles that delimiter.
            if (ss.Length == 0)
                continue;
            
            var colonNextChar = state.position >= state.length ? '\0' : s[state.position];
            if (colonNextChar == ':')
                ParseKeyValue(ss, not, ref state);
            else
                ParseRawString(ss, not, colonNextChar, ref state);
        }
        
        EndCurrentPathSegment(ref state);
        
        return state.query;
    }

    static void EndCurrentPathSegment(ref ParserState state)
    {
        if (state.group.Count <= 0)
            return;
        
        state.query.Groups.Add(state.group);
        state.group = new List<string>();
    }

    /// <summary>
    /// nextChar is the delimiter that stopped the word, or '\0' at the end. A word followed by a
    /// separator joins the group, the separator is consumed, and the group is closed when the end
    /// or another delimiter follows, as in "foo/ bar"; any other word closes the group and becomes
    /// a text term carrying the negation.
    /// </summary>
    static void ParseRawString(string s, bool not, char nextChar, ref ParserState state)
    {
        if (IsSeparator(nextChar))
        {
            state.group.Add(s);

            ++state.position;
            if (state.position >= state.length || IsDelimiter(state.input[state.position]))
                EndCurrentPathSegment(ref state);
        }
        else
        {
            EndCurrentPathSegment(ref state);
            state.query.Terms.Add(SearchTerm.CreateText(s, not));
        }
    }

    /// <summary>
    /// Entered with the position on the colon after key. A key followed directly by a separator
    /// becomes the scope: "c:\windows" sets Scope "c:" and then yields text "windows"; a later
    /// scope overwrites an earlier one.
    /// </summary>
    static void ParseKeyValue(string key, bool keyNot, ref ParserState state)
    {
        string ss;
        char nextChar;

        while (true)
        {
            // move past ':'
            ++state.position;
            if (state.position < state.length && IsSeparator(state.input[state.position]))
            {
                EndCurrentPathSegment(ref state);
                if (key.Length > 0)
                    state.query.Scope = key + ':';

                return;
            }

            var start = state.position;
            while (state.position < state.length && !IsDelimiter(state.input[state.position]))
                ++state.position;

            ss = state.input.Substring(start, state.position - start);
            nextChar = state.position >= state.length ? '\0' : state.input[state.position];
            
            if (nextChar != ':')
                break;
            
            // E.g.   foo:size:lt:32kb
            // previous: key = 'foo', value = '', there is a KeyValue([key='foo', value=''])
            //    ss is 'size'
            // then: key = 'size'. (no token is added)
            
            EndCurrentPathSegment(ref state);
            if (key.Length > 0)
            {
                state.query.Terms.Add(SearchTerm.KeyValue(key, "", keyNot));
                // E.g.   a -foo:size:32kb -b
                // The negation belongs to 'foo' only, not to the following key 'size'.
                keyNot = false;
            }

            key = ss;
        }

        EndCurrentPathSegment(ref state);
        if (key.Length > 0)
        {
            // A value followed by a separator starts a path instead: "ext:foo/bar" adds
            // KeyValue(ext, "") and puts "foo" into the group.
            var valueIsPlain = !IsSeparator(nextChar);
            state.query.Terms.Add(SearchTerm.KeyValue(key, valueIsPlain ? ss : "", keyNot));
            if (!valueIsPlain && ss.Length > 0)
                ParseRawString(ss, false, nextChar, ref state);
        }
        else if (ss.Length > 0)
        {
            // Key becomes empty on a double colon: "a::b" adds KeyValue(a, "") and then text "b".
            ParseRawString(ss, false, nextChar, ref state);
        }
    }

    internal static bool IsSpace(char c)
    {
        return c == ' ' || c == '\t';
    }
    
    internal static bool IsSeparator(char c)
    {
        return c == '\\' || c == '/';
    }
    
    internal static bool IsDelimiter(char c)
    {
        // Marks the end of a word or key: space, tab, slash, backslash, colon or quote.
        return IsSpace(c) || IsSeparator(c) || c == ':' || c == '"';
    }

    /// <summary>
    /// A struct passed by ref so every helper advances the same position and can swap in a new
    /// group list.
    /// </summary>
    struct ParserState
    {
        public List<string> group;
        public ParsedQuery query;
        public int position;
        public int length;
        public string input;
    }
}
