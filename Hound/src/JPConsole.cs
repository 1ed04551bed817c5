/*
 * Writes text to standard output as CP932-encoded bytes, going through the raw output stream
 * instead of Console's own text writer.
 */
using System;
using System.Text;
using I18N.CJK;

public static class JPConsole {

	static I18N.CJK.CP932 cp932=new I18N.CJK.CP932();

	static void _write(object value) {
		var sout = Console.OpenStandardOutput();
		var bout = cp932.GetBytes(value.ToString());
		sout.Write (bout, 0, bout.Length);		
	}

	public static void Write(object value) {
		_write(value);
	}

	public static void Write(object value, params object[] args) {
		// When args is null, the text is written without formatting.
		string str = args==null ? value.ToString() : string.Format(value.ToString(), args);
		_write (str);
	}

	public static void WriteLine(object value) {
		_write (value.ToString()+"\n");
	}

	public static void WriteLine(object value, params object[] args) {
		string str = args==null ? value.ToString() : string.Format(value.ToString(), args);
		_write (str+"\n");
	}
}
