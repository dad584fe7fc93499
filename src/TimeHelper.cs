/*
 * Formats and parses dates with fixed patterns and turns the distance between a date and now into
 * a rough English phrase. The parseable form uses the invariant culture both ways so it
 * round-trips.
 */
using System;
using System.Globalization;

public static class TimeHelper {
    // date & time format (or locale specific equivalent, see CultureInfo.DateTimeFormat or CultureInfo.CurrentCulture.DateTimeFormat)
    private const String dateFormat = "MMM d, yyyy";
    private const String timeFormat = "h:mmtt";

    // Time spans in seconds
    private const int SECOND = 1;
    private const int MINUTE = 60;
    private const int HOUR = 60 * 60;
    private const int DAY = 60 * 60 * 24;
    /// <summary>
    /// A month is taken as a flat 30 days.
    /// </summary>
    private const int MONTH = 60 * 60 * 24 * 30;

    public static string GetParseableFormat() {
        return dateFormat + " " + timeFormat;
    }

    // Example: Apr 10, 2020 12:15PM
    public static String ParseableFormatDateTime(DateTime dateTime) {
        return dateTime.ToString(GetParseableFormat(), CultureInfo.InvariantCulture);
    }

    // Example: Apr 10, 2020 at 12:15pm
    public static String ReadableFormatDateTime(DateTime dateTime) {
        // Uses the current culture, so month names and the AM/PM marker follow the locale and this
        // text is for display only.
        string output = dateTime.ToString(dateFormat);
        output += " at ";
        output += dateTime.ToString(timeFormat).ToLower();
        return output;
    }

    public static DateTime GetDateTimeForString(string parseableTimeString) {
        // ParseExact throws FormatException when the string does not match the pattern exactly.
        return DateTime.ParseExact(parseableTimeString, GetParseableFormat(), CultureInfo.InvariantCulture);
    }

    public static string HumanElapsedTime(DateTime yourDate) {
        // Compares with local DateTime.Now. Abs makes future dates read like past ones: 90 seconds
        // ahead gives "a minute ago".
        var ts = new TimeSpan(DateTime.Now.Ticks - yourDate.Ticks);
        double delta = Math.Abs(ts.TotalSeconds);

        if (delta < 1 * MINUTE)
            return ts.Seconds == 1 ? "one second ago" : ts.Seconds + " seconds ago";
        if (delta < 2 * MINUTE)
            return "a minute ago";
        if (delta < 45 * MINUTE)
            return ts.Minutes + " minutes ago";
        if (delta < 119 * MINUTE)
            return "an hour ago";
        // Example: 30 hours is 108000 seconds, under 172800, so the result is "30 hours ago".
        if (delta < 2 * DAY)
            return (int)ts.TotalHours + " hours ago";
        if (delta < 30 * DAY)
            return ts.Days + " days ago";
        // Example: 100 days gives floor(100/30) = 3 months. 35 days gives 1, which reads "one
        // month ago".
        if (delta < 12 * MONTH) {
            int months = Convert.ToInt32(Math.Floor((double)ts.Days / 30));
            return months <= 1 ? "one month ago" : months + " months ago";
        }
        // 400 days gives floor(400/365) = 1, "one year ago". From 360 to 364 days the result is 0,
        // still worded as one year.
        int years = Convert.ToInt32(Math.Floor((double)ts.Days / 365));
        return years <= 1 ? "one year ago" : years + " years ago";
    }
}
