// Part of the SQL Server stand-in: rewrites the T-SQL that PostgreSQL can't take as it is (TOP n, [name],
// CONVERT with a style, DATEADD/DATEDIFF's unit, a number run into a word, @parameters, '' compared
// with a date, varbinary's length) into PostgreSQL. What PostgreSQL can be taught instead is in compat.sql.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

static class Rewriter
{
    public static string Rewrite(string sql, List<Parameter> parameters)
    {
        List<string> tokens = Tokenize(sql);
        MoveTopToLimit(tokens);
        return Emit(tokens, 0, tokens.Count, parameters ?? new List<Parameter>());
    }

    // a parameter's value as an untyped literal, so PostgreSQL takes it as the type its place needs
    public static string Literal(object value)
    {
        // Parameter values are written into the statement text as quoted literals, where SQL
        // Server receives them apart from the text; a DateTime keeps only milliseconds here.
        if (value == null) return "NULL";
        string text;
        if (value is DateTime) text = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        else if (value is byte[]) text = "\\x" + Convert.ToHexString((byte[])value);
        else text = Convert.ToString(value, CultureInfo.InvariantCulture);
        return "'" + text.Replace("'", "''") + "'";
    }

    static List<string> Tokenize(string sql)
    {
        List<string> tokens = new List<string>();
        int i = 0;
        while (i < sql.Length)
        {
            int start = i;
            char c = sql[i];
            char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
            if (char.IsWhiteSpace(c))
            {
                while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
            }
            else if (c == '\'')
            {
                for (i++; i < sql.Length; i++)
                {
                    if (sql[i] != '\'') continue;
                    if (i + 1 < sql.Length && sql[i + 1] == '\'') { i++; continue; }
                    break;
                }
                i++;
            }
            else if (c == '[' || c == '"')
            {
                int end = sql.IndexOf(c == '[' ? ']' : '"', i + 1);
                // An unclosed [ or " takes the rest of the text as its name, as an unclosed string
                // or block comment does, where SQL Server stops with a syntax error.
                i = end < 0 ? sql.Length : end + 1;
            }
            else if (c == '-' && next == '-')
            {
                while (i < sql.Length && sql[i] != '\n') i++;
            }
            else if (c == '/' && next == '*')
            {
                int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                i = end < 0 ? sql.Length : end + 2;
            }
            else if (char.IsDigit(c))
            {
                while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
            }
            else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
            {
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || "_@#$".IndexOf(sql[i]) >= 0)) i++;
            }
            else
            {
                i++;
            }
            tokens.Add(sql.Substring(start, Math.Min(i, sql.Length) - start));
        }
        return tokens;
    }

    static bool Is(string token, string word)
    {
        return string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
    }

    static int NextSolid(List<string> tokens, int i)
    {
        while (i < tokens.Count && tokens[i].Trim().Length == 0) i++;
        return i;
    }

    static int Closing(List<string> tokens, int open)
    {
        int depth = 0;
        for (int i = open; i < tokens.Count; i++)
        {
            if (tokens[i] == "(") depth++;
            if (tokens[i] == ")" && --depth == 0) return i;
        }
        return tokens.Count;
    }

    // SELECT [DISTINCT] TOP n ... becomes SELECT [DISTINCT] ... LIMIT n, at the end of that SELECT
    static void MoveTopToLimit(List<string> tokens)
    {
        for (int i = 0; i < tokens.Count; i++)
        {
            if (!Is(tokens[i], "select")) continue;
            int top = NextSolid(tokens, i + 1);
            if (top < tokens.Count && Is(tokens[top], "distinct")) top = NextSolid(tokens, top + 1);
            // Only TOP n and TOP (n) become LIMIT; with SQL Server's TOP n PERCENT or WITH TIES
            // the extra words stay in the select list.
            if (top >= tokens.Count || !Is(tokens[top], "top")) continue;
            int count = NextSolid(tokens, top + 1);
            int last = count;
            if (tokens[count] == "(")
            {
                last = Closing(tokens, count);
                count = NextSolid(tokens, count + 1);
            }
            string limit = " LIMIT " + tokens[count];
            tokens.RemoveRange(top, last - top + 1);
            int depth = 0, end = top;
            for (; end < tokens.Count; end++)
            {
                if (tokens[end] == "(") depth++;
                if (tokens[end] == ")" && --depth < 0) break;
                if (tokens[end] == ";" && depth == 0) break;
            }
            tokens.Insert(end, limit);
        }
    }

    static string Emit(List<string> tokens, int from, int to, List<Parameter> parameters)
    {
        StringBuilder sql = new StringBuilder();
        for (int i = from; i < to; i++)
        {
            string token = tokens[i];
            int open = NextSolid(tokens, i + 1);
            bool call = open < to && tokens[open] == "(";
            if (token.StartsWith("["))
            {
                sql.Append(token.Substring(1, token.Length - 2));
            }
            else if (token.StartsWith("@"))
            {
                Parameter p = parameters.FirstOrDefault(x => Is(x.Name, token));
                sql.Append(p == null ? token : Literal(p.Value));
            }
            else if (token == "''" && "=>".IndexOf(sql.ToString().TrimEnd().LastOrDefault()) >= 0)
            {
                sql.Append("''::text");
            }
            else if (char.IsDigit(token[0]) && i + 1 < to && char.IsLetter(tokens[i + 1][0]))
            {
                sql.Append(token).Append(' ');
            }
            else if (call && (Is(token, "dateadd") || Is(token, "datediff")))
            {
                int unit = NextSolid(tokens, open + 1);
                sql.Append(token).Append("('").Append(tokens[unit]).Append("'");
                i = unit;
            }
            else if (call && Is(token, "varbinary"))
            {
                // varbinary(n) and varbinary(max) are compat.sql's varbinary, which has no length
                sql.Append(token);
                i = Closing(tokens, open);
            }
            else if (call && Is(token, "convert"))
            {
                int close = Closing(tokens, open);
                List<int> commas = new List<int>();
                int depth = 0;
                for (int j = open + 1; j < close; j++)
                {
                    if (tokens[j] == "(") depth++;
                    if (tokens[j] == ")") depth--;
                    if (tokens[j] == "," && depth == 0) commas.Add(j);
                }
                string type = string.Concat(tokens.GetRange(open + 1, commas[0] - open - 1)).Trim();
                int valueEnd = commas.Count > 1 ? commas[1] : close;
                string value = Emit(tokens, commas[0] + 1, valueEnd, parameters);
                if (commas.Count > 1)
                {
                    int paren = type.IndexOf('(');
                    string size = paren < 0 ? "30" : type.Substring(paren + 1, type.Length - paren - 2);
                    sql.Append("left(tsql_convert(").Append(value).Append(", ").Append(Emit(tokens, commas[1] + 1, close, parameters)).Append("), ").Append(size).Append(")");
                }
                else
                {
                    sql.Append("cast(").Append(value).Append(" as ").Append(type).Append(")");
                }
                i = close;
            }
            else
            {
                sql.Append(token);
            }
        }
        return sql.ToString();
    }
}
