/*
 * Formats a count of seconds as zero-padded clock text: hours, minutes and seconds split by
 * colons, or only part of that. Each field is padded to at least two digits but is never cut.
 */
using System.Text;

public static class TimeStringUtils {
	public static string SecondsToTimeHHMMSS(int totalSeconds) {
        StringBuilder sb = new StringBuilder(8);
		// Fields come from integer division. For 3725 the hour is 1, the minute is (3725 - 3600) /
		// 60 = 1 and the second is 5, giving "01:01:05".
		int hour = (int)(totalSeconds / 3600);
		int minute = (int)(((totalSeconds - 3600 * hour)) / 60);
		int second = (int)(totalSeconds - 3600 * hour - 60 * minute);
        if (hour<10) {
            sb.Append('0');
        }
        sb.Append(hour);
        sb.Append(':');
        if(minute<10) {
            sb.Append('0');
        }
        sb.Append(minute);
        sb.Append(':');
        if (second<10) {
            sb.Append('0');
        }
        sb.Append(second);
        return sb.ToString();
	}
    public static string SecondsToTimeMMSS(int totalSeconds) {
        StringBuilder sb = new StringBuilder(5);
        // Minutes are not wrapped at an hour, so 3725 seconds gives "62:05".
        int minute = (int)(totalSeconds / 60);
        int second = (int)(totalSeconds - 60 * minute);
        if (minute < 10) {
            sb.Append('0');
        }
        sb.Append(minute);
        sb.Append(':');
        if (second < 10) {
            sb.Append('0');
        }
        sb.Append(second);
        return sb.ToString();
    }
    public static string SecondsToTimeMM(int totalSeconds) {
        StringBuilder sb = new StringBuilder(5);
        // Leftover seconds are dropped, so 125 gives "02".
        int minute = (int)(totalSeconds / 60);
        if (minute < 10) {
            sb.Append('0');
        }
        sb.Append(minute);

        return sb.ToString();
    }
    public static string SecondsToTimeSS(int totalSeconds) {
        StringBuilder sb = new StringBuilder(2);
        if (totalSeconds < 10) {
            sb.Append('0');
        }
        // The value is printed as given, so 75 gives "75".
        sb.Append(totalSeconds);
        return sb.ToString();
    }
}
