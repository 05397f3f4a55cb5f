/*
 * Static helpers for UI text and numbers. They colour numeric runs with NGUI colour tags, turn a
 * literal backslash-n into a newline, format numbers by NumericFormat and parse percent strings.
 * They also spawn pooled effects and look up forbidden words. ForbiddenWords must be assigned
 * before FindForbiddenWord is called.
 */
using UnityEngine;
using System;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;

public static class UIUtilities
{
	public static string[] ForbiddenWords;

	public enum NumericFormat
	{
		Integer = 0,
		Decimal,
		Percent,
		FloatLevel,
		TimeSpan,
	}
	public enum UIFontColor
	{
		Red = 0,
		Green,
		Blue,
		Black,
		White,
		Count,
	}

	/// <summary>
	/// Indexed by UIFontColor, so entries follow the enum order; Count has no entry.
	/// </summary>
	private static string[] _FontColor = new string[]{
		"[FF0000]",
		"[00FF00]",
		"[0000FF]",
		"[000000]",
		"[FFFFFF]"
	};
	private static string _FontColorRevert = "[-]";


	public static string ColorNumeric(string str, UIFontColor color)
	{
		StringBuilder strBuilder = new StringBuilder();
		bool bIsNumber = false;
		for (int i = 0; i < str.Length; ++i)
		{
			// Digits, '%' and '.' form one run. "Atk 15%" in Red becomes "Atk [FF0000]15%[-]", and
			// "Lv.3" becomes "Lv[FF0000].3[-]".
			if (Char.IsNumber(str[i]) || str[i] == '%' || str[i] == '.')
			{
				if (!bIsNumber)
				{
					strBuilder.Append(_FontColor[(int)color]);
					bIsNumber = true;
				}
			}
			else
			{
				if (bIsNumber)
				{
					strBuilder.Append(_FontColorRevert);
					bIsNumber = false;
				}
			}
			strBuilder.Append(str[i]);
		}
		// Closes a run that reaches the end of the string.
		if (bIsNumber)
		{
			strBuilder.Append(_FontColorRevert);
		}

		return strBuilder.ToString();
	}
	public static string ParseNewLine(string str)
	{
		StringBuilder strBuilder = new StringBuilder();
		for (int i = 0; i < str.Length; ++i)
		{
			// Only the two-character sequence of a backslash then 'n' is replaced; a trailing lone
			// backslash is kept.
			if (str[i] == '\\' && i + 1 < str.Length && str[i + 1] == 'n')
			{
				i++;
				strBuilder.Append(Environment.NewLine);
			}
			else
			{
				strBuilder.Append(str[i]);
			}
		}
		return strBuilder.ToString();
	}
	public static string ValueToString(float value, NumericFormat format)
	{
		switch (format)
		{
		case NumericFormat.Integer:
			return Mathf.RoundToInt(value).ToString();
		case NumericFormat.Decimal:
			return value.ToString("0.0");
		case NumericFormat.Percent:
			return FloatToPercentString(value);
		case NumericFormat.FloatLevel:
			// Scales by 10000 and rounds, so 0.0123 gives "123".
			return Mathf.RoundToInt(value * 10000.0f).ToString();
		case NumericFormat.TimeSpan:
			// Fractional seconds are truncated before formatting the time.
			return ValueToString((int)value, NumericFormat.TimeSpan);
		}
		return "UIFloatToStringError";
	}
	public static string ValueToString(int value, NumericFormat format)
	{
		switch (format)
		{
		case NumericFormat.Integer:
		case NumericFormat.Decimal:
			return value.ToString();
		case NumericFormat.Percent:
			// The int is a whole fraction, so 1 becomes "100%".
			return (value * 100).ToString() + "%";
		case NumericFormat.TimeSpan:
			TimeSpan ts = TimeSpan.FromSeconds(value);
			// Days are folded into hours, so 90061 seconds gives "25:01:01".
			int hours = ts.Days * 24 + ts.Hours;
			int minutes = ts.Minutes;
			int seconds = ts.Seconds;
			return string.Format("{0}:{1}:{2}", hours.ToString("D2"), minutes.ToString("D2"), seconds.ToString("D2"));
		}
		// FloatLevel has no int case and ends up here.
		return "UIIntToStringError";
	}
	private static string FloatToPercentString(float x)
	{
		x *= 100;
		// Rounds half away from zero to one decimal through decimal, so 0.1234 gives 12.3. Values
		// too large for decimal throw.
		x = (float)System.Math.Round((decimal)x, 1, System.MidpointRounding.AwayFromZero);
		string str = x.ToString() + "%";
		// Whole percents print as "50%"; anything with a fraction is re-printed with exactly one
		// decimal.
		if (str.Contains("."))
		{
			str = x.ToString("0.0") + "%";
		}
		return str;
	}

	// useage: float v2 = PercentOrFloatParse("15%");
	public static float PercentOrFloatParse(string v)
	{
		// Uses the current culture's percent symbol, and float.Parse throws on text that is not a
		// number; "15%" gives 0.15.
		string percentSymbol = CultureInfo.CurrentCulture.NumberFormat.PercentSymbol;
		if (v.Contains(percentSymbol))
		{
			string strWithoutPercent = v.Replace(percentSymbol, string.Empty);
			return float.Parse(strWithoutPercent) / 100.0f;
		}
		else
		{
			return float.Parse(v);
		}
	}
	public static GameObject SpawnUIEffect(Poolable effect)
	{
		if (effect != null)
		{
			// Spawns at the effect's own world pose with no parent; a null effect gives null.
			return PoolSpawner.Spawn(effect.gameObject, effect.transform.position, effect.transform.rotation, null);
		}
		return null;
	}
	public static bool ContainsChineseCharacters(string text)
	{
		// Matches any character from U+4E00 to U+9FA5.
		return Regex.IsMatch(text, @"[\u4e00-\u9fa5]");
	}
	public static string FindForbiddenWord(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		// Returns the first listed word found in the text using case-sensitive matching, or null
		// for null or empty text.
		for (int i = 0; i < ForbiddenWords.Length; ++i)
		{
			if (text.Contains(ForbiddenWords[i]))
			{
				return ForbiddenWords[i];
			}
		}
		return null;
	}
}
